using UnityEngine;
using System.Collections;
using System;

// Responsible for hitting all the reactions, maintaining the model of held object, checking for completion, 
// ensures we don't reset more than once

// Conforms to completion interface
[AddComponentMenu("Activity/Assembly/Puzzle")]
public class AssemblyPuzzle : Puzzle, IStateListener, IInputInterloper
{
	[SerializeField] private StateBool[] m_missingStates;
	[SerializeField] private StateBool m_completeStateVar;
	private StateVariableChecker[] m_missingStatesVC;
	private StateVariableChecker m_completeStatesVC;
	#region members
	public AssemblyReaction[] m_reactions;
	public AssemblyPart[] m_parts;

	public float m_dragZ = -900.0f;

	protected AssemblyPart m_held;
	#endregion
	
	#region methods
	public AssemblyPart Held
	{
		get { return m_held; }
		set
		{
			m_held = value;
		}
	}

	public void OnUse(AssemblyPart part)
	{
		bool attempted = false;
		foreach (AssemblyReaction reaction in m_reactions)
		{
			if (reaction.CheckParts(part, m_held))
			{
				if (reaction.Doable)
				{
					attempted = true;
					reaction.Do();
					
					if (m_held)
					{
						m_held.Drop();
						m_held = null;
					}
					
					break;
				}
				else
				{					
					//Failed...
					reaction.Fail();
				}
			}
		}
		
		if (!attempted)
		{
			if (m_held)
			{
				// Drop, hinting first at reactions involving the held part or the used part
				GiveHint(m_held, part);
				
				m_held.Drop();
				m_held = null;
			}
			else
			{
				// Hold -- we'll see if we made a mistake if we drop
				m_held = part;
				HybridInput.TouchscreenOffset = part.m_touchscreenDragOffset;
				Layer.SetLayerRecursive(m_held.gameObject, Layer.GetIgnore(m_held.gameObject));
				HybridInput.RegisterInterloper(this);
			}
		}
		else
		{
			CheckWin();
		}
	}
	
	public override bool HelpAvailable
	{
		get
		{
			return true;
		}
	}

	public override void OnHelpRequest()
	{
		if (!Subtitles.IsPlaying)
			GiveHint(); // Give hint without priority
	}
	
	public override void Skip()
	{
		foreach (AssemblyReaction reaction in m_reactions)
			reaction.m_effect.Value = true;
		
		StartCoroutine(OnCompleted());
	}

	protected override void Start() 
	{
		//subscribe to each missing state
		foreach(StateBool missingState in m_missingStates)
			StateManager.Subscribe(missingState, this);
		
		//we also want an array of some member class that checks requirements, etc
		m_missingStatesVC = new StateVariableChecker[m_missingStates.Length];
		for (int i = 0; i < m_missingStates.Length; i++)
			m_missingStatesVC[i] = new StateVariableChecker(m_missingStates[i]);
		
		m_completeStatesVC = new StateVariableChecker(m_completeStateVar);
		
		foreach (AssemblyPart part in m_parts)
			part.ParentPuzzle = this;
		
		base.Start();
		
		CheckWin(); // In case the puzzle's already complete
	}
	
	public override bool CanBeActive
	{
		get { return AllMissingStates() && !IsComplete(); } //refuse to become active after we've completed
	}
	
	private bool AllMissingStates()
	{
		foreach(StateVariableChecker missingState in m_missingStatesVC)
			if (!missingState.Check())
				return false;
				
		return true;
	}
	
	private bool IsComplete()
	{
		return m_completeStatesVC.Check();
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		foreach (StateBool missingState in m_missingStates)
			StateManager.Unsubscribe(missingState, this);
	}
	
	
	#region IStateListener implementation
	public void OnStateChange()
	{		
		if (CanBeActive)
		{
			Active = true;
		}
	}
	#endregion
	
	public void CheckWin()
	{
		if (System.Array.TrueForAll(m_reactions, reaction => reaction.m_effect.Value))
		{
			StartCoroutine(OnCompleted());
		}		
	}
	
	protected override IEnumerator OnCompleted() 
	{
		while (ProfileLock.Locked)
		{
			yield return null;
		}
		
		StartCoroutine(base.OnCompleted());
	}
	
