/*
 * Spawns a tutorial object for each MetaState state and, when needed, moves the camera view into
 * the zoomup that the state names. On each change the previous object is torn down first. If
 * tutorials are enabled, the state's prefab is instantiated and prompted, and a zoomup watcher
 * coroutine is started. If tutorials are disabled, the state's alternate action queue runs once
 * ProfileLock clears, and the skipped step is logged and reported. m_watchZoomup is shared between
 * OnMetaStateChange and _ZoomupWatch: it both stops a second watcher from starting and ends the
 * running one when cleared.
 */
using UnityEngine;
using System.Collections;

public class TutorialSpawner : MonoBehaviour,
                               IMetaStateControlled
{
    //
    // Private/Protected Variables
    // ---------------------------------------------------------------------------------------------
    
    protected bool       m_watchZoomup;
    /// <summary>
    /// The instance made for the previous state. It is torn down on the next change, whether or not
    /// tutorials are enabled.
    /// </summary>
    protected GameObject m_currentGO;
    protected MetaState  m_controller;
    
    //
    // Initialization
    // ---------------------------------------------------------------------------------------------

    public TutorialSpawnerInfo[] m_stateInfo = new TutorialSpawnerInfo[0];
    
    //
    // MetaState Controllers Implementation
    // ---------------------------------------------------------------------------------------------

    public MetaState Controller
    { 
        // Re-resolved on each access in edit mode and cached at runtime.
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

        // Keeps CurrentStateInfo, which _ZoomupWatch also calls each frame, within the array.
        if(Controller.State >= m_stateInfo.Length)
        {
            Debug.LogWarning(name + " lacks info for state " + Controller.State + ", is it synced?");
            return;
        }

        // destroy the previous object
        if (m_currentGO != null)
        {
            // A TutorialDestroyer decides how the old tutorial leaves, which may be through its
            // window's hide.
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
        if(DifficultyManager.s_tutorialsEnabled)
        {
            TutorialSpawnerInfo osi = CurrentStateInfo();
            if(osi.ObjectToSpawn != null)
            {
                m_currentGO = (GameObject)Instantiate(osi.ObjectToSpawn);
                
                if (m_currentGO.GetComponent<PromptableLauncher>() != null)
                {
                    m_currentGO.GetComponent<PromptableLauncher>().Prompt();
                }

                // The watcher is started only when the wanted zoomup is not already current.
                // Inside the watcher, a second start exits at once.
                if (osi.TutorialZoomup != null && Zoomup.Current != osi.TutorialZoomup)
                {
                    StartCoroutine(_ZoomupWatch());
                }
                else if (osi.TutorialZoomup == null)
                {
                    // With no zoomup wanted, a running watcher is left to close the zoomup itself.
                    // Clearing the flag then makes that watcher exit at its next loop check.
                    if (!m_watchZoomup && Zoomup.Current != null)
                    {
                        Zoomup.Current.Close();
                    }
                    m_watchZoomup = false;
                }
            }
        }
        else
        {
            TutorialSpawnerInfo osi = CurrentStateInfo();
            if (osi.AltAQ != null)
            { 
                // The queue starts only after ProfileLock releases, so skipped steps still run
                // their actions.
                StartCoroutine(_WaitForProfileLock(osi.AltAQ));
            }
            if (osi.ObjectToSpawn != null)
            {
                Debug.Log("### Skip Tutorial (" + osi.ObjectToSpawn.name + ") ###");
                Veltalia.HogAnalytics.skipTutorialStep(osi.ObjectToSpawn.name);
            }
        }
        
    }
    
    /// <summary>
    /// Polls ProfileLock every frame and starts the queue on the first frame it reads unlocked.
    /// </summary>
    public System.Collections.IEnumerator _WaitForProfileLock(ActionQueue aq)
    {
        while (ProfileLock.Locked)
        {
            yield return null;
        }
        aq.StartActionQueue();
    }

    public void SyncToMetaState()
    {
        if (Controller != null)
            Controller.StandardSync<TutorialSpawnerInfo>(this, ref m_stateInfo);
    }

    public TutorialSpawnerInfo CurrentStateInfo() { return m_stateInfo[Controller.State]; }

    //
    // Private/Protected Methods
    // ---------------------------------------------------------------------------------------------

    private System.Collections.IEnumerator _ZoomupWatch()
    {
        if (m_watchZoomup)
        {
            Debug.Log("Watchin Zoom! Already Started");
            yield break;
        }

        Debug.Log("Start Watchin Zoom!");
        m_watchZoomup = true;

        TutorialSpawnerInfo osi = CurrentStateInfo();

        while (m_watchZoomup)
        {
            osi = CurrentStateInfo();
            // if there is a zoomup we are supposed to be in...
            if(osi.TutorialZoomup != null && Zoomup.Current != osi.TutorialZoomup && !osi.TutorialZoomup.Transitioning)
            {
                // if we are in a different zoomup wait for it to close then open our
                while(Zoomup.Current != null && Zoomup.Current.Transitioning)
                {
                    yield return null;
                }
                osi.TutorialZoomup.Open();
                while(Zoomup.Current != null && Zoomup.Current.Transitioning)
                {
                    yield return null;
                }
            }
            // if there is no zoomup we want to be in... and we are in a zoomup
            else if(osi.TutorialZoomup == null && Zoomup.Current != null)
            {
                // wait for the current to close
                while(Zoomup.Current != null && Zoomup.Current.Transitioning)
                {
                    yield return null;
                }
                Zoomup.Current.Close();
                while(Zoomup.Current != null && Zoomup.Current.Transitioning)
                {
                    yield return null;
                }

                m_watchZoomup = false;
            }

            yield return null;
        }

        Debug.Log("Stop Watchin Zoom!");
    }
}
