using UnityEngine;
using System.Collections;

/// <summary>
/// A step of an ActionQueue that plays something: subclasses put their work in _StartAction, which
/// StartAction runs as a coroutine. The queue's ActionProcessor waits for the action when it Waits.
/// Once the player skips the sequence, actions not yet reached get Skip instead of being played;
/// by default a skipped action does nothing, so an action whose effect must survive a skip (state
/// changes, GUI flags, a waiting popup) overrides Skip.
/// </summary>
public abstract class Action : ActionQueueElement
{
	// Data ----------------------------------------------------------------------

	/// <summary>
	/// Whether the queue waits for this action to finish before it goes on. Actions wait unless
	/// they say otherwise (a popup clears it in its constructor).
	/// </summary>
	[SerializeField]
	protected bool m_wait = true;

	/// <summary>
	/// Set while the action is being skipped. Actions that loop end early on it and clear it when
	/// they finish.
	/// </summary>
	protected bool m_skipping;

	/// <summary>
	/// Runs of _StartAction in progress; Skip may start a run while another still plays.
	/// </summary>
	protected int m_runsPlaying;

	// Properties ----------------------------------------------------------------

	public bool Waits
	{
		get
		{
			return m_wait || AlwaysWaits;
		}
	}

	/// <summary>
	/// True for actions that are a presentation by nature: they always hold the queue, whatever
	/// m_wait says, and while one plays the sequence can be skipped.
	/// </summary>
	public virtual bool AlwaysWaits
	{
		get
		{
			return false;
		}
	}

	internal bool IsPlaying
	{
		get
		{
			return m_runsPlaying > 0;
		}
	}

	// Methods -------------------------------------------------------------------

	public Coroutine StartAction( ActionProcessor processor )
	{
		return StartCoroutine( RunAction( processor ) );
	}

	protected abstract IEnumerator _StartAction( ActionProcessor processor );

	/// <summary>
	/// Called instead of StartAction on an action the sequence reaches while skipping. The
	/// returned coroutine is waited on only if the action stopped the skipping.
	/// </summary>
	public virtual Coroutine Skip( ActionProcessor processor )
	{
		return null;
	}

	/// <summary>
	/// Called when the player skips after this action has finished playing, for actions whose
	/// effect outlasts their run (a subtitle still on screen).
	/// </summary>
	public virtual void SkipPostPlay( ActionProcessor processor )
	{
	}

	/// <summary>
	/// Called when the player skips while this action is still playing; the flag ends the loops
	/// of actions that wait.
	/// </summary>
	public virtual void SkipWhilePlaying( ActionProcessor processor )
	{
		m_skipping = true;
	}

	/// <summary>
	/// Steps through _StartAction itself, so an action that finishes at once ends within the call,
	/// and counts the run while it plays.
	/// </summary>
	private IEnumerator RunAction( ActionProcessor processor )
	{
		++m_runsPlaying;
		try
		{
			IEnumerator routine = _StartAction( processor );
			while ( routine != null && routine.MoveNext() )
			{
				yield return routine.Current;
			}
		}
		finally
		{
			--m_runsPlaying;
		}
	}
}