	protected override void Update()
	{
		base.Update();
		if (m_held)
			m_held.transform.position = new Vector3(HybridInput.LastInputPosition.x + m_held.m_dragOffset.x, HybridInput.LastInputPosition.y + m_held.m_dragOffset.y, m_dragZ);
	}

	protected void GiveHint(params AssemblyPart[] priority)
	{
		for (int j = 0; j < priority.Length; j++)
		{
			for (int i = 0; i < m_reactions.Length; i++)
			{
				// If the reaction is activated by our priority part, we know it's feasible to activate!
				if (m_reactions[i].RelevantTo(priority[j]) && m_reactions[i].IsSensibleHint)
				{
					Subtitles.PlaySubtitle(m_reactions[i].m_hint);
					return;
				}
			}
		}
		
		// If we didn't have/didn't find any relevant reaction...
		for (int i = 0; i < m_reactions.Length; i++)
		{
			if (m_reactions[i].IsSensibleHint)
			{
				Subtitles.PlaySubtitle(m_reactions[i].m_hint);
				return;
			}
		}
	}

	public bool InputDrag (Vector2 inputPosition, GameObject hitObject)
	{
		// By treating InputDown as our matching hits, anything this routine doesn't handle (and nobody else does), let events continue
		return false;
	}

	public bool InputUp (Vector2 inputPosition, GameObject hitObject)
	{
		return false;
	}

	public bool InputDown (Vector2 inputPosition, GameObject hitObject)
	{
		if (!m_held) //ignore clicks if we aren't holding anything
			return false;
		
		#if UNITY_IPHONE
			return false;
		#endif
		
		if (!hitObject) //If we missed everything, drop “incorrectly”
		{
			GiveHint(m_held);
			
			m_held.Drop();
			m_held = null;
			HybridInput.RegisterInterloper(null);
			return true;
		}
		else
        {
        	AssemblyPart hitPart = hitObject.GetComponent<AssemblyPart>();
        	if (!hitPart) //If we hit something that wasn't a part, drop “incorrectly”
			{
				GiveHint(m_held);
				
				m_held.Drop();
				m_held = null;
				HybridInput.RegisterInterloper(null);
				
        		return true;
			}
		}
		
		//Pass to the individual part.
		//Don't set offset to 0 here, because its doing important saving of data, and there might be a following OnInputUp event.
		
		return false;
	}
	#endregion
	#region hierarchy
	[ContextMenu("AutoName All")]
	protected void AutoName()
	{
		for (int i = 0; i < m_reactions.Length; i++)
		{
			AssemblyReaction reaction = m_reactions[i];
			reaction.AutoName();
		}
	}
	#endregion
}

[Serializable]
public class AssemblyReaction
{
	#region serialisation
	public string name;
	public AssemblyPart m_activatedPart;
	public AssemblyPart m_heldPart;
	public bool m_orViceVersa; // Do we care which part is held to which? (i.e. symmetric)
	public StateBool[] m_requirements;
	public StateBool m_effect;
	public AudioClip m_sfx;
	public ActionQueue m_actionLaunch;
	public ActionQueue m_failLaunch;
	public SubtitledAudio m_hint;
	#endregion

	#region general queries
	public bool Doable
	{
		//checks that we haven't already done this and all the requirements' states are set
		get { return ! m_effect.Value && Array.TrueForAll(m_requirements, x => x.Value); }
	}
	
	public bool IsSensibleHint
	{
		get { return Doable && m_hint != null; }
	}

	public bool RelevantTo(AssemblyPart part)
	{
		return m_activatedPart == part || m_heldPart == part;
	}

	public bool CheckParts(AssemblyPart active, AssemblyPart held)
	{
		return (m_activatedPart == active && m_heldPart == held) ||
		       (m_orViceVersa && m_activatedPart == held && m_heldPart == active);
	}

	public void AutoName()
	{
		if (m_effect != null)
			name = m_effect.name.Substring(m_effect.name.LastIndexOf(" ") + 1);
		else
			name = string.Empty;
	}
	
	public void Do()
	{
		// Play some SFX or something
		m_effect.Value = true;
		
		if(m_actionLaunch)
			m_actionLaunch.StartActionQueue();
		
		if (m_sfx)
			AudioManager.PlaySFX(m_sfx);
	}

	public void Fail()
	{
		if(m_failLaunch)
			m_failLaunch.StartActionQueue();
	}
	#endregion
}
