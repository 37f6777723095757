/*
 * Drifts the object in x and y around its starting local position: each leg picks a random target
 * within the ranges added to that origin, plus a random duration, and moves there with
 * Mathfx.Swing before picking the next. m_wispEnabled is only read between legs, and once it is
 * false the coroutine ends and isn't restarted.
 */
using UnityEngine;
using System.Collections;

public class WispEffect : MonoBehaviour {
	public float m_minTime;
	public Vector2 m_minRange = Vector2.zero;
	public Vector2 m_maxRange = Vector2.zero;
	public float m_maxTime = 1.0f;
	public bool m_wispEnabled;
	private Vector3 m_origin = Vector3.zero;
	
	private void Start() 
	{
		m_origin = transform.localPosition;
		StartCoroutine(_RunWispEffect());
	}
	
	private IEnumerator _RunWispEffect()
	{
		while (m_wispEnabled)
		{
			Vector3 start = transform.localPosition;
			// The target's z is always 0, not the origin's z.
			Vector3 target = new Vector3(Random.RandomRange(m_minRange.x, m_maxRange.x) + m_origin.x, Random.RandomRange(m_minRange.y, m_maxRange.y) + m_origin.y, 0.0f); 
			float runningTime = 0.0f;
			float targetTime = Random.RandomRange(m_minTime, m_maxTime);
			float progress = 0.0f; 
			// Clamp01 makes progress reach exactly 1, which ends the leg; e.g. a 0.5 s leg at
			// 0.016 s frames takes 32 frames.
			while (progress != 1.0)
			{
				runningTime += Time.deltaTime;
				progress = Mathf.Clamp01(runningTime / targetTime);
				transform.localPosition = Mathfx.Swing(start, target, 0.5f - (progress / 2), progress);
				yield return null;
			}
            yield return null;
		}
	}
	
}
