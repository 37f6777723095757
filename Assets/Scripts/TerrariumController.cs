using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Terrarium puzzle: flaps toggle sets of ClosedBools; solved when every one is false.
/// </summary>
public class TerrariumController : Puzzle, IStateListener 
{
    //logic
    public StateBool m_puzzleEnableState;				// If bound, puzzle will only become active if bound to state is true
    public StateBool m_puzzleCompleteState;				// Puzzle will turn off bound state when complete and will not activate if bound state is true
	
    public SpriteAnimation	m_correctEntryAnim;
    public Sprite[]		m_failSprites;

	public AudioClip[]		m_successSounds		= new AudioClip[0];
	public AudioClip[]		m_failSounds		= new AudioClip[0];

	public List<StateBool> ClosedBools;
    public List<TerrariumHotspot> Hotspots;
	
	protected override void Start()
    {
		if (m_puzzleEnableState)
		{
			StateManager.Subscribe(m_puzzleEnableState, this);
		}

        // Indices 0 and 4 start closed, so ClosedBools needs at least five entries.
        ClosedBools[0].Value = true;
        ClosedBools[4].Value = true;
        // Colliders are refreshed after the starting states are set so only usable flaps respond.
        for (int i = 0; i < Hotspots.Count; i++)
        {
            Hotspots[i].CheckCollider();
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
	
	public void CheckComplete ()
    {
        // Colliders are refreshed before the check so flap availability follows the new states.
        for (int i = 0; i < Hotspots.Count; i++)
        {
            Hotspots[i].CheckCollider();
        }
        // Any closed entry keeps the puzzle unsolved; an empty list completes immediately.
        for (int i = 0; i < ClosedBools.Count; i++)
        {
            if (ClosedBools[i].Value)
            {
                return;
            }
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
