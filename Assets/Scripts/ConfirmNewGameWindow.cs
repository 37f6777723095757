/*
 * Confirmation window for the "confirmNewGame" mode. On Yes it replaces the current profile with a
 * fresh one of the same name, or creates an unnamed profile if none is selected. It then either
 * calls the static StartGame delegate or, if the new profile reports itself corrupted, calls
 * ProfileManager.EnsureProfilesValid. No and Escape both pop back to the previous mode.
 */
using UnityEngine;

public class ConfirmNewGameWindow : SystemGUIModule
{
	public delegate void StartGameAction();
	
	public static StartGameAction StartGame { get; set; }

	[Localizable]
	public const string kDeleteQueryKey = "Are you sure you want to start a new game?\nThe current story progress will be lost.";
	[Localizable]
	public const string kDeleteConfirmKey = "Yes";
	
	[Localizable]
	public const string kDeleteCancelKey = "No";
	
	[SerializeField]
	protected float m_width;
	
	public override string[] ActiveModes
	{
		get {
			return new string[] { "confirmNewGame" };
		}
	}
	
	public override void DrawGUI()
	{
		SystemGUI.StartFlexibleCenteredBox (m_width);

		GUILayout.Label (LocalText.Get (kDeleteQueryKey));
		
		if (GUILayout.Button(LocalText.Get (kDeleteConfirmKey)))
		{
			if (ProfileManager.CurrentProfile != null)
			{
				// The name is read before Delete so the replacement profile can reuse it.
				string currentProfileName = ProfileManager.CurrentProfile.Name;
              	ProfileManager.CurrentProfile.Delete();
				ProfileManager.CurrentProfile = ProfileManager.CreateProfile(currentProfileName);
			}
			else
			{
				// new profile or after pause
				ProfileManager.CurrentProfile = ProfileManager.CreateProfile(string.Empty);
			}

			// StartGame runs only for an uncorrupted profile.
			if (ProfileManager.CurrentProfile.Corrupted)
			{
				ProfileManager.EnsureProfilesValid ();
			}
			else
			{
				StartGame ();
			}
				
		}
		
		if (GUILayout.Button(LocalText.Get (kDeleteCancelKey)))
		{
			SystemGUI.PopState ();
		}
		
		SystemGUI.EndFlexibleCenteredBox ();
	}
	
	public override void HandleEscape ()
	{
		SystemGUI.PopState ();
	}
}
