/*
 * Per-state appearance record; MetaState.StandardSync matches it to a state by StateID, and
 * Visible just reports the enabled flag.
 */
using System;
using UnityEngine;

[Serializable]
public class AppearanceInfo : IMetaStateLinked
{
	public int msiID;
	public SpriteUV newSprite;
	public bool enabled = true;
	public OptionChecker[] options = new OptionChecker[0];
	
	public int StateID
	{
		get
		{
			return msiID;
		}
		set
		{
			msiID = value;
		}
	}
	
	public bool Visible
	{
		get
		{
			return enabled;
		}
	}
}
