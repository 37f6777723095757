using UnityEngine;
using System.Collections;

public class HintTarget : MonoBehaviour 
{
	public GameObject m_EffectTarget;
	public ParticleEmitter[] m_Rings;
	
	public void Start()
	{
		// Keeps the target's animation from auto-playing until an effect arrives.
		animation.Stop();
	}
	
	public void StartHint()
	{
		animation.Play();
		foreach(ParticleEmitter p in m_Rings)
		{
			p.emit = true;
		}
	}
	
	public void Die(bool immediately = false)			// make TargetEffect clean itself up
	{
		if(immediately)
		{
			Destroy(gameObject);							// And then we die.  I put these here a bit randomly
		}
		else
		{
			StartCoroutine(_DieGracefully());
		}
	}
	
	private IEnumerator _DieGracefully()
	{
		// Default wrap mode lets a looping animation end, so the isPlaying wait below can finish.
		animation.wrapMode = WrapMode.Default;
		
		foreach(ParticleEmitter p in m_Rings)
		{
			p.emit = false;
		}
		while(animation.isPlaying)
		{
			yield return null;
		}
		
		int ringcount = m_Rings.Length;
		// Waits until every ring has no live particles; with no rings the object is destroyed
		// right away.
		while(ringcount > 0)
		{
			ringcount = 0;
			foreach(ParticleEmitter p in m_Rings)
			{
				ringcount += p.particleCount;
			}
			yield return null;
		}
		
		Destroy(gameObject);											// And then we die.  I put these here a bit randomly
	}
}
