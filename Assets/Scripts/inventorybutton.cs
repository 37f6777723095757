/*
 * Forwards presses on an inventory slot, with its slot number, to the tab manager, but only while
 * the GUI is interactive.
 */
using UnityEngine;

[AddComponentMenu("GUI/Inventory/Inventory Slot Button")]
public class InventoryButton : GameGUIItem {

	public int m_slotNumber = 0;

	public int SlotNumber {
		get { return m_slotNumber; }
	}

	public void OnInputDown() {
		if(GameGUIManager.Interactive) {
			InventoryItemTabManager.MouseDownOnSlot( m_slotNumber );
		}
	}

	protected override void Update() {}
}
