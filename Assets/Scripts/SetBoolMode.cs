/*
 * Chooses whether a boolean is set to true or to false.
 */
#pragma warning disable 1591

public enum SetBoolMode
{
	SetTrue,
	SetFalse
}
