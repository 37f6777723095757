/*
 * Claims the configured GUI modes and holds a screen area and a localized teaser key, but its
 * DrawGUI draws nothing.
 */
using UnityEngine;

public class RatingTeaserButton : SystemGUIModule
{
	[Localizable]
	public const string kRatingButtonKey = "Like Veltalia White Room?";

	[SerializeField]
	protected string[] m_activeModes;

	[SerializeField]
	protected ScriptableRect m_area;
	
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
