/*
 * Difficulty choices; Casual is 0 and therefore the default value.
 */
#pragma warning disable 1591

public enum DifficultyType
{
	Casual,
	Advanced,
	Custom
}
