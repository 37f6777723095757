/*
 * Jitters the local position around m_animatedPosition, choosing a new random offset per axis each
 * time that axis's period in m_frequency elapses. The loop runs while m_running is true; OnDisable
 * clears it, and the loop then puts the object back at m_animatedPosition before ending.
 */
using UnityEngine;
using System.Collections;

public class ShakeEffect : MonoBehaviour {
	private bool m_running;
	public Vector3 m_animatedPosition = Vector3.zero;
	public Vector3 m_minRange = Vector3.zero;
	public Vector3 m_maxRange = Vector3.zero;
	public Vector3 m_frequency = Vector3.zero;
	
	protected void OnEnable() 
	{
        // Stops any loop still alive from before the disable, so only one coroutine runs when
        // re-enabled before the first loop has seen m_running go false.
        StopCoroutine("_ShakeTransform");
        if (!m_running)
		    StartCoroutine("_ShakeTransform");
	}
	
	protected void OnDisable() 
	{
		m_running = false;
	}	
	
	protected IEnumerator _ShakeTransform()
	{
		// Each axis has its own timer, so axes change offset at different rates.
		float runningTimeX = 0.0f;
		float runningTimeY = 0.0f;
		float runningTimeZ = 0.0f;
		m_running = true;
		float modX = 0;
		float modY = 0;
		float modZ = 0;
		while(m_running)
		{
			runningTimeX += Time.deltaTime;
			runningTimeY += Time.deltaTime;
			runningTimeZ += Time.deltaTime;
			// A period of zero or less never picks an offset, so that axis stays at rest; e.g. 0.1
			// picks a new x offset about ten times a second, at most once per frame.
			if((m_frequency.x > 0) && (runningTimeX >= m_frequency.x))
			{
				modX = Random.Range(m_minRange.x, m_maxRange.x);
				runningTimeX = 0.0f;
			}
			if((m_frequency.y > 0) && (runningTimeY >= m_frequency.y))
			{
				modY = Random.Range(m_minRange.y, m_maxRange.y);
				runningTimeY = 0.0f;
			}
			if((m_frequency.z > 0) && (runningTimeZ >= m_frequency.z))
			{
				modZ = Random.Range(m_minRange.z, m_maxRange.z);
				runningTimeZ = 0.0f;
			}
			
            // The offset holds between picks, so the object steps between positions rather than
            // gliding.
            transform.localPosition = new Vector3(m_animatedPosition.x + modX, m_animatedPosition.y + modY,m_animatedPosition.z + modZ);
			yield return null;
		}
		// Returns to the rest position once m_running goes false.
		transform.localPosition = new Vector3(m_animatedPosition.x, m_animatedPosition.y,m_animatedPosition.z);
		yield return null;
	}

}
