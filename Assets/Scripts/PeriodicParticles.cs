/*
 * Plays m_sfx through AudioManager and emits a particle burst at random intervals between
 * m_minDelay and m_maxDelay seconds, but only in MetaState states whose LinkedBool is true. When a
 * burst falls due while blocked by SkippableLockout or the state's flag, it checks again every
 * m_missedDelay seconds and fires once allowed, then starts a new random wait.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Effects/Periodic Particles")]
public class PeriodicParticles : MonoBehaviour, IMetaStateControlled
{
	public float m_minDelay = 2f;
	public float m_maxDelay = 8f;
	public float m_missedDelay = 1f;
    public AudioClip[] m_sfx;
	
	[HideInInspector] public LinkedBool[] m_info;
	protected ParticleEmitter m_emitter;
	
	protected MetaState m_controller;
	public MetaState Controller
	{
		get
		{
			if (Application.isEditor && !Application.isPlaying || !m_controller)
			    m_controller = MetaState.FindController(this.transform);
			return m_controller;
		}
		set
		{
			m_controller = value;
		}
	}

	public void SyncToMetaState()
	{
		if (Controller != null)
		{
			Controller.StandardSync(this, ref m_info, delegate(LinkedBool lb) {
				// Entries added by the sync start enabled.
				lb.val = true;
			} );
		}
	}

	public void OnMetaStateChange ()
	{
	}
	
	// Use this for initialization
	protected IEnumerator Start () {
		m_emitter = GetComponent<ParticleEmitter>();
		while (true)
		{
			yield return new WaitForSeconds(Random.Range(m_minDelay,m_maxDelay));
			// With no controller only the lockout can block; the && stops m_info from being
			// indexed in that case.
			while (SkippableLockout.Active || (bool)Controller && !m_info[Controller.State].val)
				yield return new WaitForSeconds(m_missedDelay);
    		AudioManager.PlaySFX(m_sfx);
			m_emitter.Emit();
		}	
	}
}
