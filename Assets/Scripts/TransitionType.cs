/*
 * Transition kinds; WALK is the only member and the default.
 */
#pragma warning disable 1591

public enum TransitionType
{
	WALK
}
