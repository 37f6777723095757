/*
 * Loads its assigned map page on OnInputUp. At Start it hides itself and disables its collider
 * when that page is unavailable.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class MapNavButton : MonoBehaviour
{
    [SerializeField]
    private MapPage m_pageToLoad;

    //=========================================================================

    public void OnInputUp(Vector2 position)
    {
        Map.ShowMapPage(m_pageToLoad);
    }

    private void Start()
    {
        bool accessible = m_pageToLoad.IsPageAvailable();
        this.renderer.enabled = this.collider.enabled = accessible;
    }
}
