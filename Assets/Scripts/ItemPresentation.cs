/*
 * Presents collected inventory items one at a time in a window. The items wait in the static
 * s_items and s_stateBools lists as parallel pairs. DisplayItem and DisplayHOItem add a pair and
 * start its tab animation, then start _RunPresentation on the single instance if no presentation
 * is running; only DisplayItem lets a caller wait. _RunPresentation takes input focus and fades
 * the window in. For each queued item it shows the icon, name and text, then waits in _GetItem
 * until a release or lost focus marks the item collected. _GetItem sets the state flag, sends the
 * icon to the inventory and removes the pair. Finally the window fades out, prompt launchers fire
 * and focus is released.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemPresentation : MonoBehaviour, IInputInterloper
{
	/// <summary>
	/// Only the first Awake claims s_instance; later instances leave it unchanged. All static entry
	/// points go through it, so one instance must have woken before they are called.
	/// </summary>
	protected static ItemPresentation s_instance;
	private List<PromptableLauncher> m_onGetItemPromptLaunchers = new List<PromptableLauncher>();
	
	public GameObject		m_window;
	public GameObject       m_itemStarBurst;
	public Sprite			m_activeItem;
	public PixelCorrectSpriteText m_itemName;
	public PixelCorrectSpriteText m_altText;
	public TaggedText		m_defaultAltText;
	
	public AudioClip		m_itemPickup;
	public AudioClip		m_itemToHud;
	
	private static List<InventoryItem> s_items = new List<InventoryItem>();
	private static List<StateBool> s_stateBools = new List<StateBool>();
	private static bool s_runningPresentation = false;
	/// <summary>
	/// Starts true, so HasCollectedItems reports true before any presentation; _GetItem sets it
	/// false while waiting for the player.
	/// </summary>
	private static bool s_collectedItem = true;
	
	protected void Awake()
	{
		if (s_instance != null)
		{
		}
		else
		{
			s_instance = this;
			// Unity's built-in layer 2 (Ignore Raycast) is used while hidden; _RunPresentation
			// switches to layer 0 while presenting and back afterwards.
			Layer.SetLayerRecursive(s_instance.gameObject, 2);
			m_activeItem.renderer.enabled = false;
			m_altText.renderer.enabled = false;
			m_itemName.renderer.enabled = false;
			m_window.renderer.enabled = false;
			
			m_window.SetActiveRecursively(false);
			
			// A fade with zero duration and zero delay sets the alpha of each star-burst renderer
			// to 0, so the burst starts invisible with hover glow off.
			StartCoroutine(_FadeTo(m_itemStarBurst,0f,0f,0f,0f,false));
			m_itemStarBurst.SetActiveRecursively(false);
		}
	}
	
	public static void RegisterPromptLauncher(PromptableLauncher pl)
	{
		if (!s_instance.m_onGetItemPromptLaunchers.Contains(pl))
		{
			s_instance.m_onGetItemPromptLaunchers.Add(pl);
		}
	}
	private void LaunchRegisteredPromptLaunchers()
	{
		// Iterating backwards lets RemoveAt drop launchers that compare equal to null without
		// skipping the next entry.
		for(int i = m_onGetItemPromptLaunchers.Count-1; i>=0; --i)
		{
			if (m_onGetItemPromptLaunchers[i] != null)
			{
				Debug.Log("Firing PL: "+m_onGetItemPromptLaunchers[i].gameObject.name);
				m_onGetItemPromptLaunchers[i].OnGetItem();
			}
			else
			{
				Debug.Log("Removing Lost PL");
				m_onGetItemPromptLaunchers.RemoveAt(i);
			}
		}
	}
	
	public static bool HasCollectedItems()
	{
		return s_collectedItem;
	}
	
	public static IEnumerator DisplayItem(InventoryItem item, StateBool sBool)
	{
		s_items.Add(item);
		s_stateBools.Add(sBool);
		InventoryItemTabManager.ForceAnimate(item, sBool);
		
		// If a presentation is already running, the item only joins the queue and this coroutine
		// ends at once without waiting for that run.
		if(!s_runningPresentation)
			yield return s_instance.StartCoroutine( s_instance._RunPresentation() );
		
	}
	
	public static void DisplayHOItem(InventoryItem item, StateBool sBool)
	{
		s_items.Add(item);
		s_stateBools.Add(sBool);
		InventoryItemTabManager.ForceAnimate(item, sBool);

		if (!s_runningPresentation)
			s_instance.StartCoroutine( s_instance._RunPresentation() );
		
	}
	
	public static bool isHolding(InventoryItem item, StateBool sBool)
	{
		// Each list is checked separately, so true means the item and the state variable are both
		// queued, not necessarily as one pair.
		if(s_items.Contains(item) && s_stateBools.Contains(sBool))
			return true;
		else
			return false;
	}
	
	public static bool IsRunning()
	{
		return s_runningPresentation;
	}
	
	private IEnumerator _RunPresentation()
	{
		int itemsAwarded = 0;
		s_runningPresentation = true;
		
		HybridInput.RegisterInterloper(s_instance);
		
		m_window.SetActiveRecursively(true);
		m_itemStarBurst.SetActiveRecursively(true);
		Layer.SetLayerRecursive(s_instance.gameObject, 0);
		m_window.renderer.enabled = true;
	
		
		StartCoroutine(_FadeTo(m_window.gameObject, 0.0f, 1.0f, 0.3f, 0f, true));
		
		// Items queued while this loop runs are picked up here, because s_runningPresentation
		// keeps new calls from starting a second run.
		while(s_items.Count > 0)
		{			
			if(s_items[0].m_grabSound != null)
				AudioManager.PlaySFX(s_items[0].m_grabSound);
			else if(m_itemPickup != null)
				AudioManager.PlaySFX(m_itemPickup);
			
			if(s_items[0].m_largeIcon != null)
				m_activeItem.FadeToSpriteUV(s_items[0].m_largeIcon, 0.5f);
			else
				m_activeItem.FadeToSpriteUV(s_items[0].m_icon, 0.5f);
			
			StartCoroutine(_FadeTo(m_altText.gameObject, 0.0f, 1.0f, 0.5f, 0f, true));
			StartCoroutine(_FadeTo(m_itemName.gameObject, 0.0f, 1.0f, 0.5f, 0f, true));
			StartCoroutine(_FadeTo(m_itemStarBurst, 0.0f, 1.0f, 0.5f, 0f, true));
			
			m_activeItem.renderer.enabled = true;
			m_altText.renderer.enabled = true;
			m_itemName.renderer.enabled = true;
			
			m_itemName.Text = LocalText.Get(s_items[0].m_name);
			m_altText.Text = LocalText.Get(Stringx.InterpretEscapeStrings(m_defaultAltText.text));
			
			if(s_items[0].m_iconAnimation != null)
			{
				m_activeItem.gameObject.GetComponent<SpriteAnimation>().m_sequence = s_items[0].m_iconAnimation;
				m_activeItem.gameObject.GetComponent<SpriteAnimation>().m_secondsPerFrame = s_items[0].m_secondsPerFrame;
				m_activeItem.gameObject.GetComponent<SpriteAnimation>().m_loop = s_items[0].m_loop;
				m_activeItem.gameObject.GetComponent<SpriteAnimation>().Play();
			}
			// wait for player to continue
			yield return StartCoroutine(_GetItem());
			itemsAwarded++;
		}
		
		// Fades every renderer under the object to alpha 0 and waits for the fade to finish before
		// hiding anything.
		yield return StartCoroutine(_FadeTo(s_instance.gameObject, 1.0f, 0.0f, 0.3f,0f, false));
		
		s_instance.LaunchRegisteredPromptLaunchers();
		Layer.SetLayerRecursive(s_instance.gameObject, 2);
		m_activeItem.renderer.enabled = false;
		m_altText.renderer.enabled = false;
		m_itemName.renderer.enabled = false;
		m_window.renderer.enabled = false;
		m_window.SetActiveRecursively(false);
		m_itemStarBurst.SetActiveRecursively(false);
		
		HybridInput.RegisterInterloper(null);
		
		s_runningPresentation = false;
	}
	
	private IEnumerator _GetItem()
	{		
		s_collectedItem = false;
		// Exits once CollectItem runs, which InputUp triggers, or as soon as another interloper
		// replaces this one; the check runs once per frame.
		while(!s_collectedItem)
		{
			if(HybridInput.CurrentInterloper != s_instance)
				s_collectedItem = true;
			
			yield return null;
		}
		
		if(s_items[0].m_isCreated)
		{
			InventoryItemTabManager.SetInventoryMode(InventoryItemTabManager.MANAGER_MODE.Inventory);
		}
		
		
		
		InventoryItemTabManager.ForceStopAnimate(s_items[0], s_stateBools[0]);
		// The shown UV and material are captured before the UV is cleared, so
		// AnimateItemAcquisition still receives the image that was on screen.
		SpriteUV uv = m_activeItem.GetSpriteUV();
		SpriteMaterial mat = m_activeItem.SpriteMaterial;
		// Marks the item's state as collected before the acquisition animation starts; a pair with
		// no state variable leaves it to the level.
		if(s_stateBools[0] != null)
			s_stateBools[0].Value = true;
		if(m_activeItem.gameObject.GetComponent<SpriteAnimation>().m_sequence != null)
		{
			m_activeItem.gameObject.GetComponent<SpriteAnimation>().Stop();
			m_activeItem.gameObject.GetComponent<SpriteAnimation>().m_sequence = null;
			m_activeItem.gameObject.GetComponent<SpriteAnimation>().m_secondsPerFrame = 0.5f;
			m_activeItem.gameObject.GetComponent<SpriteAnimation>().m_loop = false;
		}
		m_activeItem.SetSpriteUV(null);
		
		if(s_items[0].m_recieveSound != null)
			AudioManager.PlaySFX(s_items[0].m_recieveSound);
		else if(m_itemToHud != null)
			AudioManager.PlaySFX(m_itemToHud);
		
		if(s_items[0] != null)
			InventoryItemTabManager.AnimateItemAcquisition(s_items[0], m_activeItem.transform, uv, mat, s_stateBools[0]);
		else
			BookButton.CollectJournalItem(m_activeItem.transform, uv, mat);

		s_items.RemoveAt(0);
		s_stateBools.RemoveAt(0);
	}
	
	public static void CollectItem()
	{
		if (!s_collectedItem)
			s_collectedItem = true;
	}
	
	protected void OnDestroy()
	{
		// release input on destroy to prevent locking up the game.
		if (HybridInput.CurrentInterloper != null && HybridInput.CurrentInterloper == s_instance)
		{
			HybridInput.RegisterInterloper(null);
		}
		// Only the owning instance resets the shared queues and the running flag; destroying a
		// duplicate leaves them untouched.
		if (s_instance == this)
		{
			s_runningPresentation = false;
			s_items.Clear();
			s_stateBools.Clear();
		}
	}
		
	public bool InputUp(Vector2 inputPosition, GameObject hitObject)
	{
		// skip this on the death screen when we're collecting a costume
		if(Application.loadedLevelName == "MG - CE04 - Faces")
		{
			return false;
		}
		
		
		CollectItem();
		return true;
	}
    public bool InputDown( Vector2 inputPosition, GameObject hitObject)
	{
		return false;
	}
    public bool InputDrag( Vector2 inputPosition, GameObject hitObject)
	{
		return false;
	}

	private IEnumerator _FadeTo( GameObject go, float fromAlpha, float toAlpha, float duration, float delay, bool hoverCanGlow)
	{
		HoverGlow[] hoverGlows = go.GetComponentsInChildren<HoverGlow>();
		foreach (HoverGlow hg in hoverGlows)
			hg.CanGlow = false;

		Renderer[] renderers = go.GetComponentsInChildren<Renderer>();
		float[] fadeToAmounts = new float[renderers.Length];
		for (int i = 0; i < renderers.Length; ++i)
		{
			// Non-text renderers start and end at half the given alpha, e.g. toAlpha 1.0 gives
			// 0.5. Renderers with PixelCorrectSpriteText use the full value.
			fadeToAmounts[i] = toAlpha/2.0f;
			Color c = renderers[i].material.color;
			c.a = fromAlpha/2.0f;
			if(renderers[i].gameObject.GetComponent<PixelCorrectSpriteText>() != null)//this keeps the item name and the alt text from being too "dim".
			{
				fadeToAmounts[i] = toAlpha;
				c.a = fromAlpha;
			}
			renderers[i].material.color = c;
		}
		
		yield return new WaitForSeconds(delay);

		float startTime = Time.time;
		float p;
		
		// During the fade every renderer lerps over the full fromAlpha-to-toAlpha range. The
		// halved amounts apply only before the delay and in the final loop below.
		while (Time.time <= startTime+duration)
		{
			p = Mathf.Min((Time.time-startTime)/duration,1.0f);
			for (int i = 0; i < renderers.Length; ++i)
			{
				Color c = renderers[i].material.color;
				c.a = Mathf.Lerp(fromAlpha,toAlpha,p);
				renderers[i].material.color = c;
			}
			yield return 1;
		}
		
		for (int i = 0; i < renderers.Length; ++i)
		{
			Color c = renderers[i].material.color;
			c.a = fadeToAmounts[i];
			renderers[i].material.color = c;
		}

		// Hover glow stays off for the whole fade and is set to hoverCanGlow only once the final
		// alphas are applied.
		foreach (HoverGlow hg in hoverGlows)
			hg.CanGlow = hoverCanGlow;

	}
	
}
