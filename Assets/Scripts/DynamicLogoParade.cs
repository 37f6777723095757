/*
 * Shows each static logo texture on m_renderer while replaying m_animation, then loads m_nextScene
 * through Node.LoadNode. A press can shorten the wait for each logo.
 */
using UnityEngine;
using System.Collections;

public class DynamicLogoParade : MonoBehaviour
{
    [SerializeField]
    private Texture2D[] m_staticLogos;

    [SerializeField]
    private Animation m_animation;

    [SerializeField]
    private Renderer m_renderer;

    [SerializeField]
    private float m_minDisplayTime = 1.0f;

    [SerializeField]
    private string m_nextScene;

    void Start ()
    {    
        StartCoroutine(AcquireImagesAndGo());
    }

    private IEnumerator AcquireImagesAndGo()
    {
        Debug.Log("Doing non-dynamic logo parade on mobile.");

        for (int i = 0; i < m_staticLogos.Length; ++i)
        {
            m_renderer.material.mainTexture = m_staticLogos[i];

            Debug.Log("Playing animation for logo " + i);
            m_animation.Play();
            // The wait lasts the clip length unless skipped, and Rewind then returns the animation
            // to its start for the next texture.
            yield return StartCoroutine(SkippableWaitForSeconds(m_animation.clip.length));
            m_animation.Rewind();
        }
        Debug.Log("Going to next scene.");

        GoToNextScene();
    }

    private bool m_bSkip = false;
    void OnInputDown()
    {
        m_bSkip = true;
    }

    private void GoToNextScene()
    {
        m_animation.Rewind();
        Node.LoadNode(m_nextScene);
    }

    IEnumerator SkippableWaitForSeconds(float waitTime)
    {
        float startTime = Time.time;
        while (true)
        {
            // A press takes effect only after m_minDisplayTime: with a 3 s clip and a 1 s minimum,
            // a tap at 0.4 s moves on just after 1 s. Clearing the flag here limits each press to
            // one logo.
            if (Time.time - startTime > waitTime || (m_bSkip && Time.time - startTime > m_minDisplayTime))
            {
                m_bSkip = false;
                break;
            }
            yield return 1;
        }
        yield break;
    }
}
