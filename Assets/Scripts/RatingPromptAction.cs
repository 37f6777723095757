/*
 * Calls LORVOZALib.RatingOpportunity and finishes at once; Skip makes the same call and returns
 * null, so a skipped action still makes the call.
 */
using UnityEngine;
using System;
using System.Collections;

[AddComponentMenu( "" )]
public class RatingPromptAction : Action
{
	public override string ActionName
	{
		get
		{
			return "Rating Opportunity";
		}
	}
	
	protected override IEnumerator _StartAction( ActionProcessor processor )
	{
		LORVOZALib.RatingOpportunity();
		yield break;
	}

	public override Coroutine Skip( ActionProcessor processor )
	{
		LORVOZALib.RatingOpportunity();

		return null;
	}
}
