/*
 * Fades every object in m_renderers in and out together, with both limits halved and the fade
 * fraction t driven by Time.time. All objects start at the halved minimum alpha. Then, while
 * m_running holds, each fade-in and each fade-out comes after a random wait between m_minDelay and
 * m_maxDelay seconds.
 */
using UnityEngine;
using System.Collections;

public class VeltaliaSpriteRandomFadeMulti : MonoBehaviour
{
	public GameObject[] m_renderers;

	public float m_maxFade = 1.0f;
	public float m_minFade = 0.0f;
	public float m_fadeInTime = 0.25f;
	public float m_fadeOutTime = 0.25f;
	public float m_minDelay = 1.0f;
	public float m_maxDelay = 2.0f;

	public bool m_running = false;

	// Use this for initialization
	void Start() 
	{
		m_minFade = m_minFade/2.0f;
		m_maxFade = m_maxFade/2.0f;

		StartCoroutine(_Run());
	}

	// Update is called once per frame
	void Update () {
	}

	IEnumerator _Run()
	{
		foreach( GameObject go in m_renderers )
		{
			Color oldColor = go.renderer.material.color;
			go.renderer.material.color = new Color(oldColor.r, oldColor.g, oldColor.b, m_minFade);
		}
		
		while ( m_running )
		{
			// The wait is drawn again each time, so the defaults hold the alpha for 1 to 2 seconds
			// at each end.
			yield return new WaitForSeconds(Random.Range(m_minDelay, m_maxDelay));
			
			yield return StartCoroutine(_Show());

			yield return new WaitForSeconds(Random.Range(m_minDelay, m_maxDelay));
			
			yield return StartCoroutine(_Hide());
		}
	}

	IEnumerator _Show()
	{
		float startTime = Time.time;
		float t = 0.0f;
		while( t < 1.0f )
		{
			t = (Time.time - startTime) / m_fadeInTime;
			
			if( !(t <= 1.0f) )
			{
				t = 1.0f;
			}
			
			// Only the alpha is replaced, so every object shares the same alpha but keeps its own
			// RGB.
			foreach( GameObject go in m_renderers )
			{
				Color oldColor = go.renderer.material.color;
				go.renderer.material.color = new Color(oldColor.r, oldColor.g, oldColor.b, m_minFade + t*(m_maxFade-m_minFade));
			}
			
			yield return 0;
		}
	}
	
	IEnumerator _Hide()
	{
		float startTime = Time.time;
		float t = 0.0f;
		while( t < 1.0f )
		{
			t = (Time.time - startTime) / m_fadeOutTime;
			
			if( !(t <= 1.0f) )
			{
				t = 1.0f;
			}
			

			foreach( GameObject go in m_renderers )
			{
				Color oldColor = go.renderer.material.color;
				go.renderer.material.color = new Color(oldColor.r, oldColor.g, oldColor.b, (m_maxFade-m_minFade) - t*(m_maxFade-m_minFade) + m_minFade);
			}
			
			yield return 0;
		}
	}
}
