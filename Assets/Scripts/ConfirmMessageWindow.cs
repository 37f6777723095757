/// <summary>
/// Shows a Yes/No dialog through the SystemGUI state stack. Show stores the message and callback on
/// the single instance registered in Awake and pushes "confirmMessage". While that state is active,
/// DrawGUI draws them, and either button pops the state, with Yes also invoking the stored
/// callback. Show only logs a warning when no instance has awoken.
/// </summary>
public class ConfirmMessageWindow : SystemGUIModule
{    
    [Localizable]
    public const string kQuitConfirmKey = "Yes";
    [Localizable]
    public const string kQuitCancelKey = "No";

    [UnityEngine.SerializeField]
    protected int m_priority = 0;
    [UnityEngine.SerializeField]
    protected float m_width;

    private static ConfirmMessageWindow m_instance;
    private string m_message;
    /// <summary>
    /// Held until the next Show replaces it; Yes invokes it with no null check, so callers must
    /// pass a callback.
    /// </summary>
    private ConfirmFunction m_confirmFunction;

    public override string[] ActiveModes
    {
        get
        {
            return new string[] { "confirmMessage" };
        }
    }

    public static void Show(string message, ConfirmFunction confirmFunction)
    {
        if (!m_instance)
        {
            UnityEngine.Debug.LogWarning("No instance of ConfirmMessageWindow!");
            return;
        }

        m_instance.m_message = message;
        m_instance.m_confirmFunction = confirmFunction;
        SystemGUI.PushState("confirmMessage");
    }

    public override void DrawGUI()
    {
        SystemGUI.StartFlexibleCenteredBox(m_width);
        UnityEngine.GUILayout.Label(this.m_message);
        
        UnityEngine.GUILayout.BeginHorizontal();
        // A negative space shifts the button row 15 pixels left inside the centered box.
        UnityEngine.GUILayout.Space(-15.0f);
        // The dialog pops before the callback runs, so a state the callback pushes stays on top.
        if (UnityEngine.GUILayout.Button(LocalText.Get(kQuitConfirmKey)))
        {
            SystemGUI.PopState();
            m_confirmFunction();
        }

        if (UnityEngine.GUILayout.Button(LocalText.Get(kQuitCancelKey)))
        {
            SystemGUI.PopState();
        }
        UnityEngine.GUILayout.EndHorizontal();
        SystemGUI.EndFlexibleCenteredBox();
    }
    
    void Awake()
    {
        m_instance = this;
    }

    public delegate void ConfirmFunction();
}
