/*
 * Closes the map whenever OnInputUp is called on this object, which requires a Collider.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class MapCloseButton : MonoBehaviour
{
    //=========================================================================

    public void OnInputUp(Vector2 position)
    {
        Map.Open = false;
    }
}
