using System.Collections;

// Switches the currently displayed Inventory Tab.

public class SetInventoryTabAction : Action
{
	public InventoryItemTabInfo m_tabInfo = null;
	
	public override string ActionName
	{
		get
		{
			return "Set Inventory Tab";
		}
	}
	
	// Setting a tab doesn't have any kind of presentation so we
	// don't want to flag this as "always waits" because that
	// causes us to also flag the mouse as disabled.
	public override bool AlwaysWaits
	{
		get
		{
			return false;
		}
	}
	
	/// <summary>
	/// Yields one frame after switching the tab rather than finishing at once.
	/// </summary>
	protected override IEnumerator _StartAction( ActionProcessor processor )
	{
		InventoryItemTabManager.SetSelectedItemTab(m_tabInfo);
		yield return null;
	}
}
