/*
 * If the external library is enabled, Awake registers a localized button on the configured menu
 * that opens the library's privacy policy.
 */
using UnityEngine;

public class PrivacyPolicyButton : MonoBehaviour
{
	[Localizable]
	public const string kButtonKey = "Privacy Policy";

	[SerializeField]
	protected SystemGUIMenuSignup m_menu;
	
	protected void Button()
	{
		if (GUILayout.Button(LocalText.Get(kButtonKey)))
		{
			LORVOZALib.ShowPrivacyPolicy();
		}
	}
	
	protected void Awake()
	{
		if (LORVOZALibSettings.EnableLORVOZALib)
			m_menu.menu.AddButton(Button, m_menu.drawOrder);
	}
}
