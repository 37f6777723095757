/*
 * A single scene-wide instance drives the inventory interface, which has three parts: a row of
 * category tabs built from tab infos whose Quantity is above zero, a scrolling strip of held or
 * sought items, and a collection view listing the selected tab's items. In Start the manager
 * subscribes to every enabler, disabler and seeker state variable, so each state change reaches
 * OnStateChange. That call runs RebuildItemList and RebuildTabList, which create or destroy
 * display objects and then place them in slots through RebuildItemDisplay; tab layout is put off
 * to Update through a dirty flag. Picking an item puts its icon on a cursor follower and routes
 * input through this class until release. Acquisition flights count their in-flight quantity so
 * slots show only what has landed. After each flight, CheckForCreatedItems looks for tabs whose
 * every item has been gathered, and presents their created item.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
/// <summary>
/// Acts both as a HybridInput interloper (the bool-returning Input methods, registered only while
/// an item is held) and as a plain listener (the explicit void InputUp, added in Start).
/// </summary>
public class InventoryItemTabManager : MonoBehaviour, IProfileDependent, IStateListener, IInputInterloper, IInputListener
{
	/// <summary>
	/// Inventory shows the scrollable strip over its background; Collection shows the selected
	/// tab's items in the collection slots and hides both scroll buttons.
	/// </summary>
	public enum MANAGER_MODE
	{
		Inventory,
		Collection,
	}
	
	/// <summary>
	/// Width, in layout units, that the tab row is fitted into; UpdateTabs compares twice the
	/// summed tab real estate against it.
	/// </summary>
	private const int DISPLAY_WIDTH = 450;
	/// <summary>
	/// Unselected tabs step their depth by ZPOS_INC away from START_ZPOS, and the selected tab
	/// alone sits at SELECTED_ZPOS.
	/// </summary>
	private const int START_ZPOS = -5;
	private const int SELECTED_ZPOS = -50;
	private const int ZPOS_INC = 5;
	
	/// <summary>
	/// Set by the first Awake only, and every static member goes through it, so those members need
	/// that Awake to have run.
	/// </summary>
	private static InventoryItemTabManager s_instance = null;
	
	/// <summary>
	/// Persisted counter for tab ids: each tab whose own id variable is still 0 gets the next
	/// value, so ids run 1, 2, 3 in order of first display, and CompareTabs sorts by them.
	/// </summary>
	public StateInt m_inventoryTabManagerIdStateVar;
	
	private InventoryItemTab m_selectedItemTab = null;
	private List<InventoryItemTab> m_displayTabList = new List<InventoryItemTab>();
	/// <summary>
	/// Item names checked, in this order after m_itemsLocked, to pick the action queue when a
	/// collection slot is clicked.
	/// </summary>
	public List<string> m_itemsShowing = new List<string>();
	public List<string> m_itemsLocked = new List<string>();
	
	/// <summary>
	/// Dirty flag for tab layout; Update runs UpdateTabs once the next frame, however many rebuilds
	/// set it in between.
	/// </summary>
	private bool m_bUpdateTabs = false;
	private int m_paddingModifer = 0;

	public  InventoryItemTabList m_tabList;

	public InventoryItemTab m_itemTabDisplayPrefab;
	public InventoryItemList m_itemList;
	/// <summary>
	/// Inventory entries persist across rebuilds and only change when items appear or run out;
	/// collection entries are destroyed and recreated on every RebuildItemList.
	/// </summary>
	private List<InventoryDisplayItem> m_inventoryDisplayList = new List<InventoryDisplayItem>();
	private List<InventoryDisplayItem> m_itemCollectionDisplayList = new List<InventoryDisplayItem>();
	/// <summary>
	/// Set in OnApplicationQuit; after that, every rebuild and UpdateTabs returns at once, so
	/// nothing is instantiated or destroyed while the application shuts down.
	/// </summary>
	private static bool m_ignoreRebuildRequests = false;
	public AudioClip[] m_getItemSounds;
	private MANAGER_MODE m_mode = MANAGER_MODE.Inventory;
	
	public GameObject[] m_inventoryItemSlots;
	public GameObject[] m_itemCollectionSlots;
	public GameObject m_inventoryBackground;
	public InventoryDisplayItem m_itemDisplayPrefab;
	
	public GameObject m_itemAnimationParticle; // This will be an animating item acquisition.
	
	public AudioClip m_getItemSound;
	public AudioClip m_cancelItemSound;
	public CursorFollower m_inventoryItemCursorFollower;
	/// <summary>
	/// Handed to HybridInput.TouchscreenOffset while an item is held, and reset to zero on release.
	/// </summary>
	public Vector2 m_touchscreenOffset;
	
	public InventoryScrollButton m_inventoryScrollLeft;
	public InventoryScrollButton m_inventoryScrollRight;

	/// <summary>
	/// Any of these four queues may be left null; MouseDownOnSlot_Instance checks each one before
	/// starting it.
	/// </summary>
	public ActionQueue m_collectionAQLocked;
	public ActionQueue m_collectionAQFound;
	public ActionQueue m_collectionAQAvailable;
	public ActionQueue m_collectionAQElsewhere;
	
	/// <summary>
	/// Where each item's flight ends, filled by RebuildItemDisplay from slot positions or the
	/// item's own override, or set by AddAnimatingItemTargetEntry. The flight coroutine reads it
	/// every frame, so a change redirects a flight in progress, and a removed key ends it.
	/// </summary>
	private Dictionary<InventoryItem, Vector3> m_animatingItemTarget = new Dictionary<InventoryItem, Vector3>();
	/// <summary>
	/// Quantity of each item still in flight; RebuildItemDisplay subtracts it from the shown count.
	/// A key is removed when its count returns to zero, so IsAnimating is true only while some
	/// quantity is in flight.
	/// </summary>
	private Dictionary<InventoryItem, int> m_animatingItemCount = new Dictionary<InventoryItem, int>();
	
	/// <summary>
	/// While true, Update snaps the manager to m_CEYPos and forces Inventory mode every frame;
	/// otherwise it holds y at m_SEYPos.
	/// </summary>
	public StateBool m_SEComplete;
	public float m_SEYPos; //position for SE
	public float m_CEYPos; //position for CE
	
	/// <summary>
	/// Index of the inventory entry shown in slot 0; AdjustScrollTarget changes it, and
	/// RebuildItemDisplay clamps it when positive.
	/// </summary>
	private int m_scrollOffset = 0;
	private InventoryItem m_currentlySelectedItem = null;
	
	private List<ItemUser> m_registeredItemUsers = new List<ItemUser>();
	
	private static int s_id = 0;
	
	/// <summary>
	/// Raised from the CurrentlySelectedItem setter only when the new value differs from the old,
	/// with null on deselection.
	/// </summary>
	public static event SelectedItemChangedHandler SelectedItemChanged;
	
	// IInputListener interface
	void IInputListener.InputDown(Vector2 inputPosition, GameObject hitObject)
	{
	}
	void IInputListener.InputDrag(Vector2 inputPosition, GameObject hitObject)
	{
	}
	/// <summary>
	/// On release with an item held: if the release did not use it (see the interloper InputUp),
	/// the cancel sound plays and the icon flies from the cursor follower back to its slot,
	/// counting one unit. The selection is then cleared and the slots redrawn, so the held item's
	/// slot reappears.
	/// </summary>
	void IInputListener.InputUp(Vector2 inputPosition, GameObject hitObject)
	{
		if ( CurrentlySelectedItem != null)
		{
			if ( ! UsedSelectedItem )
			{
				if (m_cancelItemSound != null)
				{
					AudioManager.PlaySFX(m_cancelItemSound);
				}
				
				StartCoroutine( AnimateItemAcquisitionCoroutine(
					CurrentlySelectedItem,
					m_inventoryItemCursorFollower.transform,
					m_inventoryItemCursorFollower.GetComponent<Sprite>().GetSpriteUV(),
					m_inventoryItemCursorFollower.GetComponent<Sprite>().SpriteMaterial,
					null
				) );
			}
			
            CurrentlySelectedItem = null;
			RebuildItemDisplay();
		}
	}
	public static AudioClip[] GetItemSounds
	{
		get{ return s_instance.m_getItemSounds; }
	}
	
	/// <summary>
	/// The showing and locked lists are kept free of duplicates because every add checks membership
	/// first; RemoveLocked is a no-op for names not present.
	/// </summary>
	public static bool IsShowing(string itemName)
	{
		return s_instance.m_itemsShowing.Contains(itemName);
	}
	
	public static void AddToShowing(string itemName)
	{
		if(!IsShowing(itemName))
			s_instance.m_itemsShowing.Add(itemName);
	}
	
	public static bool IsLocked(string itemName)
	{
		return s_instance.m_itemsLocked.Contains(itemName);
	}
	
	public static void AddToLocked(string itemName)
	{
		if(!IsLocked(itemName))
			s_instance.m_itemsLocked.Add(itemName);
	}
	
	public static void RemoveLocked(string itemName)
	{
		if( IsLocked(itemName) )
		{
			s_instance.m_itemsLocked.Remove(itemName);
		}
	}
	
	public static bool KeepCurrentItemSelected
	{
		get; set;
	}
	
	/// <summary>
	/// Set only by TurnOff and TurnOn, each of which also triggers a full redraw.
	/// </summary>
	public static bool Hidden
	{
		get; protected set;
	}
	
	/// <summary>
	/// Both accessors do nothing without an instance, so early callers read null and their writes
	/// are dropped.
	/// </summary>
	public static InventoryItem CurrentlySelectedItem
	{
		get
		{
			if ( s_instance == null ) return null;
			return s_instance.m_currentlySelectedItem;
		}
		set
		{
			if ( s_instance == null ) return;
			// Compared before the field is written, so the event fires only on a real change.
			bool changed = value != s_instance.m_currentlySelectedItem;
			if ( value != null )
			{
				// Registering as interloper sends the next release to InputUp here before other
				// listeners; the follower takes the item's icon and jumps to the pointer at once.
				HybridInput.RegisterInterloper( s_instance );
				HybridInput.TouchscreenOffset = s_instance.m_touchscreenOffset;
				s_instance.m_inventoryItemCursorFollower.SetSpriteUV(value.m_icon);
				s_instance.m_inventoryItemCursorFollower.gameObject.active = true;
				s_instance.m_inventoryItemCursorFollower.UpdatePosition();
			}
			else
			{
				// Clearing is undone only when something was held, so setting null twice does not
				// unregister another interloper.
				if ( s_instance.m_currentlySelectedItem != null )
				{
					HybridInput.RegisterInterloper( null );
					HybridInput.TouchscreenOffset = Vector2.zero;
				}
				s_instance.m_inventoryItemCursorFollower.gameObject.active = false;
			}
			s_instance.m_currentlySelectedItem = value;
			
			if ( changed && SelectedItemChanged != null )
			{
				SelectedItemChanged( value );
			}
		}
	}
	
	/// <summary>
	/// Reset to false at the start of each interloper InputUp and set true only when the release
	/// lands on the held item's own slot; the listener InputUp reads it to decide whether the icon
	/// flies back.
	/// </summary>
	public static bool UsedSelectedItem
	{
		get; set;
	}
	
	/// <summary>
	/// Returns an empty array when no list asset is assigned, so Start and RebuildTabList loop zero
	/// times instead of failing.
	/// </summary>
	public InventoryItemTabInfo[] AllTabs
	{
		get
		{
			if (m_tabList != null)
				return m_tabList.m_inventoryItemTabs;
			return new InventoryItemTabInfo[0];
		}
	}
	
	public InventoryItem[] AllItems
	{
		get
		{
			if (m_itemList != null)
				return m_itemList.m_inventoryItems;
			return new InventoryItem[0];
		}
	}
	
	/// <summary>
	/// A second instance does not replace s_instance, yet it still registers for profile resets and
	/// ItemUser events; those event handlers act on s_instance.
	/// </summary>
	protected virtual void Awake()
	{
		if( s_instance == null )
		{
			s_instance = this;
		}
		
		ProfileManager.RegisterDependent( this );
		
		ItemUser.Registering += RegisterItemUser;
		ItemUser.Deregistering += DeregisterItemUser;
	}
	
	//=========================================================================
	// IProfileDependent interface methods
	
	public void ProfileReset()
	{
		// A profile reset rebuilds tabs first so the selected tab exists before the item and
		// collection lists are rebuilt.
		PleaseRebuildTabList();
		PleaseRebuildItemDisplay();
	}
	
	public static void PleaseRebuildTabList()
	{
		if ( s_instance )
		{
			s_instance.RebuildTabList();
		}
	}
	
	public static void PleaseRebuildItemDisplay()
	{
		if ( s_instance )
		{
			// RebuildItemList also ends with RebuildItemDisplay, so this path draws the slots
			// twice.
			s_instance.RebuildItemDisplay();
			s_instance.RebuildItemList();
		}
	}
	
	public static void ForceCheckInventoryTabs()
	{
		// Starts a new check each call; overlapping checks wait in CheckForCreatedItems until the
		// running one ends.
		s_instance.StartCoroutine( s_instance.CheckForCreatedItems() );
	}
	
	//=========================================================================
	// Update methods
	
	// Use this for initialization
	private void Start ()
	{
		// Subscribes to every enabler and disabler of each tab, after EvaluateTab, and to all six
		// state-variable arrays of each item, so any of them changing calls OnStateChange. Null
		// entries and null arrays are logged and skipped.
		HybridInput.AddListener( this );
		
		//add the listeners for the tabs and items
		for(int i = 0; i < AllTabs.Length; i++)
		{
			InventoryItemTabInfo tab = AllTabs[i];
			if (tab == null)
			{
				Debug.LogError("There's a null item tab in the inventory tab display item list. List needs to be rebuilt.");
				continue;
			}
			else
			{
				tab.EvaluateTab();
				if (tab.m_enablers == null)
				{
					Debug.LogError("No enablers for " + tab.name);
				}
				else
				{
					for (int j = 0; j < tab.m_enablers.Length; j++)
					{
						StateManager.Subscribe(tab.m_enablers[j] , this);
					}
				}
				if (tab.m_disablers == null)
				{
					Debug.LogError("No disablers for " + tab.name);
				}
				else
				{
					for (int j = 0; j < tab.m_disablers.Length; j++)
					{
						StateManager.Subscribe(tab.m_disablers[j] , this);
					}
				}
			}
		}
		for(int i = 0; i < AllItems.Length; i++)
		{
			InventoryItem item = AllItems[i];
			
			if (item == null)
			{
				Debug.LogError("There's a null item in the inventory display item list. List needs to be rebuilt.");
				continue;
			}
			else
			{
				if (item.m_enablers == null)
				{
					Debug.LogError("No enablers for " + item.name);
				}
				else
				{
					for (int j = 0; j < item.m_enablers.Length; j++)
					{
						StateManager.Subscribe(item.m_enablers[j] , this);
					}
				}
				if (item.m_disablers == null)
				{
					Debug.LogError("No disablers for " + item.name);
				}
				else
				{
					for (int j = 0; j < item.m_disablers.Length; j++)
					{
						StateManager.Subscribe(item.m_disablers[j] , this);
					}
				}
				if (item.m_seekers == null)
				{
					Debug.LogError("No seekers for " + item.name);
				}
				else
				{
					for (int j = 0; j < item.m_seekers.Length; j++)
					{
						StateManager.Subscribe(item.m_seekers[j] , this);
					}
				}
				
				if (item.m_intEnablers == null)
				{
					Debug.LogError("No enablers for " + item.name);
				}
				else
				{
					for (int j = 0; j < item.m_intEnablers.Length; j++)
					{
						StateManager.Subscribe(item.m_intEnablers[j] , this);
					}
				}
				if (item.m_intDisablers == null)
				{
					Debug.LogError("No disablers for " + item.name);
				}
				else
				{
					for (int j = 0; j < item.m_intDisablers.Length; j++)
					{
						StateManager.Subscribe(item.m_intDisablers[j] , this);
					}
				}
				if (item.m_intSeekers == null)
				{
					Debug.LogError("No seekers for " + item.name);
				}
				else
				{
					for (int j = 0; j < item.m_intSeekers.Length; j++)
					{
						StateManager.Subscribe(item.m_intSeekers[j] , this);
					}
				}
			}
		}
		
		// Tabs are built before items so the collection list has a selected tab to read.
		RebuildTabList();
		RebuildItemList();
	}

	/// <summary>
	/// Seconds since the last periodic created-items check.
	/// </summary>
	float m_checkTabsDelay=0;
	/// <summary>
	/// True while a CheckForCreatedItems coroutine is running; later checks spin on it so only one
	/// evaluates tabs at a time.
	/// </summary>
	bool m_checkingForCreatedItems = false;

	//run each frame updates
	void Update ()
	{	
		if(m_SEComplete.Value)
		{
			if(transform.position.y != m_CEYPos)
			{
				transform.position = new Vector3(transform.position.x,m_CEYPos,transform.position.z);
			}
			
			
			if (GetMode() != MANAGER_MODE.Inventory)
			{
				SetMode(MANAGER_MODE.Inventory);
			}
			
		}else{
			
			if(transform.position.y != m_SEYPos)
			{
				transform.position = new Vector3(transform.position.x,m_SEYPos,transform.position.z);
			}
		}
		if(m_bUpdateTabs==true )
		{
			UpdateTabs();
		}
		
		//Keep checking tabs every few seconds.
		m_checkTabsDelay += Time.deltaTime;
		// Reset to zero rather than reduced by three, so a long frame does not trigger
		// back-to-back checks.
		if( m_checkTabsDelay >= 3 /* Three-second delays on checking for new items. */)
		{
			ForceCheckInventoryTabs();
			m_checkTabsDelay = 0;
		}
	}
	
	void OnApplicationQuit()
	{
		m_ignoreRebuildRequests = true;
	}
	
	// Adds a new tab
	public static void AddTab()
	{
		s_instance.AddTab( new InventoryItemTabInfo() );
		s_instance.m_bUpdateTabs = true;
	}
	
	/// <summary>
	/// Any held item first flies back and is deselected. The new tab is parented at the manager's
	/// local origin; its real position is set later by UpdateTabs.
	/// </summary>
	private void AddTab( InventoryItemTabInfo itemTab )
	{
		if ( CurrentlySelectedItem != null)
		{
			StartCoroutine( AnimateItemAcquisitionCoroutine(
					CurrentlySelectedItem,
					m_inventoryItemCursorFollower.transform,
					m_inventoryItemCursorFollower.GetComponent<Sprite>().GetSpriteUV(),
					m_inventoryItemCursorFollower.GetComponent<Sprite>().SpriteMaterial,
					null
				) );
			
            CurrentlySelectedItem = null;
		}
        
		InventoryItemTab tab = Instantiate(m_itemTabDisplayPrefab, Vector3.zero, Quaternion.identity) as InventoryItemTab;
		tab.transform.parent = this.gameObject.transform;
		tab.transform.localPosition = new Vector3(0.0f,0.0f,0.0f);
		 
		InitItemTab(tab,itemTab);
		
		m_displayTabList.Add(tab);
	}
	
	// Removes the last tab
	public static void RemoveTab()
	{
		
		// With no tabs, nothing is removed, but a layout pass is still flagged.
		if(s_instance.m_displayTabList.Count > 0)
		{
			InventoryItemTab lastTab = s_instance.m_displayTabList[s_instance.m_displayTabList.Count-1];
			s_instance.RemoveTab(lastTab);
		}
		s_instance.m_bUpdateTabs = true;
	}
	
	private void RemoveTab( InventoryItemTab itemTab)
	{
		// Tabs are matched by id, and the selection is cleared before the tab is destroyed so it
		// never points at a destroyed tab; the last remaining tab then takes it.
		if( m_selectedItemTab && m_selectedItemTab.GetId() == itemTab.GetId() )
		{
			m_selectedItemTab = null;
		}

		m_displayTabList.Remove(itemTab);
		if( !m_selectedItemTab && m_displayTabList.Count > 0 )
		{
			m_selectedItemTab = m_displayTabList[ m_displayTabList.Count - 1 ];
		}
		Destroy( itemTab.gameObject);
	}
	
	/// <summary>
	/// For example, with the counter at 3, a tab whose id variable reads 0 gets 4 and the counter
	/// becomes 4. Because the id lives in a state variable, a tab shown again later keeps its place
	/// in the sort.
	/// </summary>
	private void InitItemTab(InventoryItemTab it, InventoryItemTabInfo tabInfo)
	{
		if(tabInfo.m_tabIdStateVar == null)
		{
			Debug.LogError("ERROR: InventoryItemTabManager - tabInfo: [" + tabInfo.name + "] does not have Id state var");
		}
		if(tabInfo.m_tabIdStateVar.Value == 0)
		{
			s_id++;
			m_inventoryTabManagerIdStateVar.Value++;
			tabInfo.m_tabIdStateVar.Value = m_inventoryTabManagerIdStateVar.Value;
		}
		
		it.InitItemTab(tabInfo);
	}
	
	// Called when we get new information from state variables, for instance. Rebuilds the tabs.
	private void RebuildTabList()
	{	
		// Tabs whose info Quantity fell to 0 are gathered first and removed afterwards, because
		// RemoveTab edits m_displayTabList; removing any tab switches back to Inventory mode.
		if (m_ignoreRebuildRequests) return;
		
		List<InventoryItemTab> toRemove = new List<InventoryItemTab>();
		
		for(int i = 0; i < m_displayTabList.Count; i++)
		{
			if (m_displayTabList[i].TabInfo.Quantity == 0) toRemove.Add(m_displayTabList[i]); //look for tabInfos with no Quantity
		}
		bool removedATab = false;
		foreach (InventoryItemTab tabInfo in toRemove)
		{
			RemoveTab( tabInfo );
			removedATab = true;
		}
		if (removedATab)
		{
			SetMode(MANAGER_MODE.Inventory);
		}
		toRemove.Clear();
		
		//add the rebuilt tabs
		bool newTabAdded = false;
		InventoryItemTabInfo[] allTabs = AllTabs;
		
		// Only tab infos with Quantity above 0 are shown, and one already matched by a display tab
		// is skipped, so no tab is duplicated.
		InventoryItemTabInfo[] tabs = Array.FindAll<InventoryItemTabInfo>( allTabs, (tab) => tab.Quantity > 0 );
		foreach (InventoryItemTabInfo tab in tabs)
		{
			if( ! m_displayTabList.Exists( (itemTab) => (tab) == (itemTab.TabInfo) ) )
			{
				AddTab (tab);
				newTabAdded = true;
			}
		}
		
		bool haveNewItem = false;
		if (newTabAdded)
		{
			// After sorting by ascending id, the last tab has the highest id and becomes selected.
			// That is not necessarily the tab just added if an older id was restored. The view
			// then moves to Collection and the collection list is rebuilt for it.
			m_displayTabList.Sort( CompareTabs );
			m_selectedItemTab = m_displayTabList[ m_displayTabList.Count - 1];
			haveNewItem = true;
			SetMode(MANAGER_MODE.Collection);
		}
		else if (m_selectedItemTab == null && m_displayTabList.Count >=1)
		{
			m_selectedItemTab = m_displayTabList[ m_displayTabList.Count - 1];
		}
		else if (m_displayTabList.Count == 0)
		{
			m_selectedItemTab = null;
		}
			
		m_bUpdateTabs = true;
		if (haveNewItem)
		{
			RebuildItemList();
		}
	}
	
	/// <summary>
	/// The flag is cleared before the early returns, so an empty or quitting manager does not retry
	/// every frame.
	/// </summary>
	private void UpdateTabs()
	{
		m_bUpdateTabs = false;
		
		if (m_ignoreRebuildRequests) return;
		
		if ( m_displayTabList.Count == 0 ) return;
		
		// refresh values
		equalizeTabs();
		refreshPadding();
			
		// get the total required space
		int totalRealEstate = 0;
		foreach(InventoryItemTab tab in m_displayTabList)
		{
			totalRealEstate += tab.GetRealEstate();
		}
		
		// real total real estate = totalRealEstate * 2 (includes both halves)
		int overlap = 0;
		// Overlap is the excess width spread over the gaps between tabs, halved per side, in
		// integer maths. For example, three tabs of 100 each give 600 > 450 and (600 - 450) / 2 /
		// 2 = 37.
		if( totalRealEstate*2 > DISPLAY_WIDTH)
		{
			// gonna have to overlap a little
			overlap = ((totalRealEstate*2) - DISPLAY_WIDTH ) / ((m_displayTabList.Count-1)) / 2; //number of one-sided overlaps
		}

		// get the required space per tab
		int requiredRealestate = DISPLAY_WIDTH / m_displayTabList.Count;
		// Continuing the example with padding 0, spare = 450 - 0 - 37 = 413, and each tab advances
		// by 413 / 3 = 137.
		int spareRealestate = DISPLAY_WIDTH - m_selectedItemTab.GetPadding() - overlap;
		int tabRealEstate = spareRealestate / m_displayTabList.Count;
		// Starts at the centre of the leftmost equal share of a row centred on zero: with three
		// tabs, (150 - 450) / 2 = -150.
		int currentX = DISPLAY_WIDTH/ m_displayTabList.Count - DISPLAY_WIDTH;
		currentX= currentX / 2;
		
		bool LHSTab = true;
		int zPos = START_ZPOS;
		
		// Each tab is first shifted by half the gap between its equal share and its full width,
		// less its padding. In the example, (150 - 200) / 2 = -25 moves tab 0 from -150 to -125,
		// and every later tab also moves left by the overlap.
		for (int i = 0 ; i < m_displayTabList.Count ; i++)
		{
			//offset for improper sizing
			currentX -=  ( requiredRealestate - ( m_displayTabList[i].GetRealEstate() * 2 ) ) / 2 - m_displayTabList[i].GetPadding();

			if( i != 0 )
			{
				currentX -=  overlap;
			}

			// The selected tab sits at -50 with no text alignment and is marked active only in
			// Collection mode. Tabs to its left are left-aligned at -5, -10, and so on; tabs to
			// its right are right-aligned at -45, -40, and so on. Depth therefore nears -50 from
			// both sides toward the selection.
			if(m_displayTabList[i].GetId() == m_selectedItemTab.GetId()) //selected
			{
				//set selected zPos
				zPos = SELECTED_ZPOS;
				m_displayTabList[i].SetupItemTab(currentX,zPos,m_mode == MANAGER_MODE.Collection? true : false,InventoryItemTab.TEXT_ALIGN.NONE);
				
				LHSTab = false;
				zPos += ZPOS_INC;
				// Only the selected tab advances by its padding as well, opening the free space
				// that refreshPadding gave it.
				currentX += tabRealEstate + m_displayTabList[i].GetPadding();
			}
			else
			{
				
				InventoryItemTab.TEXT_ALIGN alignment = InventoryItemTab.TEXT_ALIGN.NONE;
				
				if(LHSTab)
				{
					alignment = InventoryItemTab.TEXT_ALIGN.LEFT;
				}else{
					alignment = InventoryItemTab.TEXT_ALIGN.RIGHT;
				}
				
				m_displayTabList[i].SetupItemTab( currentX, zPos, false, alignment);
				
				if(LHSTab)
				{
					zPos -= ZPOS_INC;
				}else{
					zPos += ZPOS_INC;
				}
				currentX += tabRealEstate;
			}
		}
		CheckShimmers();
	}
	
	/// <summary>
	/// Matches by Equals on the tab info and selects every display tab that matches.
	/// </summary>
	public static void SetSelectedItemTab(InventoryItemTabInfo itemTabInfo)
	{
		foreach ( InventoryItemTab itemTab in s_instance.m_displayTabList )
		{
			if( itemTabInfo.Equals(itemTab.TabInfo) )
			{
				 SetSelectedItemTab(itemTab);
			}
		}
	}
	
	/// <summary>
	/// Selecting a different tab rebuilds the collection list and flags layout. Collection mode is
	/// set even when the tab was already selected, and SetMode adds a rebuild only if the mode
	/// actually changes.
	/// </summary>
	public static void SetSelectedItemTab(InventoryItemTab itemTab)
	{
		//check if we're the already selected item
		if(itemTab.GetId() != s_instance.m_selectedItemTab.GetId())
		{
			//if not, set us to be selected
			s_instance.m_selectedItemTab = itemTab;
			s_instance.m_bUpdateTabs = true;
		
			s_instance.RebuildItemList();
		}
		
		s_instance.SetMode(MANAGER_MODE.Collection);
	}
	
	public static bool IsSelectedItemTab(InventoryItemTab itemTab)
	{
		return itemTab.GetId() == s_instance.m_selectedItemTab.GetId();
	}
	
	/// <summary>
	/// Brings every tab up to the largest required width through extra real estate: with needs of
	/// 80 and 120, the first gets 40 extra and the second 0.
	/// </summary>
	private void equalizeTabs()
	{
		//get tallest
		int biggestRealEstate = 0;
		
		foreach(InventoryItemTab tab in m_displayTabList)
		{
			if(tab.GetRequiredRealEstate() > biggestRealEstate)
			{
				biggestRealEstate = tab.GetRequiredRealEstate();
			}
		}
		
		foreach(InventoryItemTab tab in m_displayTabList)
		{
			tab.SetAdditionalRealEstate(biggestRealEstate-tab.GetRequiredRealEstate());
		}
	}
	
	/// <summary>
	/// When the doubled total fits, the leftover is halved and given only to the selected tab. For
	/// example, two tabs of 100 give (450 - 400) / 2 = 25; otherwise every tab keeps padding 0.
	/// </summary>
	private void refreshPadding()
	{
		//get total space on the screen
		int totalSpace = 0;
		foreach(InventoryItemTab tab in s_instance.m_displayTabList)
		{
			totalSpace += tab.GetRealEstate();
		}
		
		//reset tab padding
		foreach(InventoryItemTab tab in m_displayTabList)
		{
			tab.SetPadding(0);
		}

		m_paddingModifer = (DISPLAY_WIDTH - totalSpace*2)/2;
		
		if(totalSpace*2 < DISPLAY_WIDTH)
		{
			//only need padding if we have enough room
			foreach(InventoryItemTab tab in m_displayTabList)
			{
				if(tab.GetId() == m_selectedItemTab.GetId())
				{
					tab.SetPadding(m_paddingModifer);
				}
			}
		}
	}
	
	//implement IStateListener
	public void OnStateChange()
	{
		RebuildItemList();
		RebuildTabList();
		
		StartCoroutine(CheckForCreatedItems());
	}
	
	/// <summary>
	/// Inventory entries are removed once both Quantity and Seeking reach 0, and added for created
	/// items with either above 0. Collection entries are all destroyed and rebuilt from the
	/// selected tab. Finally the held item is dropped if none remain, and the slots are redrawn.
	/// </summary>
	private void RebuildItemList()
	{
		if (m_ignoreRebuildRequests) return;
		
		//get rid of removed items the hard way (so we don't necromance)
		bool atLeastOneRemoved = false;
		List<InventoryDisplayItem> toRemove = new List<InventoryDisplayItem>();
		for(int i = 0 ; i < m_inventoryDisplayList.Count; i++)
		{
			if(m_inventoryDisplayList[i].Item.Quantity == 0 && m_inventoryDisplayList[i].Item.Seeking == 0)
			{
				atLeastOneRemoved = true;
				toRemove.Add(m_inventoryDisplayList[i]);
			}
		}
		// Entries leave the list before their objects are destroyed, so the rest of this pass
		// never reaches a destroyed entry.
		m_inventoryDisplayList.RemoveAll((idi) => toRemove.Contains(idi) );
		
		foreach(InventoryDisplayItem idi in toRemove)
		{
			Destroy(idi.gameObject);
		}
		
		//add the rebuilt items
		InventoryItem[] items = Array.FindAll<InventoryItem>( AllItems, (item) => (item.Quantity > 0 || item.Seeking > 0) && item.m_isCreated  );
		foreach (InventoryItem item in items)
		{
			//check if a displayItem exists for this item
			if ( ! m_inventoryDisplayList.Exists( ( idi ) => (item) ==  (idi.Item) ) )
			{
				InventoryDisplayItem displayItem = Instantiate(m_itemDisplayPrefab, Vector3.zero, Quaternion.identity) as InventoryDisplayItem;
				displayItem.Item = item;
				displayItem.SetQuantityDisplayed(item.Quantity, item.Seeking);
				displayItem.transform.parent = transform;
				m_inventoryDisplayList.Add(displayItem);
			}
		}
		
		//get rid of all collection items the hard way (so we don't necromance)
		List<InventoryDisplayItem> toRemoveCollection = new List<InventoryDisplayItem>();
		for(int i = 0 ; i < m_itemCollectionDisplayList.Count; i++)
		{
			toRemoveCollection.Add(m_itemCollectionDisplayList[i]);
		}
		m_itemCollectionDisplayList.RemoveAll((idi) => toRemoveCollection.Contains(idi) );
		
		foreach(InventoryDisplayItem idi in toRemoveCollection)
		{
			Destroy(idi.gameObject);
		}
		
		//add the rebuilt items
		if (m_selectedItemTab != null)
		{
			InventoryItem[] collectionItems = m_selectedItemTab.TabInfo.GetItemCollection();
		
			foreach (InventoryItem item in collectionItems)
			{
				//check if a displayItem exists for this item
				if ( ! m_itemCollectionDisplayList.Exists( ( idi ) => item == (idi.Item) ) )
				{
					InventoryDisplayItem displayItem = Instantiate(m_itemDisplayPrefab, Vector3.zero, Quaternion.identity) as InventoryDisplayItem;
					displayItem.Item = item;
					displayItem.SetQuantityDisplayed(item.Quantity,item.Seeking);
					displayItem.transform.parent = transform;
					m_itemCollectionDisplayList.Add(displayItem);
				}
			}
		}
		
		if((CurrentlySelectedItem != null) && (CurrentlySelectedItem.Quantity <= 0))
		{
			CurrentlySelectedItem = null;
		}
		
		if ( atLeastOneRemoved )
		{
			// Only a removal can empty the inventory, so the mode switch is checked only then.
			CheckForEmptyInventory();
		}
		
		RebuildItemDisplay();
	}
	
	/// <summary>
	/// An empty inventory with at least one tab falls over to Collection mode rather than showing
	/// empty slots.
	/// </summary>
	private void CheckForEmptyInventory()
	{
		if ( m_inventoryDisplayList.Count <= 0 && m_displayTabList.Count >= 1 )
		{
			SetMode(MANAGER_MODE.Collection);
		}
	}
	
	/// <summary>
	/// Entry i goes to slot i minus the scroll offset; indexes off either end are clamped to the
	/// end slot's position and then hidden. For example, with 7 entries, 5 slots and offset 2,
	/// entries 0 and 1 are hidden and entries 2 to 6 fill slots 0 to 4.
	/// </summary>
	private void RebuildItemDisplay()
	{
		if (m_ignoreRebuildRequests) return;
		
		switch (m_mode)
		{
			case MANAGER_MODE.Inventory:
			{
				//hide all of the stuff in collection mode
				for(int i = 0; i < m_itemCollectionDisplayList.Count; i++)
				{
					m_itemCollectionDisplayList[i].Hide();
				}
				
				m_inventoryBackground.renderer.enabled = true;
				
				//make sure we have enough displays for the current inventory
				if ( m_scrollOffset > 0 )
				{
					// The offset is clamped only when it is positive. The upper bound stays at zero
					// or above when there are fewer items than slots.
					m_scrollOffset = Mathf.Clamp( m_scrollOffset, 0, Mathf.Max( 0, m_inventoryDisplayList.Count - m_inventoryItemSlots.Length ) );
				}
				
				//rebuild the itemDisplays
				for(int i = 0; i < m_inventoryDisplayList.Count; i++)
				{
					int displayNum = i - m_scrollOffset;
					int actualSlotNum = Mathf.Clamp( displayNum, 0, m_inventoryItemSlots.Length-1 );
					InventoryDisplayItem displayItem = m_inventoryDisplayList[i];
					int displayedQuantity = displayItem.Item.Quantity;
					
					displayItem.transform.position = m_inventoryItemSlots[actualSlotNum].transform.position;
					// The flight target follows the slot just assigned unless the item sets its
					// own override target.
					m_animatingItemTarget[displayItem.Item] = m_inventoryDisplayList[i].transform.position;
					
					if ( displayItem.Item.m_overwriteAnimTargetEntry )
					{
						m_animatingItemTarget[displayItem.Item] = displayItem.Item.m_animTargetEntry;
					}
					
					// Hiding rules are checked in order: off-screen or GUI hidden; in flight; held
					// on the cursor. Otherwise the entry is shown, and marked found when its count
					// equals Seeking, or, for items not sought, when the count is non-zero.
					if ( displayNum < 0 || displayNum >= m_inventoryItemSlots.Length || ! GameGUIManager.Visible )
					{
						displayItem.Hide();
					}
					else if ( m_animatingItemCount.ContainsKey( displayItem.Item ) )
					{
						// For example, quantity 3 with 1 in flight shows 2, while quantity 1 with
						// 1 in flight stays hidden until the flight lands.
						int animatingCount = m_animatingItemCount[displayItem.Item];
						if ( displayedQuantity - animatingCount == 0 )
						{
							displayItem.Hide();
						}
						else
						{
							displayItem.Show();
							displayItem.SetQuantityDisplayed(displayedQuantity-animatingCount,displayItem.Item.Seeking);
						}
					}
					else if ( m_currentlySelectedItem == displayItem.Item )
					{
						displayItem.Hide();
					}
					else
					{
						displayItem.Show();
						displayItem.SetQuantityDisplayed(displayedQuantity,displayItem.Item.Seeking);
						if(displayItem.Item.Seeking != 0)
						{
							if(displayedQuantity == displayItem.Item.Seeking)
							{
								displayItem.SetFound(true);
							}else{
								displayItem.SetFound(false);
							}
						}else if (displayedQuantity == 0){
							displayItem.SetFound(false);
						}else{
							displayItem.SetFound(true);
						}
					}
				}
				
				// With 7 entries, 5 slots and offset 2, the left button shows and the right hides
				// because 2 >= 7 - 5.
				m_inventoryScrollLeft.Hidden = m_scrollOffset <= 0;
				m_inventoryScrollRight.Hidden = m_scrollOffset >= m_inventoryDisplayList.Count - m_inventoryItemSlots.Length;
				
				// Slots with no entry are moved recursively to their ignore layer and filled ones
				// to their default layer; every collection slot is ignored in this mode.
				for (int i = 0; i < m_inventoryItemSlots.Length; i++)
				{
					if ( i >= m_inventoryDisplayList.Count )
					{
						Layer.SetLayerRecursive( m_inventoryItemSlots[i], Layer.GetIgnore( m_inventoryItemSlots[i] ) );
					}
					else
					{
						Layer.SetLayerRecursive( m_inventoryItemSlots[i], Layer.GetDefault( m_inventoryItemSlots[i] ) );
					}
				}
				
				for (int i = 0; i < m_itemCollectionSlots.Length; i++)
				{
					Layer.SetLayerRecursive( m_itemCollectionSlots[i], Layer.GetIgnore( m_itemCollectionSlots[i] ) );
				}
				break;
			}
			case MANAGER_MODE.Collection:
			{
				//hide all of the stuff in inventory mode
				for(int i = 0; i < m_inventoryDisplayList.Count; i++)
				{
					m_inventoryDisplayList[i].Hide();
				}
				
				m_inventoryBackground.renderer.enabled = false;
				
				//rebuild the itemDisplays
				for ( int i = 0; i < m_itemCollectionDisplayList.Count; ++i )
				{
					// The collection is never scrolled; entries past the last slot are placed on
					// it and hidden.
					int displayNum = i;
					int actualSlotNum = Mathf.Clamp( displayNum, 0, m_itemCollectionSlots.Length-1 );
					InventoryDisplayItem displayItem = m_itemCollectionDisplayList[i];
					int displayedQuantity = displayItem.Item.Quantity;
					
					if( m_itemCollectionSlots[actualSlotNum] != null && displayItem != null)
					{
						displayItem.transform.position = m_itemCollectionSlots[actualSlotNum].transform.position;
					}
					m_animatingItemTarget[displayItem.Item] = m_itemCollectionDisplayList[i].transform.position;
					
					if ( displayItem.Item.m_overwriteAnimTargetEntry )
					{
						m_animatingItemTarget[displayItem.Item] = displayItem.Item.m_animTargetEntry;
					}
					
					if ( displayNum < 0 || displayNum >= m_itemCollectionSlots.Length || ! GameGUIManager.Visible )
					{
						displayItem.Hide();
					}
					else if ( m_animatingItemCount.ContainsKey( displayItem.Item ) )
					{
						int animatingCount = m_animatingItemCount[displayItem.Item];
						if ( displayedQuantity - animatingCount == 0 )
						{
							// The collection uses HidePartial here, unlike the inventory branch,
							// when all of an item's quantity is in flight.
							displayItem.HidePartial();
						}
						else
						{
							displayItem.Show();
							displayItem.SetQuantityDisplayed(displayedQuantity-animatingCount,displayItem.Item.Seeking);
						}
					}
					else if ( m_currentlySelectedItem == displayItem.Item )
					{
						displayItem.Hide();
					}
					else
					{
						displayItem.Show();
						displayItem.SetQuantityDisplayed(displayedQuantity,displayItem.Item.Seeking);
						if(displayItem.Item.Seeking != 0)
						{
							if(displayedQuantity == displayItem.Item.Seeking)
							{
								displayItem.SetFound(true);
							}else{
								displayItem.SetFound(false);
							}
						}else if (displayedQuantity == 0){
							displayItem.SetFound(false);
						}else{
							displayItem.SetFound(true);
						}
					}
				}
				
				m_inventoryScrollLeft.Hidden = true;
				m_inventoryScrollRight.Hidden = true;
				
				for (int i = 0; i < m_itemCollectionSlots.Length; i++)
				{
					if ( i >= m_itemCollectionDisplayList.Count )
					{
						Layer.SetLayerRecursive( m_itemCollectionSlots[i], Layer.GetIgnore( m_itemCollectionSlots[i] ) );
					}
					else
					{
						Layer.SetLayerRecursive( m_itemCollectionSlots[i], Layer.GetDefault( m_itemCollectionSlots[i] ) );
					}
				}
				
				// All inventory slots go to their ignore layer while the collection is shown.
				for (int i = 0; i < m_inventoryItemSlots.Length; i++)
				{
					Layer.SetLayerRecursive( m_inventoryItemSlots[i], Layer.GetIgnore( m_inventoryItemSlots[i] ) );
				}
				break;
			}
		}
	}
	
	/// <summary>
	/// A tab counts as complete when each item with Seeking above 0 has Quantity &gt;= Seeking and
	/// every other item has Quantity other than 0. The check waits a frame per item and ends early
	/// if the number of shown tabs changes meanwhile. At most one tab is completed per run.
	/// </summary>
	private IEnumerator CheckForCreatedItems()
	{
		while ( m_checkingForCreatedItems )
			yield return null;
		
		m_checkingForCreatedItems = true;
		// Iterate through all of the tabs with the "createItem" variable = false, and check the state vars to see if these items should be created, and then state vars created
		List<InventoryItemTab> CurrentTabList = new List<InventoryItemTab>(m_displayTabList);
		foreach(InventoryItemTab iit in CurrentTabList)
		{
			if ( CurrentTabList.Count != m_displayTabList.Count )
			{
				m_checkingForCreatedItems = false;
				yield break;
			}
			
			if(iit.TabInfo.Quantity > 0)
			{
				StateVariableChecker stateChecker = new StateVariableChecker( iit.TabInfo.GetCreateItemStateVar() );
				
				if(!stateChecker.Check()) //item has not been created
				{
					bool created = true;
					
					foreach(InventoryItem invItem in iit.TabInfo.GetItemCollection())
					{	
						if (invItem.Seeking > 0)
						{
							if (invItem.Quantity < invItem.Seeking)
							{
								created = false;
								break;
							}
						}
						else if (invItem.Quantity == 0)
						{
							created = false;
							break;
						}
						
						yield return null;
						
						if ( CurrentTabList.Count != m_displayTabList.Count )
						{
							m_checkingForCreatedItems = false;
							yield break;
						}
					}
					
					if(created)
					{
						//create it and do special things
						
						StateManager.StartBatching();
						
						// Inside one batch the create flag is set and the disablers are set true;
						// the profile is saved (or the save is deferred while locked), and the
						// disablers are set back to false before EndBatching.
						iit.TabInfo.GetCreateItemStateVar().Value = true;
						
						foreach( StateBool b in iit.TabInfo.m_disablers )
						{
							b.Value = true;
						}
						
						if( ! ProfileLock.Locked )
						{
							ProfileManager.CurrentProfile.Save();
						}
						else
						{
							StartCoroutine( __WaitForProfileLockAndSave() );
						}
						
						foreach( StateBool b in iit.TabInfo.m_disablers )
						{
							b.Value = false;
						}
						
						StateManager.EndBatching();
						
						// Skipping is locked out while the tab is selected and faded in and half
						// of any playing checkmark animation elapses; the inner break ends only
						// the checkmark wait.
						SkippableLockout.Add();
						if(!IsSelectedItemTab(iit))
						{
							SetSelectedItemTab(iit);
							yield return new WaitForSeconds(iit.m_fadeInTime);
								
						}
						
						InventoryDisplayItem[] idis = FindObjectsOfType( typeof(InventoryDisplayItem) ) as InventoryDisplayItem[];
						
						foreach ( InventoryDisplayItem idi in idis )
						{
							if ( idi.m_checkmark.Playing )
							{
								yield return new WaitForSeconds( idi.m_checkmark.Duration * 0.5f );
								break;
							}
						}
						
						SkippableLockout.Subtract();
						
						// Waits for the created item's presentation, then sets each disabler true,
						// one per frame, and saves a second time.
						yield return StartCoroutine( ItemPresentation.DisplayItem( iit.TabInfo.GetCreatedItem(), iit.TabInfo.GetCreateItemStateVar() ) );
						
						foreach( StateBool b in iit.TabInfo.m_disablers )
						{
							b.Value = true;
							yield return null;
						}
						
						if( ! ProfileLock.Locked )
						{
							ProfileManager.CurrentProfile.Save();
						}
						else
						{
							StartCoroutine( __WaitForProfileLockAndSave() );
						}
						
						// dont want to effect other tabs
						break;
					}
				}
			}
			yield return null;
		}
		
		m_checkingForCreatedItems = false;
		
		yield break;
	}
	
	bool m_waitingToSave = false;
	
	/// <summary>
	/// Only one waiter exists at a time; extra requests return at once, because the pending save
	/// runs after the lock clears anyway.
	/// </summary>
	IEnumerator __WaitForProfileLockAndSave()
	{
		if ( m_waitingToSave )
		{
			yield break;
		}
		
		m_waitingToSave = true;
		
		while ( ProfileLock.Locked )
		{
			yield return null;
		}
		
		ProfileManager.CurrentProfile.Save();
		
		m_waitingToSave = false;
	}
	
	// Called to check if the item we just showed you is in a hidden tab, and then show the tab.
	private void CheckForItemOnHiddenTab(InventoryItem item)
	{
		bool foundOne = false;
		foreach(InventoryItemTab itemTab in m_displayTabList)
		{
			foreach(InventoryItem tabItem in itemTab.TabInfo.GetItemCollection())
			{
				if(tabItem == item)
				{
					m_selectedItemTab = itemTab;
					foundOne = true;
					break;
				}
			}
		}
		if(foundOne)
		{
			SetMode(MANAGER_MODE.Collection);
			RebuildItemList();
			m_bUpdateTabs = true;
		}
	}
	
	public static void MouseOverCollectionSlot( int slotNumber )
	{
		s_instance.MouseOverCollectionSlot_Instance( slotNumber );
	}
	
	/// <summary>
	/// A tooltip is shown only for an existing entry that is not yet found.
	/// </summary>
	void MouseOverCollectionSlot_Instance( int slotNumber )
	{
		if ( slotNumber >= m_itemCollectionDisplayList.Count ) return;
		if ( m_itemCollectionDisplayList[ slotNumber ].m_isFound ) return;
		
		InventoryTab.SetTooltip( m_itemCollectionDisplayList[ slotNumber ] );
	}

	public static void MouseDownOnSlot( int slotNumber )
	{
		s_instance.MouseDownOnSlot_Instance( slotNumber );
	}
	
	public static void MouseOverSlot( int slotNumber )
	{
		s_instance.MouseOverSlot_Instance( slotNumber );
	}
	
	void MouseDownOnSlot_Instance( int slotNumber )
	{
		// The scroll offset moves the inventory slots only; collection slots show the collection
		// from its start, as RebuildItemDisplay lays it out.
		int offset = GetInventoryMode() == MANAGER_MODE.Inventory ? Mathf.FloorToInt( m_scrollOffset ) : 0;
		// A click past the last entry is ignored: with 7 entries and offset 2, inventory slot 5
		// gives 7 and returns.
		if ( slotNumber + offset >= ( GetInventoryMode() == MANAGER_MODE.Inventory ? m_inventoryDisplayList.Count : m_itemCollectionDisplayList.Count ) )
		{
			return;
		}
		
		switch( GetInventoryMode() )
		{
			case MANAGER_MODE.Collection:
			{
				InventoryTab.SetTooltip( m_itemCollectionDisplayList[ slotNumber ] );
				break;
			}
			case MANAGER_MODE.Inventory:
			{
				InventoryTab.SetTooltip( m_inventoryDisplayList[ slotNumber + Mathf.FloorToInt( m_scrollOffset ) ] );
				break;
			}
		}
		
		InventoryItem tempItem = GetInventoryMode() == MANAGER_MODE.Inventory ? m_inventoryDisplayList[ slotNumber + Mathf.FloorToInt( m_scrollOffset ) ].Item : m_itemCollectionDisplayList[ slotNumber ].Item;
		
		// The checks are ordered locked, showing, elsewhere, available; the last is the complement
		// of the third, so an item neither locked nor showing always starts one of those two
		// queues.
		if(GetInventoryMode() == MANAGER_MODE.Collection)
		{
			if( IsLocked(tempItem.name) )
			{
				if (m_collectionAQLocked != null)
				{
					m_collectionAQLocked.StartActionQueue();
				}
			}else
			if(IsShowing(tempItem.name))
			{
				if (m_collectionAQFound != null)
				{
					m_collectionAQFound.StartActionQueue();
				}
			}else
			if(!tempItem.AvailableInScene(Application.loadedLevelName))
			{
				if (m_collectionAQElsewhere != null)
				{
					m_collectionAQElsewhere.StartActionQueue();
				}
			}else
			if(tempItem.AvailableInScene(Application.loadedLevelName))
			{
				if (m_collectionAQAvailable != null)
				{
					m_collectionAQAvailable.StartActionQueue();
				}
			}
		} else {
			// Clicking selects the item...but first deselects the currently selected item.
			if ( CurrentlySelectedItem == tempItem )
			{
				// Clicking the held item puts it back; items with no quantity left cannot be
				// picked up.
				CurrentlySelectedItem = null;
			}
			else if ( tempItem.Quantity > 0 )
			{
				CurrentlySelectedItem = tempItem;
			}
			
			RebuildItemDisplay();
		}
	}
	
	void MouseOverSlot_Instance( int slotNumber )
	{
		// The offset is added before the bounds check, so slots past the last entry show no
		// tooltip.
		if ( slotNumber + m_scrollOffset >= m_inventoryDisplayList.Count ) return;
		
		InventoryTab.SetTooltip( m_inventoryDisplayList[ slotNumber + Mathf.FloorToInt( m_scrollOffset ) ] );
	}
	
	public static void InventoryItemGlowChanged()
	{
		s_instance.RefreshItemGlows();
	}
	
	private void RefreshItemGlows()
	{
		RebuildItemDisplay();
	}
	
	public bool InputDown( Vector2 inputPosition, GameObject hitObject )
	{
		return false;
	}
	
	public bool InputDrag( Vector2 inputPosition, GameObject hitObject )
	{
		return false;
	}
	
	public static void PassInputUp( Vector2 inputPosition, GameObject hitObject )
	{
		Debug.Log("Pass Input to InventoryDisplay");
		s_instance.InputUp( inputPosition, hitObject );
	}
	
	/// <summary>
	/// With nothing held, the release is not claimed. Releasing over an object with ItemUser
	/// components returns false and keeps the selection. Releasing on the held item's own inventory
	/// slot marks it used, so no return flight runs. Any other release goes through the listener
	/// InputUp and is claimed.
	/// </summary>
	public bool InputUp( Vector2 inputPosition, GameObject hitObject )
	{
		if ( m_currentlySelectedItem == null ) return false;
		
		UsedSelectedItem = false;
		if ( hitObject != null )
		{
			ItemUser[] iusers = hitObject.GetComponents<ItemUser>();
			
			if ( iusers.Length > 0 )
			{
				return false;
			}
			
			InventoryButton invButton = hitObject.GetComponent<InventoryButton>();
			
			if ( invButton != null )
			{
				if ( invButton.SlotNumber + m_scrollOffset < m_inventoryDisplayList.Count )
				{
					if ( m_inventoryDisplayList[ invButton.SlotNumber + Mathf.FloorToInt( m_scrollOffset ) ].Item == m_currentlySelectedItem )
					{
						UsedSelectedItem = true;
					}
				}
			}
		}
		
		((IInputListener)this).InputUp( inputPosition, hitObject );
		
		return true;
	}
	
	public static void PassInputUpListener( Vector2 inputPosition, GameObject hitObject )
	{
		((IInputListener)s_instance).InputUp( inputPosition, hitObject );
	}
	
	// if you want to animate directly without InventoryDisplayItems
	public static void ForceAnimate(InventoryItem item, StateVariable stateVar)
	{
		if( item.name != "[] z3 Pillar Turtle Shell" )
		{
			int quantityEffect;
			
			if ( stateVar != null )
			{
				quantityEffect = item.VarQuantityEffect(stateVar);
			}
			else
			{
				quantityEffect = 1;
			}
			
			if ( s_instance.m_animatingItemCount.ContainsKey( item ) )
			{
				s_instance.m_animatingItemCount[item] += quantityEffect;
			}
			else
			{
				s_instance.m_animatingItemCount[item] = quantityEffect;
			}
		}
		
		s_instance.RebuildItemDisplay();
	}
	
	//so animation can stop
	public static void ForceStopAnimate(InventoryItem item, StateVariable stateVar)
	{
		// Unlike ForceAnimate, this does not redraw; the next rebuild shows the restored count.
		int quantityEffect;
		if ( stateVar != null )
		{
			quantityEffect = item.VarQuantityEffect(stateVar);
		}
		else
		{
			quantityEffect = 1;
		}
		
		if ( s_instance.m_animatingItemCount.ContainsKey( item ) )
		{
			s_instance.m_animatingItemCount[item] -= quantityEffect;
			
			if (s_instance.m_animatingItemCount[item] == 0)
			{
				s_instance.m_animatingItemCount.Remove(item);
			}
		}
	}
	
	/// <summary>
	/// Plays the pickup sound and switches to the tab holding the item before the flight begins.
	/// The returned Coroutine lets callers wait for the landing and the created-items check.
	/// </summary>
	public static Coroutine AnimateItemAcquisition( InventoryItem item, Transform trans, SpriteUV uv, SpriteMaterial mat, StateVariable stateVar )
	{
		if ( s_instance.m_getItemSound )
		{
			AudioManager.PlaySFX( s_instance.m_getItemSound );
		}
		
		s_instance.CheckForItemOnHiddenTab( item );
		
		return s_instance.StartCoroutine( s_instance.AnimateItemAcquisitionCoroutine( item, trans, uv, mat, stateVar ) );
	}
	
	public static void TurnOff()
	{
		if ( s_instance != null )
		{
			Hidden = true;
			PleaseRebuildItemDisplay();
		}
	}
	
	public static void TurnOn()
	{
		if ( s_instance != null )
		{
			Hidden = false;
			PleaseRebuildItemDisplay();
		}
	}
	
	public static void AdjustScrollTarget( int adjustment )
	{
		if ( s_instance )
		{
			// Not clamped here; RebuildItemDisplay clamps a positive offset against the entry
			// count.
			s_instance.m_scrollOffset += adjustment;
			s_instance.RebuildItemDisplay();
		}
	}
	
	//So people can move things around.
	public static void AddAnimatingItemTargetEntry( InventoryItem item, Vector3 pos)
	{
		s_instance.m_animatingItemTarget[item] = pos;
	}
	
	public static bool IsAnimating( InventoryItem item )
	{
		if(s_instance.m_animatingItemCount.ContainsKey( item ) )
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Without a transform or item nothing is counted or drawn. Otherwise the quantity is marked in
	/// flight before the first redraw, so the target slot already shows the reduced count while the
	/// actor travels.
	/// </summary>
	private IEnumerator AnimateItemAcquisitionCoroutine(
		InventoryItem item,
		Transform trans,
		SpriteUV spriteUV,
		SpriteMaterial material,
		StateVariable stateVar
	)
	{
		if ( trans == null || item == null )
		{
			Debug.LogWarning( "Can't animate item acquisition without item and transform." );
			yield break;
		}
		
		ItemParade.ShowChartboostInterstitial();
		
		int quantityEffect;
		
		if ( stateVar != null )
		{
			quantityEffect = item.VarQuantityEffect(stateVar);
		}
		else
		{
			quantityEffect = 1;
		}
		
		if ( m_animatingItemCount.ContainsKey( item ) )
		{
			m_animatingItemCount[item] += quantityEffect;
		}
		else
		{
			m_animatingItemCount[item] = quantityEffect;
		}
		
		// This should create a GameObject with a Sprite attached to it.
		GameObject actor = new GameObject(
			"Inventory Pickup Actor " + item.name,
			typeof( Sprite )
		);
		
		GameObject particle = (GameObject)Instantiate( m_itemAnimationParticle, Vector3.zero, Quaternion.identity );
		particle.transform.parent = actor.transform;
		particle.transform.localPosition = new Vector3( 0, 0, 5 );
		
		// Slap the material onto our Sprite.
		Sprite s = actor.GetComponent<Sprite>();
		s.SpriteMaterial = material;
		
		// Set SpriteUV to our spriteUV.
		s.SetSpriteUV( spriteUV );
		
		s.transform.position = trans.position;
		s.transform.localScale = trans.localScale;
		s.transform.eulerAngles = trans.eulerAngles;
		
		Vector3 startScale = actor.transform.localScale;
		
		float scale = 0;
		
		Vector3 endScale = new Vector3();
		if ( item.m_icon == null )
		{
			Debug.Log( "The item you picked up has no icon." );
		}
		else
		{
			// The end scale keeps the icon inside its own size in both axes: an icon of 64 by 32
			// against a sprite UV of 128 by 128 gives min(0.5, 0.25) = 0.25. With no icon, the
			// scale is never changed.
			scale = Mathf.Min(
				item.m_icon.size.x / spriteUV.size.x,
				item.m_icon.size.y / spriteUV.size.y
			);
			
			endScale = new Vector3( scale, scale, 1f );
		}
		
		RebuildItemDisplay();
		
		// Scoot the GameObject to our position.
		Vector3 start = actor.transform.position;
		// The actor's Z is set to the target's Z, so the path length is measured only in the
		// screen plane. Duration is that distance at 500 units per second; for example, 250 units
		// take 0.5 s. An item with no target has no flight.
		Vector3 target;
		if ( ! m_animatingItemTarget.TryGetValue( item, out target ) )
			target = start;
		start.z = target.z;
		Vector3 diff = start - target;
		
		float distance = diff.magnitude;
		float duration = distance / 500.0f;
		
		for ( float time = 0; time < duration; time += Time.deltaTime )
		{
			// The flight ends early if the target entry is removed or the actor is destroyed; the
			// count below is still reduced.
			if ( ! m_animatingItemTarget.ContainsKey( item ) || ! actor )
			{
				// Break out.
				break;
			}
			
			float percent = time / duration;
			
			Vector3 end = m_animatingItemTarget[ item ];
			actor.transform.position = Vector3.Lerp( start, end, Mathf.SmoothStep( 0.0f, 1.0f, percent ) );
			
			// There will be an icon, established above (see "scale")
			if ( item.m_icon != null )
			{
				actor.transform.localScale = Vector3.Lerp( startScale, endScale, Mathf.SmoothStep( 0.0f, 1.0f, percent ) );
			}
			
			yield return 1;
		}
		
		if ( m_animatingItemCount.ContainsKey( item ) )
		{
			m_animatingItemCount[item] -= quantityEffect;
			if (m_animatingItemCount[item] == 0)
			{
				m_animatingItemCount.Remove(item);
			}
		}
		
		// Once we're done animating the item into its slot...
		
		if ( particle != null )
		{
			// The particle is detached so it outlives the actor and can fade on its own.
			particle.transform.parent = null;
			StartCoroutine( _ParticleLife( particle.particleEmitter ) );
		}
		
		if( actor )
		{
			Destroy( actor );
		}
		
		RebuildItemDisplay();
		
		// Each landing checks whether a tab has just been completed.
		yield return StartCoroutine( CheckForCreatedItems() );
		
		yield break;
	}
	
	/// <summary>
	/// Stops emission, waits until all emitted particles are gone, then destroys the emitter's
	/// object.
	/// </summary>
	public IEnumerator _ParticleLife( ParticleEmitter pe )
	{
		pe.emit = false;
		
		while ( pe != null && pe.particleCount > 0 )
		{
			yield return null;
		}
		
		if ( pe != null && pe.gameObject != null )
		{
			Destroy( pe.gameObject );
		}
	}
	
	/// <summary>
	/// Kept current through the ItemUser Registering and Deregistering events subscribed in Awake.
	/// </summary>
	public static void RegisterItemUser( ItemUser iu )
	{
		s_instance.m_registeredItemUsers.Add( iu );
	}
	
	public static void DeregisterItemUser( ItemUser iu )
	{
		s_instance.m_registeredItemUsers.Remove( iu );
	}
	
	public delegate void SelectedItemChangedHandler( InventoryItem newItem );

	/// <summary>
	/// Null tabs sort first, and the rest sort by ascending id.
	/// </summary>
	private static int CompareTabs( InventoryItemTab x, InventoryItemTab y )
	{
		if ( x == null )
		{
			if ( y == null )
			{
				return 0;
			}
			else
			{
				return -1;
			}
		}
		else if ( y == null )
		{
			return 1;
		}
		else
		{
			if ( x.GetId() < y.GetId() )
			{
				return -1;
			}
			else if ( x.GetId() > y.GetId() )
			{
				return 1;
			}
			else
			{
				return 0;
			}
		}
	}
	
	/// <summary>
	/// An unselected tab shimmers when any of its items is unlocked and available in the loaded
	/// scene; the selected tab never does.
	/// </summary>
	private void CheckShimmers()
	{
		foreach ( InventoryItemTab itemTab in m_displayTabList )
		{
			itemTab.Shimmer = false;
			
			if ( itemTab.GetId() == m_selectedItemTab.GetId() ) continue;
			
			bool givenItemAvailable = false;
			
			InventoryItem[] collectionItems = itemTab.TabInfo.GetItemCollection();
			foreach ( InventoryItem item in collectionItems )
			{
				if ( item.Unlocked && item.AvailableInScene( Application.loadedLevelName ) )
				{
					givenItemAvailable = true;
				}
				
				if ( givenItemAvailable ) break;
			}
			
			if ( givenItemAvailable )
			{
				itemTab.Shimmer = true;
			}
		}
	}
	
	/// <summary>
	/// Rebuilds once at once and again a second later; the shimmers are refreshed after that
	/// because availability depends on the loaded level name.
	/// </summary>
	protected IEnumerator OnLevelWasLoaded()
	{
		m_bUpdateTabs = true;
		RebuildItemList();
		yield return new WaitForSeconds(1);
		RebuildItemList();
		
		CheckShimmers();
	}

	public static void SetInventoryMode( MANAGER_MODE mode ){ s_instance.SetMode( mode ); }
	public static MANAGER_MODE GetInventoryMode(){
		return s_instance.GetMode( );
	}
	
	/// <summary>
	/// Nothing happens when the mode is unchanged, which keeps the per-frame call from Update
	/// cheap; a change rebuilds the lists and flags tab layout.
	/// </summary>
	public void SetMode( MANAGER_MODE mode )
	{
		if(m_mode != mode)
		{
			m_mode = mode;
			RebuildItemList();
			m_bUpdateTabs = true;
		}
	}
	
	public MANAGER_MODE GetMode()
	{
		return m_mode;
	}
}
