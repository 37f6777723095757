/*
 * Moves the object every frame to the mouse position converted through Camera.main at zero depth,
 * plus m_offset.
 */
using UnityEngine;
using System.Timers;

public class FollowMousePos : MonoBehaviour
{
    void Update()
    {
        UpdatePosition();
    }

    public void UpdatePosition()
    {
        this.transform.position = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0.0f)) + m_offset;
    }

    public Vector3 m_offset;
    public Vector3 m_touchscreenOffset;
}
