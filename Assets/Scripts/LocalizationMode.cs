/*
 * Localization switch with Off, Development and On; Off is the default value 0.
 */
#pragma warning disable 1591

public enum LocalizationMode
{
	Off,
	Development,
	On
}
