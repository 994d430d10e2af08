/*
 * Buy area of the trade pop-up: cards dropped here are priced at their buying cost. OnBuy adds
 * cloned copies of their cards to the inventory, destroys the card objects and resets the total.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class InventoryBuy : InventoryTradingGround {

	public override int GetCost(InventoryCard card){
		return card.item.card.BuyingCost;
	}
	
	public override void AddCard(InventoryCard card){
		base.AddCard(card, InventoryCard.InventoryPosition.BUY);
	}
	
	protected override InventoryCard.InventoryPosition GetPosType(){
		return InventoryCard.InventoryPosition.BUY;
	}
	
	public void OnBuy(){
		foreach(InventoryCard card in cards){
			inventory.inventory.AddCard(card.item.card.Clone(), false);//cloned resource
			Destroy(card.gameObject);
		}
		cards.Clear();
		total=0;
	}

}
