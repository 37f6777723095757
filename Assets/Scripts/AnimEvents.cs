/*
 * Lets animation clips change persisted game state and drive scene behaviour through animation
 * events. Each method that changes a StateBool or StateInt starts a coroutine that waits until
 * ProfileLock is released and then saves the current profile. Other handlers start indexed action
 * queues, adjust the SkippableLockout counter, let child sprite-sequence and animation controllers
 * transition, and switch tint sync or renderers on the configured sprites.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Miscellaneous/Animation Utils/(Veltalia) Animation Events")]
public class AnimEvents : AnimationEvents 
{
	public ActionQueue[] m_actionQueues;
	public Sprite[] m_sprites = new Sprite[0];
	
	private SpriteSequenceController[] SSCs;
	private AnimationController[] ACs;
	
	/// <summary>
	/// Polls once per frame until the lock clears. Every state change starts its own copy, so
	/// several changes in one frame queue several saves.
	/// </summary>
	IEnumerator SaveState()
	{
		while(ProfileLock.Locked)
		{
			yield return null;
		}
		ProfileManager.CurrentProfile.Save();
	}
	
	public void SetStateBool(AnimationEvent ae)
	{
		StateBool stateBool = (StateBool)ae.objectReferenceParameter;
		int index = ae.intParameter;
		
		// An intParameter of 0 sets false, and any other value, such as 1 or -3, sets true.
		switch(index)
		{
			case 0:
				stateBool.Value = false;
				break;
			default:
				stateBool.Value = true;
				break;
		}
		StartCoroutine(SaveState());
	}
	
	public void ToggleStateBool(StateBool stateBool)
	{
		stateBool.Value = !stateBool.Value;
		StartCoroutine(SaveState());
	}
	
	public void EnableStateBools(StateBool[] stateBools)
	{
		foreach(StateBool stateBool in stateBools)
		{
			stateBool.Value = true;
		}
		StartCoroutine(SaveState());
	}
	
	public void DisableStateBools(StateBool[] stateBools)
	{
		foreach(StateBool stateBool in stateBools)
		{
			stateBool.Value = false;
		}
		StartCoroutine(SaveState());
	}
	
	public void SetStateInt(AnimationEvent ae)
	{
		StateInt stateInt = (StateInt)ae.objectReferenceParameter;
		int index = ae.intParameter;
		
		// The event's intParameter is stored as is, with no clamping.
		stateInt.Value = index;
		StartCoroutine(SaveState());
	}
	
	public void IncrementStateInt(StateInt stateInt)
	{
		stateInt.Value++;
		StartCoroutine(SaveState());
	}
	
	public void DecrementStateInt(StateInt stateInt)
	{
		stateInt.Value--;
		// Floors the value at zero, so decrementing 0 gives -1, which is reset to 0.
		if(stateInt.Value < 0)
			stateInt.Value = 0;
		StartCoroutine(SaveState());
	}
	
	public void StartActionQueue(int aqIndex)
	{
		StartCoroutine(_StartActionQueue(aqIndex));
	}
	
	public IEnumerator _StartActionQueue(int aqIndex)
	{
		// The coroutine waits for the lock only when the queue requires it. An index outside the
		// array throws.
		if(m_actionQueues[aqIndex] != null)
		{
			if(m_actionQueues[aqIndex].m_requiresProfileLock)
			{
				while(ProfileLock.Locked)
				{
					yield return null;
				}
			}
			m_actionQueues[aqIndex].StartActionQueue();
		}
	}
	
	public void AddLockout()
	{
		Debug.Log(gameObject.name + " Added a Lockout");
		SkippableLockout.Add();
	}
	
	public void SubtractLockout()
	{
		Debug.Log(gameObject.name + " Subtracted a Lockout");
		SkippableLockout.Subtract();
	}
	
	public void AllowTransitions()
	{
		// The child lookup runs once, on the first call, and is cached, so controllers added
		// afterwards are not reached.
		if(SSCs == null) // define if undefined
		{
			SSCs = GetComponentsInChildren<SpriteSequenceController>();
		}
		foreach(SpriteSequenceController ssc in SSCs)
		{
			ssc.AllowTransition();
		}
		if(ACs == null) // define if undefined
		{
			ACs = GetComponentsInChildren<AnimationController>();
		}
		foreach(AnimationController ac in ACs)
		{
			ac.AllowTransition();
		}
	}
	
	public void StartTintSync()
	{
		// The loop acts on each entry of m_sprites, so the default empty array does nothing.
		for(int i = 0; i < m_sprites.Length; ++i)
			m_sprites[i].SyncTintColorStart();
	}
	
	public void StopTintSync()
	{
		for(int i = 0; i < m_sprites.Length; ++i)
			m_sprites[i].SyncTintColorStop();
	}
	
	public void EnableRenderer()
	{
		for(int i = 0; i < m_sprites.Length; ++i)
			m_sprites[i].renderer.enabled = true;
	}
	
	public void DisableRenderer()
	{
		for(int i = 0; i < m_sprites.Length; ++i)
			m_sprites[i].renderer.enabled = false;
	}
}
