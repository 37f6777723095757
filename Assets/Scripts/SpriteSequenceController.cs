/*
 * Drives the SpriteAnimation on this object from a MetaState. The first handled change jumps
 * straight to the state's last sequence, while later changes play its sequences in order in a
 * coroutine. A sequence entry can sync to an Animation clip, fix the local position, or require
 * AllowTransition before the next state change is applied. Backward moves on a bidirectional
 * controller read the alternate info array. Restarts are guarded by counters: a coroutine ID for
 * sequence runs and a loop-watch ID for sync watchers.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// SpriteSequenceController observes an associated MetaState and plays the required sprite sequence.
/// </summary>
public class SpriteSequenceController : MonoBehaviour, IMetaStateControlled
{
    //
    // Some Variable
    // ---------------------------------------------------------------------------------------------

    public bool         m_isBiDirectional;
    
    //
    // Private/Protected Variables
    // ---------------------------------------------------------------------------------------------
    protected bool       m_allowTransition = true;
    /// <summary>
    /// Set when the new state is lower than the previous one. It has effect only together with
    /// m_isBiDirectional.
    /// </summary>
    protected bool       m_useAltState;
    protected int        m_currentCoroutineID;
    protected int        m_prevStateIndex;
    /// <summary>
    /// Bumped each time a sequence entry is applied. A running _LoopWatch exits once this no longer
    /// matches its copy.
    /// </summary>
    private int          m_loopWatchID;
    private Sprite m_refSprite;
    private SpriteAnimation m_refSpriteAnim;
    private bool m_setCurrentState;
    protected MetaState  m_controller;
    /// <summary>
    /// Copied from the last applied entry. While it is true, the next state change waits for
    /// AllowTransition.
    /// </summary>
    protected bool       m_delayTransition;
    
    //
    // Initialization
    // ---------------------------------------------------------------------------------------------

    public SpriteSequenceControllerInfo[] m_stateInfo        = new SpriteSequenceControllerInfo[0];
    public SpriteSequenceControllerInfo[] m_altStateInfo     = new SpriteSequenceControllerInfo[0];
        
    protected int GetNewCoroutineID() { return ++m_currentCoroutineID; }
    protected int CurrentCoroutineID { get { return m_currentCoroutineID; } }

    //
    // Private/Protected Methods
    // ---------------------------------------------------------------------------------------------
    private Sprite m_sprite
    {
        get
        {
            if(m_refSprite == null)
            {
                m_refSprite = GetComponent<Sprite>();
            }
            return m_refSprite;
        }
    }
    /// <summary>
    /// Also fills m_refSpriteAnim, which _PlaySpriteSequences reads directly after this getter has
    /// run.
    /// </summary>
    private SpriteAnimation m_spriteAnimation
    {
        get
        {
            if(m_refSpriteAnim == null)
            {
                m_refSpriteAnim = gameObject.GetComponent<SpriteAnimation>();
            }
            return m_refSpriteAnim;
        }
    }
    
    /// <summary>
    /// Applies one sequence entry to the SpriteAnimation. A null entry clears every animation
    /// setting and fades the sprite to no UV using that entry's fading factor. Otherwise it copies
    /// the entry's settings and starts playback. For a looping entry synced to an Animation clip,
    /// it also starts a watcher that replays in step with that clip.
    /// </summary>
    private void setCurrentSpriteAnimationState(int index)
    {
        var ssci   = CurrentStateInfo();
        // Incrementing first ends any watcher started for the previous entry.
        ++m_loopWatchID;
        if(m_spriteAnimation.m_sequence != null)
            m_spriteAnimation.Stop();
        
        if(ssci.m_spriteSequences[index] == null)
        {
            m_spriteAnimation.m_sequence = null;
            m_spriteAnimation.m_secondsPerFrame = 0.5f;
            m_spriteAnimation.m_fadingFactor = 0.0f;
            m_spriteAnimation.m_syncAnim = null;
            m_spriteAnimation.m_syncClip = null;
            m_spriteAnimation.m_loop = false;
            m_spriteAnimation.m_useOffsets = false;
            m_delayTransition = false;
            
            m_sprite.FadeToSpriteUV(null, ssci.m_fadingFactor[index]);
            return;
        }
        
        if (ssci.m_fixPosition[index])
        {
            this.transform.localPosition = ssci.m_fixedPosition[index];
        }
        m_spriteAnimation.m_sequence        = ssci.m_spriteSequences[index];
        m_spriteAnimation.m_secondsPerFrame = ssci.m_secondsPerFrame[index];
        m_spriteAnimation.m_fadingFactor    = ssci.m_fadingFactor[index];
        m_spriteAnimation.m_syncAnim        = ssci.m_syncAnim[index];
        m_spriteAnimation.m_syncClip        = ssci.m_syncClip[index];
        m_spriteAnimation.m_loop            = ssci.m_loop[index];
        m_spriteAnimation.m_useOffsets      = ssci.m_useOffsets[index];
        m_delayTransition                   = ssci.m_delayTransition[index];
        
        m_spriteAnimation.Play();
        if (m_spriteAnimation.m_loop &&
            m_spriteAnimation.m_syncAnim != null &&
            m_spriteAnimation.m_syncClip != null)
        {
            StartCoroutine(_LoopWatch());
        }
    }
    /// <summary>
    /// Replays the sprite animation each time the synced Animation clip goes from stopped to
    /// playing, then waits one sprite duration. It stops when the entry changes or when looping or
    /// syncing is turned off.
    /// </summary>
    private IEnumerator _LoopWatch()
    {
        int watchID = m_loopWatchID;
        AnimationState playingState = m_spriteAnimation.m_syncAnim[m_spriteAnimation.m_syncClip.name];
        bool isPlaying = m_spriteAnimation.m_syncAnim.IsPlaying(playingState.name);
        while(watchID == m_loopWatchID && m_spriteAnimation.m_loop && (m_spriteAnimation.m_syncAnim != null && m_spriteAnimation.m_syncClip != null))
        {
            if (isPlaying != m_spriteAnimation.m_syncAnim.IsPlaying(playingState.name))
            {
                isPlaying = m_spriteAnimation.m_syncAnim.IsPlaying(playingState.name);
                if (isPlaying)
                {
                    m_spriteAnimation.Play();
                    yield return new WaitForSeconds(m_spriteAnimation.Duration); 
                }
            }
            yield return null;
        }
    }
    /// <summary>
    /// Applies each sequence entry in turn. For a synced entry it first waits until the Animation
    /// clip is playing, then waits one sprite duration before the next entry. A null entry waits
    /// one frame. A newer run, which has a higher id, ends older runs at their next check.
    /// </summary>
    private IEnumerator _PlaySpriteSequences()
    {
        int id = GetNewCoroutineID();
        SpriteSequenceControllerInfo ssci   = CurrentStateInfo();
        for (int i = 0; i < ssci.TotalSpriteSequences; ++i)
        {
            // Is this still the most recently called coroutine? If not, STOP!
            if(id != CurrentCoroutineID)
                yield break;
            
            setCurrentSpriteAnimationState(i);
            if(m_spriteAnimation.m_sequence != null)
            {
                // m_refSpriteAnim is already cached here because setCurrentSpriteAnimationState
                // read m_spriteAnimation.
                if(m_refSpriteAnim.m_syncAnim != null && m_refSpriteAnim.m_syncClip != null)
                {
                    AnimationState playingState = m_refSpriteAnim.m_syncAnim[m_refSpriteAnim.m_syncClip.name];
                    while(playingState != null &&
                          !m_refSpriteAnim.m_syncAnim.IsPlaying(playingState.name))
                    {
                        if(id != CurrentCoroutineID)
                            yield break;
                        yield return null;
                    }
                }
                yield return new WaitForSeconds(m_spriteAnimation.Duration);
            }
            else
            {
                yield return null;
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

    /// <summary>
    /// Releases a pending _DelayTransition, which polls this flag every frame.
    /// </summary>
    public void AllowTransition()
    { 
        if (!m_allowTransition)
        { 
            m_allowTransition = true; 
        }
    }

    /// <summary>
    /// Holds the state change until AllowTransition is called. It then picks the direction and
    /// starts the sequence run as an undelayed change would, reading the controller's state at
    /// release time.
    /// </summary>
    protected IEnumerator _DelayTransition()
    { 
        m_allowTransition = false;
        while(!m_allowTransition)
        {
            yield return null;
        }

        if(m_prevStateIndex > Controller.State)
        {
            m_useAltState = true;
        }
        else
        {
            m_useAltState = false;
        }
        
        StartCoroutine(_PlaySpriteSequences());
        m_prevStateIndex = Controller.State;
        yield break;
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

        // A delayed change skips the first-change path below, so m_setCurrentState is left as it
        // was.
        if(m_delayTransition)
        {
            StartCoroutine(_DelayTransition());
            return;
        }
        // The first change shows the resting end of the state's last sequence without playing the
        // earlier entries.
        if(!m_setCurrentState)
        {
            var ssci   = CurrentStateInfo();
            int index = ssci.TotalSpriteSequences - 1;
            setCurrentSpriteAnimationState(index);

            // A non-looping last sequence is stopped at once. With offsets enabled, it is placed
            // at the final frame's offset, keeping its z. For example, with 8 sprites it uses
            // offsets[7].
            if(ssci.m_spriteSequences[index] != null && !ssci.m_loop[index])
            {
                m_spriteAnimation.Stop();
                if(ssci.m_useOffsets[index])
                {
                    int offsetIndex = ssci.m_spriteSequences[index].sprites.Length - 1;
                    m_spriteAnimation.transform.localPosition = new Vector3(ssci.m_spriteSequences[index].offsets[offsetIndex].x, ssci.m_spriteSequences[index].offsets[offsetIndex].y, m_spriteAnimation.transform.localPosition.z);
                }
            }
            m_setCurrentState = true;
        }
        else
        {
            if(m_prevStateIndex > Controller.State)
            {
                m_useAltState = true;
            }
            else
            {
                m_useAltState = false;
            }
            StartCoroutine(_PlaySpriteSequences());
        }
        // Stored on every undelayed change so the next change can compare direction.
        m_prevStateIndex = Controller.State;
    }
    
    public void SyncToMetaState()
    {
        if (Controller != null)
        {
            Controller.StandardSync<SpriteSequenceControllerInfo>(this, ref m_stateInfo);
            Controller.StandardSync<SpriteSequenceControllerInfo>(this, ref m_altStateInfo);
        }
    }

    /// <summary>
    /// The alternate array is indexed by the same state number, so SyncToMetaState keeps both
    /// arrays synced.
    /// </summary>
    public SpriteSequenceControllerInfo CurrentStateInfo()
    {
        if (m_useAltState && m_isBiDirectional)
            return m_altStateInfo[Controller.State];

        return m_stateInfo[Controller.State];
    }
}
