// Stand-in for the publisher library's static API (LORVOZALib). Each call is printed; where the
// library's own Android bridge (Assets/Scripts/galdevex_lorvoza.cs) has the matching member and its
// component is in the scene, the call is handed on to it (which calls the device through
// AndroidJavaClass). Members with no match in the bridge are only printed.
using UnityEngine;

public static class LORVOZALib
{
	// Methods ---

	/// <summary>
	/// A moment to offer rating the game: the bridge's in-game rating prompt.
	/// </summary>
	public static void RatingOpportunity()
	{
		if (Asked("RatingOpportunity()")) galdevex_lorvoza.RateAppInGame();
	}

	public static void RateGameImmediately()
	{
		if (Asked("RateGameImmediately()")) galdevex_lorvoza.RateApp();
	}

	public static void ShowMoreGames()
	{
		if (Asked("ShowMoreGames()")) galdevex_lorvoza.ShowMoregames();
	}

	public static void ShowPrivacyPolicy()
	{
		if (Asked("ShowPrivacyPolicy()")) galdevex_lorvoza.ShowPrivacy();
	}

	public static void ShowTermsOfUse()
	{
		if (Asked("ShowTermsOfUse()")) galdevex_lorvoza.ShowTermsOfService();
	}

	public static void ShowSupport()
	{
		if (Asked("ShowSupport()")) galdevex_lorvoza.ShowSupport();
	}

	public static void ShowAds()
	{
		if (Asked("ShowAds()")) galdevex_lorvoza.ShowAds();
	}

	public static void HideAds()
	{
		if (Asked("HideAds()")) galdevex_lorvoza.StopAds();
	}

	/// <summary>
	/// The bridge's tell-a-friend; the library holds no title, images or text to send here.
	/// </summary>
	public static void SendFriendTell()
	{
		if (Asked("SendFriendTell()")) galdevex_lorvoza.TellAfriend(null, null, null, null, null);
	}

	/// <summary>
	/// An analytics event named by the caller: the bridge's custom event.
	/// </summary>
	public static void FlurryEvent(string name)
	{
		if (Asked("FlurryEvent(" + name + ")")) galdevex_lorvoza.LogEvent(galdevex_lorvoza.LogEventType.CustomEvent, name);
	}

	public static void LogRateMainMenuCanceled()
	{
		if (Asked("LogRateMainMenuCanceled()")) galdevex_lorvoza.LogEvent(galdevex_lorvoza.LogEventType.RateCanceled);
	}

	public static void LogMainMenuShown()
	{
		Asked("LogMainMenuShown()");
	}

	public static void LogOptionsShown()
	{
		Asked("LogOptionsShown()");
	}

	/// <summary>
	/// Printed only: the bridge logs its tell-a-friend event itself when SendFriendTell follows.
	/// </summary>
	public static void LogTellAFriendTapped()
	{
		Asked("LogTellAFriendTapped()");
	}

	/// <summary>
	/// Prints the call; true when the bridge component is alive to hand it on to.
	/// </summary>
	private static bool Asked(string call)
	{
		bool bridge = galdevex_lorvoza.SharedInstance;
		Debug.Log("LORVOZALib." + call + (bridge ? "" : " (no galdevex_lorvoza in the scene)"));
		return bridge;
	}
}
