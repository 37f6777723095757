/*
 * Plays per-state audio as a MetaState changes. The first handled change only applies the state's
 * last clip, giving its resting sound, and later changes play the state's whole clip list in a
 * coroutine. Each entry plays as a one-shot or looping SFX, or as ambience or background music
 * through AudioManager. When a move goes to a lower state on a bidirectional controller, the
 * alternate info array is used. Controllers under the "Zoomups" root ignore changes until told the
 * zoomup has opened, and they stop their audio when it starts closing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// SFXController observes an associated MetaState and plays the required sound effect sequence.
/// </summary>
public class SFXController : MonoBehaviour,
                             IMetaStateControlled
{
    //
    // Some Variable
    // ---------------------------------------------------------------------------------------------

    public bool         m_isBiDirectional;
    /// <summary>
    /// Selects which switch branch runs in each playback method: SFX, AMB or BGM.
    /// </summary>
    public AudioType    audioType;
    
    //
    // Private/Protected Variables
    // ---------------------------------------------------------------------------------------------
    protected bool m_useAltState;
    /// <summary>
    /// Set in Awake when the root transform is named "Zoomups". It gates OnMetaStateChange on
    /// m_zoomupIsOpen.
    /// </summary>
    protected bool m_isInZoomup;
    protected bool m_zoomupIsOpen  = false;
    /// <summary>
    /// Bumped for each _PlayClips run. Older runs compare their id to it and stop once they are
    /// superseded.
    /// </summary>
    protected int  m_currentCoroutineID;
    /// <summary>
    /// The state seen on the previous handled change. A higher value than the new state marks a
    /// backward move.
    /// </summary>
    protected int  m_prevStateIndex;
    /// <summary>
    /// The AudioSource returned by the last PlaySFX call. It is kept so a looping clip can be
    /// stopped later.
    /// </summary>
    private AudioSource m_currentSource;
    /// <summary>
    /// False until the first handled change, which applies only the last clip. It is reset whenever
    /// a zoomup opens.
    /// </summary>
    private bool m_setCurrentState;
    protected MetaState m_controller;
    
    //
    // Initialization
    // ---------------------------------------------------------------------------------------------

    public SFXControllerInfo[] m_stateInfo          = new SFXControllerInfo[0];
    /// <summary>
    /// Indexed by the same state number as m_stateInfo, so SyncToMetaState syncs both arrays.
    /// </summary>
    public SFXControllerInfo[] m_altStateInfo       = new SFXControllerInfo[0];
    
    /// <summary>
    /// Climbs to the root transform and checks its name once, so a controller moved under another
    /// root later keeps its first result.
    /// </summary>
    protected void Awake()
    {
        Transform t = transform;
        while(t.parent != null)
        {
            if(t.parent != null)
            {
                t = t.parent;
            }
            else
            {
                break;
            }
        }
        if(t.name == "Zoomups")
        {
            m_isInZoomup = true;
        }
    }
    
    /// <summary>
    /// Clearing m_setCurrentState makes the change below apply only the resting last clip instead
    /// of replaying the sequence.
    /// </summary>
    public void OnZoomupFinishedOpening()
    {
        m_setCurrentState = false;
        m_zoomupIsOpen    = true;
        OnMetaStateChange();
    }
    
    /// <summary>
    /// Stops only sounds that loop or persist. A looping SFX source is stopped and its object
    /// destroyed after 5 seconds. AMB and BGM are cancelled with 11, the value used inside zoomups,
    /// but only when this state has a last clip.
    /// </summary>
    public void OnZoomupStartedClosing()
    {
        m_zoomupIsOpen  = false;
        var osi   = CurrentStateInfo();
        switch(audioType)
        {
            case AudioType.SFX:
                if (m_currentSource != null && m_currentSource.loop)
                {
                    m_currentSource.Stop();
                    Destroy(m_currentSource.gameObject, 5.0f);
                }
                break;
            case AudioType.AMB:
                if (osi.m_clips[osi.TotalClips - 1] != null)
                    AudioManager.CancelAmb(11);
                break;
            case AudioType.BGM:
                if (osi.m_clips[osi.TotalClips - 1] != null)
                    AudioManager.CancelBGM(11);
                break;
        }
    }
        
    /// <summary>
    /// Pre-increments, so the first run gets id 1 and each later call returns a higher id.
    /// </summary>
    protected int GetNewCoroutineID() { return ++m_currentCoroutineID; }
    protected int CurrentCoroutineID { get { return m_currentCoroutineID; } }
    
    //
    // Private/Protected Methods
    // ---------------------------------------------------------------------------------------------

    private IEnumerator _PlayLastClip()
    {
        SFXControllerInfo sfxci = CurrentStateInfo();
        // this is for initial sound effect
        if (sfxci.m_clips[sfxci.TotalClips - 1] != null && sfxci.m_loop[sfxci.TotalClips - 1])
        {
            switch(audioType)
            {
                case AudioType.SFX:
                    if(sfxci.m_delay[sfxci.TotalClips - 1] > 0.0f)
                        yield return new WaitForSeconds(sfxci.m_delay[sfxci.TotalClips - 1]);
                    m_currentSource = AudioManager.PlaySFX(sfxci.m_clips[sfxci.TotalClips - 1], 
                                                           false, 
                                                           sfxci.m_loop[sfxci.TotalClips - 1]);
                    break;
                case AudioType.AMB:
                    // Comparing against the clip already playing avoids restarting the same
                    // ambience when states share it.
                    if(AudioManager.AmbClip != sfxci.m_clips[sfxci.TotalClips - 1])
                    {
                        // Passes 11 inside a zoomup and 10 otherwise, for both the cancel and the
                        // play call.
                        AudioManager.CancelAmb(m_isInZoomup ? 11 : 10);
                        AudioManager.PlayAmb(sfxci.m_clips[sfxci.TotalClips - 1], m_isInZoomup ? 11 : 10);
                    }
                    break;
                case AudioType.BGM:
                    if(AudioManager.BGMClip != sfxci.m_clips[sfxci.TotalClips - 1])
                    {
                        AudioManager.CancelBGM(m_isInZoomup ? 11 : 10);
                        AudioManager.PlayBGM(sfxci.m_clips[sfxci.TotalClips - 1], m_isInZoomup ? 11 : 10);
                    }
                    break;
            }
        }
        else if(sfxci.m_clips[sfxci.TotalClips - 1] == null)
        {
            switch(audioType)
            {
                case AudioType.AMB:
                    if(AudioManager.AmbClip != sfxci.m_clips[sfxci.TotalClips - 1])
                        AudioManager.CancelAmb(m_isInZoomup ? 11 : 10);
                    break;
                case AudioType.BGM:
                    if(AudioManager.BGMClip != sfxci.m_clips[sfxci.TotalClips - 1])
                        AudioManager.CancelBGM(m_isInZoomup ? 11 : 10);
                    break;
            }
        }
        yield return null;
    }

    /// <summary>
    /// Walks every clip entry in order, playing each one and then waiting its length before moving
    /// on. A null entry stops the SFX source or cancels ambience or music instead. The id taken at
    /// the start lets a newer run end this one: if state changes start runs 1 and 2, run 1 sees id
    /// 2 at its next check and exits.
    /// </summary>
    private IEnumerator _PlayClips()
    {
        int id = GetNewCoroutineID();
        SFXControllerInfo sfxci   = CurrentStateInfo();
        for (int i = 0; i < sfxci.TotalClips; ++i)
        {
            // Is this still the most recently called coroutine? If not, STOP!
            if(id != CurrentCoroutineID)
                yield break;

            if(sfxci.m_clips[i] != null)
            {
                // A looping source from an earlier entry is stopped before the next clip starts,
                // so loops never stack.
                if (m_currentSource != null && m_currentSource.loop)
                {
                    m_currentSource.Stop();
                    Destroy(m_currentSource.gameObject, 5.0f);
                }
                switch(audioType)
                {
                    case AudioType.SFX:
                        if(sfxci.m_delay[i] > 0.0f)
                        {
                            // The id is checked again after the delay because a newer state change
                            // may have started during the wait.
                            yield return new WaitForSeconds(sfxci.m_delay[i]);
                            if(id != CurrentCoroutineID)
                                yield break;
                        }
                        
                        m_currentSource = AudioManager.PlaySFX(sfxci.m_clips[i], 
                                                               false, 
                                                               sfxci.m_loop[i]);
                        break;
                    case AudioType.AMB:
                        if(AudioManager.AmbClip != sfxci.m_clips[i])
                        {
                            AudioManager.CancelAmb(m_isInZoomup ? 11 : 10);
                            AudioManager.PlayAmb(sfxci.m_clips[i], m_isInZoomup ? 11 : 10);
                        }
                        break;
                    case AudioType.BGM:
                        if(AudioManager.BGMClip != sfxci.m_clips[i])
                        {
                            AudioManager.CancelBGM(m_isInZoomup ? 11 : 10);
                            AudioManager.PlayBGM(sfxci.m_clips[i], m_isInZoomup ? 11 : 10);
                        }break;
                }
                // The loop waits one full clip length for every type, including looping and music
                // clips, before it reads the next entry.
                yield return new WaitForSeconds(sfxci.m_clips[i].length);
            }
            else
            {
                switch(audioType)
                {
                    case AudioType.SFX:
                        if (m_currentSource != null)
                        {
                            m_currentSource.Stop();
                            Destroy(m_currentSource.gameObject, 5.0f);
                        }
                        break;
                    case AudioType.AMB:
                        // Compares against the state's last clip, not entry i. The cancel is
                        // skipped while the manager's clip equals that last clip.
                        if(AudioManager.AmbClip != sfxci.m_clips[sfxci.TotalClips - 1])
                            AudioManager.CancelAmb(m_isInZoomup ? 11 : 10);
                        break;
                    case AudioType.BGM:
                        if(AudioManager.BGMClip != sfxci.m_clips[sfxci.TotalClips - 1])
                            AudioManager.CancelBGM(m_isInZoomup ? 11 : 10);
                        break;
                }
            }
        }
    }

    //
    // MetaState Controllers Implementation
    // ---------------------------------------------------------------------------------------------

    public MetaState Controller
    { 
        get {  
            if ((Application.isEditor && !Application.isPlaying) ||
                !m_controller)
                m_controller = MetaState.FindController(transform); 
            return m_controller; 
        }
        set { m_controller = value; }
    }
    
    public void OnMetaStateChange()
    {
        if (Controller == null)
        {
            Debug.LogWarning(name + " cannot handle callback without MetaState component");
            return;
        }

        if(Controller.State >= m_stateInfo.Length)
        {
            Debug.LogWarning(name + " lacks info for state " + Controller.State + ", is it synced?");
            return;
        }

        // Inside a closed zoomup the change is dropped. OnZoomupFinishedOpening replays it once
        // the zoomup opens.
        if(m_isInZoomup && !m_zoomupIsOpen)
        {
            return;
        }
        
        if(!m_setCurrentState)
        {
            StartCoroutine(_PlayLastClip());
            m_setCurrentState = true;
        }
        else
        {
            // A lower new state than the previous one selects the alternate clips, which
            // CurrentStateInfo uses only when m_isBiDirectional is set.
            if(m_prevStateIndex > Controller.State)
            {
                m_useAltState = true;
            }
            else
            {
                m_useAltState = false;
            }
            StartCoroutine(_PlayClips());
        }
        // Recorded on every handled change, including the first, so the next change can tell its
        // direction.
        m_prevStateIndex = Controller.State;
    }
    
    public void SyncToMetaState()
    {
        if (Controller != null)
        {
            Controller.StandardSync<SFXControllerInfo>(this, ref m_stateInfo);
            Controller.StandardSync<SFXControllerInfo>(this, ref m_altStateInfo);
        }
    }

    /// <summary>
    /// Both arrays are indexed by Controller.State, so the alternate array needs an entry for every
    /// state.
    /// </summary>
    public SFXControllerInfo CurrentStateInfo()
    {
        if (m_useAltState && m_isBiDirectional)
            return m_altStateInfo[Controller.State];

        return m_stateInfo[Controller.State];
    }
}
