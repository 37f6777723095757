/*
 * The result an IHintUser returns from OnHintRequest: FREE, CONSUME or FALLTHROUGH.
 */
#pragma warning disable 1591

public enum HintUsageMode
{
	FREE,
	CONSUME,
	FALLTHROUGH
}
