using UnityEngine;
using System.Collections;

public class HintEffect : MonoBehaviour 
{
	private GameObject m_target;
	private float m_timeToTarget = 1.0f;
	
	private void Start () 
	{
	
	}

	/// <summary>
	/// Each call starts a new move coroutine; the old one stops because its loop ends once m_target
	/// changes.
	/// </summary>
	public void SetTarget(GameObject target, float timeToTarget)
	{
		HintTarget prevTarget = null;
		if(m_target != null)
		{
			prevTarget = m_target.GetComponent<HintTarget>();
		}
		
		// Unparent before moving, because effects are attached to their target when they arrive.
		transform.parent = null;							// code from ScribbleStickController (detach from parent if we were glued)
		if(prevTarget != null)
		{
			prevTarget.Die(false);							// make the target Die gracefully
		}
		
		m_timeToTarget = timeToTarget;
		m_target = target;
		StartCoroutine(_MoveToTarget());
	}
	
	public void Die(bool immediately = false)
	{
		HintTarget hintTarget = null;
		if(m_target != null)
		{
			hintTarget = m_target.GetComponent<HintTarget>();
		}
		
		transform.parent = null;							// code from ScribbleStickController (detach from parent if we were glued)
		if(hintTarget != null)
		{
			hintTarget.Die(immediately);					// make the target Die gracefully
		}
		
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
		// Stops new particles but lets the existing ones finish before the object is destroyed.
		particleSystem.enableEmission = false;
		while(particleSystem.particleCount > 0)							// wait until all particles have expired
		{
			yield return null;
		}
		
		Destroy(gameObject);											// And then we die.  I put these here a bit randomly
	}
	
	IEnumerator _MoveToTarget()
	{
		if(m_target == null)
		{
			Die();
			yield break;
		}
			
		GameObject prevTarget = m_target;
		float runningTime = 0.0f;
		Vector3 initialPostion = transform.position;
		Vector3 targetPosition = m_target.transform.position;
		HintTarget hintTarget = m_target.GetComponent<HintTarget>();
		if(hintTarget != null)
		{
			targetPosition = hintTarget.m_EffectTarget.transform.position;
		}
		
		float progress = 0.0f;
		Zoomup zoomupState = Zoomup.Current;
		// The loop keeps the effect parented at its target until SetTarget replaces the target.
		while(prevTarget == m_target)
		{
			if(zoomupState != null) // zoomup was open
			{
				// If the zoomup that was open at the start closes or changes, the target is gone,
				// so the effect is removed at once.
				if(zoomupState != Zoomup.Current)
				{
					Die(true);
					yield break;
				}
			}
			
			if(progress != 1.0f)
			{
				runningTime += Time.deltaTime;
				progress = Mathf.Clamp01(runningTime / m_timeToTarget);
				// Movement is eased with a swing term that shrinks to 0 as progress reaches 1.
				transform.position = Mathfx.Swing(initialPostion, targetPosition, (0.5f - progress / 2.0f), progress);
				if(progress == 1.0f)
				{
					if(hintTarget != null)
					{
						transform.parent = hintTarget.m_EffectTarget.transform;
						transform.localPosition = Vector3.zero;
						hintTarget.StartHint();
					}
					else
					{
						transform.parent = m_target.transform;	// should be ok to do it once? (There's no continuous movement)
					}
				}
			}
			yield return null;
		}
	}
}
