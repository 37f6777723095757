/*
 * Gives an inventory item one glow type per MetaState state, read through the controller's current
 * state. It notifies the inventory tab manager whenever that state changes. ItemGlowState is the
 * per-state entry and is linked to its state by ID.
 */
using System;
using UnityEngine;

public class InventoryItemGlowController : MonoBehaviour, IMetaStateControlled {

	public InventoryItem m_inventoryItem = null;
	public ItemGlowState[] m_info = null;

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

	public ItemGlowState CurrentState {
		get {
			return m_info[ Controller.State ];
		}
	}

	private void Start () {
	}

	private void OnDestroy () {
	}

	protected void Reset () {
		// Reset leaves one default entry so state 0 can be read before any sync.
		m_info = new ItemGlowState[ 1 ];
		m_info[0] = new ItemGlowState();
	}

	private void Update () {
	}

	public void OnMetaStateChange() {
		InventoryItemTabManager.InventoryItemGlowChanged();
	}

	public void SyncToMetaState() {
		if(Controller != null) {
			Controller.StandardSync( (UnityEngine.Object)this, ref m_info );
		}
	}

	public InventoryItemGlowType GetGlowType() {
		ItemGlowState glow;

		glow = m_info[ Controller.State ];

		return glow.type;
	}

	public InventoryItem GetInventoryItem() {
		return m_inventoryItem;
	}
}

[System.Serializable]
public class ItemGlowState : IMetaStateLinked {
	public int msiID = 0;

	public InventoryItemGlowType type;

	public int StateID {
		get { return msiID; }
		set { msiID = value; }
	}
}
