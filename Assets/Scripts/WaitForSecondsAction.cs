/*
 * Always waits, yielding each frame until m_seconds of game time pass or m_skipping is set, then
 * clears the flag.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu( "" )]
public class WaitForSecondsAction : Action
{
	public float m_seconds;

	public override string ActionName
	{
		get
		{
			return "Wait For Seconds";
		}
	}

	public override bool AlwaysWaits
	{
		get
		{
			return true;
		}
	}

	protected override IEnumerator _StartAction( ActionProcessor processor )
	{
		float endTime = Time.time + m_seconds;
		while ( Time.time < endTime && !m_skipping )
		{
			yield return 1;
		}
		m_skipping = false;
	}

	/// <summary>
	/// Newly added components default to waiting.
	/// </summary>
	protected void Reset()
	{
		m_wait = true;
	}
}
