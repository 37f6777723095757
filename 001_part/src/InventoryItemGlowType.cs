#pragma warning disable 1591

public enum InventoryItemGlowType
{
	/// <summary>
	/// Highlight shown on an inventory item.
	/// </summary>
	None,
	Available,
	Locked
}
