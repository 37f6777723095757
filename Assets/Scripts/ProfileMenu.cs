/*
 * In the "profiles" mode, lists saved profiles, each with a select button and a delete button.
 * Selecting makes that profile current, resets and shows the cursor, and pops the state. Delete
 * hands the profile to the delete window and pushes that window's state. New Profile appears while
 * there is room, and Cancel appears only when a current profile exists.
 */
using UnityEngine;

public class ProfileMenu : SystemGUIModule
{
	[Localizable]
	public const string kChooseProfileInstructionsKey = "Choose a Profile";

	[Localizable]
	public const string kNewProfileKey = "New Profile";

	[Localizable]
	public const string kCancelKey = "Cancel";
	
	[SerializeField]
	protected float m_profilesWidth;
	
	[SerializeField]
	protected int m_maxProfiles;
	
	public override string[] ActiveModes
	{
		get
		{
			return new string[] { "profiles" };
		}
	}
	
	public override void DrawGUI()
	{
		SystemGUI.StartFlexibleCenteredBox(m_profilesWidth);

		GUILayout.Label(LocalText.Get(kChooseProfileInstructionsKey));
		
		var profiles = ProfileManager.Profiles;
		// Example: with 5 profiles and m_maxProfiles 3, only the first 3 are listed, and New
		// Profile stays hidden because 5 is not below 3.
		for (int i = 0; i < Mathf.Min(profiles.Length, m_maxProfiles); ++i)
		{
			GUILayout.BeginHorizontal();
			if (GUILayout.Button(profiles[i].Name))
			{
				ProfileManager.CurrentProfile = profiles[i];

				CursorController.ResetCursor();
				CursorController.Visible = true;

				SystemGUI.PopState();
			}

			if (GUILayout.Button(string.Empty, "DeleteButton"))
			{
				ProfileDeleteWindow.ProfileToDelete = profiles[i];
				
				SystemGUI.PushState("profiles/confirmDelete");
			}
			GUILayout.EndHorizontal();
		}

		if (ProfileManager.Profiles.Length < m_maxProfiles)
		{
			GUILayout.Space(50);
			if (GUILayout.Button(LocalText.Get(kNewProfileKey)))
			{
				SystemGUI.PushState("profiles/createNew");
			}
		}

		// Only allow them to exit back if the current profile is already one they've loggin into this session.
		if (ProfileManager.CurrentProfile != null && GUILayout.Button(LocalText.Get(kCancelKey)))
		{
			SystemGUI.PopState();
		}
		
		SystemGUI.EndFlexibleCenteredBox();
	}
}
