/*
 * Makes its object follow the pointer during a drag. OnInputDown starts the drag and stores the
 * grab offset. Each Update then reads HybridInput and places the object at the last input position
 * plus that offset, clamped to m_clampTo. Once HybridInput stops reporting a drag, it ends the
 * drag and sends OnDragEnded.
 */
using UnityEngine;

[AddComponentMenu("Input/Draggable")]
public class Draggable : MonoBehaviour {
    public Rect m_clampTo;
    public bool m_keepInitialOffset = true;
    public Vector2 m_touchScreenOffset;

    protected Vector2 m_dragOffset;
    protected bool m_dragging;
    protected Sprite m_sprite;

    public bool Dragging { get { return m_dragging; } }

    public void OnInputDown(Vector2 position) {
        m_dragging = true;
        // Keeping the offset stops the object jumping onto the pointer: an object at (10,5)
        // grabbed at (12,5) stores (-2,0).
        if (m_keepInitialOffset)
            m_dragOffset = new Vector2(transform.position.x, transform.position.y) - position;
        else m_dragOffset = Vector3.zero;
        HybridInput.TouchscreenOffset = m_touchScreenOffset;
    }

    protected void Reset() {
        m_clampTo = new Rect(Screenx.NormalWorld.x * .95f, Screenx.NormalWorld.y * .95f, Screenx.NormalWorld.width * .95f, Screenx.NormalWorld.height * .95f);
    }

    protected void Awake() {
        m_sprite = GetComponent<Sprite>();
    }

    protected void Update() {
        // The touchscreen offset applied on input down is reset to zero when the drag ends.
        if (m_dragging && !HybridInput.Dragging) {
            m_dragging = false;
            HybridInput.TouchscreenOffset = Vector2.zero;
            SendMessage("OnDragEnded", null, SendMessageOptions.DontRequireReceiver);
        }

        if (m_dragging) {
            Vector2 position = HybridInput.LastInputPosition + m_dragOffset;
            // Each axis is clamped into m_clampTo, so a point past xMax stops at xMax and one
            // below y stops at y.
            position.x = Mathf.Max(position.x, m_clampTo.x);
            position.x = Mathf.Min(position.x, m_clampTo.xMax);
            position.y = Mathf.Max(position.y, m_clampTo.y);
            position.y = Mathf.Min(position.y, m_clampTo.yMax);

            transform.position = new Vector3(position.x, position.y, transform.position.z);

            if (m_sprite) {
                m_sprite.AlignToScreen();
            }
        }
    }
}
