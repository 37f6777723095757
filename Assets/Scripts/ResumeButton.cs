/*
 * Awake registers a localized Resume Game button on the configured menu; pressing it pops the
 * current GUI state.
 */
using UnityEngine;

public class ResumeButton : MonoBehaviour
{
	[Localizable]
	public const string kResumeKey = "Resume Game";
	
	[SerializeField]
	protected SystemGUIMenuSignup m_menu;

	protected void Button()
	{
		if (GUILayout.Button(LocalText.Get(kResumeKey)))
		{
			SystemGUI.PopState();
		}
	}
	
	protected void Awake()
	{
		m_menu.menu.AddButton(Button, m_menu.drawOrder);
	}
}
