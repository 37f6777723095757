/*
 * Base for GUI panels. Showing is true when SystemGUI's current mode equals any name in
 * ActiveModes, so an empty array never shows. Subclasses draw in DrawGUI and may override
 * HandleEscape.
 */
using UnityEngine;

public abstract class SystemGUIModule : MonoBehaviour
{
    public bool Showing
    {
        get
        {
            string currentModeName = SystemGUI.GetCurrentMode();
            for (int i = 0; i < ActiveModes.Length; ++i)
            {
                if (currentModeName == ActiveModes[i])
                {
                    return true;
                }
            }

            return false;
        }
    }
    public abstract string[] ActiveModes { get; }
    
    public abstract void DrawGUI();
    public virtual void HandleEscape() { }
}
