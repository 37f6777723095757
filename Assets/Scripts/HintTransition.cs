/*
 * Burst and Step share the value 0, so Step is an alias; Smooth is 1.
 */
#pragma warning disable 1591

public enum HintTransition
{
	Burst,
	Step = Burst,
	Smooth
}
