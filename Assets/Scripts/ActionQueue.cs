using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A scripted sequence: the elements in m_actions (Actions and branches, components referenced
/// here the way RegularActionBranch references its lists, usually on this same object) run in list
/// order each time StartActionQueue is called. Every start is a run of its own (an
/// ActionProcessor); the returned coroutine ends when that run has gone through its elements.
/// </summary>
[AddComponentMenu("Game Building/Action Queue")]
public class ActionQueue : MonoBehaviour
{
	// Data ----------------------------------------------------------------------

	/// <summary>
	/// The elements, in the order they run.
	/// </summary>
	public List<ActionQueueElement> m_actions = new List<ActionQueueElement>();

	/// <summary>
	/// Set when a run must hold the profile lock. Awake (and each start) sets it when any element
	/// needs the lock, so callers can read it before starting the queue.
	/// </summary>
	public bool m_requiresProfileLock;

	/// <summary>
	/// The runs in progress.
	/// </summary>
	protected List<ActionProcessor> m_processors = new List<ActionProcessor>();

	// Methods -------------------------------------------------------------------

	public Coroutine StartActionQueue()
	{
		UpdateProfileLockRequirement();

		return StartCoroutine( Run( new ActionProcessor( this, m_requiresProfileLock ) ) );
	}

	/// <summary>
	/// The strictest lock requirement of the elements, from the incoming one. Visited guards
	/// against queues that reach each other.
	/// </summary>
	internal ProfileLockRequirement CheckProfileLockRequirement( ProfileLockRequirement incoming, HashSet< ActionQueue > visited )
	{
		if ( !visited.Add( this ) )
		{
			return incoming;
		}

		ProfileLockRequirement requirement = incoming;
		foreach ( ActionQueueElement element in m_actions )
		{
			if ( element == null )
			{
				continue;
			}
			ProfileLockRequirement result = element.CheckProfileLockRequirement( requirement, visited );
			if ( result > requirement )
			{
				requirement = result;
			}
		}
		return requirement;
	}

	protected void UpdateProfileLockRequirement()
	{
		if ( CheckProfileLockRequirement( ProfileLockRequirement.None, new HashSet< ActionQueue >() ) != ProfileLockRequirement.None )
		{
			m_requiresProfileLock = true;
		}
	}

	protected IEnumerator Run( ActionProcessor processor )
	{
		m_processors.Add( processor );
		try
		{
			IEnumerator run = processor.Run();
			while ( run.MoveNext() )
			{
				yield return run.Current;
			}
		}
		finally
		{
			m_processors.Remove( processor );
		}
	}

	// Messages ------------------------------------------------------------------

	protected void Awake()
	{
		UpdateProfileLockRequirement();

		foreach ( ActionQueueElement element in m_actions )
		{
			if ( element != null && element.ErrorDetected )
			{
				Debug.LogWarning( name + ": " + element.ErrorText );
			}
		}
	}

	/// <summary>
	/// Disabling or destroying the object stops the runs' coroutines, so their locks and skip
	/// registrations are given back here.
	/// </summary>
	protected void OnDisable()
	{
		foreach ( ActionProcessor processor in m_processors.ToArray() )
		{
			processor.Abort();
		}
		m_processors.Clear();
	}
}
