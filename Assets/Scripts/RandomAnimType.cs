/*
 * Random animation options None, Start or Recurring; None is the default.
 */
#pragma warning disable 1591

public enum RandomAnimType
{
	None,
	Start,
	Recurring
}
