using System.Collections;
using UnityEngine;

[AddComponentMenu("Audio/Periodic Audio")]
public class PeriodicAudio : MonoBehaviour, IMetaStateControlled {
    public AudioClip[] m_clips;
    public float m_minSeconds = 240f;
    public float m_maxSeconds = 300f;
    public float m_missedDelay = 15f;

    // Node by prefix (Not implemented very well--reliant on hierarchy structure).
    public string[] m_excludeNodesByPrefix;

    // IMetaStateControlled
    public MetaState Controller {
        get {
            // In the editor outside play mode it is looked up every time. At runtime it is cached
            // after the first lookup.
            if ((Application.isEditor && !Application.isPlaying) || !m_controller) {
                // we're in the editor. do slow find.
                m_controller = MetaState.FindController(transform);
            }
            return m_controller;
        }
        set { m_controller = value; }
    }
    protected MetaState m_controller;
    [HideInInspector]
    public LinkedBool[] m_info;
    static MetaState.StandardSyncMod<LinkedBool> ma;
    public void SyncToMetaState() {
        if (Controller != null) {
            // New entries default to true, so playback is allowed in a new state unless it is
            // switched off.
            Controller.StandardSync<LinkedBool>(this, ref m_info,
                (lb) => { lb.val = true; }
            );
        }
    }
    public void OnMetaStateChange() { }

    protected IEnumerator Start() {
        while (true) {
            // Delay
            yield return new WaitForSeconds(Random.Range(m_minSeconds, m_maxSeconds));

            // Periodically check to see if we are allowed to play at the moment
            while (
                SkippableLockout.Active ||
                ((Controller) && !m_info[Controller.State].val) ||
                System.Array.Exists(m_excludeNodesByPrefix, (prefix) => StateManager.CurrentLocationVar().Value.ToLower().StartsWith(prefix.ToLower()))
            ) {
                // only want to do Start check every so often so players have a few seconds to get to sit still if they're needed to.
                yield return new WaitForSeconds(m_missedDelay);
            }

            // Play the sound so long as we are allowed to do so.
            AudioSource src = AudioManager.PlaySFX(m_clips, true);
            // m_clips must be non-empty; with none, PlaySFX returns null. Waiting out the clip
            // makes the next delay count from its end.
            yield return new WaitForSeconds(src.clip.length);
        }
    }
}
