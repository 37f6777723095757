/*
 * Pulses the alpha of one object's material: Start halves both limits and sets the alpha to the
 * halved minimum. Then, while m_running is true, it fades in over m_fadeInTime and out over
 * m_fadeOutTime with no pause between. With the default limits of 1 and 0, the alpha moves between
 * 0 and 0.5.
 */
using UnityEngine;
using System.Collections;

public class VeltaliaSpriteRandomFade : MonoBehaviour {

	public float m_maxFade = 1.0f;
	public float m_minFade = 0.0f;
	public float m_fadeInTime = 0.25f;
	public float m_fadeOutTime = 0.25f;
	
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
		Color oldColor = gameObject.renderer.material.color;
		gameObject.renderer.material.color = new Color(oldColor.r, oldColor.g, oldColor.b, m_minFade);

		while ( m_running )
		{
			yield return StartCoroutine(_Show());
			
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
						
			Color oldColor = gameObject.renderer.material.color;
			// Alpha rises linearly with t: halfway through a 0.25 s fade-in, t is 0.5 and, with
			// limits of 0 and 0.5, the alpha is 0.25.
			gameObject.renderer.material.color = new Color(oldColor.r, oldColor.g, oldColor.b, m_minFade + t*(m_maxFade-m_minFade));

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
			
			Color oldColor = gameObject.renderer.material.color;
			gameObject.renderer.material.color = new Color(oldColor.r, oldColor.g, oldColor.b, (m_maxFade-m_minFade) - t*(m_maxFade-m_minFade) + m_minFade);

			yield return 0;
		}
	}
}
