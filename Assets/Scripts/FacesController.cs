using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Rotating-faces puzzle: solved once every FacePieces entry reports its target position.
/// </summary>
public class FacesController : Puzzle, IStateListener
{
    //logic
    public StateBool m_puzzleEnableState;				// If bound, puzzle will only become active if bound to state is true
    public StateBool m_puzzleCompleteState;				// Puzzle will turn off bound state when complete and will not activate if bound state is true
	
    public SpriteAnimation	m_correctEntryAnim;
    public Sprite[]		m_failSprites;

	public AudioClip[]		m_successSounds		= new AudioClip[0];
	public AudioClip[]		m_failSounds		= new AudioClip[0];

    public List<FacesHotspot> FacePieces;

    /// <summary>
    /// Restarting the coroutine by name debounces rapid presses, so only the last press within 0.2
    /// seconds runs the completion check.
    /// </summary>
    public void Lockout()
    {
        StopCoroutine("CompleteCheck");
        StartCoroutine("CompleteCheck");
    }

    private IEnumerator CompleteCheck()
    {
        yield return new WaitForSeconds(0.2f);
        CheckComplete();
    }

    protected override void Start()
    {
        if (m_puzzleEnableState)
        {
            StateManager.Subscribe(m_puzzleEnableState, this);
        }
        
        // Always call base.Start() last
        base.Start();
    }
    
    protected override void OnDestroy()
    {
        if (m_puzzleEnableState)
        {
            StateManager.Unsubscribe(m_puzzleEnableState, this);
        }
        
        // Always call base.OnDestroy() last
        base.OnDestroy();
    }
    
    /// <summary>
    /// Returns at the first piece off target; an empty FacePieces list completes at once.
    /// </summary>
    public void CheckComplete ()
    {
        for (int i = 0; i < FacePieces.Count; i++)
        {
            if (!FacePieces[i].Complete())
            {
                return;
            }
        }
        StartCoroutine(OnCompleted());
    }
    
    // Puzzles must define the CanBeActive property and return the logic determining whether the puzzle should be active
    private bool IsEnabled()
    {
        // The complete state is read without a null check, so it must be bound even when the
        // enable state is not.
        if (m_puzzleEnableState)
        {
            return m_puzzleEnableState.Value && !m_puzzleCompleteState.Value;
        }
        else
        {
            return !m_puzzleCompleteState.Value;
        }
    }
    
    public override bool CanBeActive
    {
        get
        {
            return IsEnabled();
        }
    }
    
    /// <summary>
    /// Only ever switches the puzzle on; a later false enable state does not deactivate it.
    /// </summary>
    public void OnStateChange()
    {
        if (CanBeActive)
        {
            Active = true;
        }
    }

    public void HotspotPressed(int hotspotID)
    {
        if (!IsEnabled())
        {
            return;
        }
    }
}
