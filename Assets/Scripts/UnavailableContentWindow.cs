/*
 * Shows a notice in the "unavailableContent" GUI mode saying the profile has gone past the content
 * in this build, with a single OK button.
 */
using UnityEngine;

public class UnavailableContentWindow : SystemGUIModule
{
    #region Vars
    [Localizable]
    public const string kUnavailableContentKey =
            "This profile has progressed beyond the content available in this version of the game.";
    [Localizable]
    public const string kOkKey = "Ok";

    [SerializeField]
    protected float m_width;
    #endregion

    #region Properties
    public override string[] ActiveModes
    {
        get { return new string[] { "unavailableContent" }; }
    }
    #endregion

    #region Mono

    public override void DrawGUI()
    {
        SystemGUI.StartFlexibleCenteredBox(m_width);
        GUILayout.Label(LocalText.Get(kUnavailableContentKey));

        if (GUILayout.Button(LocalText.Get(kOkKey)))
        {
            // OK clears NotifyProfilesCorrupted and replaces the whole state stack with just
            // "main", so no earlier state is returned to.
            SystemGUI.NotifyProfilesCorrupted = false;
            SystemGUI.SetStateStack(new string[] { "main" });
        }

        SystemGUI.EndFlexibleCenteredBox();
    }
    #endregion

}
