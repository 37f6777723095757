/*
 * Nine sprite blend and mask modes; Solid is 0, the default.
 */
#pragma warning disable 1591

public enum SpriteMaterial
{
	Solid,
	AlphaBlended,
	PremultipliedAlpha,
	Additive,
	Multiplicative,
	MaskSolid,
	MaskAdditive,
	MaskedAdditive,
	MaskedAlphaBlended
}
