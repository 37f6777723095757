/*
 * Runs a pendulum-timing puzzle that becomes active once every prerequisite flag is set and the
 * completion flag is not. It shows one unfinished target at a time, and each tap on the clock face
 * checks the pendulum's angle against that target. A correct tap sets the target's flag; hit or
 * miss, the current target fades out and a random unfinished one fades in. m_swapping keeps swaps
 * from overlapping and hides the clock-face highlight during a fade. Once every target's flag is
 * set, the puzzle clears Active and starts its completion coroutine.
 */
using UnityEngine;
using System.Collections;

public class ClockParentPuzzle : Puzzle, IStateListener {
	[SerializeField] private StateBool[] m_missingStates;
	[SerializeField] private StateBool m_completeStateVar;
	
	private StateVariableChecker[] m_missingStatesVC;
	private StateVariableChecker m_completeStatesVC;
	
	[SerializeField] private StateBool m_isInitted;
	
	public bool IsInitted
	{
		get { return m_isInitted.Value; }
		set { }
	}

	private void Init()
	{
		if ( !IsInitted )
		{
			m_isInitted.Value = true;
		}
	}

	public enum TARGETS
	{
		CIRCLE,
		DIAMOND,
		SQUARE,
		TRIANGLE,
	}

	[SerializeField] private ClockPendulum m_pendulum;
	[SerializeField] private ClockFaceButton m_clockFace;
	[SerializeField] private ClockTarget[] m_targets;

	private ClockTarget m_currentTarget;
	private bool m_swapping;

	[SerializeField] public AudioClip BreakTarget;
	public AudioClip WrongTarget;
	// Use this for initialization
	protected override void Start () 
	{
		
		Init();
		
		// Subscribing lets OnStateChange run when a prerequisite flag changes, so the puzzle can
		// become active later; OnDestroy removes these subscriptions.
		foreach( StateBool stateVar in m_missingStates )
		{
			StateManager.Subscribe(stateVar, this);
		}
		
		
		m_missingStatesVC = new StateVariableChecker[m_missingStates.Length];
		for ( int i=0; i<m_missingStates.Length; i++ )
		{
			m_missingStatesVC[i] = new StateVariableChecker( m_missingStates[i] );
		}
		m_completeStatesVC = new StateVariableChecker( m_completeStateVar );
		
		base.Start ();
		if ( Active )
		{
			ShowNextTarget();
		}
	}

	public override bool CanBeActive 
	{
		get { return AllMissingStates() && !IsComplete();}
	}

	private bool AllMissingStates() 
	{
		foreach ( StateVariableChecker varCheck in m_missingStatesVC )
		{
			if ( varCheck.Check() == false )
			{
				return false;
			}
		}
		
		return true;
	}
	
	private bool IsComplete()
	{
		return m_completeStatesVC.Check();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy(); 
		
		foreach( StateBool stateVar in m_missingStates )
		{
			StateManager.Unsubscribe(stateVar, this);
		}
	}
	
	public void OnStateChange()
	{
		if ( CanBeActive )
		{
			Active = true;
			ShowNextTarget();
		}
	}
	
	public void CheckWin()
	{
		
		
		bool bWin = true;
		if ( IsWin() == false )
		{
			bWin = false;
		}
		
		if ( bWin )
		{
			Active = false;
			StartCoroutine(OnCompleted());
		}
	}
	
	private bool IsWin()
	{
		foreach (ClockTarget cStatue in m_targets )
		{
			if ( cStatue.IsWin() == false )
			{
				return false;
			}
		}
		
		return true;




	}

	/// <summary>
	/// A miss also swaps the target, so the player faces a new random target after every tap.
	/// </summary>
	public void HitTarget()
	{
		if ( m_currentTarget )
		{
			if ( m_pendulum.IsHit(m_currentTarget.GetTarget()) )
			{
				m_currentTarget.SetHit();
				
				AudioManager.PlaySFX(BreakTarget);
			}
			else
			{
				AudioManager.PlaySFX(WrongTarget);
			}
		}
		ShowNextTarget();
	}

	public bool IsBusy()
	{
		return m_swapping;
	}
	
	private void ShowNextTarget()
	{
		if ( IsWin() == false )
		{
			StartCoroutine(_ShowNextTarget());
		}
		else
		{
			if ( m_currentTarget )
			{
				StartCoroutine(m_currentTarget._Hide());
			}
			
			CheckWin();
		}
	}
	
	private IEnumerator _ShowNextTarget()
	{
		// A second call made while a swap is running does nothing, and IsBusy reports this flag.
		if ( m_swapping ) yield break;
		
		m_swapping = true;
		
		if ( m_currentTarget )
		{
			yield return StartCoroutine(m_currentTarget._Hide());
		}
		
		// Targets may all have been hit while the hide ran; the caller that hit them raises the win.
		if ( IsWin() )
		{
			m_swapping = false;
			yield break;
		}
		
		// The int overload picks 0 to Length-1. A won target is redrawn once per frame until an
		// unfinished one comes up, and the target just hidden can be drawn again.
		int idx = Random.Range(0, m_targets.Length);
		while ( m_targets[idx].IsWin() )
		{
			idx = Random.Range(0, m_targets.Length);
			yield return null;
		}
		
		
		m_currentTarget = m_targets[idx];
		yield return StartCoroutine(m_currentTarget._Show());
		
		
		m_swapping = false;
		
		
		yield break;
	}

	public override void Skip()
	{
		foreach (ClockTarget cStatue in m_targets )
		{
			cStatue.SetHit();
		}
		ShowNextTarget();
		if ( Active ) CheckWin();
	}

}
