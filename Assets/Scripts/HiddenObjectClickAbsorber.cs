/*
 * Holds tuning for click heat and blocking, plus a miss sound, a particle emitter and a cursor
 * sprite. The code here plays the miss sound and a particle burst at a click position, and shows
 * the cursor again on disable while blocking.
 */
using UnityEngine;

[AddComponentMenu("Activity/Hidden Object Scene/Click Absorber")]
public class HiddenObjectClickAbsorber : MonoBehaviour
{
    public float        m_heatPerClick = 0.5f;
    public float        m_heatLossRate = 0.3f;
    public float        m_blockHeat = 1.0f;
    public float        m_blockLength = 4.0f;
    public AudioClip    m_clip;
    public ParticleEmitter emitter;
    public Sprite clickypantsCursor;

    protected float     m_currentHeat;
    protected float     m_startedBlocking = float.MinValue;
    protected bool      m_blocking;

    public void OnInputDown(Vector2 position)
    {
    }

    protected void MissEffect(Vector2 position)
    {
        if (m_clip != null)
        {
            AudioManager.PlaySFX(m_clip, true, false);
        }

        Vector3 pos = position;
        pos.z = -1000;
        emitter.transform.position = pos;
        emitter.Emit();
    }

    protected void OnDisable()
    {
        // Keeps the cursor from staying hidden if the component is disabled while blocking.
        if (m_blocking)
        {
            CursorController.Visible = true;
        }
    }
}
