/*
 * One slot of the lighthouse puzzle. Its shape type is kept in a StateInt, and its sprite is
 * looked up from the puzzle by that type. A move animates the sprite on an outward arc toward
 * another slot, then snaps it back to its own position showing the new sprite, so only the type
 * actually travels.
 */
using UnityEngine;
using System.Collections;

public class LighthousePuzzleShape : MonoBehaviour
{
    public LighthousePuzzle m_puzzle;
	public StateInt m_shapeType;
	public LighthousePuzzleShapeType m_defaultShapeType;
    public LighthousePuzzleShapeType m_victoryShapeType;

    Vector3 m_originalPosition;

	public int shapeType
	{
        get { return m_shapeType.Value; }
        set { m_shapeType.Value = value; }
	}
	
	void Start () {
        m_originalPosition = transform.localPosition;

		// A stored 0 is treated as unset and replaced by the default type.
		if (m_shapeType.Value == 0)
			m_shapeType.Value = (int)m_defaultShapeType;
		
        GetComponent<Sprite>().SetSpriteUV(m_puzzle.GetSpriteUVForShapeType(m_shapeType.Value));
	}

    public bool IsComplete()
    {
        return m_shapeType.Value == (int)m_victoryShapeType;
    }

	public void MoveTo(LighthousePuzzleShape destShape, LighthousePuzzleRotator rotator)
	{
		StartCoroutine(_MoveTo(destShape, rotator));
	}
	
	//want to prevent input as long as we're moving
	private IEnumerator _MoveTo(LighthousePuzzleShape destShape, LighthousePuzzleRotator rotator)
	{
        SkippableLockout.Add();

        // The puzzle tracks moving shapes and checks for completion in ShapeDoneMoving once none
        // are left moving.
        m_puzzle.ShapeMoving(this);

	    Vector3 startPos = transform.localPosition;
	    Vector3 destPos = destShape.transform.localPosition;

        float startTime = Time.time;
        float duration = 1.0f;

        float t = 0;
        while (t < 1.0f)
		{
            t = (Time.time - startTime) / duration;
            if (t > 1.0f) t = 1.0f;
            transform.localPosition = Vector3.Lerp(startPos, destPos, t);

            Vector3 diff = transform.localPosition - rotator.transform.localPosition;
            diff.Normalize();

            // Pushes the shape outward from the rotator by up to 40 units. The push is 0 at the
            // start and end and peaks at t = 0.5, where the sine is 1.
            transform.localPosition = transform.localPosition + (diff * Mathf.Sin(t * Mathf.PI) * 40.0f);
		    yield return null;
		}

        //snap back to our original position and show the new shape
        transform.localPosition = m_originalPosition;
        GetComponent<Sprite>().SetSpriteUV(m_puzzle.GetSpriteUVForShapeType(m_shapeType.Value));

        m_puzzle.ShapeDoneMoving(this);

        SkippableLockout.Subtract();
	}


    //reset our shape
    public void Reset()
    {
        m_shapeType.Value = (int)m_defaultShapeType;
        GetComponent<Sprite>().SetSpriteUV(m_puzzle.GetSpriteUVForShapeType(m_shapeType.Value));
    }


}
