using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds saves off while a scripted sequence that changes the game state is half done, so a save
/// never records half of it. An ActionQueue run that needs the lock holds it until a save in the
/// sequence drops it, or until the run ends; savers outside the queues wait while it is Locked.
/// Several runs may hold it at once: it stays locked until the last one lets go. A run whose queue
/// is gone no longer holds it.
/// </summary>
public static class ProfileLock
{
	// Data ----------------------------------------------------------------------

	private static List<ActionProcessor> s_holders = new List<ActionProcessor>();

	// Properties ----------------------------------------------------------------

	public static bool Locked
	{
		get
		{
			s_holders.RemoveAll( delegate( ActionProcessor holder ) {
				return !holder.QueueAlive;
			} );
			return s_holders.Count > 0;
		}
	}

	// Methods -------------------------------------------------------------------

	internal static void Take( ActionProcessor holder )
	{
		if ( !s_holders.Contains( holder ) )
		{
			s_holders.Add( holder );
		}
	}

	internal static void Release( ActionProcessor holder )
	{
		s_holders.Remove( holder );
	}
}
