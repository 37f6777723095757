/*
 * Lets the player pick up one part and then use another part with it, firing whichever reaction
 * lists that pair of parts. Each reaction sets a state flag, starts an action queue and plays a
 * sound. While a part is held, Update moves it with the input position, and the puzzle registers
 * itself as the input interloper. Because of that, releasing input or tapping empty space ends the
 * hold. A pairing that matches no reaction plays a hint subtitle, and Start must hand every listed
 * part its parent puzzle.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class HiddenObjectComboReaction {

	public string name;

	public HiddenObjectComboPart m_activatedPart;
	public HiddenObjectComboPart m_heldPart;
	public bool m_orViceVersa;

	public StateBool[] m_requirements;
	public StateBool m_effect;

	public AudioClip m_sfx;
	public ActionQueue m_actionLaunch;
	
	public SubtitledAudio m_hint;

	/// <summary>
	/// True only while the effect flag is unset and every requirement is set; an empty requirements
	/// array counts as met.
	/// </summary>
	public bool Doable {
		get {
			return 
				!m_effect.Value &&
				Array.TrueForAll (m_requirements, x => x.Value);
		}
	}
	
	public bool IsSensibleHint {
		get {
			return Doable && m_hint != null;
		}
	}
	
	public bool RelevantTo (HiddenObjectComboPart part) {
		
		return m_activatedPart == part || m_heldPart == part;
	}

	/// <summary>
	/// Order matters unless m_orViceVersa is set: activating A while holding B matches only a
	/// reaction with activated A and held B.
	/// </summary>
	public bool CheckParts (HiddenObjectComboPart active, HiddenObjectComboPart held) {
		
		return
			(m_activatedPart == active && m_heldPart == held)
			||
			(m_orViceVersa && m_activatedPart == held && m_heldPart == active);
	}
	
	public void AutoName () {
		
		// Keeps the effect name from its last space onward, space included, so "Door Open" gives "
		// Open".
		if (m_effect != null)
			name = m_effect.name.Substring (m_effect.name.LastIndexOf (" "));
		else
			name = string.Empty;
	}
	
	public void Do () {
		
		m_effect.Value = true;
		if (m_actionLaunch)
			m_actionLaunch.StartActionQueue ();
		
		if (m_sfx)
			AudioManager.PlaySFX (m_sfx);
	}
}

public class HiddenObjectComboPuzzle : MonoBehaviour, IInputInterloper {
	
	public HiddenObjectComboReaction[] m_reactions;
	public float m_dragZ = -900f;

	public HiddenObjectComboPart[] m_parts;
	protected HiddenObjectComboPart m_held;
	
	protected int m_inputExpiredFrames = 0;

	public HiddenObjectComboPart Held {
		get {
			return m_held;
		}
		set {
			m_held = value;
		}
	}

	/// <summary>
	/// The first doable reaction matching this part and the held part fires and ends the hold. With
	/// no match, a held part means a wrong pairing that gives a hint and a drop, while an empty
	/// hand picks this part up.
	/// </summary>
	public void OnUse (HiddenObjectComboPart part) {

		bool reactionMade = false;
		foreach (HiddenObjectComboReaction reaction in m_reactions) {
			
			if (!reaction.Doable ||
				!reaction.CheckParts (part, m_held))
				continue;
			
			reactionMade = true;
			
			reaction.Do ();
			if (m_held) {
				m_held.Drop ();
				m_held = null;
				HybridInput.RegisterInterloper (null);
			}
			
			break;
		}
		
		// The static holder on the part class is cleared when it records another part, even after
		// a reaction fired.
		if (HiddenObjectComboPart.m_heldPart && HiddenObjectComboPart.m_heldPart != part) {
			HiddenObjectComboPart.m_heldPart.Drop ();
			HiddenObjectComboPart.m_heldPart = null;
		}
		
		if (reactionMade)
			return;
		
		if (m_held) {
			GiveHint (m_held, part);
			m_held.Drop ();
			m_held = null;
			HybridInput.RegisterInterloper (null);
		} else {
			m_held = part;
			HiddenObjectComboPart.m_heldPart = part;
			HybridInput.TouchscreenOffset = part.m_touchscreenDragOffset;
			Layer.SetLayerRecursive (m_held.gameObject, Layer.GetIgnore (m_held.gameObject));
			
			HybridInput.RegisterInterloper (this);
		}
	}

	public bool IsComplete () {
		
		return Array.TrueForAll (m_reactions, reaction => reaction.m_effect.Value);
	}
	
	/// <summary>
	/// Only the first doable reaction contributes: its held part, then its activated part. The list
	/// is empty when none is doable.
	/// </summary>
	public List<Transform> GetHintPositions () {
		
		List<Transform> list = new List<Transform> ();
		for (int i = 0; i < m_reactions.Length; ++i)
			if (m_reactions[i].Doable) {
				
				list.Add (m_reactions[i].m_heldPart.transform);
				list.Add (m_reactions[i].m_activatedPart.transform);
				
				break;
			}
		
		return list;
	}

	protected void Start () {
		
		foreach (HiddenObjectComboPart part in m_parts)
			part.ParentPuzzle = this;
	}
	
	protected void Update () {
		
		// InputUp sets the counter to 2. The next frame lowers it to 1 and the frame after drops
		// the part, so the part stays still for two frames, in which OnUse can still fire.
		if (m_inputExpiredFrames != 0) {
			if (--m_inputExpiredFrames == 0) {
				m_inputExpiredFrames = 0;
				if (m_held)
					m_held.Drop ();
			}
		} else {
			if (m_held) {
				m_held.transform.position = new Vector3 (
					HybridInput.LastInputPosition.x + m_held.m_dragOffset.x,
					HybridInput.LastInputPosition.y + m_held.m_dragOffset.y,
					m_dragZ);
				if (HybridInput.CurrentInterloper != this)
					HybridInput.RegisterInterloper (this);
			}
		}
	}
	
	/// <summary>
	/// Reactions involving the given parts are searched first, in argument order, before any
	/// reaction with a sensible hint; nothing plays if none qualifies.
	/// </summary>
	protected void GiveHint (params HiddenObjectComboPart[] priority) {
		
		for (int i = 0; i < priority.Length; ++i)
			for (int j = 0; j < m_reactions.Length; ++j)
				if (m_reactions[j].RelevantTo (priority[i]) && m_reactions[j].IsSensibleHint) {
					Subtitles.PlaySubtitle (m_reactions[j].m_hint);
					return;
				}
		
		for (int i = 0; i < m_reactions.Length; ++i) 
			if (m_reactions[i].IsSensibleHint) {
				Subtitles.PlaySubtitle (m_reactions[i].m_hint);
				return;
			}
	}

	#region IInputInterloper implementation

	public bool InputDrag (Vector2 inputPosition, GameObject hitObject) {
		
		return false;
	}

	public bool InputUp (Vector2 inputPosition, GameObject hitObject) {
		
		m_inputExpiredFrames = 2;
		HybridInput.RegisterInterloper (null);
		
		return false;
	}

	public bool InputDown (Vector2 inputPosition, GameObject hitObject) {
		
		if (!m_held)
			return false;
		
		// A tap on anything without a part component is consumed: hint, drop. A tap on a part
		// returns false so the input continues.
		HiddenObjectComboPart part = hitObject ? hitObject.GetComponent <HiddenObjectComboPart> () : null;
		if (!part) {
			GiveHint (m_held);
			m_held.Drop ();
			m_held = null;
			
			return true;
		}
		
		return false;
	}

	#endregion
	
	/// <summary>
	/// Clears the hold and unregisters as interloper.
	/// </summary>
	public void PartDropped () {
		
		m_held = null;
		HybridInput.RegisterInterloper (null);
	}
	
	[ContextMenu ("AutoName All")]
	protected void AutoName () {
		
		for (int i = 0; i < m_reactions.Length; ++i) {
			
			HiddenObjectComboReaction reaction = m_reactions[i];
			reaction.AutoName ();
		}
	}
}
