/*
 * Keeps a scene-wide instance that shows at most one extra at a time at a fixed position, and
 * opens the extras menu through SystemGUI after a set delay. CreatePrefab replaces whatever clone
 * is shown, and DestroyPrefab removes it.
 */
using System.Collections;
using UnityEngine;

public class ExtrasController : MonoBehaviour
{
    #region Inspector Fields
    [SerializeField] private float m_delayBeforeMenuAppears;
    [SerializeField] private Vector3 m_prefabPosition;
    #endregion

    #region Static Fields
    private static ExtrasController s_instance;
    #endregion

    #region Public Properties and Functions
    public static ExtrasController Instance
    {
        get { return s_instance; }
    }
    #endregion

    #region Private/Protected Fields
    private GameObject m_loadedExtra;
    #endregion

    #region Private/Protected Functions
    protected void Awake()
    {
        // Only the first instance to awake becomes Instance; later ones stay active but are not
        // registered.
        if (!s_instance)
        {
            s_instance = this;
        }
    }

    private IEnumerator Start()
    {
        // Start runs as a coroutine, so the menu opens m_delayBeforeMenuAppears seconds after the
        // object starts.
        yield return new WaitForSeconds(m_delayBeforeMenuAppears);
        SystemGUI.StartExtrasMenu();
    }

    public void CreatePrefab(GameObject prefabToCreate)
    {
        Debug.Log(prefabToCreate);
        // If the diaplayed Prefab is already being displayed.
        if (prefabToCreate == m_loadedExtra)
        {
            return;
        }

        // Prefab is null
        if (prefabToCreate == null)
        {
            Debug.LogWarning("prefabToCreate is null");
            return;
        }

        // Get rid of previous extra
        if (m_loadedExtra)
        {
            Destroy(m_loadedExtra);
        }

        // The clone gets no rotation and no parent, and the reference kept is the clone, which the
        // next call or DestroyPrefab destroys.
        m_loadedExtra = (GameObject)Instantiate(prefabToCreate, m_prefabPosition, Quaternion.identity); // Instantiate the new extra
    }

    public void DestroyPrefab()
    {
        if (m_loadedExtra != null)
        {
            Destroy(m_loadedExtra);
            m_loadedExtra = null;
        }
    }
    #endregion
}
