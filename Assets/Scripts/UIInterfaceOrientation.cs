/*
 * Orientation values; LandscapeLeft is 4 and LandscapeRight is 3, which is not declaration order.
 */
#pragma warning disable 1591

public enum UIInterfaceOrientation
{
	Portrait = 1,
	PortraitUpsideDown = 2,
	LandscapeLeft = 4,
	LandscapeRight = 3
}
