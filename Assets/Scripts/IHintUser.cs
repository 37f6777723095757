/*
 * Implementers report their HintMode and answer a hint request with a HintUsageMode.
 */
#pragma warning disable 1591

public interface IHintUser
{
	HintMode GetHintMode();
	
	HintUsageMode OnHintRequest();
}
