/*
 * Draws a diamond of particles around the object's position. It plays m_sound and traces two
 * opposite sides at once. After a wait it traces the other two, and it destroys itself 20 seconds
 * after the second pair starts. Each side is laid by a DrawSegment coroutine that moves the shared
 * emitter along the line and emits as it goes.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu ("Effects/HO Hint")]
public class HOHintRing : MonoBehaviour
{
    public float m_sideLength;
    public float m_overlap;
    public float m_slashTime;
    public float m_interSlashTime;
    public float m_particleSpacing;

    public AudioClip m_sound;

    public float m_upperCornerAngle = 90.0f;

    protected ParticleEmitter m_emitter;

    protected IEnumerator Start()
    {
        AudioManager.PlaySFX(m_sound);

        m_emitter = GetComponent<ParticleEmitter>();

        Vector3 origin = transform.position;
        // These are the half-diagonals of a rhombus with side m_sideLength and top angle
        // m_upperCornerAngle. At 90 degrees both are about 0.707 times the side, giving a square
        // standing on its point.
        float x = Mathf.Sin(Mathf.Deg2Rad * m_upperCornerAngle / 2.0f) * m_sideLength;
        float y = Mathf.Cos(Mathf.Deg2Rad * m_upperCornerAngle / 2.0f) * m_sideLength;

        Vector3 topCorner = new Vector3(origin.x, origin.y + y, origin.z);
        Vector3 bottomCorner = new Vector3(origin.x, origin.y - y, origin.z);
        Vector3 leftCorner = new Vector3(origin.x - x, origin.y, origin.z);
        Vector3 rightCorner = new Vector3(origin.x + x, origin.y, origin.z);

        StartCoroutine(DrawSegment(topCorner, rightCorner));
        StartCoroutine(DrawSegment(leftCorner, bottomCorner));

        yield return new WaitForSeconds(m_slashTime + m_interSlashTime);

        StartCoroutine(DrawSegment(topCorner, leftCorner));
        StartCoroutine(DrawSegment(rightCorner, bottomCorner));

        Destroy(gameObject, 20.0f);
    }

    protected IEnumerator DrawSegment(Vector3 start, Vector3 end)
    {
        Vector3 startToEndNormalized = (end - start).normalized;
        start -= startToEndNormalized * m_overlap;
        end += startToEndNormalized * m_overlap;
        float startToEndMagnitude = (end - start).magnitude;

        float distance = 0.0f;

        for (float t = 0.0f; ; t += Time.deltaTime)
        {
            float weight = Mathf.InverseLerp(0.0f, m_slashTime, t);
            // One particle is emitted per m_particleSpacing of length reached so far. With a
            // length of 2, spacing 0.1 and weight 0.5, distances 0 to 0.9 give 10 particles. The
            // spacing must be above zero for this loop to end.
            while (distance < weight * startToEndMagnitude)
            {
                m_emitter.transform.position = start + startToEndNormalized * distance;
                m_emitter.Emit(1);
                distance += m_particleSpacing;
            }

            if (weight >= 1.0f)
            {
                break;
            }

            yield return 0;
        }
    }
}
