#pragma warning disable 1591

public enum InventoryItemGlowType
{
	/// <summary>
	/// Highlight shown on an inventory item.
	/// </summary>
	None,
	Available,
	Locked,
	AddTab = 1, // AddTab and RemoveTab: the glow kinds InventoryItemGlowController reads per meta state
	RemoveTab = 2
}
