/*
 * Notice shown in the "corruptedProfile" mode, which SystemGUI forces while its
 * NotifyProfilesCorrupted flag is set. Ok clears that flag and rebuilds the mode stack to suit the
 * profiles that are left.
 */
using UnityEngine;

public class CorruptProfileWindow : SystemGUIModule
{
	[Localizable]
	public const string kCorruptProfileKey = "One or more profiles are corrupted. The corrupted profiles have been lost.";
	[Localizable]
	public const string kOkKey = "Ok";
	
	[SerializeField]
	protected float m_width;
	
	public override string[] ActiveModes
	{
		get {
			return new string[] { "corruptedProfile" };
		}
	}

	public override void DrawGUI()
	{
		SystemGUI.StartFlexibleCenteredBox (m_width);

		GUILayout.Label (LocalText.Get (kCorruptProfileKey));
		
		if (GUILayout.Button(LocalText.Get (kOkKey)))
		{
			// Cleared first so that SystemGUI.ProfileErrorCheck stops forcing the stack back to
			// this window.
			SystemGUI.NotifyProfilesCorrupted = false;
			
			// The last array entry ends on top of the stack. The user lands in the main menu, the
			// profile list, or profile creation when no profiles remain.
			if (ProfileManager.CurrentProfile != null)
			{
				SystemGUI.SetStateStack (new string[] { "main" });
			}
			else if (ProfileManager.Profiles.Length > 0)
			{
				SystemGUI.SetStateStack (new string[] { "main", "profiles" });
			}
			else
			{
				SystemGUI.SetStateStack (new string[] { "main", "profiles/createNew" });
			}
		}
		
		SystemGUI.EndFlexibleCenteredBox ();
	}
}
