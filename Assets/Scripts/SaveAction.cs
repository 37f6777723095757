/*
 * Declares that it consumes the profile lock; when run it has the processor save and drop that
 * lock, then ends immediately.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu( "" )]
public class SaveAction : Action
{
	public override string ActionName
	{
		get
		{
			return "Save";
		}
	}

	public override ProfileLockRequirement LockRequirement
	{
		get
		{
			return ProfileLockRequirement.Consumes;
		}
	}

	protected override IEnumerator _StartAction( ActionProcessor processor )
	{
		processor.SaveAndDropProfileLock();
	
		yield break;
	}
}
