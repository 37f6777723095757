/*
 * Picks Cos or Sin as the curve shape; Cos is the default value 0.
 */
#pragma warning disable 1591

public enum DistortionGraph
{
	Cos,
	Sin
}
