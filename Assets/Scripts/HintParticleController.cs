/*
 * Runs one hint effect: emitters start in Start, and a coroutine waits out the lifetime or a
 * StopEarly call. It then stops emission, clears the tip's hint state, waits for the remaining
 * particles to die and destroys the object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HintParticleController : MonoBehaviour
{
    public InteractTip m_interactTip;
    public float m_lifetime = 3;
    public List<ParticleEmitter> m_emitters = new List<ParticleEmitter>();
    private float m_runningTime = 0;

    private bool m_stopEarly = false;

    private void Start()
    {
        foreach (ParticleEmitter _pe in m_emitters)
        {
            _pe.emit = true;
        }
        StartCoroutine(_ParticleLife());
    }

    public IEnumerator _ParticleLife()
    {
        if (m_interactTip != null)
        {
            m_interactTip.Hint(true);
        }
        // Time is summed from deltaTime, so a 3-second lifetime at 60 fps ends after about 180
        // frames.
        while (m_runningTime < m_lifetime && m_stopEarly == false)
        {
            m_runningTime += Time.deltaTime;
            yield return null;
        }

        foreach (ParticleEmitter _pe in m_emitters)
        {
            if (_pe != null)
            {
                _pe.emit = false;
            }
        }

        if (m_interactTip != null)
        {
            m_interactTip.Hint(false);
        }

        int _finishedParticles = 0;
        Debug.Log("Particles to KILL: " + m_emitters.Count);
        // The count is rebuilt each frame; destroyed emitters count as finished, and an empty list
        // lets the object be destroyed at once.
        while (_finishedParticles < m_emitters.Count)
        {
            _finishedParticles = 0;
            for (int _i = 0; _i < m_emitters.Count; _i++)
            {
                if (m_emitters[_i] != null && m_emitters[_i].particleCount == 0)
                {
                    _finishedParticles++;
                }
                else if (m_emitters[_i] == null)
                {
                    _finishedParticles++;
                }
            }
            yield return null;
        }
        
        Destroy(gameObject);
    }

    public void StopEarly()
    {
        m_stopEarly = true;
    }
}
