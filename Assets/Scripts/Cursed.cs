/*
 * Switches the scene between a clean look and a cursed look. It does this by choosing which of two
 * cameras draws the Clean and Cursed layers and by moving the two containers in depth. One
 * instance registers itself in Awake, and the static methods act on it. The first MetaState change
 * applies the look at once through SetCursed or SetClean. Later changes of the state's cursed flag
 * go through ToggleCurse, which spawns a mask prefab carrying a CursedTransition and plays its
 * animation.
 */
using UnityEngine;

public class Cursed : MonoBehaviour, IMetaStateControlled
{
    /// <summary>
    /// Set by the first Awake; a later instance only logs an error, and every static method uses
    /// this one.
    /// </summary>
    private static Cursed s_instance;
    public Camera m_NodeCamera;
    public Camera m_MaskCamera;
    public Transform m_CleanContainer;
    public Transform m_CursedContainer;
    public GameObject m_MaskPrefab;

    public CursedInfo[] m_stateInfo = new CursedInfo[0];

    /// <summary>
    /// Lets the static methods run Init before Start has been called.
    /// </summary>
    private bool m_hasInit;
    private bool m_setCurrentState;
    /// <summary>
    /// The cursed flag last applied, compared against the current state to detect a change.
    /// </summary>
    private bool m_currentCursed;

    private int m_cleanLayer;
    private int m_cursedLayer;

    protected MetaState m_controller;

    protected void Awake()
    {
        if (s_instance == null)
        {
            s_instance = this;
        }
        else
        {
            Debug.LogError("Cursed Singleton Already Exists");
        }
        // The mask camera stays off until a transition turns it on.
        s_instance.m_MaskCamera.gameObject.active = false;
    }

    protected void Start()
    {
        Init();
    }

    private void Init()
    {
        if (!m_hasInit)
        {
            // NodeCamera.Current replaces any camera set in the inspector.
            m_NodeCamera = NodeCamera.Current;

            m_cleanLayer = LayerMask.NameToLayer("Clean");
            m_cursedLayer = LayerMask.NameToLayer("Cursed");
            m_hasInit = true;
        }
    }

    public static void SetCursed()
    {
        s_instance.Init();

        // Masking with 31 keeps each shift inside the 32-bit culling mask; for example, a layer
        // index of -1 becomes bit 31.
        s_instance.m_NodeCamera.cullingMask |= (1 << (s_instance.m_cursedLayer&31));
        s_instance.m_MaskCamera.cullingMask |= (1 << (s_instance.m_cleanLayer & 31));

        // Afterwards the node camera draws Cursed but not Clean, and the mask camera draws Clean
        // but not Cursed; SetClean does the mirror image.
        s_instance.m_NodeCamera.cullingMask &= ~(1 << (s_instance.m_cleanLayer & 31));
        s_instance.m_MaskCamera.cullingMask &= ~(1 << (s_instance.m_cursedLayer & 31));

        // The cursed container moves to z -1 and the clean one back to 0.
        s_instance.m_CursedContainer.transform.position = new Vector3(0,0,-1);
        s_instance.m_CleanContainer.transform.position = new Vector3(0, 0, 0);
    }

    public static void SetClean()
    {
        s_instance.Init();


        s_instance.m_NodeCamera.cullingMask |= (1 << (s_instance.m_cleanLayer & 31));
        s_instance.m_MaskCamera.cullingMask |= (1 << (s_instance.m_cursedLayer & 31));

        s_instance.m_NodeCamera.cullingMask &= ~(1 << (s_instance.m_cursedLayer & 31));
        s_instance.m_MaskCamera.cullingMask &= ~(1 << (s_instance.m_cleanLayer & 31));

        s_instance.m_CursedContainer.transform.position = new Vector3(0, 0, 0);
        s_instance.m_CleanContainer.transform.position = new Vector3(0, 0, -1);
    }

    public static void ToggleCurse()
    {
        // The mask is parented to the singleton and given the same cameras and containers.
        GameObject newMask = Instantiate(s_instance.m_MaskPrefab) as GameObject;
        newMask.transform.parent = s_instance.transform;
        CursedTransition cursedTrans = newMask.GetComponent<CursedTransition>();
        s_instance.m_MaskCamera.gameObject.active = true;

        cursedTrans.m_CleanContainer = s_instance.m_CleanContainer;
        cursedTrans.m_CursedContainer = s_instance.m_CursedContainer;
        cursedTrans.m_MaskCamera = s_instance.m_MaskCamera;
        cursedTrans.m_NodeCamera = s_instance.m_NodeCamera;
        // Init is called directly because Start has not yet run on the new object, and SetCursed
        // and SetClean need the layer indices.
        cursedTrans.Init();

        // The mask takes the layer opposite to the state now in effect; for example, entering a
        // cursed state puts the mask on Clean.
        if (!s_instance.CurrentStateInfo().IsCursed)
        {
            cursedTrans.SetCursed();
        }
        else
        {
            cursedTrans.SetClean();
        }

        newMask.animation.Play();
    }

    #region IMetaStateControlled Members

    public MetaState Controller
    {
        get
        {
            // some operations are performed on a prefab with metastate component script
            if ((Application.isEditor && !Application.isPlaying) || m_controller == null)
                m_controller = MetaState.FindController(this.transform);

            return m_controller;
        }
        set
        {
            m_controller = value;
        }
    }

    public void OnMetaStateChange()
    {
        if (Controller == null)
        {
            Debug.LogWarning(name + " cannot handle callback without MetaState component");
            return;
        }

        if (Controller.State >= m_stateInfo.Length)
        {
            Debug.LogWarning(name + " lacks info for state " + Controller.State + ", is it synced?");
            return;
        }

        // The first state change applies the look at once; later changes of the cursed flag go
        // through the animated mask.
        if (!m_setCurrentState)
        {
            CursedInfo aci = CurrentStateInfo();
            if (aci.IsCursed)
            {
                SetCursed();
            }
            else
            {
                SetClean();
            }

            m_currentCursed = aci.IsCursed;
            m_setCurrentState = true;
        }
        else if (CurrentStateInfo().IsCursed != m_currentCursed)
        {
            m_currentCursed = CurrentStateInfo().IsCursed;
            ToggleCurse();
        }
    }

    public void SyncToMetaState()
    {
        if (Controller != null)
        {
            Controller.StandardSync<CursedInfo>(this, ref m_stateInfo);
        }
    }

    public CursedInfo CurrentStateInfo()
    {
        return m_stateInfo[Controller.State];
    }
    #endregion
}
