/// <summary>
/// Draws the "Paused" screen while SystemGUI is in "pause" mode, centering the localized label
/// inside the configured area with the configured window style. Its renderer starts hidden and each
/// frame follows FocusWatch.IsPaused. Any touch asks FocusWatch to resume, which takes effect on
/// FocusWatch's next Update.
/// </summary>
public class Pause : SystemGUIModule
{
    [Localizable]
    public const string kPauseKey = "Paused";

    [UnityEngine.SerializeField]
    protected string m_welcomeWindowStyle = null;

    [UnityEngine.SerializeField]
    protected ScriptableRect m_area;
    
    public override string[] ActiveModes
    {
        get
        {
            return new string[] { "pause" };
        }
    }

    public override void DrawGUI()
    {     
        // The label style comes from the SystemGUI skin, while the area style comes from the GUI
        // skin currently set.
        UnityEngine.GUISkin skin = SystemGUI.GetGUISkin();

        UnityEngine.GUILayout.BeginArea(m_area, UnityEngine.GUI.skin.GetStyle(m_welcomeWindowStyle));
        UnityEngine.GUILayout.BeginVertical();
        UnityEngine.GUILayout.FlexibleSpace();
        UnityEngine.GUILayout.BeginHorizontal();
        UnityEngine.GUILayout.FlexibleSpace();
        UnityEngine.GUILayout.Label(LocalText.Get(kPauseKey), skin.GetStyle("InGame_Text_32"));
        UnityEngine.GUILayout.FlexibleSpace();
        UnityEngine.GUILayout.EndHorizontal();
        UnityEngine.GUILayout.FlexibleSpace();
        UnityEngine.GUILayout.EndVertical();
        UnityEngine.GUILayout.EndArea();
    }

    private void Awake()
    {
        this.renderer.enabled = false;
    }

    private void Update()
    {
        this.renderer.enabled = FocusWatch.IsPaused();

        // Tap on the "Paused" screen unpauses the game.
        if (UnityEngine.Input.touches != null && UnityEngine.Input.touches.Length > 0)
        {
            FocusWatch.UnpauseGame();
        }
    }
}
