/*
 * Variant of SystemGUIMenu that draws its registered buttons, in draw order, inside a centered
 * flexible box as wide as m_area, instead of at m_area's position.
 */
using UnityEngine;

public class SystemGUIFlexBoxMenu : SystemGUIMenu
{
    public override void DrawGUI()
    {
        SystemGUI.StartFlexibleCenteredBox(m_area.width);

        foreach (MenuButtonInfo info in m_buttons)
        {
            info.drawFunction();
        }

        SystemGUI.EndFlexibleCenteredBox();
    }
}
