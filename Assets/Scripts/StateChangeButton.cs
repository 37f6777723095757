/*
 * Adds one localized button to a menu. Clicking it pushes the configured GUI state, or pops the
 * current one when no state is set.
 */
using UnityEngine;

public class StateChangeButton : MonoBehaviour
{
    [SerializeField]
    protected TaggedText m_buttonLabel;

    [SerializeField]
    protected SystemGUIMenuSignup m_menu;
    
    [SerializeField]
    protected string m_statePushed = string.Empty;

    protected void Button()
    {
        if (GUILayout.Button(LocalText.Get(m_buttonLabel.text)))
        {
            // With an empty m_statePushed the button acts as a back button.
            if (m_statePushed != string.Empty)
            {
                SystemGUI.PushState(m_statePushed);
            }
            else
            {
                SystemGUI.PopState();
            }
        }
    }

    /// <summary>
    /// Virtual so that a subclass can decide whether to register at all.
    /// </summary>
    protected virtual void Awake()
    {
        m_menu.menu.AddButton(Button, m_menu.drawOrder);
    }
}
