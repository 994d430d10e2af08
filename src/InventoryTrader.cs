/*
 * Holds the trader's cards in a stack under the items object. Each card is placed at the items
 * position plus the offset times its index in the list.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class InventoryTrader : MonoBehaviour
{
    public BaseInvTradePopUp inventory;

    public List<InventoryCard> cards;

    public GameObject items;

    public Vector3 offset;

    private void Awake()
    {
        cards = new List<InventoryCard>();
    }

    public void AddCard(InventoryCard card)
    {
        card.positionType = InventoryCard.InventoryPosition.TRADER;

        card.transform.parent = items.transform;
        Vector3 pos = items.transform.position;
        // The count is read before the add. The third card (count 2) therefore sits at 2 ×
        // offset.y and 2 × offset.z, with x unchanged.
        pos.y += offset.y * cards.Count;
        pos.z += offset.z * cards.Count;
        card.transform.position = pos;
        cards.Add(card);
        
    }
    
}
