/*
 * Trading ground for selling. Each card counts its item's SellingWorth toward the total. OnSell
 * takes every staged card out of the player's inventory, destroys its object, and then empties the
 * list and zeroes the total.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class InventorySell : InventoryTradingGround
{

    public override int GetCost(InventoryCard card)
    {
        return card.item.card.SellingWorth;
    }

    public override void AddCard(InventoryCard card)
    {
        base.AddCard(card, InventoryCard.InventoryPosition.SELL);
    }

    protected override InventoryCard.InventoryPosition GetPosType()
    {
        return InventoryCard.InventoryPosition.SELL;
    }

    public void OnSell()
      {
          foreach (var item in cards)
          {
              item.item.isSelling = false;
              // Unlike OnCancel, the card is also removed from the inventory, not just destroyed.
              inventory.inventory.RemoveCard(item.item.card);
              GameObject.Destroy(item.gameObject);
          }
          cards.Clear();
          total = 0;
      }
}
