/*
 * Tears down a trader's items: each item's DestroyScript is called, then its list is emptied while
 * its key stays in mCurrentItems.
 */
using System.Collections.Generic;

public class NPCTraderInventory : Inventory
{
	public void DestroyScript()
	{
		foreach(List<InventoryItems> items in mCurrentItems.Values)
		{
			foreach(InventoryItems item in items)
			{
				item.DestroyScript();
			}
			items.Clear();
		}
	}
}
