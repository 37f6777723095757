using UnityEngine;

public static class DisplayMetrics
{
	// This is considered a "large" screen. The difference between large and small
	// is that small needs to use smaller positions/font sizes so as to not overflow
    public static bool LargeScreen
	{
		// Always true here, so every caller takes the large-screen layout.
		get
		{
			return true;
		}
	}
}
