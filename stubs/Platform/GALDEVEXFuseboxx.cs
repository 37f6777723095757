// Stand-in for the publisher SDK's ad service (GALDEVEXFuseboxx): a component whose live instance is
// Instance. There is no ad server here: ad requests are printed, no ad is shown and no game
// configuration ever arrives.
using UnityEngine;

public class GALDEVEXFuseboxx : MonoBehaviour
{
	// Data ---

	private static GALDEVEXFuseboxx s_instance;

	// Properties ---

	/// <summary>
	/// The live ad component, or null when the scene has none.
	/// </summary>
	public static GALDEVEXFuseboxx Instance
	{
		get { return s_instance; }
	}

	/// <summary>
	/// False: no ad is ever on screen here.
	/// </summary>
	public static bool ShowingAds
	{
		get { return false; }
	}

	// Methods ---

	/// <summary>
	/// False: no ad server sends the game configuration here.
	/// </summary>
	public bool DidReceivedGameConfiguration()
	{
		return false;
	}

	public void ShowStartupAd()
	{
		Debug.Log("GALDEVEXFuseboxx.ShowStartupAd()");
	}

	public void ShowMinigameAd()
	{
		Debug.Log("GALDEVEXFuseboxx.ShowMinigameAd()");
	}

	// Messages ---

	private void Awake()
	{
		s_instance = this;
	}

	private void OnDestroy()
	{
		if (s_instance == this)
		{
			s_instance = null;
		}
	}
}
