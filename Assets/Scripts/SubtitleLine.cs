using UnityEngine;
using System;

/// <summary>
/// One line of a SubtitledAudio. Times are seconds from the start of the audio: the line shows
/// from startTime until endTime. text is a LocalText key; speaker names the character who says it
/// (dialogs add that character's portrait). Clip is the line's own voice, if it has one.
/// </summary>
[Serializable]
public class SubtitleLine
{
	public string speaker = string.Empty;
	public string text = string.Empty;
	public float startTime;
	public float endTime;
	public AudioClip Clip;
}
