/*
 * Applies every StateVariableSetter inside one StateManager batch, sets the shared Appearance
 * crossfade time unless skipping, then waits out that time before resetting it.
 */
using UnityEngine;
using System;
using System.Collections;

[AddComponentMenu( "" )]
public class SetStateVarsAction : Action
{
	public float m_crossfadeTime;
	public StateVariableSetter[] m_sets;
	
	public override string ActionName
	{
		get
		{
			return "Set State Vars";
		}
	}

	public override ProfileLockRequirement LockRequirement
	{
		get
		{
			return ProfileLockRequirement.Requires;
		}
	}

	protected void Reset()
	{
		m_sets = new StateVariableSetter[ 0 ];
		m_crossfadeTime = 0.0f;
	}

	protected override IEnumerator _StartAction( ActionProcessor processor )
	{
		// The setters all run between StartBatching and EndBatching.
		StateManager.StartBatching();
		for ( int i = 0; i < m_sets.Length; ++i )
		{
			m_sets[ i ].Go();
		}

		if ( m_skipping == false ) 
		{
			Appearance.CrossfadeTime = m_crossfadeTime;
		}

		StateManager.EndBatching();
		float endTime = Time.time + m_crossfadeTime;

		// Give the crossfading a chance to get to where it needs to be.
		while ( Time.time < endTime && !m_skipping )
		{
			yield return 1;
		}
		
		// Resets the static value so later state changes outside this action do not crossfade, and
		// clears m_skipping for the next run.
		Appearance.CrossfadeTime = 0.0f;
		m_skipping = false;
	}
	
	public override Coroutine Skip( ActionProcessor processor )
	{
		// Reruns the action with m_skipping set: the setters still apply, no crossfade time is
		// set, and the wait loop exits at once.
		m_skipping = true;

		return StartAction( processor );
	}
}
