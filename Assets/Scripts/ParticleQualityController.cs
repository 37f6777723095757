/*
 * Scales its particle emitter's emission range by DifficultyManager.s_quality, using rates
 * captured on the first SetQuality call.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleEmitter))]
public class ParticleQualityController : MonoBehaviour
{
    private bool m_haveDefaults;

    public float m_defaultMinEmitRate;
    public float m_defaultMaxEmitRate;

    private void Start()
    {
        SetQuality();
    }

    public void SetQuality()
    {
        // remember the authored emission rates the first time through
        if (!m_haveDefaults)
        {
            // The rates are captured once, whether the first call comes from Start or the
            // s_quality setter, and they replace any inspector values. Later calls scale the
            // authored rates without compounding, so 10 to 20 at quality 0.5 gives 5 to 10.
            m_defaultMinEmitRate = particleEmitter.minEmission;
            m_defaultMaxEmitRate = particleEmitter.maxEmission;
            m_haveDefaults = true;
        }

        particleEmitter.minEmission = DifficultyManager.s_quality * m_defaultMinEmitRate;
        particleEmitter.maxEmission = DifficultyManager.s_quality * m_defaultMaxEmitRate;
    }
}
