/*
 * Adds a localized Terms of Use button to one menu through its SystemGUIMenuSignup. Clicking it
 * calls LORVOZALib.ShowTermsOfUse, with no connectivity check.
 */
using UnityEngine;

public class TermsOfUseButton : MonoBehaviour
{

    [Localizable]
    public const string kButtonKey = "Terms of Use";

	[SerializeField]
	protected SystemGUIMenuSignup m_menu;

	protected void Button()
	{
        if (GUILayout.Button(LocalText.Get(kButtonKey)))
		{
			LORVOZALib.ShowTermsOfUse();
		}
	}

	/// <summary>
	/// Registered only when LORVOZALib is enabled.
	/// </summary>
	protected void Awake()
    {
        if( LORVOZALibSettings.EnableLORVOZALib )
	    {
			m_menu.menu.AddButton(Button, m_menu.drawOrder);
		}
	}
}
