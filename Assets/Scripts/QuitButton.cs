/*
 * Awake registers a localized Exit button on the configured menu; pressing it pushes the
 * "main/confirmQuit" state instead of quitting directly.
 */
using UnityEngine;

public class QuitButton : MonoBehaviour
{
	[Localizable]
	public const string kExitKey = "Exit";

	[SerializeField]
	protected SystemGUIMenuSignup m_menu;

	protected void Button()
	{
		if (GUILayout.Button(LocalText.Get(kExitKey)))
		{
			SystemGUI.PushState("main/confirmQuit");
		}
	}

	protected void Awake()
	{
		m_menu.menu.AddButton(Button, m_menu.drawOrder);
	}
}
