/*
 * Claims the configured GUI modes and holds a screen area and a waiting flag, but its DrawGUI
 * draws nothing.
 */
using UnityEngine;

public class NewsletterButton : SystemGUIModule
{
	[SerializeField]
	protected string[] m_activeModes;

	[SerializeField]
	protected ScriptableRect m_area;
	
	protected bool m_waitingForNewsletter;
	
	public override string[] ActiveModes
	{
		get
		{
			return m_activeModes;
		}
	}

	public override void DrawGUI()
	{
	}
}
