/// <summary>
/// Shows a one-button message dialog through the SystemGUI state stack. Show stores the text and
/// the quit flag on the single registered instance and pushes the "acknowledgeMessage" state. While
/// that state is active, DrawGUI draws the text and a button that pops the state and, when quit was
/// requested, exits the application.
/// </summary>
public class AcknowledgeMessageWindow : SystemGUIModule
{
    [Localizable]
    public const string kOkKey = "OK";
    [Localizable]
    public const string kQuitKey = "Quit";

    [UnityEngine.SerializeField]
    private int m_priority = 0;
    [UnityEngine.SerializeField]
    private int m_width;

    private bool m_quit = false;
    /// <summary>
    /// Assigned in Awake, so Show only works once an instance has awoken; if several awaken, the
    /// last one receives every message.
    /// </summary>
    private static AcknowledgeMessageWindow m_instance;

    private string m_message;

    public override string[] ActiveModes
    {
        get
        {
            return new string[] { "acknowledgeMessage" };
        }
    }

    public static void Show(string message, bool quit = false)
    {
        if (!m_instance)
        {
            UnityEngine.Debug.LogWarning("No instance of AcknowledgeMessageWindow!");
            return;
        }

        m_instance.m_quit = quit;
        m_instance.m_message = message;
        SystemGUI.PushState("acknowledgeMessage");
    }

    public override void DrawGUI()
    {
        SystemGUI.StartFlexibleCenteredBox(m_width);
        UnityEngine.GUILayout.Label(this.m_message);
        // The button reads "Quit" or "OK" depending on the flag passed to the latest Show.
        if(UnityEngine.GUILayout.Button(LocalText.Get(m_quit ? kQuitKey : kOkKey)))
        {
            SystemGUI.PopState();
            if(m_quit)
            {
                UnityEngine.Application.Quit();
            }
        }
        SystemGUI.EndFlexibleCenteredBox();
    }

    private void Awake()
    {
        m_instance = this;
    }
}
