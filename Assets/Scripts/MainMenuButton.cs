/// <summary>
/// Adds a "Main Menu" button to the extras menu at its configured draw order. A click calls
/// SetStateStack and loads the title scene through black, and subclasses can override both steps.
/// </summary>
public class MainMenuButton : UnityEngine.MonoBehaviour
{
    [Localizable]
    public const string kMainMenuButtonKey = "Main Menu";

    [UnityEngine.SerializeField]
    protected ExtrasSignup m_extras;

    [UnityEngine.SerializeField]
    protected string m_titleScene;

    protected virtual void Button()
    {
        if(UnityEngine.GUILayout.Button(LocalText.Get(kMainMenuButtonKey)))
        {
            GoToMainMenu();
        }

    }

    protected void Awake()
    {
        m_extras.menu.AddButton(Button, m_extras.drawOrder);
    }

    protected virtual void GoToMainMenu()
    {
        SystemGUI.SetStateStack();
        SceneLoader.LoadSceneThroughBlack(m_titleScene);
    }
}
