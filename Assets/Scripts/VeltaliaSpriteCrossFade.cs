/*
 * Cross-fades the material alphas of two objects in a loop: after a randomised wait the first
 * fades out while the second fades in, and after another wait they swap back. Start halves both
 * fade limits before the loop begins, so the default limits of 1 and 0 give alphas between 0.5 and
 * 0. Each fade is driven by Time.time and lasts until its fraction t reaches 1. The loop repeats
 * only while m_running is true when checked, so with the default false only the initial alphas are
 * set.
 */
using UnityEngine;
using System.Collections;

public class VeltaliaSpriteCrossFade : MonoBehaviour {

	public GameObject m_fromObject;
	public GameObject m_toObject;
		
	public float m_maxFade = 1.0f;
	public float m_minFade = 0.0f;
	public float m_fadeInTime = 0.25f;
	public float m_fadeOutTime = 0.25f;
	public float m_minRange = 0.0f;
	public float m_maxRange = 0.0f;

	public float m_delay = 1.0f;
	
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
		Color oldColor = m_fromObject.renderer.material.color;
		m_fromObject.renderer.material.color = new Color(oldColor.r, oldColor.g, oldColor.b, m_maxFade);
		
		oldColor = m_toObject.renderer.material.color;
		m_toObject.renderer.material.color = new Color(oldColor.r, oldColor.g, oldColor.b, m_minFade);

		while ( m_running )
		{
			// Each wait is m_delay plus a random amount between m_minRange and m_maxRange; with
			// both at 0 it is exactly m_delay.
			yield return new WaitForSeconds( m_delay + Random.Range(m_minRange, m_maxRange) );

			yield return StartCoroutine(_Show());
			
			yield return new WaitForSeconds( m_delay + Random.Range(m_minRange, m_maxRange));
			
			yield return StartCoroutine(_Hide());
		}
	}
	
	IEnumerator _Show()
	{
		float startTime = Time.time;
		float t = 0.0f;
		// t is clamped to 1 so the final frame lands exactly on the limit. A fade time of zero
		// gives an infinite or undefined t, which is clamped to 1, so the fade finishes in one frame.
		while( t < 1.0f )
		{
			t = (Time.time - startTime) / m_fadeInTime;
			
			if( !(t <= 1.0f) )
			{
				t = 1.0f;
			}
			
			Color oldColor = m_fromObject.renderer.material.color;
			// The from-object's alpha falls from max to min as t goes from 0 to 1: with halved
			// limits of 0.5 and 0, t = 0.4 gives 0.3 here and 0.2 on the to-object.
			m_fromObject.renderer.material.color = new Color(oldColor.r, oldColor.g, oldColor.b, (m_maxFade-m_minFade) - t*(m_maxFade-m_minFade) + m_minFade);

			oldColor = m_toObject.renderer.material.color;
			m_toObject.renderer.material.color = new Color(oldColor.r, oldColor.g, oldColor.b, m_minFade + t*(m_maxFade-m_minFade));
			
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
			
			Color oldColor = m_fromObject.renderer.material.color;
			// _Hide mirrors _Show, timed by m_fadeOutTime, with the from-object now rising and the
			// to-object falling.
			m_fromObject.renderer.material.color = new Color(oldColor.r, oldColor.g, oldColor.b, m_minFade + t*(m_maxFade-m_minFade));
			
			oldColor = m_toObject.renderer.material.color;
			m_toObject.renderer.material.color = new Color(oldColor.r, oldColor.g, oldColor.b, (m_maxFade-m_minFade) - t*(m_maxFade-m_minFade) + m_minFade);

			yield return 0;
		}
	}
}
