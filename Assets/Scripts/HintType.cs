/*
 * Three hint kinds; Standard is 0 and therefore the default.
 */
#pragma warning disable 1591

public enum HintType
{
	Standard,
	Navigation,
	Zoomup
}
