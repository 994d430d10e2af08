/// <summary>
/// Orders inventory items ascending by their card's BuyingCost.
/// </summary>
public class Sort_ByCardSellValue : System.Collections.Generic.IComparer<InventoryItems> {

	public Sort_ByCardSellValue() {}
	
	public int Compare(InventoryItems v1, InventoryItems v2) {
        return v1.card.BuyingCost.CompareTo(v2.card.BuyingCost);	
	}
}
