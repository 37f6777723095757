using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One run of an ActionQueue. It takes the queue's elements in order, plays each Action (waiting
/// for it when it Waits) and then goes on with the element's Children, so a branch runs the list
/// its state picks at the moment it is reached.
///
/// Profile lock: a run of a queue that needs the lock holds ProfileLock from its start until an
/// element that Consumes the lock (a save) drops it, or until the run ends; a later element that
/// Requires the lock takes it again.
///
/// Skipping: once the run has had to wait on an action that always waits (a presentation such as
/// WaitForSecondsAction, not a state change's crossfade or a tab switch) it counts as a skippable
/// sequence (SkipManager, SkipButton) until it ends; a run that has to wait while a SkippableLockout
/// is active becomes skippable when the lockout ends. On a skip, the actions already started are told
/// SkipWhilePlaying or SkipPostPlay, and each action reached afterwards gets Skip instead of
/// being played, until an action calls StopSkipping. A skipped save still saves, so the lock state
/// after it does not depend on skipping.
/// </summary>
public class ActionProcessor : ILockoutWatcher
{
	// Data ----------------------------------------------------------------------

	protected ActionQueue m_queue;
	protected bool m_requiresProfileLock;
	protected bool m_holdsProfileLock;
	protected bool m_skipping;
	protected bool m_skippable;
	protected bool m_finished;

	/// <summary>
	/// The actions this run has started, in order.
	/// </summary>
	protected List<Action> m_started = new List<Action>();

	// Construction --------------------------------------------------------------

	internal ActionProcessor( ActionQueue queue, bool requiresProfileLock )
	{
		m_queue = queue;
		m_requiresProfileLock = requiresProfileLock;
	}

	// Properties ----------------------------------------------------------------

	/// <summary>
	/// False once the queue of this run has been destroyed, which ends the run with it.
	/// </summary>
	internal bool QueueAlive
	{
		get
		{
			return !m_finished && m_queue != null;
		}
	}

	// Methods -------------------------------------------------------------------

	/// <summary>
	/// Saves the current profile, then lets other savers go ahead.
	/// </summary>
	public void SaveAndDropProfileLock()
	{
		if ( ProfileManager.CurrentProfile != null )
		{
			ProfileManager.CurrentProfile.Save();
		}
		else
		{
			Debug.LogWarning( m_queue.name + ": no current profile to save" );
		}
		DropProfileLock();
	}

	/// <summary>
	/// Ends the skip: the actions reached from now on are played again.
	/// </summary>
	public void StopSkipping()
	{
		m_skipping = false;
	}

	/// <summary>
	/// The player skips this run (SkipManager).
	/// </summary>
	internal void Skip()
	{
		if ( m_skipping || m_finished )
		{
			return;
		}
		m_skipping = true;

		foreach ( Action action in m_started.ToArray() )
		{
			if ( !action )
			{
				continue;
			}
			if ( action.IsPlaying )
			{
				action.SkipWhilePlaying( this );
			}
			else
			{
				action.SkipPostPlay( this );
			}
		}
	}

	public void OnLockoutEnable()
	{
	}

	public void OnLockoutDisable()
	{
		BecomeSkippable();
	}

	/// <summary>
	/// The coroutine of the run, started by the queue.
	/// </summary>
	internal IEnumerator Run()
	{
		try
		{
			if ( m_requiresProfileLock )
			{
				TakeProfileLock();
			}

			List<ActionQueueElement> pending = new List<ActionQueueElement>( m_queue.m_actions );
			while ( pending.Count > 0 && !m_finished )
			{
				ActionQueueElement element = pending[ 0 ];
				pending.RemoveAt( 0 );
				if ( element == null )
				{
					Debug.LogWarning( m_queue.name + " has an empty action slot" );
					continue;
				}

				Action action = element as Action;
				if ( action != null )
				{
					Coroutine running;
					if ( action.LockRequirement == ProfileLockRequirement.Requires )
					{
						TakeProfileLock();
					}

					if ( m_skipping )
					{
						running = action.Skip( this );
						if ( action.LockRequirement == ProfileLockRequirement.Consumes )
						{
							SaveAndDropProfileLock();
						}
					}
					else
					{
						running = action.StartAction( this );
					}

					if ( running != null )
					{
						m_started.Add( action );
					}

					// A skipped action is waited on only when it stopped the skipping itself.
					if ( running != null && action.Waits && !m_skipping && action.IsPlaying )
					{
						if ( action.AlwaysWaits )
						{
							BecomeSkippable();
						}
						yield return running;
					}
				}

				ActionQueueElement[] children = element.Children;
				if ( children != null )
				{
					pending.InsertRange( 0, children );
				}
			}
		}
		finally
		{
			Finish();
		}
	}

	/// <summary>
	/// Ends the run where it is (its queue was disabled or destroyed, which stops its coroutine):
	/// the lock and the skip registration are given back.
	/// </summary>
	internal void Abort()
	{
		Finish();
	}

	protected void Finish()
	{
		if ( m_finished )
		{
			return;
		}
		m_finished = true;
		m_skipping = false;

		DropProfileLock();
		SkippableLockout.DeregisterWatcher( this );

		if ( m_skippable )
		{
			m_skippable = false;
			SkipManager.Unregister( this );
		}
	}

	protected void BecomeSkippable()
	{
		if ( !m_skippable && SkippableLockout.Active )
		{
			SkippableLockout.RegisterWatcher( this );
		}
		else if ( !m_skippable )
		{
			m_skippable = true;
			SkipManager.Register( this );
		}
	}

	protected void TakeProfileLock()
	{
		if ( !m_holdsProfileLock && !m_finished )
		{
			m_holdsProfileLock = true;
			ProfileLock.Take( this );
		}
	}

	protected void DropProfileLock()
	{
		if ( m_holdsProfileLock )
		{
			m_holdsProfileLock = false;
			ProfileLock.Release( this );
		}
	}
}
