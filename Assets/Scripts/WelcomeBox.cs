/*
 * Draws a welcome panel on the main menu showing the current profile name, with a button that
 * pushes the "profiles" state.
 */
using UnityEngine;

public class WelcomeBox : SystemGUIModule
{
    #region Vars

    [Localizable]
    public const string kWelcomeKey = "Welcome,";

    [Localizable]
    public const string kChangeProfileKey = "Not you?";

    [SerializeField]
    protected string m_welcomeWindowStyle;

    [SerializeField]
    protected ScriptableRect m_area;
    #endregion

    #region Properties

    public override string[] ActiveModes
    {
        get
        {
            // When multiple profiles are not allowed this returns an empty array, so Showing is
            // never true and the box stays hidden.
            if (ProfileSettings.AllowMultipleProfiles)
                return new string[] { "main"};
            else
                return new string[0];
        }
    }
    #endregion

    #region Mono

    public override void DrawGUI()
    {
        GUILayout.BeginArea(m_area, GUI.skin.GetStyle(m_welcomeWindowStyle));
        GUILayout.Label(LocalText.Get(kWelcomeKey));

        if (ProfileManager.CurrentProfile != null)
        {
            GUILayout.Label(ProfileManager.CurrentProfile.Name);
        }
        else
        {
            // Fallback shown when no profile is loaded yet; this literal is not passed through
            // LocalText.
            GUILayout.Label("Player");
        }

        if (GUILayout.Button(LocalText.Get(kChangeProfileKey)))
        {
            SystemGUI.PushState("profiles");
        }
        GUILayout.EndArea();
    }
    #endregion
}
