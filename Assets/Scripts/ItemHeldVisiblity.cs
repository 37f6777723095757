/*
 * Hides an object's renderer while its inventory item is selected. When the selection moves away,
 * it starts an optional action queue and waits for the item's inventory animation to finish. It
 * then plays an optional clip and shows the object again, unless its Appearance currently wants it
 * hidden.
 */
using UnityEngine;
using System.Collections;

public class ItemHeldVisiblity : MonoBehaviour {
	
	public InventoryItem m_item;
	
	public ActionQueue m_AQ;
	public Animation m_Animation;
	public AnimationClip m_AnimationClip;
	
	private Appearance m_appearance;
	
	/// <summary>
	/// True while _WatchHeldItem runs, so Update starts only one watcher per selection even though
	/// the condition holds every frame.
	/// </summary>
	private bool m_running;
	
	void Start() 
	{
		// With no item there is nothing to watch, so only this component is destroyed and the
		// GameObject stays.
		if(m_item == null)
		{
			//Destroy after dying.
			Destroy(this);
		}
		else
		{
			m_appearance = GetComponent<Appearance>();
		}
	}
	
	void Update () 
	{
		if(InventoryDisplay.CurrentlySelectedItem == m_item && m_running == false)
		{
			renderer.enabled = false;
			HoverGlow _hg = GetComponent<HoverGlow>();
			if(_hg != null)
				_hg.CanGlow = false;
			StartCoroutine(_WatchHeldItem());
		}
	}
	
	
	public IEnumerator _WatchHeldItem()
	{
		m_running = true;
		
		while(InventoryDisplay.CurrentlySelectedItem == m_item)
		{
			yield return null;
		}
		
		// The queue starts as soon as the selection changes, before the inventory animation has
		// ended.
		if(m_AQ != null)
		{
			m_AQ.StartActionQueue();
		}
		
		while(InventoryDisplay.IsAnimating(m_item))
		{
			yield return null;
		}
		
		if(m_Animation != null && m_AnimationClip != null)
		{
			m_Animation.Play(m_AnimationClip.name);
		}
		
		HoverGlow hg = GetComponent<HoverGlow>();
		if(hg != null) 
		{
			hg.CanGlow = true;
		}
		
		if(renderer.enabled == false)
		{
			//appearance only stops us when its asking to disable us
			//by checking its visibility vs ours, we can make sure that
			//appearance is overriding us.
			if(m_appearance != null && m_appearance.CurrentAppearance().Visible ||
			   m_appearance == null)
			{
				renderer.enabled = true;
			}
		}
		
		m_running = false;
	}
}
