/*
 * Swaps the cursor on each state change by popping the current entry from CursorController and
 * pushing the state's soft cursor name. Changes are ignored in the logo and title scenes, and when
 * there is no controller or no entry for the state. SyncToMetaState aligns m_stateInfo with the
 * controller's states.
 */
using UnityEngine;

public class SoftCursorController : MonoBehaviour, IMetaStateControlled
{
    //
    // Protected Variables
    // ---------------------------------------------------------------------------------------------

    protected MetaState m_controller;
    
    //
    // Initialization
    // ---------------------------------------------------------------------------------------------

    public SoftCursorInfo[] m_stateInfo = new SoftCursorInfo[0];
    
    //
    // MetaState Controllers Implementation
    // ---------------------------------------------------------------------------------------------

    public MetaState Controller
    { 
        // Re-resolved on every access in edit mode. At runtime it is cached until the reference
        // tests false.
        get {  
            if ((Application.isEditor && !Application.isPlaying) ||
                !m_controller)
                m_controller = MetaState.FindController(transform); 
            return m_controller; 
        }
        set { m_controller = value; }
    }
    public void OnMetaStateChange()
    {
        if (Controller == null)
        {
            Debug.LogWarning(name + " cannot handle callback without MetaState component");
            return;
        }

        // Keeps the array lookup in CurrentStateInfo within range.
        if(Controller.State >= m_stateInfo.Length)
        {
            Debug.LogWarning(name + " lacks info for state " + Controller.State + ", is it synced?");
            return;
        }

        // In these scenes the state is never applied, so no pop or push takes place there.
        if (Application.loadedLevelName.Equals("logoParade") || 
            Application.loadedLevelName.Equals(SystemGUI.GetTitleSceneName()))
        {
            return;
        }

        SoftCursorInfo sci = CurrentStateInfo();

        // Every call that gets this far pops once and pushes once. A null name is still pushed, so
        // the stack depth stays the same.
        CursorController.PopCursor();
        if(sci.CursorName != null)
        {
            CursorController.PushSoftCursor(sci.CursorName);
        }
        else
        {
            CursorController.PushSoftCursor(null);
        }
    }
        
    public void SyncToMetaState()
    {
        if (Controller != null)
            Controller.StandardSync<SoftCursorInfo>(this, ref m_stateInfo);
    }

    public SoftCursorInfo CurrentStateInfo() { return m_stateInfo[Controller.State]; }
}
