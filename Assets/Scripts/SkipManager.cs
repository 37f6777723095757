using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Knows which scripted sequences can be skipped right now: an ActionQueue run becomes skippable
/// once it has to wait on an action that always waits (a presentation), and stays so until it
/// ends. The SkipButton is shown while there is one. A skip is refused while a SkippableLockout is
/// active.
/// </summary>
public static class SkipManager
{
	// Data ----------------------------------------------------------------------

	private static List<ActionProcessor> s_skippable = new List<ActionProcessor>();

	// Methods -------------------------------------------------------------------

	public static void TriggerSkip()
	{
		if ( SkippableLockout.Active )
		{
			Debug.Log( "Skip refused: a skippable lockout is active" );
			return;
		}

		s_skippable.RemoveAll( delegate( ActionProcessor processor ) {
			return !processor.QueueAlive;
		} );

		foreach ( ActionProcessor processor in s_skippable.ToArray() )
		{
			processor.Skip();
		}
	}

	internal static void Register( ActionProcessor processor )
	{
		if ( s_skippable.Contains( processor ) )
		{
			return;
		}
		// Runs whose queue went away without ending (their object destroyed) are dropped.
		s_skippable.RemoveAll( delegate( ActionProcessor other ) {
			return !other.QueueAlive;
		} );
		s_skippable.Add( processor );
		if ( s_skippable.Count == 1 && SkipButton.m_instance )
		{
			SkipButton.Show();
		}
	}

	internal static void Unregister( ActionProcessor processor )
	{
		if ( !s_skippable.Remove( processor ) )
		{
			return;
		}
		if ( s_skippable.Count == 0 && SkipButton.m_instance )
		{
			SkipButton.Hide();
		}
	}
}
