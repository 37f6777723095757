#pragma warning disable 1591

/// <summary>
/// Used by the Subtitles system to determine text animation direction.
/// </summary>
public enum SubtitleDirection
{
	/// <summary>
	/// Top and Bottom are rest positions; Up and Down are the fades in between.
	/// </summary>
	Top,
	Up,
	Down,
	Bottom
}

public enum SubtitlePosition
{
	Top,
	Bottom
}
