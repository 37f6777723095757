/*
 * Handles clicks on an object while an inventory item is selected. If the selected item matches
 * m_item, it marks the selection used and starts m_actionQueue; otherwise it may start a
 * wrong-item queue. It acts as one of the prioritized minions that the required ClickLauncher
 * dispatches to, and it asks that launcher to recompute its layer whenever the selected item
 * changes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A component that triggers an ActionQueue when clicked.
/// </summary>
[AddComponentMenu("Game Building/Item Click Launcher")]
[RequireComponent(typeof(ClickLauncher))]
public class ItemClickLauncher : ItemUser, IManagedInput, IMetaStateControlled {
    public InventoryItem m_item;
    public ActionQueue m_actionQueue;
    public ActionQueue m_wrongItemActionQueue = null;
	public bool m_keepItemSelected = false;
	/// <summary>
	/// Per-state flags indexed by Controller.State, saying whether the object accepts items in that
	/// state.
	/// </summary>
	public LinkedBool[] m_info = new LinkedBool[0];
	
	public int m_priority = 10;
	
	protected MetaState m_controller;
	
	public MetaState Controller {
		get {
			if((Application.isEditor && !Application.isPlaying) || !m_controller) {
				m_controller = MetaState.FindController( transform );
			}
			
			return m_controller;
		}
		set {
			m_controller = value;
		}
	}

    public int Priority {
        get { return m_priority; }
    }
	
	public bool WantsInput {
		get {
			return (m_info[ Controller.State ].val && InventoryItemTabManager.CurrentlySelectedItem != null);
		}
	}

    protected void Reset() {
        m_info = new LinkedBool[0];

        SyncToMetaState();
    }

    public void OnMetaStateChange() {
    }

    public void SyncToMetaState() {
        if(Controller != null) {
            Controller.StandardSync( (UnityEngine.Object)this, ref m_info );
        }
    }
	
	public bool OnManagedInputUp() {
		InventoryItem currentSelectedItem = InventoryItemTabManager.CurrentlySelectedItem;
		// Returning false lets ClickLauncher try the next lower-priority minion. With no
		// m_actionQueue, even the wrong-item queue never runs.
		if(currentSelectedItem == null || m_actionQueue == null || !m_info[ Controller.State ].val) {
			return false;
		}
		
		if(m_item != currentSelectedItem) {
			if(m_wrongItemActionQueue != null) {
				m_wrongItemActionQueue.StartActionQueue();
				return true;
			}
			
			// A wrong item with no wrong-item queue is left unhandled, so lower-priority handlers
			// still get the click.
			return false;
		}
		
		InventoryItemTabManager.UsedSelectedItem = true;
		if(m_keepItemSelected) {
			InventoryItemTabManager.KeepCurrentItemSelected = true;
		}
		
		m_actionQueue.StartActionQueue();
		return true;
	}
    
    public override List<InventoryItem> DesiredItems() {
        List<InventoryItem> items = new List<InventoryItem>();
        // Reports m_item only while the object is on an input layer and accepts items in the
        // current state; otherwise the list is empty.
        if (m_item != null && m_actionQueue != null
            && Layer.IsInputLayer( gameObject ) && WantsInput) {
            items.Add( m_item );
        }
        return items;
    }

    protected void Awake() {
        InventoryItemTabManager.SelectedItemChanged += OnSelectedItemChanged;
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        InventoryItemTabManager.SelectedItemChanged -= OnSelectedItemChanged;
    }

    protected void OnSelectedItemChanged( InventoryItem newItem ) {
        // The selection feeds WantsInput, so the sibling ClickLauncher must recompute whether the
        // object stays clickable.
        GetComponent<ClickLauncher>().OnMetaStateChange();
    }
}
