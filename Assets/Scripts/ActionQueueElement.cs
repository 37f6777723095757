using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One entry of an ActionQueue: an Action that plays, or a branch (RegularActionBranch) whose
/// Children are the elements that follow it. Elements are components referenced from the queue's
/// list (or from a branch's lists), so the same kinds of component make up every level of a queue.
/// </summary>
public abstract class ActionQueueElement : MonoBehaviour
{
	// Data ----------------------------------------------------------------------

	protected static readonly ActionQueueElement[] s_noChildren = new ActionQueueElement[ 0 ];

	// Properties ----------------------------------------------------------------

	public abstract string ActionName
	{
		get;
	}

	/// <summary>
	/// Whether this element needs the profile lock held while it runs (Requires) or drops it
	/// (Consumes, a save).
	/// </summary>
	public virtual ProfileLockRequirement LockRequirement
	{
		get
		{
			return ProfileLockRequirement.None;
		}
	}

	/// <summary>
	/// The elements the queue runs right after this one; read when this element is reached, so a
	/// branch picks its list from the state at that moment.
	/// </summary>
	public virtual ActionQueueElement[] Children
	{
		get
		{
			return s_noChildren;
		}
	}

	/// <summary>
	/// What the last CheckProfileLockRequirement found wrong with this element (empty when
	/// nothing), one line per problem.
	/// </summary>
	public string ErrorText
	{
		get;
		protected set;
	}

	public bool ErrorDetected
	{
		get;
		protected set;
	}

	// Methods -------------------------------------------------------------------

	/// <summary>
	/// Works out the strictest lock requirement seen once this element has run, given the one
	/// before it. Visited holds the queues already walked, so queues that reach each other are
	/// walked once.
	/// </summary>
	public virtual ProfileLockRequirement CheckProfileLockRequirement( ProfileLockRequirement incoming, HashSet< ActionQueue > visited )
	{
		ErrorText = string.Empty;
		ErrorDetected = false;

		if ( LockRequirement > incoming )
		{
			return LockRequirement;
		}
		return incoming;
	}
}
