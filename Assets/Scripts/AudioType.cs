/*
 * Three audio categories, BGM, AMB and SFX, valued 0 to 2 in declaration order.
 */
#pragma warning disable 1591

public enum AudioType
{
	BGM,
	AMB,
	SFX
}
