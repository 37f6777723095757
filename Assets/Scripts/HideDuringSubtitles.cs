/*
 * Runs the base GUI update, then hides the renderer while subtitles play.
 */
using UnityEngine;

public class HideDuringSubtitles : GameGUIItem
{
	protected override void Update()
	{
		base.Update();
		
		if (Subtitles.IsPlaying)
		{
			renderer.enabled = false;
		}
	}
}
