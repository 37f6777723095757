/*
 * Hint modes that an IHintUser reports: SKIP, CANTSKIP or HINT.
 */
#pragma warning disable 1591

public enum HintMode
{
	SKIP,
	CANTSKIP,
	HINT
}
