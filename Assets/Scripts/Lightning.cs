/*
 * Flashes the renderer at random intervals with a thunder sound and fades it out. Awake starts a
 * DelayedFlash chain, and each link waits a random delay. It flashes if m_autoFlash is set and no
 * flash happened within m_minDelay, then waits m_fadeTime and starts the next link. Flash can also
 * be called directly, and an id counter lets a new flash cancel the previous fade.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu ("Effects/Lightning")]
public class Lightning : MonoBehaviour
{
    public float m_minDelay = 2.0f;
    public float m_maxDelay = 8.0f;
    public float m_fadeTime = .5f;

    public bool m_autoFlash = true;

    public AudioClip[] m_thunderSFX;

    protected Sprite m_sprite;
    protected int m_currentID;
    protected float m_lastFlashTime;

    public void Flash()
    {
        m_lastFlashTime = Time.time;

        AudioManager.PlaySFX(m_thunderSFX, true);

        Color color = renderer.material.color;
        color.a = 0.5f;
        renderer.material.color = color;
        renderer.enabled = true;
        StartCoroutine(FadeOut(GetNewCoroutineID()));
    }

    protected void Awake()
    {
        m_sprite = GetComponent<Sprite>();
        StartCoroutine(DelayedFlash(Random.Range(m_minDelay, m_maxDelay)));
        renderer.enabled = false;
    }

    protected IEnumerator DelayedFlash(float seconds)
    {
        yield return new WaitForSeconds(seconds);

        if (m_autoFlash && Time.time - m_lastFlashTime > m_minDelay)
        {
            Flash();
        }

        yield return new WaitForSeconds(m_fadeTime);
        StartCoroutine(DelayedFlash(Random.Range(m_minDelay, m_maxDelay)));
    }

    protected IEnumerator FadeOut(int id)
    {
        for (float t = 0.0f; t < m_fadeTime; t += Time.deltaTime)
        {
            Color color = renderer.material.color;
            // Alpha starts at 0.5 and reaches 0 halfway through m_fadeTime, and the renderer is
            // hidden at the end. A newer flash bumps m_currentID, so this loop then exits without
            // hiding the renderer.
            color.a = 0.5f - t / m_fadeTime;
            renderer.material.color = color;
            yield return 1;

            if (m_currentID != id)
            {
                yield break;
            }
        }

        renderer.enabled = false;
    }

    protected int GetNewCoroutineID()
    {
        return ++m_currentID;
    }
}
