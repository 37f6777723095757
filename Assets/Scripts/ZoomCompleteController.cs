/*
 * Waits until the object's animation stops or SpawnedObjectSkip is called, then turns off its
 * particle emitter, waits for the remaining particles to die out, and destroys the game object.
 */
using UnityEngine;
using System.Collections;

public class ZoomCompleteController : MonoBehaviour {
	
	private bool m_running;
	private bool m_skip;
	public ParticleEmitter m_emitter;
	
	private void Start() 
	{
		if (!m_running)
		{
        	m_running = true;
			StartCoroutine(_SelfDestruct());
		}

	}
	
	private IEnumerator _SelfDestruct()
	{
		// isPlaying is first checked 0.1 s after Start.
		yield return new WaitForSeconds(0.1f);
		while(animation.isPlaying && !m_skip)
			yield return null;
		
		StartCoroutine(_ParticleLife(m_emitter));
	}
	
	public void SpawnedObjectSkip()
	{
		m_skip = true;
	}
	
	
	public IEnumerator _ParticleLife(ParticleEmitter pe)
	{
		pe.emit = false;
		// The null check lets the object still be destroyed if the emitter is destroyed first.
		while(pe != null && pe.particleCount > 0)
		{
			yield return null;
		}
		
		DestroyObject(this.gameObject);
	}
	
}
