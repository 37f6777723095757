using UnityEngine;

public class PurchaseButton : SystemGUIModule
{
	[SerializeField]
	protected string[] m_activeModes;
	
	protected bool m_waitingForNewsletter;

	[SerializeField]
	protected Rect m_area = new Rect(0, 0, 400, 360);

	[SerializeField]
	protected Rect m_area2 = new Rect(0, 0, 400, 360);

	public override string[] ActiveModes
	{
		get
		{
			return m_activeModes;
		}
	}

	/// <summary>
	/// Draws nothing once the full version is unlocked; otherwise one of two unlock buttons is
	/// drawn, chosen by whether the GALDEVEXFuseboxx instance exists.
	/// </summary>
	public override void DrawGUI()
	{
		if (GALDEVEXPaywall.IsFullVersionUnlocked())
		{
			return;
		}

		if (!GALDEVEXFuseboxx.Instance)
		{
			if (GUI.Button(m_area, string.Empty, "UnlockNowButton"))
			{
				// Load the paywall scene.
				SystemGUI.PopState();
				SceneLoader.LoadSceneThroughWhite(GALDEVEXPaywall.SceneName);
			}
		}
		else
		{
			if (GUI.Button(m_area2, string.Empty, "UnlockNowButton2"))
			{
				// Load the paywall scene.
				SystemGUI.PopState();
				SceneLoader.LoadSceneThroughWhite(GALDEVEXPaywall.SceneName);
			}
		}
	}
}
