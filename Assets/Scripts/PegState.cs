/*
 * Three peg states; Off is 0 and therefore the default.
 */
#pragma warning disable 1591

public enum PegState
{
	Off,
	Alpha,
	Beta
}
