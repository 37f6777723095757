/*
 * Lets the player page through a fixed list of movie entries, each shown as a preview texture on a
 * renderer with an "n / total" counter and a Play Movie button. Paging sets a dirty flag that the
 * next Update consumes to swap the texture and rebuild the counter. Pressing the button shows a
 * locked-content message while m_CEComplete is false, and otherwise runs the entry's action queue
 * as a coroutine. While that runs, this object's GUI is hidden and the SystemGUI state stack is
 * emptied, and the saved states are pushed back once the queue finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ExtrasMoviePlayer : MonoBehaviour
{
    #region Inspector Fields
    [SerializeField] private ExtrasMoviePlayerEntry[] m_entries;
    [SerializeField] private Renderer m_renderer;
    [SerializeField] private GUISkin m_guiSkin;
    [SerializeField] private ScriptableRect m_numMoviesLabelRect;
    [SerializeField] private ScriptableRect m_playMovieButtonRect;
    /// <summary>
    /// Both constants are keys passed to LocalText.Get, not text shown as it stands.
    /// </summary>
    [Localizable] public const string kPlayMovieButtonKey = "Play Movie";
    [Localizable] public const string kContentUnavailableKey = "You must complete the Bonus Chapter to unlock the movie gallery.";
    public StateBool m_CEComplete;
    #endregion

    #region Private/Protected Fields
    private int m_currentEntryNum;
    private string m_numMoviesDisplay;
    private bool m_bUpdate;
    private bool m_bMoviePlaying;
    #endregion

    #region Private/Protected Functions
    public void NextItem()
    {
        m_currentEntryNum++;

        if (m_currentEntryNum >= m_entries.Length)
        {
            m_currentEntryNum = 0;
        }

        m_bUpdate = true;
    }

    public void PreviousItem()
    {
        m_currentEntryNum--;

        if (m_currentEntryNum < 0)
        {
            // Stepping back from the first entry wraps to the last; with no entries the index
            // stays at 0.
            m_currentEntryNum = m_entries.Length > 0 ? m_entries.Length - 1 : 0;
        }

        m_bUpdate = true;
    }

    private void Start()
    {
        m_bUpdate = true;
    }

    private void Update()
    {
        if (m_bUpdate)
        {
            UpdateDisplay();
            m_bUpdate = false;
        }
    }

    private void UpdateDisplay()
    {
        // Without a renderer nothing is updated, including the counter text.
        if
            (m_renderer == null)
        {
            Debug.LogWarning("Renderer not set");
            return;
        }

        m_renderer.material.mainTexture = m_entries[m_currentEntryNum].m_texture;
        m_numMoviesDisplay = (m_currentEntryNum + 1).ToString() + " / " + m_entries.Length;
    }

    private void OnGUI()
    {
        // All of this object's GUI, the Play button included, is hidden while a movie's queue
        // runs, so the button can't start a second one over it.
        if (m_bMoviePlaying)
        {
            return;
        }

        OnGUI_Predisplay();
        DrawNumMovies();
        DrawPlayMovieButton();
    }

    private void DrawNumMovies()
    {
        GUILayout.BeginArea(m_numMoviesLabelRect);
        GUILayout.BeginHorizontal();

        GUILayout.Label(m_numMoviesDisplay);

        GUILayout.EndHorizontal();
        GUILayout.EndArea();
    }

    private void DrawPlayMovieButton()
    {
        GUILayout.BeginArea(m_playMovieButtonRect);
        GUILayout.BeginHorizontal();

        if (GUILayout.Button(LocalText.Get(kPlayMovieButtonKey)))
        {
            // Is the content unlocked?
            if (!m_CEComplete.Value)
            {
                AcknowledgeMessageWindow.Show(LocalText.Get(kContentUnavailableKey), false);
            }
            else
            {
                StartCoroutine(_PlaySelectedMovie());
            }
        }

        GUILayout.EndHorizontal();
        GUILayout.EndArea();
    }

    private void OnGUI_Predisplay()
    {
        GUI.skin = m_guiSkin;
        GUI.enabled = true;
        GUI.color = Color.white;
        GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one) * Screenx.AdjustedMatrix;
    }

    private IEnumerator _PlaySelectedMovie()
    {
        m_bMoviePlaying = true;
        // The current SystemGUI states are copied out before the stack is cleared, so the movie
        // runs with no GUI state active.
        List<string> guiStates = new List<string>();
        Stack<string> states = SystemGUI.ReturnStateStack();
        foreach (string state in states)
        {
            guiStates.Add(state);
        }
        SystemGUI.SetStateStack(new string[] { });

        // An entry without an action queue plays nothing, and the flag is cleared and the states
        // restored in the same frame the button was pressed.
        if (m_entries[m_currentEntryNum].m_actionQueue != null)
        {
            Debug.Log("ExtrasMoviePlayer::DrawGUI - Launching action queue: " + m_entries[m_currentEntryNum].m_actionQueue.name);
            yield return m_entries[m_currentEntryNum].m_actionQueue.StartActionQueue();
        }
        m_bMoviePlaying = false;

        guiStates.ForEach(x => SystemGUI.PushState(x));
    }
    #endregion
}
