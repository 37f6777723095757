// Stand-in for the publisher SDK's screen stretch setting (GALDEVEXStretchScreen), read by NodeCamera.
// Nothing asks for stretching here; the aspect it would stretch to is the screen's own.
using UnityEngine;

public static class GALDEVEXStretchScreen
{
	/// <summary>
	/// False: no build or device setting here asks to stretch the picture.
	/// </summary>
	public static bool MustStretchScreen()
	{
		return false;
	}

	/// <summary>
	/// The screen's width over its height.
	/// </summary>
	public static float GetAspect()
	{
		return (float)Screen.width / Screen.height;
	}
}
