/*
 * Subtitle styles Standard, Movie and Dialog; Standard is 0, the default.
 */
#pragma warning disable 1591

public enum SubtitleType
{
	Standard,
	Movie,
	Dialog
}
