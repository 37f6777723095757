// Stand-in for the publisher SDK's ad service (GALDEVEXFuseboxx): a component whose live instance is
// Instance. There is no ad server here: ad requests are printed and no ad is shown. The game
// configuration counts as received only when the service's message OnGameConfigurationReceived
// reaches the component (sent by a test, as the native side would).
using UnityEngine;

public class GALDEVEXFuseboxx : MonoBehaviour
{
	// Data ---

	private static GALDEVEXFuseboxx s_instance;

	private bool m_receivedGameConfiguration = false;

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

	public bool DidReceivedGameConfiguration()
	{
		return m_receivedGameConfiguration;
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

	/// <summary>
	/// The ad service's answer with the game configuration.
	/// </summary>
	private void OnGameConfigurationReceived(string message)
	{
		Debug.Log("GALDEVEXFuseboxx.OnGameConfigurationReceived(" + message + ")");
		m_receivedGameConfiguration = true;
	}
}
