/*
 * Quit confirmation drawn while the displayed mode is "main/confirmQuit". Yes calls
 * Application.Quit and No pops back to the previous mode on the SystemGUI stack.
 */
using UnityEngine;

public class ConfirmQuitWindow : SystemGUIModule
{
	[Localizable]
	public const string kDeleteQueryKey = "Are you sure you want to quit?";
	[Localizable]
	public const string kQuitConfirmKey = "Yes, quit";	
	[Localizable]
	public const string kQuitCancelKey = "No, don't quit";
	
	[SerializeField]
	protected float m_width;
	
	public override string[] ActiveModes
	{
		get {
			return new string[] { "main/confirmQuit" };
		}
	}
	
	public override void DrawGUI()
	{
		SystemGUI.StartFlexibleCenteredBox (m_width);

		GUILayout.Label (LocalText.Get (kDeleteQueryKey));
		
		if (GUILayout.Button(LocalText.Get (kQuitConfirmKey)))
		{
			// Application.Quit is ignored when running in the Unity editor.
			Application.Quit ();
		}
		
		if (GUILayout.Button(LocalText.Get (kQuitCancelKey)))
		{
			SystemGUI.PopState ();
		}
		
		SystemGUI.EndFlexibleCenteredBox ();
	}
}
