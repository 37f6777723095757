/*
 * Pins this object to one of nine points of the current NodeCamera's view, re-applied in Start and
 * every Update. Each call maps the chosen TextAnchor to a viewport point, converts it to world
 * space, and keeps the object's own z.
 */
using UnityEngine;

public class GUIAnchor : MonoBehaviour
{
    public TextAnchor m_anchor = TextAnchor.MiddleCenter;
    /// <summary>
    /// Scratch vector reused across calls. It holds viewport coordinates before the conversion and
    /// the world position after it.
    /// </summary>
    private Vector3 m_anchorPosition = Vector3.zero;

    //=========================================================================

    void Start()
    {
        ApplyAnchor();
    }

    void Update()
    {
        ApplyAnchor();
    }

    void ApplyAnchor()
    {
        // With no current camera, nothing moves and the object keeps its last position.
        if (NodeCamera.Current != null)
        {
            switch (m_anchor)
            {
                case TextAnchor.LowerCenter:
                    m_anchorPosition.y = 0;
                    m_anchorPosition.x = .5f;
                    break;
                case TextAnchor.LowerLeft:
                    m_anchorPosition.y = 0;
                    m_anchorPosition.x = 0;
                    break;
                case TextAnchor.LowerRight:
                    m_anchorPosition.y = 0;
                    m_anchorPosition.x = 1;
                    break;
                case TextAnchor.MiddleCenter:
                    m_anchorPosition.y = .5f;
                    m_anchorPosition.x = .5f;
                    break;
                case TextAnchor.MiddleLeft:
                    m_anchorPosition.y = .5f;
                    m_anchorPosition.x = 0f;
                    break;
                case TextAnchor.MiddleRight:
                    m_anchorPosition.y = .5f;
                    m_anchorPosition.x = 1f;
                    break;
                case TextAnchor.UpperCenter:
                    m_anchorPosition.y = 1f;
                    m_anchorPosition.x = .5f;
                    break;
                case TextAnchor.UpperLeft:
                    m_anchorPosition.y = 1f;
                    m_anchorPosition.x = 0f;
                    break;
                case TextAnchor.UpperRight:
                    m_anchorPosition.y = 1f;
                    m_anchorPosition.x = 1f;
                    break;
            }

            // For example, LowerRight gives viewport (1, 0), the bottom-right corner. The z fed in
            // is whatever the previous call left: 0 the first time and the object's z afterwards.
            // ViewportToWorldPoint reads that z as a distance from the camera.
            m_anchorPosition = NodeCamera.Current.ViewportToWorldPoint(m_anchorPosition);
            // Restoring the object's own z means only x and y follow the anchor.
            m_anchorPosition.z = transform.position.z;

            transform.position = m_anchorPosition;
        }
    }
}
