/*
 * Drives one mask object spawned by Cursed.ToggleCurse. It puts itself and its children on the
 * Clean or Cursed layer and moves the two containers in depth. On Toggle it completes the switch
 * and then destroys itself. Cursed assigns the cameras and containers and calls Init before
 * SetCursed or SetClean.
 */
using UnityEngine;

public class CursedTransition : MonoBehaviour
{
    public Camera m_NodeCamera;
    public Camera m_MaskCamera;
    private GameObject m_MaskPlane;
    public Transform m_CleanContainer;
    public Transform m_CursedContainer;

    int m_cleanLayer;
    int m_cursedLayer;

    // Use this for initialization
    void Start()
    {
        Init();
    }

    public void Init()
    {
        m_cleanLayer = LayerMask.NameToLayer("Clean");
        m_cursedLayer = LayerMask.NameToLayer("Cursed");

        m_MaskPlane = gameObject;
    }

    public void SetClean()
    {
        Debug.Log("Trans SetClean");
        m_MaskPlane.layer = m_cleanLayer;
        // GetComponentsInChildren returns this object as well as all its children.
        Transform[] ts = gameObject.GetComponentsInChildren<Transform>();
        foreach (Transform t in ts)
        {
            t.gameObject.layer = m_cleanLayer;
        }

        m_CursedContainer.transform.position = new Vector3(0, 0, 0);
        m_CleanContainer.transform.position = new Vector3(0, 0, -1);
    }

    public void SetCursed()
    {
        Debug.Log("Trans SetCursed");
        m_MaskPlane.layer = m_cursedLayer;
        Transform[] ts = gameObject.GetComponentsInChildren<Transform>();
        foreach (Transform t in ts)
        {
            t.gameObject.layer = m_cursedLayer;
        }

        m_CursedContainer.transform.position = new Vector3(0, 0, -1);
        m_CleanContainer.transform.position = new Vector3(0, 0, 0);
    }

    public void Toggle()
    {
        // The layer the mask currently has decides the direction of the switch.
        if (m_MaskPlane.layer == m_cleanLayer)
        {
            SetCursed();
        }
        else
        {
            SetClean();
        }
        // XORing both bits swaps the layers; for example, a camera that draws Clean but not Cursed
        // then draws Cursed but not Clean.
        m_NodeCamera.cullingMask = m_NodeCamera.cullingMask ^ (1 << m_cleanLayer);
        m_NodeCamera.cullingMask = m_NodeCamera.cullingMask ^ (1 << m_cursedLayer);
        m_MaskCamera.cullingMask = m_MaskCamera.cullingMask ^ (1 << m_cleanLayer);
        m_MaskCamera.cullingMask = m_MaskCamera.cullingMask ^ (1 << m_cursedLayer);

        // Turning off the mask camera and destroying the mask ends the transition.
        m_MaskCamera.gameObject.active = false;

        Destroy(gameObject);
    }
}
