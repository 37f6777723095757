/*
 * Lets a particle effect emit for m_emitTime seconds, switches emission off once, and destroys the
 * whole object after m_lifeTime seconds.
 */
using UnityEngine;

[AddComponentMenu ("Effects/Detail Found")]
public class DetailFoundEffect : MonoBehaviour
{
    public float m_emitTime;
    public float m_lifeTime;

    protected float m_timeAlive;
    protected bool m_emitting = true;

    protected void Update()
    {
        m_timeAlive += Time.deltaTime;

        if (m_timeAlive > m_emitTime && m_emitting)
        {
            m_emitting = false;
            GetComponent<ParticleEmitter>().emit = false;
        }

        if (m_timeAlive > m_lifeTime)
        {
            Destroy(gameObject);
        }
    }
}
