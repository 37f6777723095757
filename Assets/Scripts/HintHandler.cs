/*
 * Spawns hint particle effects, either at a point the caller gives or at each tagged marker named
 * after the current challenge's object, after telling any running hints to stop. The static entry
 * points go through the one instance registered in Awake. When the challenge has hint text, it is
 * shown as a top-of-screen subtitle through one shared asset.
 */
using UnityEngine;
using System.Collections.Generic;
using Achievements;

public class HintHandler : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; every static method that spawns a hint goes through it.
    /// </summary>
    private static HintHandler s_instance;
    /// <summary>
    /// Shared subtitle asset, created on first use and reused; its lines are replaced for each
    /// hint.
    /// </summary>
    private static SubtitledAudio m_text;
    private static ChallengeNode s_challengeNode
    {
      get
      {
        return HintFinder.CurrentChallenge;
      }
    }

    public GameObject m_hintPrefab;
    public AudioClip m_useHintSFX;

    List<GameObject> m_spawnedHints = new List<GameObject>();

    /// <summary>
    /// Only signals running effects to stop; each one still fades its particles and destroys itself
    /// later, so old and new hints can overlap briefly.
    /// </summary>
    public static void KillHint()
    {
        GameObject[] _hints = GameObject.FindGameObjectsWithTag("HintParticle");
        foreach (GameObject _h in _hints)
        {
            HintParticleController _i = _h.GetComponent<HintParticleController>();

            if (_i != null)
            {
                _i.StopEarly();
            }
        }
    }

    public static void ShowHint(Vector2 position)
    {
        KillHint();

        GameObject[] _hintPositions = GameObject.FindGameObjectsWithTag("HintPositions");

        Vector3 _pos;

        // The spawn depth depends on whether a zoomed view is active; x and y come straight from
        // the argument.
        if (Zoomup.Current == null)
        {
            _pos = new Vector3(position.x, position.y, -950);
        }
        else
        {
            _pos = new Vector3(position.x, position.y, -2700);
        }

        s_instance.SpawnHint(_pos, null);
    }

    public static void ShowHint()
    {
        KillHint();

        GameObject[] _hintPositions = GameObject.FindGameObjectsWithTag("HintPositions");

        foreach (GameObject _h in _hintPositions)
        {
            // The name match ignores case, and every matching marker gets its own hint, so
            // duplicate names spawn several hints.
            if (string.Compare(_h.name, s_challengeNode.ObjectName, true) == 0)
            {
                Debug.Log("TRY SPAWN HINT");
                Vector3 _pos;

                if (Zoomup.Current == null)
                {
                    _pos = new Vector3(_h.transform.position.x, _h.transform.position.y, -950);
                }
                else
                {
                    _pos = new Vector3(_h.transform.position.x, _h.transform.position.y, -2700);
                }
                
                InteractTip _tip = null;
                // A marker without HintPositionTip still spawns a hint, just with no tip attached.
                HintPositionTip _pTip = _h.GetComponent<HintPositionTip>();
                if (_pTip != null)
                {
                    _tip = _pTip.m_interactTip;
                }

                s_instance.SpawnHint(_pos, _tip);
            }//if
        }//foreach
    }

    public void OnLevelWasLoaded(int level)
    {
        KillHint();
    }

    public void SpawnHint(Vector3 position, InteractTip interacttip)
    {
        Debug.Log("Spawn HINT");
        if (m_useHintSFX != null)
        {
            AudioManager.PlaySFX(m_useHintSFX);
        }
        GameObject _hint = (GameObject)Instantiate(m_hintPrefab, position, Quaternion.identity);

        if (interacttip != null)
        {
            HintParticleController _hAC = _hint.GetComponent<HintParticleController>();
            if (_hAC != null)
            {
                _hAC.m_interactTip = interacttip;
                interacttip.Hint(true);
            }
        }

        // Hint text of zero or one character is not shown.
        if (s_challengeNode != null && s_challengeNode.Hint.Length > 1)
        {
            SubtitleLine _line = new SubtitleLine();
            _line.speaker = "Player";
            _line.startTime = 0;
            _line.endTime = 5.0f;
            _line.text = s_challengeNode.Hint;
            // Unity's bool conversion also treats a destroyed asset as missing, so the asset is
            // recreated.
            if (!m_text)
            {
                m_text = ScriptableObject.CreateInstance<SubtitledAudio>();
                m_text.DisplayPosition = SubtitlePosition.Top;
                m_text.Type = SubtitleType.Standard;
            }
            List<SubtitleLine> _lines = new List<SubtitleLine>();
            _lines.Add(_line);
            m_text.lines = _lines.ToArray();
            Subtitles.PlaySubtitle(m_text);
        }
    }

    protected void Awake()
    {
        // Later instances log an error but keep running, while the static reference stays on the
        // first.
        if (s_instance == null)
        {
            s_instance = this;
        }
        else
        {
            Debug.LogError("HintHandler instance already exists", gameObject);
        }
    }

}
