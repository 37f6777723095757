// Stand-in for the publisher SDK's loading screen (GALDEVEXLoadingScreen): when enabled, Node.LoadNode
// hands level loads to it. There is no loading-screen art here: LoadLevel loads the level itself.
using UnityEngine;

public static class GALDEVEXLoadingScreen
{
	// Data ---

	private static bool s_enabled = false;

	// Methods ---

	public static bool IsEnabled()
	{
		return s_enabled;
	}

	public static void SetEnable(bool enable)
	{
		Debug.Log("GALDEVEXLoadingScreen.SetEnable(" + enable + ")");
		s_enabled = enable;
	}

	public static void LoadLevel(string name)
	{
		Debug.Log("GALDEVEXLoadingScreen.LoadLevel(" + name + ")");
		Application.LoadLevel(name);
	}
}
