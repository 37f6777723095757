// Stand-in for the publisher SDK's paywall (GALDEVEXPaywall): the full-version unlock state and the
// paywall scene. Nothing here buys or unlocks anything: the full version stays locked unless a test
// calls SetFullVersionUnlockedForTest itself.
using UnityEngine;

public static class GALDEVEXPaywall
{
	// Data ---

	/// <summary>
	/// Scene the paywall is shown in (loaded by PurchaseButton and OpenFromCurrentScene; never saved
	/// as a location by Node; no auto-pause in it, FocusWatch).
	/// </summary>
	private const string kSceneName = "Paywall";

	private static bool s_fullVersionUnlocked = false;
	private static string s_returnSceneName;

	// Properties ---

	public static string SceneName
	{
		get { return kSceneName; }
	}

	/// <summary>
	/// The scene OpenFromCurrentScene left, where the paywall returns to.
	/// </summary>
	public static string ReturnSceneName
	{
		get { return s_returnSceneName; }
	}

	// Methods ---

	/// <summary>
	/// False: no purchase is made here. Only a test's own SetFullVersionUnlockedForTest changes it.
	/// </summary>
	public static bool IsFullVersionUnlocked()
	{
		return s_fullVersionUnlocked;
	}

	/// <summary>
	/// For tests only: no game code, setting or start calls this.
	/// </summary>
	public static void SetFullVersionUnlockedForTest(bool unlocked)
	{
		s_fullVersionUnlocked = unlocked;
	}

	/// <summary>
	/// Opens the paywall from the current scene: remembers that scene to return to and loads the
	/// paywall scene. True when the paywall was opened (StrategyGuide then stays closed); false in
	/// the paywall scene itself.
	/// </summary>
	public static bool OpenFromCurrentScene()
	{
		string current = Application.loadedLevelName;
		if (current == kSceneName)
		{
			Debug.Log("GALDEVEXPaywall.OpenFromCurrentScene: already in " + kSceneName);
			return false;
		}

		s_returnSceneName = current;
		Debug.Log("GALDEVEXPaywall.OpenFromCurrentScene: " + current + " -> " + kSceneName);
		Application.LoadLevel(kSceneName);
		return true;
	}
}
