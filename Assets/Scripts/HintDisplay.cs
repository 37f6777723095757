using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HintDisplay : MonoBehaviour
{
	private static HintDisplay s_instance;
	
	private HintUsageMode m_hintCost = HintUsageMode.CONSUME;

	private Hintable m_hintable;
	private HintStep[] m_steps;
	
	public GameObject m_glintEffect;
	public GameObject m_hintEffect;
	public GameObject m_hintTarget;
	public Transform m_hintEffectSpawnPopsition;
	
	public float m_stepInterval = 4.0f;
	public float m_stepTransition = 1.0f;
	
	private bool m_glinting = false;
	private bool m_discharging = false;
	private float m_prevCharge;
	
	/// <summary>
	/// Glints are skipped while a zoomup is open or while another glint is playing. Only the first
	/// target is null-checked; a null in a later slot is not caught.
	/// </summary>
	public static void TryGlints(Transform[] targets)
	{
		if(Zoomup.Current == null)	// don't glint if zoomup is open (HACKY!)
		{
			if(!s_instance.m_glinting)		// only one instance of this at a time
			{
				if(targets != null && targets.Length > 0)
				{
					if(targets[0] != null)
					{
						s_instance.m_glinting = true;
						s_instance.PlayGlints(targets);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Ignores the zoomup and one-at-a-time guards, so glints can overlap an earlier batch.
	/// </summary>
	public static void ForceGlints(Transform[] targets)
	{
		Debug.LogWarning(":::::::::: Forced Glints!");
		s_instance.m_glinting = true;
		s_instance.PlayGlints(targets);
	}
	
	public static void PlayHintable(Hintable hintable)
	{
		Debug.Log("::::::::: PLAYING HINTABLE: " + hintable.name);
		s_instance.m_steps = hintable.CurrentStateInfo().m_hintSteps;
		s_instance.m_hintCost = hintable.m_hintCost;
		s_instance.PlayHintable();
	}
	
	public static void PlayHintSteps(HintStep[] hintSteps, HintUsageMode hintCost = HintUsageMode.CONSUME)
	{
		s_instance.m_steps = hintSteps;
		s_instance.m_hintCost = hintCost;
		s_instance.PlayHintable();
	}
	
	void Awake()
	{
		if(s_instance != null)
		{
			Debug.LogWarning("Multiple Instances of HintDisplay");
			return;
		}
		
		s_instance = this;
	}
		
	private void PlayGlints(Transform[] targets)
	{
		StartCoroutine(_PlayGlints(targets));
	}
	
	IEnumerator _PlayGlints(Transform[] targets)
	{
		List<ParticleSystem> GlintParticles = new List<ParticleSystem>();
		foreach(Transform t in targets)
		{
			GameObject gp = Instantiate(m_glintEffect) as GameObject;
			// The Z value puts the effects in front of the scene sprites; zoomups use a deeper
			// value.
			gp.transform.position = new Vector3(t.position.x, t.position.y, -2490.0f);
			GlintParticles.Add(gp.GetComponent<ParticleSystem>());
		}
		
		bool glinting = true;
		while(glinting)
		{
			glinting = false;						// assume we're not glinting
			foreach(ParticleSystem p in GlintParticles)
			{
				// A destroyed system compares equal to null, so it counts as finished.
				if(p != null && p.IsAlive())		// if one is still glinting
				{
					glinting = true;				// we're glinting
					break;							// exit
				}
			}
			yield return null;
		}
		
		foreach(ParticleSystem p in GlintParticles)
		{
			if(p != null) Destroy(p.gameObject);
		}
		
		m_glinting = false;
	}
	
	
	private void PlayHintable()
	{
		StartCoroutine(_PlayHintable());
	}
	
	
	IEnumerator _PlayHintable()
	{
		// The charge is spent before any step plays, including when steps is empty.
		HintController.UseChargedHint(m_hintCost);
		
		HintStep[] steps = m_steps;								// array of hint steps
		List<GameObject> effects = new List<GameObject>();		// Effect objects
		List<GameObject> targets = new List<GameObject>();		// Target Objects
		
		float targetZ = -2490.0f;								// Z position to spawn targets
		if(Zoomup.Current != null)								// Check if we're in a zoomup
		{
			targetZ = -2990.0f;									// Spawn targets on top of Zoomup sprites
		}
		
		// For each step
		for(int i = 0; i < steps.Length; ++i)
		{
			// defensive: clean up lists
			targets.Clear();
			
			// start subtitle if it exists
			if(steps[i].m_hintSubtitle != null)
			{
				Subtitles.PlaySubtitle(steps[i].m_hintSubtitle);
			}
			
			// if step is not smooth (relax to point and wait)
			if(steps[i].m_hintTransition == HintTransition.Step)
			{
				// create new targets based on current position list
				foreach(Transform t in steps[i].m_hintPositions)
				{
					GameObject ht = Instantiate(m_hintTarget) as GameObject;					// creates a new hint Target prefab
					ht.transform.position = new Vector3(t.position.x, t.position.y, targetZ);	// spawn position
					targets.Add(ht);															// add to list of targets
				}
				
				// create new effects to move to the targets
				foreach(GameObject go in targets)
				{
					GameObject he = Instantiate(m_hintEffect) as GameObject;					// generate an effect particle instance
					// Every new effect starts at the same spawn point and flies to its own target.
					he.transform.position = m_hintEffectSpawnPopsition.position;				// setting its position through an identically named function
					
					HintEffect hintEffect = he.GetComponent<HintEffect>();						// set its target to the same index of the targets list?
					if(hintEffect != null)
					{
						hintEffect.SetTarget(go, m_stepTransition);
					}
					effects.Add(he);
				}
			}
			
			// if step is smooth
			else if(steps[i].m_hintTransition == HintTransition.Smooth)      // Fake Smooth
			{
				// create new targets based on current position list
				foreach(Transform t in steps[i].m_hintPositions)
				{
					GameObject ht = Instantiate(m_hintTarget) as GameObject;					// creates a new hint Target prefab
					ht.transform.position = new Vector3(t.position.x, t.position.y, targetZ);	// spawn position
					targets.Add(ht);															// add to list of targets
				}
				
				// if there are effects we no longer need, tell them to die gracefully
				for(int j = effects.Count - 1; j >= targets.Count; --j)
				{
					HintEffect hintEffect = effects[j].GetComponent<HintEffect>();
					if(hintEffect != null)
					{
						hintEffect.Die();
					}
					effects.RemoveAt(j);
				}
				
				// for the rest, tell them to go to their new targets
				for(int j = 0; j < targets.Count; ++j)
				{
					if(j < effects.Count)
					{
						HintEffect hintEffect = effects[j].GetComponent<HintEffect>();
						if(hintEffect != null)
						{
							// Half the time is used because Smooth effects move again in the next
							// step.
							hintEffect.SetTarget(targets[j], m_stepTransition / 2.0f);				// cut the transition time in half because it moves twice
						}
					}
					else	// if there are not enough effects, create more
					{
						GameObject he = Instantiate(m_hintEffect) as GameObject;					// generate an effect particle instance
						he.transform.position = m_hintEffectSpawnPopsition.position;				// setting its position through an identically named function
						HintEffect hintEffect = he.GetComponent<HintEffect>();						// set its target to the same index of the targets list?
						if(hintEffect != null)
						{
							hintEffect.SetTarget(targets[j], m_stepTransition / 2.0f);				// cut the transition time in half because it moves twice
						}
						effects.Add(he);
					}
				}
			}
			
			

			// Each step takes the interval plus the travel time, which is 5 seconds at the
			// defaults.
			yield return new WaitForSeconds(m_stepInterval + m_stepTransition);
		}
		
		foreach(GameObject go in effects)
		{
			if(go == null) continue;
			
			HintEffect hintEffect = go.GetComponent<HintEffect>();
			if(hintEffect != null)
			{
				// A null target makes _MoveToTarget call Die(), so every remaining effect fades
				// out.
				hintEffect.SetTarget(null, m_stepTransition);						// null target sets effect to sit in place
			}
		}
		
		yield return null;
	}
	
	protected void Update()
	{
		// Any drop in charge counts as discharging, so the full event fires only when the charge
		// rises to 1 and the empty event only when it falls to 0.
		if(m_prevCharge > HintController.ChargeProgress)
		{
			m_discharging = true;
		}
		else
		{
			m_discharging = false;
		}
		
		if(!m_discharging)
		{
			if(m_prevCharge != 1.0f && HintController.ChargeProgress == 1.0f)
			{
				OnHintFull();
			}
		}
		else
		{
			if(m_prevCharge != 0.0f && HintController.ChargeProgress == 0.0f)
			{
				OnHintEmpty();
			}
		}
		
		m_prevCharge = HintController.ChargeProgress;
	}
	
	private void OnHintFull()
	{
	}
	
	private void OnHintEmpty()
	{
	}
}
