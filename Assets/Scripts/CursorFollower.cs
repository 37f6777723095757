/*
 * Moves this object each frame to the last input position plus an offset, keeping its own depth.
 * The x offset is flipped when HybridInput reports a mirrored touchscreen offset.
 */
using UnityEngine;

[AddComponentMenu("Utilities/Cursor Follower")]
public class CursorFollower : MonoBehaviour
{
	public Vector2 m_offset;
	
	void Update()
	{
		UpdatePosition();
	}

    public void UpdatePosition ()
	{
	    transform.position = new Vector3(
			HybridInput.LastInputPosition.x + (HybridInput.MirrorTouchscreenOffset ? -m_offset.x : m_offset.x),
			HybridInput.LastInputPosition.y + m_offset.y,
			transform.position.z);
	}

    public void SetSpriteUV(SpriteUV suv)
    {
        Sprite s = GetComponent<Sprite>();
        if (s != null)
            s.SetSpriteUV(suv);
    }
}
