/*
 * Tracks a crystal's slot, from 0 to 7, as reported by SunMoonInput. When the crystal lands on a
 * listed slot, the matching state is lit: suns first, then moons once SunComplete is set. Suns[i]
 * pairs with SunsPos[i], and Moons[i] pairs with MoonsPos[i]. Lock and isLocked keep a second spin
 * from starting while one runs, and CheckPos unlocks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SunMoonController : Puzzle, IStateListener
{
	public StateBool m_puzzleEnableState;
	public StateBool m_puzzleCompleteState;
	public SpriteAnimation m_correctEntryAnim;
	public Sprite[] m_failSprites;
	public List<StateBool> Suns;
	public List<int> SunsPos;
	public List<StateBool> Moons;
	public List<int> MoonsPos;
	public StateBool SunComplete;
	
	private bool Locked;
	/// <summary>
	/// SunMoonInput reads this as the starting slot for its next step.
	/// </summary>
	public int CurrPos = 1;
	
	public AudioClip[] m_successSounds = new AudioClip[0];
	public AudioClip[] m_failSounds = new AudioClip[0];
	public AudioClip LitClip;
		
	protected override void Start()
	{
		if(m_puzzleEnableState)
		{
			StateManager.Subscribe(m_puzzleEnableState, this);
		}
		base.Start();
	}
	
	protected override void OnDestroy()
	{
		if(m_puzzleEnableState)
		{
			StateManager.Unsubscribe(m_puzzleEnableState, this);
		}
		base.OnDestroy();
	}
	
	public void Lock()
	{
		Locked = true;
	}
	
	public bool isLocked()
	{
		return Locked;
	}
	
	/// <summary>
	/// For example, with SunsPos {3,5} and newpos 5, Suns[1] is lit. Duplicate positions light
	/// every matching entry.
	/// </summary>
	public void CheckPos( int newpos )
	{
		CurrPos = newpos;
		if( !SunComplete.Value )
		{
			for( int i = 0; i < SunsPos.Count; i++ )
			{
				if( SunsPos[i] == CurrPos )
				{
					Appearance.CrossfadeTime = 0.5f;
					Suns[i].Value = true;
					
					if(LitClip != null)
					{
						AudioManager.PlaySFX(LitClip);
					}
				}
			}
		}
		else
		{
			for( int i = 0; i < MoonsPos.Count; i++ )
			{
				if( MoonsPos[i] == CurrPos )
				{
					Appearance.CrossfadeTime = 0.5f;					
					if(LitClip != null)
					{
						AudioManager.PlaySFX(LitClip);
					}
					Moons[i].Value = true;
				}
			}
		}
		Locked = false;
		CheckComplete();
	}
	
	public void CheckComplete()
	{
		for( int i = 0; i < Suns.Count; i++ )
		{
			if( !Suns[i].Value )
				return;
		}
		// SunComplete is only ever set here, so once all suns are lit, later moves check only the
		// moon slots.
		if( !SunComplete.Value )
		{
			SunComplete.Value = true;
		}
		for( int i = 0; i < Moons.Count; i++ )
		{
			if( !Moons[i].Value )
				return;
		}
		StartCoroutine(OnCompleted());
	}
		
	private bool IsEnabled()
	{
		if(m_puzzleEnableState)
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
		get { return IsEnabled(); }
	}
	
	public void OnStateChange()
	{
		if(CanBeActive)
		{
			Active = true;
		}
	}
	
	public void HotspotPressed(int hotspotID)
	{
		if(!IsEnabled())
			return;
	}
}
