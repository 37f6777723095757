/*
 * Whether an image sits above or below OnGUI text; ABOVE is the default.
 */
#pragma warning disable 1591

public enum OnGUITextImagePlacement
{
	ABOVE,
	BELOW
}
