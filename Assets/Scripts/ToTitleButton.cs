/*
 * Adds an Exit to Title button to one menu. Clicking it pops the current GUI state, calls
 * SystemGUI.OnExitToTitle, then loads the scene named by SystemGUI.GetTitleSceneName through
 * SceneLoader.LoadSceneThroughBlack.
 */
using UnityEngine;

public class ToTitleButton : MonoBehaviour
{
    [Localizable]
    public const string kExitToTitleKey = "Exit to Title";

	[SerializeField]
	protected SystemGUIMenuSignup m_menu;

	protected void Button()
	{
        if (GUILayout.Button(LocalText.Get(kExitToTitleKey)))
		{
            SystemGUI.PopState();
            SystemGUI.OnExitToTitle();
            SceneLoader.LoadSceneThroughBlack(SystemGUI.GetTitleSceneName());
		}
	}

	protected void Awake()
	{
		m_menu.menu.AddButton(Button, m_menu.drawOrder);
	}
}
