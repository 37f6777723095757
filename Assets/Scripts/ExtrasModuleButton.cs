/// <summary>
/// Adds an extras-menu button, labelled from a tagged text, that opens a configured prefab through
/// ExtrasController. A click first destroys the current extras prefab. When the completion variable
/// converts to true as a bool, the prefab opens only if its Value is also true, and a locked
/// message shows otherwise. When it converts to false, the prefab always opens.
/// </summary>
public class ExtrasModuleButton : UnityEngine.MonoBehaviour
{
    [UnityEngine.SerializeField]
    private TaggedText m_buttonText;
    [UnityEngine.SerializeField]
    private ExtrasSignup m_extras;
    [UnityEngine.SerializeField]
    private UnityEngine.GameObject m_modulePrefab;
    [UnityEngine.SerializeField]
    private StateBool m_CECompletedVar;
    
    
    private void Awake()
    {
        m_extras.menu.AddButton(Button, m_extras.drawOrder);
    }
    
    private void Button()
    {
        if (UnityEngine.GUILayout.Button(LocalText.Get(m_buttonText.text)))
        {
            ExtrasController.Instance.DestroyPrefab();
            if ((bool)m_CECompletedVar)
            {
                if (m_CECompletedVar.Value)
                {
                    this.CreatePrefab();
                }
                else
                {
                    AcknowledgeMessageWindow.Show(LocalText.Get("You must complete the Bonus Chapter to unlock the movie gallery."));
                }
            }
            else
            {
                this.CreatePrefab();
            }
        }
    }
    
    
    private void CreatePrefab()
    {
        // Logs an error instead of opening anything when no ExtrasController instance exists.
        if (ExtrasController.Instance)
        {
            ExtrasController.Instance.CreatePrefab(m_modulePrefab);
        }
        else
        {
            UnityEngine.Debug.LogError("ExtrasModuleButton:CreatePrefab - ExtrasController.Instance null!");
        }
    }
}
