/// <summary>
/// Adds a "Strategy Guide" button to the extras menu that starts a coroutine. The coroutine closes
/// the current extras prefab, makes the game GUI visible and interactive, and opens the guide. It
/// then waits a frame at a time until the guide closes, hides the game GUI again and pushes the
/// "extras" state to return to the menu.
/// </summary>
public class ExtrasStrategyGuideButton : UnityEngine.MonoBehaviour
{
    [Localizable]
    public const string kStrategyGuideButtonKey = "Strategy Guide";

    [UnityEngine.SerializeField]
    protected ExtrasSignup m_extras;

    protected void Button()
    {
        if(UnityEngine.GUILayout.Button(LocalText.Get(kStrategyGuideButtonKey)))
        {
            StartCoroutine(_ShowStrategyGuide());
        }
    }

    protected void Awake()
    {
        m_extras.menu.AddButton(Button, m_extras.drawOrder);
    }

    private System.Collections.IEnumerator _ShowStrategyGuide()
    {
        if (StrategyGuide.Open)
        {
            // Clicking while the guide is already open starts nothing.
            yield break;
        }

        
        ExtrasController.Instance.DestroyPrefab();
        HybridInput.DiscardNextInputUp = true;
        GameGUIManager.Visible = true;
        GameGUIManager.Interactive = true;
        StrategyGuide.Open = true;
        
        SystemGUI.SetStateStack();

        // Polls once per frame, so the return to the menu happens on the first frame after the
        // guide closes.
        while (StrategyGuide.Open)
        {
            yield return 1;
        }

        GameGUIManager.Visible = false;
        GameGUIManager.Interactive = false;
        SystemGUI.PushState("extras");
    }
}
