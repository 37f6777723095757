/*
 * Drives a puzzle part's sprite and raycast layer from its list of state entries, and passes
 * presses on to the puzzle that owns it. Start records the rest position and then, through
 * OnEnable, subscribes to every requirement of every entry. OnStateChange applies the
 * highest-index entry whose requirements all hold. Drop puts the part back at the rest position
 * and reapplies its state. A PartState entry passes only when every StateBool it lists is true.
 */
using System;
using UnityEngine;

// Responsible for its appearance, ability to be picked up
[AddComponentMenu("Activity/Assembly/Part")]
public class AssemblyPart : MonoBehaviour, IStateListener
{
	public PartState[] m_states; // Last matching state is applied every OnStateChange
	
	public bool m_canLift;
	public Vector2 m_dragOffset;
	public Vector2 m_touchscreenDragOffset;
	
	public AudioClip Pickup;

	protected Vector3 m_restPosition;
	private bool m_started;
	public AssemblyPuzzle ParentPuzzle { get; set; }
		
	public void OnStateChange()
	{
		// The scan runs from the end so the last matching entry wins: if entries 0 and 2 both
		// match, entry 2 is applied and the break ends the scan.
		for (int i = m_states.Length-1; i >= 0; i--)
			if (m_states[i].RequirementsMet())
			{
				// A crossfade time of zero or less swaps the sprite at once instead of fading it.
				if (Appearance.CrossfadeTime <= 0.0f)
					GetComponent<Sprite>().SetSpriteUV(m_states[i].m_appearance);
				else
					GetComponent<Sprite>().FadeToSpriteUV(m_states[i].m_appearance, Appearance.CrossfadeTime);
				
				if (m_states[i].m_disabled)
					Layer.SetLayerRecursive(gameObject, Layer.GetIgnore(gameObject));
				else
					Layer.SetLayerRecursive(gameObject, Layer.GetDefault(gameObject));
				
				break;
			}

		// With no entries the loop does nothing, so the part just goes on its default layer.
		if (m_states.Length == 0)
		{
			Layer.SetLayerRecursive(gameObject, Layer.GetDefault(gameObject));
		}
	}
	
	
	public void Drop()
	{
		transform.position = m_restPosition;
		OnStateChange();
	}
	
	protected void Start()
	{
		// For now, we only look for state affecting our appearance
		m_restPosition = transform.position;
		m_started = true;
		OnEnable();
	}
	
	/// <summary>
	/// Subscribes once Start has run, so again after OnDisable when the part is re-enabled.
	/// </summary>
	protected void OnEnable()
	{
		if (!m_started)
			return;
		
		foreach (PartState partState in m_states)
			foreach (StateBool prereq in partState.m_requirements)
				StateManager.Subscribe(prereq, this);

		OnStateChange();
	}
	
	protected void OnDisable()
	{
		foreach (PartState partState in m_states)
			foreach (StateBool prereq in partState.m_requirements)
				StateManager.Unsubscribe(prereq, this);
		
	}

	protected void OnInputDown()
	{
		if (m_canLift)
		{
			// Pressing a liftable part lets the puzzle decide whether to pick it up or combine it
			// with the part already held.
			ParentPuzzle.OnUse(this);
			
			if(Pickup != null)
				AudioManager.PlaySFX(Pickup);
		}
	}

	protected void OnInputUp()
	{
		// Release is reported while any part is held, whatever m_canLift says.
		if (ParentPuzzle.Held)
			ParentPuzzle.OnUse(this);
	}
}


[Serializable]
public class PartState
{
	public string m_stateName;
	public StateBool[] m_requirements;
	public bool m_disabled;
	public SpriteUV m_appearance;
	
	public bool RequirementsMet()
	{
		// An empty requirements array passes, because TrueForAll is true when there are no
		// elements.
		return Array.TrueForAll(m_requirements, sb => sb.Value);
	}
}
