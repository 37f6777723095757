using UnityEngine;

/// <summary>
/// A voice over with its subtitle lines. Type picks how Subtitles plays it: timed captions
/// (Standard), a cutscene (Movie) or a click-through dialog (Dialog). audioClip, when set, plays
/// under all the lines.
/// </summary>
public class SubtitledAudio : ScriptableObject
{
	public SubtitleLine[] lines = new SubtitleLine[0];
	public AudioClip audioClip;
	public SubtitleType Type = SubtitleType.Standard;

	/// <summary>
	/// Where captions are drawn; at the bottom unless a caller asks for the top (as hints do).
	/// </summary>
	public SubtitlePosition DisplayPosition = SubtitlePosition.Bottom;

	/// <summary>
	/// Bring the dialog bars in when playback starts.
	/// </summary>
	public bool ShowBars;

	/// <summary>
	/// Take the dialog bars out again when playback ends.
	/// </summary>
	public bool HideBars;
}
