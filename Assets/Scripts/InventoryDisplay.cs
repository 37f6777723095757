/*
 * Keeps a scrolling strip of inventory slots in step with item quantities, and lets the player
 * pick up an item and drop it onto something. InventoryDisplay is a scene singleton. Start
 * subscribes it to every state variable that affects an item, each change rebuilds the list of
 * InventoryDisplayItem objects, and RebuildDisplay maps that list onto slot positions through
 * m_scrollOffset. Selecting an item registers the display as the input interloper, so the next
 * release goes through InputUp, which either leaves the release to an ItemUser or flies the item
 * back. Acquisition animations count the units in flight for each item, and slots show the
 * quantity minus those units until the sprite lands.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("GUI/Inventory/Inventory Display")]
public class InventoryDisplay : MonoBehaviour, IProfileDependent, IStateListener, IInputInterloper, IInputListener
{
	/// <summary>
	/// Source of AllItems; when it is unassigned, the display builds from an empty array.
	/// </summary>
	public InventoryItemList m_itemList;
	public InventoryDisplayItem m_itemDisplayPrefab;
	public GameObject[] m_itemSlots;
	
	/// <summary>
	/// Flight speed in world units per second; a 250-unit flight at 500 takes 0.5 s.
	/// </summary>
	public float m_attractRate = 500f;
	/// <summary>
	/// Wait after a flight lands before the coroutine ends, so callers yielding on
	/// AnimateItemAcquisition resume only after it.
	/// </summary>
	public float m_retractDelayAfterItemAnimation = 0.0f;
	
	public AudioClip m_getItemSound;
	public AudioClip m_cancelItemSound;
	
	/// <summary>
	/// Shows the held item's icon at the pointer; it is active only while an item is selected.
	/// </summary>
	public CursorFollower m_inventoryItemCursorFollower;
	public Vector2 m_touchscreenOffset;
	
	public InventoryScrollButton m_inventoryScrollLeft;
	public InventoryScrollButton m_inventoryScrollRight;
		
	/// <summary>
	/// Set by the first InventoryDisplay to wake. Static members that call through it without a
	/// null check throw when no instance exists.
	/// </summary>
	private static InventoryDisplay s_instance;
	/// <summary>
	/// Static and set on quit, it turns both rebuild methods into no-ops for the rest of the run.
	/// </summary>
	private static bool m_ignoreRebuildRequests = false;
	
	/// <summary>
	/// One display object per inventory item whose Quantity or Seeking is above zero. Kept entries
	/// hold their order, and new ones are appended in AllItems order.
	/// </summary>
	private List<InventoryDisplayItem> m_displayList = new List<InventoryDisplayItem>();
	/// <summary>
	/// Index into m_displayList of the item drawn in slot 0.
	/// </summary>
	private int m_scrollOffset = 0;
	
	private InventoryItem m_currentlySelectedItem = null;
	
	public delegate void SelectedItemChangedHandler (InventoryItem newItem);
	
	/// <summary>
	/// Where each item's flying sprite heads. RebuildDisplay rewrites it on every pass, so
	/// in-flight sprites follow scrolling.
	/// </summary>
	private Dictionary<InventoryItem, Vector3> m_animatingItemTarget = new Dictionary<InventoryItem, Vector3>();
	/// <summary>
	/// Units of each item still in flight; the entry is removed when it drops back to zero.
	/// </summary>
	private Dictionary<InventoryItem, int> m_animatingItemCount = new Dictionary<InventoryItem, int>();
	
	private bool m_forcedInventoryUp = false;
	
	private List<ItemUser> m_registeredItemUsers = new List<ItemUser>();
	
	/// <summary>
	/// Raised by the CurrentlySelectedItem setter only when the value changes, including a change
	/// to null.
	/// </summary>
	public static event SelectedItemChangedHandler SelectedItemChanged;
	
	#region IInputListener implementation
	void IInputListener.InputDown (Vector2 inputPosition, GameObject hitObject)
	{
		
	}

	void IInputListener.InputDrag (Vector2 inputPosition, GameObject hitObject)
	{
		
	}

	/// <summary>
	/// Runs on release while an item is held. If nothing used it, the icon flies from the cursor
	/// follower back to its slot. That flight counts one unit in flight, so the slot stays one
	/// short until it lands, just as it was while held.
	/// </summary>
	void IInputListener.InputUp (Vector2 inputPosition, GameObject hitObject)
	{
		if(CurrentlySelectedItem != null)
		{
			//animate the item jumping back to where it belongs
			if(!UsedSelectedItem)
			{
				if(m_cancelItemSound != null)
					AudioManager.PlaySFX(m_cancelItemSound);
				StartCoroutine(AnimateItemAcquisitionCoroutine(CurrentlySelectedItem, m_inventoryItemCursorFollower.transform, m_inventoryItemCursorFollower.GetComponent<Sprite>().GetSpriteUV(), m_inventoryItemCursorFollower.GetComponent<Sprite>().SpriteMaterial, null));
			}
			
			CurrentlySelectedItem = null;
			RebuildDisplay();
		}
	}
	#endregion
	
	#region Properties and Statics
	
	public static bool KeepCurrentItemSelected
	{
		get; set;
	}
	
	public static bool Hidden
	{
		get; protected set;
	}
	
	public static InventoryItem CurrentlySelectedItem
	{
		get
		{ 
			if(!s_instance)
			{
				return null;
			}
			else
			{
				return s_instance.m_currentlySelectedItem;
			}
		}
		// Selecting wires input to this display and shows the cursor icon. Clearing unregisters
		// the interloper only if something was held, so clearing twice leaves any other interloper
		// alone.
		set
		{ 
			if(!s_instance)
			{
				return;
			}
			
			// Computed before the field is overwritten, so the event below compares against the
			// old item.
			bool differentItem = (value != s_instance.m_currentlySelectedItem);
			if(value != null)
			{
				HybridInput.RegisterInterloper(s_instance);
				HybridInput.TouchscreenOffset = s_instance.m_touchscreenOffset;
				s_instance.m_inventoryItemCursorFollower.SetSpriteUV(value.m_icon);
				s_instance.m_inventoryItemCursorFollower.gameObject.active = true;
				s_instance.m_inventoryItemCursorFollower.UpdatePosition();
			}
			else
			{
				if(s_instance.m_currentlySelectedItem != null)
				{
					HybridInput.RegisterInterloper(null);
					HybridInput.TouchscreenOffset = Vector2.zero;	
				}
				s_instance.m_inventoryItemCursorFollower.gameObject.active = false;
			}
		
			s_instance.m_currentlySelectedItem = value;
		
			if(differentItem && SelectedItemChanged != null)
				SelectedItemChanged(value);
		}
	}
	public static bool UsedSelectedItem
	{
		get; set;
	}
	
	public InventoryItem[] AllItems
	{
		get
		{ 
			if(m_itemList != null)
			{
				return m_itemList.m_inventoryItems;
			}
			
			return new InventoryItem[]{};
		}
	}

	#endregion
	
	#region Functions
	//set all names and sprites
	void RebuildInternalList()
	{
		if(m_ignoreRebuildRequests)
			return;
		
		// First pass: collect display objects whose item has neither stock nor seeking left.
		List<InventoryDisplayItem> toRemove = new List<InventoryDisplayItem>();

		for(int i = 0; i < m_displayList.Count; ++i)
		{
			if(m_displayList[i].Item.Quantity == 0 && m_displayList[i].Item.Seeking == 0)
				toRemove.Add(m_displayList[i]);
		}
		
		// Entries leave the list before their objects are destroyed, so the later passes never see
		// destroyed objects.
		m_displayList.RemoveAll (delegate (InventoryDisplayItem idi) {
			return toRemove.Contains (idi);
		});
		
		foreach(InventoryDisplayItem idi in toRemove)
		{
			Destroy(idi.gameObject);
		}
		
		// Second pass: add a display object for any item with stock or seeking that lacks one. An
		// item with Quantity 0 and Seeking 2 stays listed and draws as 0/2.
		InventoryItem[] newItems = Array.FindAll(AllItems, delegate (InventoryItem item) {
			return item.Quantity > 0 || item.Seeking > 0;
		});
		
		foreach(InventoryItem item in newItems)
		{
			if(!m_displayList.Exists (delegate (InventoryDisplayItem idi) {
				return (item == idi.Item);
			}))
			{
				// Created at the origin and parented to the display; RebuildDisplay moves it onto
				// a slot.
				InventoryDisplayItem idiToAdd = Instantiate(m_itemDisplayPrefab, Vector3.zero, Quaternion.identity) as InventoryDisplayItem;
				idiToAdd.Item = item;
				idiToAdd.SetQuantityDisplayed(item.Quantity, item.Seeking);
				idiToAdd.transform.parent = transform;
				m_displayList.Add(idiToAdd);
			}
		}
		
		//if any items were removed, turn off the tooltip
		if(toRemove.Count > 0)
		{
			InventoryTab.SetTooltip(null);
		}
		
		// A held item whose stock ran out is dropped, which hides the cursor icon and releases
		// input.
		if(CurrentlySelectedItem != null && CurrentlySelectedItem.Quantity <= 0)
		{
			CurrentlySelectedItem = null;
		}
	
		RebuildDisplay();
	}
	
	//deal with the positions, retracting, show/hide counts
	void RebuildDisplay()
	{
		if(m_ignoreRebuildRequests)
			return;
		
		//loop through all items
		for(int i = 0; i < m_displayList.Count; ++i)
		{
			// Slot for list entry i. Clamping parks out-of-range entries on the first or last
			// slot, where they are hidden anyway: with 4 slots and offset 2, entry 0 gives -2,
			// which clamps to slot 0, and entry 7 gives 5, which clamps to slot 3.
			int scrollowIndex = i - m_scrollOffset;
			int clampOffsetIndex = Mathf.Clamp(scrollowIndex, 0, m_itemSlots.Length - 1);
			InventoryDisplayItem idi = m_displayList[i];
			
			//set position in parent
			int quantToDisplay = idi.Item.Quantity;
			idi.transform.position = m_itemSlots[clampOffsetIndex].transform.position;
			// Flight targets track the slot, unless the item carries a fixed override target.
			m_animatingItemTarget[idi.Item] = m_displayList[i].transform.position;
			if(idi.Item.m_overwriteAnimTargetEntry)
				m_animatingItemTarget[idi.Item] = idi.Item.m_animTargetEntry;
			
			if(scrollowIndex < 0 || scrollowIndex >= m_itemSlots.Length || Hidden || !GameGUIManager.Visible)
			{
				//case 1: the item is off-screen and can't be shown
				idi.Hide();
			}
			else if(m_animatingItemCount.ContainsKey(idi.Item))
			{
				//case 2: the item is still animating
				//decide count
				int effect = m_animatingItemCount[idi.Item];
				// Units in flight are not yet shown. Quantity 3 with 1 in flight draws 2; quantity
				// 1 with 1 in flight hides the slot.
				if(quantToDisplay - effect == 0)
				{
					idi.Hide();
				}
				else
				{
					idi.Show();
					idi.SetQuantityDisplayed(quantToDisplay - effect, idi.Item.Seeking);
				}
			}
			else if(m_currentlySelectedItem == idi.Item)
			{
				//case 3: the item is currently selected
				if(quantToDisplay == 1)
				{
					// The held unit is on the cursor, so a lone item empties its slot and 4 draw
					// as 3.
					idi.Hide();
				}
				else
				{
					idi.Show();
					idi.SetQuantityDisplayed(quantToDisplay - 1, idi.Item.Seeking);
				}
			}
			else
			{
				//normal case: show things as they are
				idi.Show();
				idi.SetQuantityDisplayed(quantToDisplay, idi.Item.Seeking);
			}
		}
		
		//deal with scroll buttons
		m_inventoryScrollLeft.Hidden = m_scrollOffset <= 0;
		// With 6 items and 4 slots, the right button hides once the offset reaches 2.
		m_inventoryScrollRight.Hidden = m_scrollOffset >= m_displayList.Count - m_itemSlots.Length;
		
		//deal with layers in slots
		for(int i = 0; i < m_itemSlots.Length; ++i)
		{
			// Empty slots, or all slots while the display is Hidden, go to their ignore layer so
			// they take no clicks.
			if(i >= m_displayList.Count || Hidden)
			{
				//case 1: no item, button disabled
				Layer.SetLayerRecursive(m_itemSlots[i], Layer.GetIgnore(m_itemSlots[i]));
			}
			else
			{
				//case 2: item there, button can be pressed
				Layer.SetLayerRecursive(m_itemSlots[i], Layer.GetDefault(m_itemSlots[i]));
			}
		}
	}

	private void MouseDownOnSlot_Instance(int slotNumber)
	{
		// Clicks on slots past the end of the list do nothing. Clicking the held item again puts
		// it down, and clicking another item with stock switches the selection to it.
		if(slotNumber + m_scrollOffset >= m_displayList.Count)
		{
			return;
		}
		
		InventoryTab.SetTooltip(m_displayList[slotNumber + Mathf.FloorToInt(m_scrollOffset)]);
		
		InventoryItem item = m_displayList[slotNumber + Mathf.FloorToInt(m_scrollOffset)].Item;
		if(CurrentlySelectedItem == item)
		{
			CurrentlySelectedItem = null;
		}
		else if(item.Quantity > 0)
		{
			CurrentlySelectedItem = item;
		}
		
		RebuildDisplay();
	}
	
	private void MouseOverSlot_Instance(int slotNumber)
	{
		if(slotNumber + m_scrollOffset >= m_displayList.Count)
		{
			return;
		}
		
		InventoryTab.SetTooltip(m_displayList[slotNumber + Mathf.FloorToInt(m_scrollOffset)]);
	}
	
	/// <summary>
	/// These wrappers, called by slot buttons, reach s_instance without a null check.
	/// </summary>
	public static void MouseDownOnSlot(int slotNumber)
	{
		s_instance.MouseDownOnSlot_Instance(slotNumber);
	}
	
	public static void MouseOverSlot(int slotNumber)
	{
		s_instance.MouseOverSlot_Instance(slotNumber);
	}

	public static void PleaseRebuildDisplay()
	{
		if(s_instance)
		{
			s_instance.RebuildDisplay();
		}
	}
	
	//animating items
	public static Coroutine AnimateItemAcquisition(InventoryItem item, Transform trans, SpriteUV uv, SpriteMaterial mat, StateVariable stateVar)
	{
		// Plays the pickup sound and runs the flight on this display. The returned Coroutine
		// finishes after the landing and the retract delay.
		if(s_instance.m_getItemSound)
			AudioManager.PlaySFX(s_instance.m_getItemSound);
		return s_instance.StartCoroutine(s_instance.AnimateItemAcquisitionCoroutine(item, trans, uv, mat, stateVar));
	}
	
	IEnumerator AnimateItemAcquisitionCoroutine(InventoryItem item, Transform trans, SpriteUV spriteUV, SpriteMaterial material, StateVariable stateVar)
	{
		if(trans == null || item == null)
		{
			Debug.LogWarning ("Can't animate item acquisition without item and transform.");
			yield break;
		}
		
		// Units this flight hides; without a state variable it is one. Overlapping flights of one
		// item add up, so two pickups in flight hide 2.
		int quantityEffect;
		if(stateVar != null)
			quantityEffect = item.VarQuantityEffect(stateVar);
		else
			quantityEffect = 1;
		
		if(m_animatingItemCount.ContainsKey(item))
		{
			m_animatingItemCount[item] += quantityEffect;
		}
		else
		{
			m_animatingItemCount[item] = quantityEffect;
		}
		
		// Temporary sprite that starts with the source's look, position, scale and rotation.
		GameObject go = new GameObject("Inventory Pickup Actor " + item.name, typeof(Sprite));
		Sprite s = go.GetComponent<Sprite>();
		s.SpriteMaterial = material;
		s.SetSpriteUV(spriteUV);
		
		//copy starting spot into variable
		s.transform.position = trans.position;
		s.transform.localScale = trans.localScale;
		s.transform.eulerAngles = trans.eulerAngles;
		Vector3 startScale = go.transform.localScale;
		
		//calculate start and end scales
		float scale = 0.0f;
		Vector3 endScale = new Vector3();
		if(item.m_icon == null)
		{
			Debug.Log ("The item you picked up has no icon.");
		}
		else
		{
			// The end scale fits the source sprite to the icon size. For a 64x64 icon and a 128x64
			// source, min(0.5, 1) gives 0.5. Without an icon, the scale is never changed.
			scale = Mathf.Min (item.m_icon.size.x / spriteUV.size.x, item.m_icon.size.y / spriteUV.size.y);
			endScale = new Vector3(scale, scale, 1.0f);
		}
		
		//scroll the inventory so the item is definitely in display
		int targetIndex = m_displayList.FindIndex(delegate (InventoryDisplayItem x) {
			return x.Item == item; 
		});
		
		// Scrolls so the item's slot sits just left of centre. With 4 slots, 12 items and target
		// 9, 9 - 1 = 8, which clamps to 0..8, so slots show entries 8 to 11. An item not in the
		// list (-1) scrolls to 0.
		if(targetIndex < m_scrollOffset || targetIndex >= (m_scrollOffset + m_itemSlots.Length))
		{
			m_scrollOffset = Mathf.Clamp(targetIndex - (m_itemSlots.Length/2 - 1), 0, Mathf.Max (0, m_displayList.Count - m_itemSlots.Length));
		}
		
		// Records the slot target and hides the units now in flight before the flight starts.
		RebuildDisplay();
		
		//calculate speed so everything moves constant speed
		Vector3 start = go.transform.position;
		Vector3 target;
		if(!m_animatingItemTarget.TryGetValue(item, out target))
			target = start;
		// Depth is snapped to the target's depth, so only the on-screen distance sets the
		// duration: 300 units at 500 per second take 0.6 s. A zero distance skips the loop.
		start.z = target.z;
		Vector3 delta = start - target;
		float distance = delta.magnitude;
		float duration = distance / m_attractRate;
		
		//duration (in seconds) is the distance divided by the velocity
		
		float time = 0.0f;
		while(time < duration)
		{
			// A level load clears the targets, which ends the flight early; a destroyed sprite
			// ends it too.
			if(!m_animatingItemTarget.ContainsKey(item))
				break;
			
			if(!go)
				break;
			
			//fractional part along animation (between 0 and 1)
			float f = time / duration;
			
			//get target (not permanent, can move due to inventory changes)
			Vector3 end = m_animatingItemTarget[item];
			
			//move toward slot
			go.transform.position = Vector3.Lerp(start, end, Mathf.SmoothStep(0.0f, 1.0f, f));
			
			//adjust scale, if applicable
			if(item.m_icon != null)
				go.transform.localScale = Vector3.Lerp(startScale, endScale, Mathf.SmoothStep(0.0f, 1.0f, f));
			
			//time management
			yield return 1;
			// Time advances after the yield, so the last drawn frame is just short of f = 1.
			time += Time.deltaTime;
		}
		
		// The guard covers counts that a level load already cleared.
		if(m_animatingItemCount.ContainsKey(item))
		{
			m_animatingItemCount[item] -= quantityEffect;
			if(m_animatingItemCount[item] == 0)
			{
				m_animatingItemCount.Remove(item);
			}
		}
		
		if(go)
		{
			Destroy(go);
		}
		
		// With the flight's units released, the slot shows its full count again.
		RebuildDisplay();
		
		yield return new WaitForSeconds(m_retractDelayAfterItemAnimation);
		
		yield break;
	}
	
	#endregion
	
	#region Statics
	/// <summary>
	/// Hidden makes RebuildDisplay hide every item and disable every slot.
	/// </summary>
	public static void TurnOff()
	{
		if(s_instance != null)
		{
			Hidden = true;
			PleaseRebuildDisplay();
		}
	}
	
	public static void TurnOn()
	{
		if(s_instance != null)
		{
			Hidden = false;
			PleaseRebuildDisplay();
		}
	}
	
	public static void RegisterItemUser(ItemUser iu)
	{
		s_instance.m_registeredItemUsers.Add(iu);
	}

	public static void DeregisterItemUser(ItemUser iu)
	{
		s_instance.m_registeredItemUsers.Remove(iu);
	}
	
	/// <summary>
	/// Adds the step directly to the offset. RebuildDisplay then hides each scroll button at its
	/// bound.
	/// </summary>
	public static void AdjustScrollTarget(int adjustment)
	{
		if(s_instance)
		{
			s_instance.m_scrollOffset = s_instance.m_scrollOffset + adjustment;
			s_instance.RebuildDisplay();
		}
	}
	
	/// <summary>
	/// Overrides the flight target only until the next RebuildDisplay writes the slot position
	/// again.
	/// </summary>
	public static void AddAnimatingItemTargetEntry (InventoryItem item, Vector3 pos)
	{
		s_instance.m_animatingItemTarget[item] = pos;
	}
	
	/// <summary>
	/// True while any units of the item are counted in flight, whether from a sprite flight or from
	/// ForceAnimate.
	/// </summary>
	public static bool IsAnimating(InventoryItem item)
	{
		if(s_instance.m_animatingItemCount.ContainsKey(item))
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	#endregion
	
	#region IStateListener implementation
	/// <summary>
	/// Every StateManager subscription made in Start lands here and rebuilds the item list.
	/// </summary>
	public void OnStateChange ()
	{
		RebuildInternalList();
	}
	#endregion
	
	#region IInputInterloper implementation
	/// <summary>
	/// Press and drag return false; only release is handled.
	/// </summary>
	public bool InputDown (Vector2 inputPosition, GameObject hitObject)
	{
		return false;
	}

	public bool InputDrag (Vector2 inputPosition, GameObject hitObject)
	{
		return false;
	}

	/// <summary>
	/// Runs the interloper release logic directly and ignores its result.
	/// </summary>
	public static void PassInputUp(Vector2 inputPosition, GameObject hitObject)
	{
		Debug.Log ("Pass Input to InventoryDisplay");
		s_instance.InputUp(inputPosition, hitObject);
	}
	
	/// <summary>
	/// Handles release while an item is held. UsedSelectedItem is reset on each release. A hit
	/// object with an ItemUser returns false before the selection is touched. Releasing over the
	/// slot that holds the same item counts as used, so no flight back runs. Any other release goes
	/// to the listener handler, which clears the selection.
	/// </summary>
	public bool InputUp (Vector2 inputPosition, GameObject hitObject)
	{
		if(m_currentlySelectedItem == null)
			return false;
		
		UsedSelectedItem = false;
		
		//if the active item user wants this item, pass the input off to it instead of returning
		if(hitObject != null)
		{
			ItemUser[] components = hitObject.GetComponents<ItemUser>();
			if(components.Length > 0)
			{
				return false;
			}	
			
			//if hitObject IS NOT an ItemUser, but IS an inventory button, check to see if the object in the currently hovered inventory slot is the "CurrentlySelectedItem"
			InventoryButton ib = hitObject.GetComponent<InventoryButton>();
			if(ib != null)
			{
				// With offset 3, slot 1 refers to entry 4; the item counts as used only if that
				// entry is the held item.
				if((ib.SlotNumber + m_scrollOffset < m_displayList.Count) && (m_displayList[ib.SlotNumber + Mathf.FloorToInt(m_scrollOffset)].Item == m_currentlySelectedItem))
				{
					UsedSelectedItem = true;
				}
			}
		}
		
		//send the input up through the same channels as normal UI input.  InventoryButtons will see this input,
		//but if we're not using the currently selected item, we don't want to see that
		((IInputListener)this).InputUp(inputPosition, hitObject);
		
		return true;
	}
	
	/// <summary>
	/// Skips the interloper checks, so the selection is always cleared, and the item flies back
	/// unless UsedSelectedItem is already true.
	/// </summary>
	public static void PassInputUpListener(Vector2 inputPosition, GameObject hitObject) 
	{
		((IInputListener)s_instance).InputUp(inputPosition, hitObject);
	}
	#endregion
	
	#region monobehaviour overrides
	
	//This is a subscriber
	void Awake()
	{
		// The first instance becomes s_instance. Each instance still subscribes the static
		// handlers, which always write into s_instance's list.
		if(s_instance != null)
		{
			Debug.LogWarning ("Multiple instances of InventoryDisplay singleton.");
		}
		else
		{
			s_instance = this;
		}
		
		ProfileManager.RegisterDependent(this);
		ItemUser.Registering += RegisterItemUser;
		ItemUser.Deregistering += DeregisterItemUser;
	}
	
	// Subscribe to all the states that affect the inventory
	// to make sure we don't have to update constantly ever
	// time they change
	void Start()
	{
		// Subscribes to each item's six state-variable arrays. A null item or a null array is
		// logged and skipped, and the list is built once at the end.
		HybridInput.AddListener(this);
		
		for(int itemIndex = 0; itemIndex < AllItems.Length; ++itemIndex)
		{
			InventoryItem item = AllItems[itemIndex];
			
			if(item == null)
			{
				Debug.LogError ("There's a null item in the inventory display item list. List needs to be rebuilt.");
				continue;
			}
			
			//enablers
			if(item.m_enablers == null)
			{
				Debug.LogError ("No enablers for " + item.name);
			}
			else
			{
				for(int i = 0; i < item.m_enablers.Length; ++i)
				{
					StateManager.Subscribe(item.m_enablers[i], this);
				}
			}
			
			//disablers
			if(item.m_disablers == null)
			{
				Debug.LogError ("No disablers for " + item.name);
			}
			else
			{
				for(int i = 0; i < item.m_disablers.Length; ++i)
				{
					StateManager.Subscribe(item.m_disablers[i], this);
				}
			}
			
			//seekers
			if(item.m_seekers == null)
			{
				Debug.LogError ("No seekers for " + item.name);
			}
			else
			{
				for(int i = 0; i < item.m_seekers.Length; ++i)
				{
					StateManager.Subscribe(item.m_seekers[i], this);
				}
			}
			
			//int enablers
			if(item.m_intEnablers == null)
			{
				Debug.LogError ("No enablers for " + item.name);
			}
			else
			{
				for(int i = 0; i < item.m_intEnablers.Length; ++i)
				{
					StateManager.Subscribe(item.m_intEnablers[i], this);
				}
			}
			
			//int disablers
			if(item.m_intDisablers == null)
			{
				Debug.LogError ("No disablers for " + item.name);
			}
			else
			{
				for(int i = 0; i < item.m_intDisablers.Length; ++i)
				{
					StateManager.Subscribe(item.m_intDisablers[i], this);
				}
			}
			
			//int seekers
			if(item.m_intSeekers == null)
			{
				Debug.LogError ("No seekers for " + item.name);
			}
			else
			{
				for(int i = 0; i < item.m_intSeekers.Length; ++i)
				{
					StateManager.Subscribe(item.m_intSeekers[i], this);
				}
			}
		}
		
		RebuildInternalList();
	}
	
	// if any ItemUser relies on an item currently in inventory, mark the inventory as forced up
	void Update()
	{
		// Checks every frame whether any registered ItemUser wants a displayed item. It then
		// rebuilds the display, so changes to Hidden and GameGUIManager.Visible show up within a
		// frame.
		bool needsDisplay = false;
		for(int i = 0; i < m_displayList.Count; ++i)
		{
			InventoryDisplayItem item = m_displayList[i];
			if(m_registeredItemUsers.Exists(delegate (ItemUser iu) {
				return iu.DesiredItems().Contains(item.Item);
				}))
			{
				needsDisplay = true;
				break;
			}
		}
		
		if(needsDisplay && !m_forcedInventoryUp)
		{
			m_forcedInventoryUp = true;
		}
		else if(!needsDisplay && m_forcedInventoryUp)
		{
			m_forcedInventoryUp = false;
		}
		
		RebuildDisplay();
	}
	
	void OnApplicationQuit()
	{
		// Stops all later rebuilds once quitting begins.
		m_ignoreRebuildRequests = true;
	}
	
	// As the new scene loads, clear all animation targets
	// and counts
	void OnLevelWasLoaded()
	{
		// Running flights stop on their next frame because their target is gone, and their final
		// decrement finds no count to change.
		m_animatingItemTarget.Clear();
		m_animatingItemCount.Clear();
		
		m_forcedInventoryUp = false;
	}
	#endregion
	
	#region IProfileDependent implementation
	
	/// <summary>
	/// Only re-lays out the current list; it is not rebuilt from the items.
	/// </summary>
	public void ProfileReset()
	{
		PleaseRebuildDisplay();
	}
	#endregion

	
	/// <summary>
	/// Counts units as in flight without a sprite, so they are hidden at once: quantity 2 with an
	/// effect of 2 hides the slot. Undo it with ForceStopAnimate using the same state variable.
	/// </summary>
	public static void ForceAnimate(InventoryItem item, StateVariable stateVar)
	{
		int quantityEffect;
		if(stateVar != null)
			quantityEffect = item.VarQuantityEffect(stateVar);
		else
			quantityEffect = 1;
		
		if(s_instance.m_animatingItemCount.ContainsKey(item))
		{
			s_instance.m_animatingItemCount[item] += quantityEffect;
		}
		else
		{
			s_instance.m_animatingItemCount[item] = quantityEffect;
		}
		
		s_instance.RebuildDisplay();
	}
	
	/// <summary>
	/// Makes no rebuild call; the next Update's RebuildDisplay shows the restored count.
	/// </summary>
	public static void ForceStopAnimate(InventoryItem item, StateVariable stateVar)
	{
		int quantityEffect;
		if(stateVar != null)
			quantityEffect = item.VarQuantityEffect(stateVar);
		else
			quantityEffect = 1;
		
		if(s_instance.m_animatingItemCount.ContainsKey(item))
		{
			s_instance.m_animatingItemCount[item] -= quantityEffect;
			if(s_instance.m_animatingItemCount[item] == 0)
			{
				s_instance.m_animatingItemCount.Remove(item);
			}
		}
	}
}

/// <summary>
/// One slot's visuals: the icon, a count drawn as a lone number or as numerator, separator and
/// denominator, plus checkmark and lock animations. InventoryDisplay drives it through Item,
/// SetQuantityDisplayed, Show and Hide.
/// </summary>
[AddComponentMenu("GUI/Inventory/Inventory Display Item")]
public class InventoryDisplayItem : MonoBehaviour
{
	//Editor defined
	public Sprite m_icon;
	public Sprite m_numeratorSprite;
	public Sprite m_denominatorSprite;
	public Sprite m_separatorSprite;
	public SpriteUV m_separatorSpriteUV;
	public Transform m_numeratorAlonePos;
	public Transform m_numeratorWithDenomPos;
	
	public SpriteAnimation m_checkmark, m_lock;
	
	/// <summary>
	/// Alpha for items not available in the loaded scene.
	/// </summary>
	private const float COLLECTABLE_FADE = 0.15f;
	private const float CREATED_FADE = 0.3f;

	//Public
	public bool m_isFound = false;
	/// <summary>
	/// Digit sprites indexed by number; its length bounds the counts that can be drawn. With 10
	/// entries, 12 clamps to 9.
	/// </summary>
	public SpriteUV[] m_quantitySpriteUVs;
	/// <summary>
	/// Show and Hide act only on a change of this flag.
	/// </summary>
	public bool m_shown = false;
	
	//Hidden
	protected InventoryItem m_item;
	/// <summary>
	/// Last drawn counts, kept to skip redundant sprite updates; both start at 0.
	/// </summary>
	protected int m_numerator, m_denominator;
	
	#region properties
	public InventoryItem Item
	{
		get
		{
			return m_item;
		}
		set
		{
			m_item = value;
			// Swapping the item redraws the icon only while the slot is shown.
			if(m_shown) SetFound (m_isFound);
		}
	}
	
	public Color IconColor
	{
		set
		{
			m_icon.renderer.material.color = value;
		}
	}
	
	public Color CountColor
	{
		set
		{
			Color c = value;
			m_numeratorSprite.renderer.material.color = c;
			m_denominatorSprite.renderer.material.color = c;
			m_separatorSprite.renderer.material.color = c;
		}
	}
	#endregion
	
	#region public functions
	//scroll hides it
	public void Hide()
	{
		// The first hide clears all four sprites. The count sprites are also cleared on every
		// call, which wipes counts drawn by SetQuantityDisplayed while hidden.
		if(m_shown)
		{
			m_shown = false;
			m_icon.SetSpriteUV((SpriteUV)null);
			m_numeratorSprite.SetSpriteUV((SpriteUV)null);
			m_denominatorSprite.SetSpriteUV((SpriteUV)null);
			m_separatorSprite.SetSpriteUV((SpriteUV)null);
		}
		
		if(m_numeratorSprite.GetSpriteUV() != null)
			m_numeratorSprite.SetSpriteUV((SpriteUV)null);
		if(m_denominatorSprite.GetSpriteUV() != null)
			m_denominatorSprite.SetSpriteUV((SpriteUV)null);
		if(m_separatorSprite.GetSpriteUV() != null)
			m_separatorSprite.SetSpriteUV((SpriteUV)null);
	}
	
	//inv hides it partially
	public void HidePartial()
	{
		// Keeps the icon but removes the counts, and fades all four sprites to the collectable
		// alpha while keeping the icon's colour.
		m_shown = false;
		m_icon.SetSpriteUV(m_item.m_icon);
		m_numeratorSprite.SetSpriteUV((SpriteUV)null);
		m_denominatorSprite.SetSpriteUV((SpriteUV)null);
		m_separatorSprite.SetSpriteUV((SpriteUV)null);
		
		Color fadedColor = new Color(m_icon.renderer.material.color.r, m_icon.renderer.material.color.g, m_icon.renderer.material.color.b, COLLECTABLE_FADE);
		m_icon.renderer.material.color = fadedColor;
		m_numeratorSprite.renderer.material.color = fadedColor;
		m_denominatorSprite.renderer.material.color = fadedColor;
		m_separatorSprite.renderer.material.color = fadedColor;
	}
	
	public void Show()
	{
		//SetFound will ensure the correct sprite is in place
		if(!m_shown)
		{
			// Redraws only on the hidden-to-shown transition; counts set while hidden take effect
			// here.
			m_shown = true;
			
			SetFound(m_isFound);
			UpdateQuantitySprites();
		}
	}
	
	public void SetQuantityDisplayed(int numerator, int denominator)
	{
		if(numerator == m_numerator && denominator == m_denominator)
		{
			return;
		}
		
		// Both values are clamped to valid indices into m_quantitySpriteUVs.
		m_numerator = Mathf.Clamp(numerator, 0, m_quantitySpriteUVs.Length - 1);
		m_denominator = Mathf.Clamp(denominator, 0, m_quantitySpriteUVs.Length - 1);
		UpdateQuantitySprites();
	}
	#endregion
	
	#region protected functions
	/// <summary>
	/// A zero denominator draws a lone count, and only from 2 up, so a single item shows just its
	/// icon. A nonzero denominator draws the fraction, for example 1/3, with the numerator at its
	/// fraction position.
	/// </summary>
	protected void UpdateQuantitySprites()
	{
		//if denominator is 0
		if(m_denominator == 0)
		{
			//get rid of denominator and separator sprite
			m_denominatorSprite.SetSpriteUV((SpriteUV)null);
			m_separatorSprite.SetSpriteUV((SpriteUV)null);
			
			//check if numerator is showable
			if(m_numerator >= 2)
			{
				//if it is, make sure it's sprite and repositioned numerator are set
				m_numeratorSprite.SetSpriteUV(m_quantitySpriteUVs[m_numerator]);
				m_numeratorSprite.transform.localPosition = 
					m_numeratorAlonePos.localPosition;
				m_numeratorSprite.transform.localRotation = 
					m_numeratorAlonePos.localRotation;
				m_numeratorSprite.transform.localScale = 
					m_numeratorAlonePos.localScale;
			}
			else
			{
				//if it isn't, erase its sprite
				m_numeratorSprite.SetSpriteUV((SpriteUV)null);
			}
		}
		else
		{
			//if denominator isn't 0, everything should be set up correctly
			m_numeratorSprite.SetSpriteUV(m_quantitySpriteUVs[m_numerator]);
			m_denominatorSprite.SetSpriteUV(m_quantitySpriteUVs[m_denominator]);
			m_separatorSprite.SetSpriteUV(m_separatorSpriteUV);
			m_numeratorSprite.transform.localPosition = 
				m_numeratorWithDenomPos.localPosition;
			m_numeratorSprite.transform.localRotation = 
				m_numeratorWithDenomPos.localRotation;
			m_numeratorSprite.transform.localScale = 
				m_numeratorWithDenomPos.localScale;
		}
	}
	
	public void SetFound(bool b)
	{
		// Returns without storing the flag when there is no icon or the object is inactive.
		if(m_icon == null || !gameObject.active)
			return;
		
		m_isFound = b;
		
		if(m_isFound)
		{
			if(m_item.m_isCreated)
			{
				m_icon.SetSpriteUV(m_item.m_icon);
			}
			else
			{
				m_icon.SetSpriteUV(m_item.m_icon);
				
				//this is kind of hokey, but it's hard to add to the tab manager without directly referencing the binding
				if(InventoryItemTabManager.IsShowing(m_item.name))
				{
					//make sure the check's showing
					m_checkmark.Play();
					// For a name already recorded as showing, the checkmark is put in place here
					// directly; the coroutine path runs only once per item.
					m_checkmark.Stop();
					m_checkmark.GetComponent<Sprite>().Sync();
				}
				else if(!m_checkmark.Playing)
				{
					StartCoroutine(__AddToShowing());
				}
			}
		}
		else
		{
			if(m_item.m_isCreated)
			{
				m_icon.SetSpriteUV(m_item.m_icon);
			}
			else
			{
				m_icon.SetSpriteUV(m_item.m_icon);
				// A locked item shows the first lock frame and is recorded as locked. Once it is
				// unlocked, the recorded lock plays its animation a single time and is then
				// removed.
				if(!m_item.Unlocked)
				{
					m_lock.GetComponent<Sprite>().FadeToSpriteUV(m_lock.m_sequence.sprites[0], 0.1f);
					m_lock.transform.localPosition = (Vector3)(m_lock.m_sequence.offsets[0]);
					InventoryItemTabManager.AddToLocked(m_item.name);
				}
				else if(InventoryItemTabManager.IsLocked(m_item.name) && m_lock.enabled && !m_lock.Playing)
				{
					m_lock.Play();
					StartCoroutine(__RemoveLock());
				}
				
				//OVERRIDE for collectables in other scenes
				if(!m_item.AvailableInScene(Application.loadedLevelName))
				{
					// Items not available in the loaded scene are faded, whatever their lock
					// state.
					Color fadedColor = new Color(m_icon.renderer.material.color.r, 
							m_icon.renderer.material.color.g, m_icon.renderer.material.color.b, COLLECTABLE_FADE);
					m_icon.renderer.material.color = fadedColor;
					m_numeratorSprite.renderer.material.color = fadedColor;
					m_denominatorSprite.renderer.material.color = fadedColor;
					m_separatorSprite.renderer.material.color = fadedColor;
				}
			}
		}
	}
	#endregion
	
	/// <summary>
	/// Waits a frame, then waits while the tab manager animates the item, plays the checkmark to
	/// its end and records the name. Later SetFound calls then show the checkmark directly.
	/// </summary>
	public IEnumerator __AddToShowing()
	{
		if(InventoryItemTabManager.IsShowing(m_item.name))
		{
			yield break;
		}
		
		yield return null;
		while(InventoryItemTabManager.IsAnimating(m_item))
		{
			yield return null;	
		}
		
		m_checkmark.Play();
		yield return null;
		
		while(m_checkmark.Playing)
		{
			yield return null;
		}
		m_checkmark.GetComponent<Sprite>().Sync();
		InventoryItemTabManager.AddToShowing(m_item.name);
		
		yield break;
	}
	
	/// <summary>
	/// Waits for the lock animation, fades the lock out and drops the locked record, so it does not
	/// play again.
	/// </summary>
	public IEnumerator __RemoveLock()
	{
		if(!InventoryItemTabManager.IsLocked(m_item.name))
		{
			yield break;
		}
		
		while(m_lock.Playing)
		{
			yield return null;	
		}
		
		m_lock.GetComponent<Sprite>().FadeToSpriteUV(null, 0.1f);
		
		InventoryItemTabManager.RemoveLocked(m_item.name);
	}
}
