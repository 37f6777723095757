/*
 * Runs a repeat-the-sequence puzzle. ShowPattern lights the first CurrentCount entries of
 * CallOrder one at a time and waits for each CollarHotspot to call Next when its flash ends. The
 * player then taps pieces; each hotspot calls Lock, then reports its Position through Unlock. A
 * correct run over the current prefix grows the prefix by one and replays it. Once the prefix
 * covers all of CallOrder, CheckComplete starts OnCompleted. A wrong tap drops back to a prefix of
 * one and Flash shows every piece. Locked and Continue are shared with the hotspots to hold input
 * during playback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CollarController : Puzzle, IStateListener
{
	//logic
	
	public StateBool m_puzzleEnableState;				// If bound, puzzle will only become active if bound to state is true
	public StateBool m_puzzleCompleteState;				// Puzzle will turn off bound state when complete and will not activate if bound state is true
	
	public SpriteAnimation	m_correctEntryAnim;
	public Sprite[]		m_failSprites;

	public List<CollarHotspot> CollarPieces;
	/// <summary>
	/// Entries are indices into CollarPieces, and the list's Count becomes CompleteCount in Start.
	/// </summary>
	public List<int> CallOrder;

    /// <summary>
    /// Length of the prefix of CallOrder the player must currently repeat; PlayerCount counts how
    /// much of it has been matched so far.
    /// </summary>
    private int CurrentCount = 1;
    private int CompleteCount;
    private int PlayerCount;
    public bool Locked;
    private bool Continue;

	public AudioClip[]		m_successSounds		= new AudioClip[0];
	public AudioClip[]		m_failSounds		= new AudioClip[0];

    public void Lock()
    {
        Locked = true;
    }

    public void Unlock(int pos)
    {
        // Example: CallOrder {2,0,1} and CurrentCount 2. Tapping 2 and then 0 matches CallOrder[0]
        // and CallOrder[1], leaving PlayerCount at 2. Since 2 is less than CompleteCount 3, the
        // prefix grows to 3 and is replayed.
        if (CallOrder[PlayerCount] == pos)
        {
            PlayerCount ++;
            if (CurrentCount <= PlayerCount)
            {
                if (CurrentCount == CompleteCount)
                {
                    CheckComplete();
                }
                else
                {
                    CurrentCount++;
                    PlayerCount = 0;
                    StartCoroutine("ShowPattern");
                }
            }
            // ShowPattern waits one frame before setting Locked, so right after a replay starts
            // this line leaves input open for that frame.
            Locked = false;
        }
        else
        {
            CurrentCount = 1;
            PlayerCount = 0;
            // Locked stays set from the tap until Flash gets a Next back from the shown pieces.
            StartCoroutine("Flash");
        }
    }

    /// <summary>
    /// Called by CollarHotspot.FadeOutShow when a shown piece has faded; it releases the wait loop
    /// in Flash or ShowPattern.
    /// </summary>
    public void Next()
    {
        Continue = false;
    }

    private IEnumerator Flash()
    {
        for (int i = 0; i < CollarPieces.Count; i++)
        {
            CollarPieces[i].Show();
        }
        Continue = true;
        // Every piece was shown at once, so the first Next from any of them ends this wait.
        while (Continue)
        {
            yield return 0;
        }
        Locked = false;
    }

    private IEnumerator ShowPattern()
    {
        yield return 0;
        Locked = true;
        // One-second pause before the pattern replays.
        yield return new WaitForSeconds(1);
        PlayerCount = 0;
        for (int i = 0; i < CurrentCount; i++)
        {
            Continue = true;
            // Showing pieces one by one relies on each piece calling Next before the next index is
            // shown.
            CollarPieces[CallOrder[i]].Show();
            yield return 0;
            while (Continue)
            {
                yield return 0;
            }
        }
        Locked = false;
    }

    protected override void Start()
	{
		if (m_puzzleEnableState)
		{
			StateManager.Subscribe(m_puzzleEnableState, this);
		}

        // Completion needs the player to repeat the whole CallOrder.
        CompleteCount = CallOrder.Count;

		// Always call base.Start() last
		base.Start();
		// A puzzle already active on load shows its pattern at once.
		if (Active)
		{
			StartCoroutine("ShowPattern");
		}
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
	
	public void CheckComplete ()
	{
        // Requires both the full prefix to be matched and the prefix to be the full sequence;
        // otherwise this returns without completing.
        if ((PlayerCount == CurrentCount) && (CurrentCount == CompleteCount))
        {
            
        }
        else
        {
            return;
        }
		StartCoroutine(OnCompleted());
	}
	
	// Puzzles must define the CanBeActive property and return the logic determining whether the puzzle should be active
	private bool IsEnabled()
	{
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
	
	public void OnStateChange()
    {
		if (CanBeActive)
        {
			Active = true;
            // Becoming active through a state change also plays the first pattern, just as an
            // active puzzle does on Start.
            StartCoroutine("ShowPattern");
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
