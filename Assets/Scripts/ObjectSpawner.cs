/*
 * Keeps at most one spawned object in step with a MetaState. Each state change tears down the
 * object made for the previous state and instantiates the prefab listed for the new state.
 * m_stateInfo is indexed directly by Controller.State, so SyncToMetaState must line it up with the
 * controller's states before changes arrive. The controller is found from the transform on first
 * use and then cached.
 */
using UnityEngine;

/// <summary>
/// ObjectSpawner observes an associated MetaState and instantiates game objects based on its current 
/// state.
/// </summary>
public class ObjectSpawner : MonoBehaviour, IMetaStateControlled
{
    //
    // Private/Protected Variables
    // ---------------------------------------------------------------------------------------------
    
    protected GameObject m_currentGO;
    /// <summary>
    /// Found lazily by the Controller getter; at runtime it is reused until it tests false.
    /// </summary>
    protected MetaState  m_controller;
    
    //
    // Initialization
    // ---------------------------------------------------------------------------------------------

    public ObjectSpawnerInfo[] m_stateInfo = new ObjectSpawnerInfo[0];
    
    //
    // MetaState Controllers Implementation
    // ---------------------------------------------------------------------------------------------

    public MetaState Controller
    { 
        // In the editor outside play mode the lookup runs on every access, so a re-parented object
        // always reports its current MetaState. At runtime it runs only while the cached reference
        // tests false.
        get {  
            if ((Application.isEditor && !Application.isPlaying) ||
                !m_controller)
                m_controller = MetaState.FindController(transform); 
            return m_controller; 
        }
        set { m_controller = value; }
    }

    public virtual void OnMetaStateChange()
    {
        if (Controller == null)
        {
            Debug.LogWarning(name + " cannot handle callback without MetaState component");
            return;
        }

        // Rejects states at or past the end of the array. For example, with 3 entries state 3 is
        // refused, so CurrentStateInfo never indexes past the end.
        if(Controller.State >= m_stateInfo.Length)
        {
            Debug.LogWarning(name + " lacks info for state " + Controller.State + ", is it synced?");
            return;
        }

        // destroy the previous object
        if (m_currentGO != null)
        {
            // An object carrying a TutorialDestroyer handles its own teardown through that
            // component instead of being destroyed at once.
            if (m_currentGO.GetComponent<TutorialDestroyer>() !=  null)
            {
                m_currentGO.GetComponent<TutorialDestroyer>().DestoryTutorial();
            }
            else
            {
                Destroy(m_currentGO);
            }
        }        
        
        // instantiate the new one
        ObjectSpawnerInfo osi = CurrentStateInfo();
        // A null prefab leaves nothing spawned for this state, and the old object is still torn
        // down above.
        if(osi.ObjectToSpawn != null)
        {
            m_currentGO = (GameObject)Instantiate(osi.ObjectToSpawn);
            if (m_currentGO.GetComponent<PromptableLauncher>() != null)
            {
                m_currentGO.GetComponent<PromptableLauncher>().Prompt();
            }
        }
    }
        
    /// <summary>
    /// Passes the array by ref, so the controller can replace it with one sized and ordered to its
    /// states.
    /// </summary>
    public void SyncToMetaState()
    {
        if (Controller != null)
            Controller.StandardSync<ObjectSpawnerInfo>(this, ref m_stateInfo);
    }

    public ObjectSpawnerInfo CurrentStateInfo() { return m_stateInfo[Controller.State]; }
}
