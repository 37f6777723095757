/*
 * Asks the user to confirm deleting the profile in the static ProfileToDelete, which the caller
 * sets before pushing "profiles/confirmDelete". The profile name is drawn in red. Confirming
 * deletes the profile and pops the state; declining only pops it.
 */
using UnityEngine;

public class ProfileDeleteWindow : SystemGUIModule
{
	[Localizable]
	public const string kDeleteQueryKey = "Are you sure you want to delete this profile?";
	
	[Localizable]
	public const string kDeleteConfirmKey = "Yes, delete";

	[Localizable]
	public const string kDeleteCancelKey = "No, don't delete";
	
	[SerializeField]
	protected float m_width;

	public static UserProfile ProfileToDelete
	{
		get;
		set;
	}
	
	public override string[] ActiveModes
	{
		get
		{
			return new string[] { "profiles/confirmDelete" };
		}
	}
	
	public override void DrawGUI()
	{
		// With no profile set there is nothing to confirm, so the dialog closes itself at once.
		if (ProfileToDelete == null)
		{
			SystemGUI.PopState();
			return;
		}
		
		SystemGUI.StartFlexibleCenteredBox(m_width);
		
		GUILayout.Label(LocalText.Get(kDeleteQueryKey));
		Color oldColor = GUI.color;
		GUI.color = Color.red;
		GUILayout.Label(ProfileToDelete.Name);
		GUI.color = oldColor;
		
		if (GUILayout.Button(LocalText.Get(kDeleteConfirmKey)))
		{
			ProfileToDelete.Delete();
			
			SystemGUI.PopState();
		}
		if (GUILayout.Button(LocalText.Get(kDeleteCancelKey)))
		{
			SystemGUI.PopState();
		}
		
		SystemGUI.EndFlexibleCenteredBox();
	}
}
