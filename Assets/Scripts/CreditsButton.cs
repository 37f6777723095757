using UnityEngine;

/// Adds a credits button to the system menu.
public class CreditsButton : MonoBehaviour
{
	[Localizable]
	public const string kCreditsButtonKey = "Credits";

	/// Instance menu reference.
	[SerializeField]
	protected SystemGUIMenuSignup m_menu;
	
    [SerializeField]
    protected string m_creditsScene;
	
	/// Called by the menu to draw buttons.
	protected void Button()
	{
        // Pressing the button closes the menu before loading the credits scene.
        if(GUILayout.Button(LocalText.Get(kCreditsButtonKey)))
        {
            SystemGUI.PopState();
            SceneLoader.LoadSceneThroughBlack(m_creditsScene);
        }
	}
	
	/// Registers the button with the menu.
	protected void Awake()
	{
		// Registration happens in Awake, so m_menu must already be assigned in the inspector.
		m_menu.menu.AddButton(new SystemGUIMenu.MenuButtonDrawFunction(Button), m_menu.drawOrder);
	}
}
