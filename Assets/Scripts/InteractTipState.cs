/*
 * Per-state tip settings, matched to a MetaState state through StateID, which reads and writes
 * msiID.
 */
using System;
using UnityEngine;

[Serializable]
public class InteractTipState : IMetaStateLinked
{
	public int msiID;
	public InteractionType type;
	public bool enabled = true;
	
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
}
