/*
 * Chooses whether an integer is incremented or set to a given value.
 */
#pragma warning disable 1591

public enum SetIntMode
{
	Increment,
	Set
}
