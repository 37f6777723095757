/*
 * Pairs an ActionQueue with one MetaState state, matched through StateID and msiID.
 */
using UnityEngine;

[System.Serializable]
public class LaunchInfo : IMetaStateLinked
{
	public int msiID;
	public ActionQueue actionQueue;
	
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
