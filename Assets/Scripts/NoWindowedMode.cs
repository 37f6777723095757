/*
 * In the "NoWindowedMode" GUI mode, shows a centered, localized notice that the current resolution
 * is too small for windowed mode; pressing Ok pops this state off the GUI state stack.
 */
using UnityEngine;

public class NoWindowedMode : SystemGUIModule
{
	[Localizable]
	public const string kNoWindowedModeKey = "Your current resolution does not meet the minimum requirements for windowed mode.";

	[Localizable]
	public const string kOkKey = "Ok";

	[SerializeField]
	protected float m_width;

	public override string[] ActiveModes
	{
		get
		{
			return new string[] { "NoWindowedMode" };
		}
	}

	public override void DrawGUI()
	{
		SystemGUI.StartFlexibleCenteredBox(m_width);

		GUILayout.Label(LocalText.Get(kNoWindowedModeKey));

		if (GUILayout.Button(LocalText.Get(kOkKey)))
		{
			SystemGUI.PopState();
		}

		SystemGUI.EndFlexibleCenteredBox();
	}
}
