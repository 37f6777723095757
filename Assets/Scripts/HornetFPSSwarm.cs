/*
 * Switches a swarm's collider and particle emission. Kill turns both off for good. Stun turns them
 * off for m_stunSeconds and restores them only if Kill has not run in the meantime.
 */
using UnityEngine;
using System.Collections;

public class HornetFPSSwarm : MonoBehaviour {
	
	public SphereCollider m_collider;
	public ParticleEmitter m_emitter;
	
	private bool m_dead;
	private bool m_stunned;
	public float m_stunSeconds = 30.0f;
	
	public void Kill()
	{
		m_collider.enabled = false;
		m_emitter.emit = false;
		
		m_dead = true;
	}
	
	public void Stun()
	{
		if (!m_stunned)
			StartCoroutine(_Stun());
	}
	
	public IEnumerator _Stun()
	{
		m_stunned = true;
		m_collider.enabled = false;
		m_emitter.emit = false;
		
		yield return new WaitForSeconds(m_stunSeconds);
		
		if (!m_dead)
		{
			m_collider.enabled = true;
			m_emitter.emit = true;
		}
		
		m_stunned = false;
	}
}
