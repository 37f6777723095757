using UnityEngine;

public class StateChangeButtonWithFlags : StateChangeButton
{
	[SerializeField]
	protected bool m_showOnDesktop;

    [SerializeField]
    protected bool m_showOnIOS;

    [SerializeField]
    protected bool m_showOnAndroid;
    
    [SerializeField]
    protected bool m_LORVOZAOnly;

    /// <summary>
    /// Only the Android flag is checked here; with m_LORVOZAOnly set, the button appears only when
    /// LORVOZALib is enabled.
    /// </summary>
    protected override void Awake()
    {
        if (m_showOnAndroid)
        {
            if (!m_LORVOZAOnly || LORVOZALibSettings.EnableLORVOZALib)
            {
                m_menu.menu.AddButton(Button, m_menu.drawOrder);
            }
        }
    }
}
