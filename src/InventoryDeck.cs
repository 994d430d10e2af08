/*
 * Deck area of the inventory pop-up. It keeps the placed cards in a list whose order matches the
 * inventory's deck slots, and stacks each card at the items object's position plus offset times
 * its index.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(BoxCollider))]
public class InventoryDeck : MonoBehaviour {

	public InventoryPopup inventory;
	public List<InventoryCard> cards;
	
	public GameObject items;
	public Vector3 offset;
	
	private const string DeckTag = "Deck";
	// Use this for initialization
	void Awake () {
		cards = new List<InventoryCard>();
	}
	
	public virtual void AddCard(InventoryCard card){
		card.positionType = InventoryCard.InventoryPosition.DECK;	
		card.transform.parent = items.transform; 
		Vector3 card_offset = items.transform.position;
		// A card's index is the count before it is added: with two cards in place, the new one
		// fills slot 2 and sits at two offsets.
		card_offset.y += offset.y * cards.Count;
		card_offset.z += offset.z * cards.Count;
		card.transform.position = card_offset;
		inventory.inventory.ChangeCard(cards.Count, card.item);
		cards.Add(card);
		inventory.UpdateBars();
	}
	
	
	
	public virtual void RemoveCard(InventoryCard card){
		int i = cards.FindIndex((InventoryCard c)=>card == c);

		inventory.inventory.RemoveCardFromDeck(card.item);
		inventory.inventory.SortDeck(); // the slots follow the cards (AddCard fills slot cards.Count)
		// Later cards move up one index, and RepositionCards(i) restacks only them, since earlier
		// cards keep their place.
		cards.RemoveAt(i);
		RepositionCards(i);
		inventory.UpdateBars();
	}
	
	public void RepositionCards(int index){
		Vector3 card_offset = items.transform.position;
		for(int i = index; i < cards.Count; i++){
			card_offset = items.transform.position;
			// Null entries are skipped but still take up their index.
			if(cards[i] != null){
				card_offset.y += offset.y * i;
				card_offset.z += offset.z * i;
				cards[i].transform.position = card_offset;
			}
		}
	}
}
