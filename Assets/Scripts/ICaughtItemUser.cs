/*
 * Implementers list the inventory items they want and report whether a given item was used.
 */
using System.Collections.Generic;

#pragma warning disable 1591

public interface ICaughtItemUser
{
	bool ItemUsed(InventoryItem item);
	List<InventoryItem> DesiredItems();
}
