// Stand-in for the publisher SDK's Amazon store and GameCircle bridge (GALDEVEXAmazon). This is not an
// Amazon device: the store is not available, and the GameCircle calls are printed.
using UnityEngine;

public class GALDEVEXAmazon : MonoBehaviour
{
	/// <summary>
	/// False: not an Amazon device (the Google store stand-in is used instead).
	/// </summary>
	public static bool IsAvailable()
	{
		return false;
	}

	public static void InitializeGameCircle(bool achievements, bool leaderboards)
	{
		Debug.Log("GALDEVEXAmazon.InitializeGameCircle(" + achievements + ", " + leaderboards + ")");
	}

	public static void ShowAchievements()
	{
		Debug.Log("GALDEVEXAmazon.ShowAchievements()");
	}
}
