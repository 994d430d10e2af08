/*
 * Abstract base for the areas where cards are staged for a trade. Subclasses supply each card's
 * cost, its position type and the public AddCard. Cards stack at offset steps by list index, and
 * total holds the sum of their costs; the TradePopup's UpdateTotal is called after each add and
 * each remove. The static Max limits how many cards a ground holds, but only callers of CanAddCard
 * see that limit. SetVisible hides the cards and shrinks the collider to zero, then restores the
 * size saved in Awake.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public abstract class InventoryTradingGround : MonoBehaviour
{
    public TradePopup inventory;

    public List<InventoryCard> cards;

    public GameObject items;

    public Vector3 offset;

    /// <summary>
    /// Static, so every trading ground shares one limit.
    /// </summary>
    public static int Max = 6;

    public int total;

    private Vector3 boxSize;

    protected virtual void Awake()
    {
        // Saved here because SetVisible sets the size to zero and needs this value to restore it.
        boxSize = (collider as BoxCollider).size;
    }

    public void RepositionCards(int index)
    {
        // Only cards from index onward move. After removing index 1 of three cards, the old third
        // card is now index 1 and drops to the second slot.
        for (int i = index; i < cards.Count; i++)
        {
            if (cards[i] != null)
            {
                Vector3 pos = items.transform.position;
                cards[i].transform.parent = items.transform;
                pos.y += offset.y * i;
                pos.z += offset.z * i;
                cards[i].transform.position = pos;
            }
        }
    }

    public bool CanAddCard()
    {
        return cards.Count < Max;
    }

    protected virtual void AddCard(InventoryCard card, InventoryCard.InventoryPosition posType)
    {
        card.item.isSelling = true;
        card.positionType = posType;
        card.positionType = GetPosType();
        card.transform.parent = items.transform;
        Vector3 pos = items.transform.position;
        // The count before the add gives the next free slot, which is the same spacing
        // RepositionCards uses.
        pos.y += offset.y * cards.Count;
        pos.z += offset.z * cards.Count;
        card.transform.position = pos;
        cards.Add(card);
        total += GetCost(card);
        inventory.UpdateTotal();

        inventory.OnNewSelectedType();
    }

    public virtual void RemoveCard(InventoryCard card)
    {
        card.item.isSelling = false;

        // The card must be in the list; if it is not, FindIndex gives -1 and RemoveAt throws.
        int index = cards.FindIndex(c => card == c);
        cards.RemoveAt(index);
        RepositionCards(index);

        // Subtracts the card's cost, mirroring the add in AddCard.
        total -= GetCost(card);
        inventory.UpdateTotal();
    }

    public void OnCancel()
    {
        // Only unmarks and destroys the cards. Their items stay in the inventory.
        foreach (var item in cards)
        {
            item.item.isSelling = false;
            GameObject.Destroy(item.gameObject);
        }
        cards.Clear();
        total = 0;
    }
    public void SetVisible(bool value)
    {
        foreach (InventoryCard card in cards)
        {
            // Passing true also reaches inactive children, so hidden parts come back too.
            foreach (Renderer r in card.GetComponentsInChildren<Renderer>(true))
            {
                r.enabled = value;
            }

            foreach (Collider c in card.GetComponentsInChildren<Collider>(true))
            {
                c.gameObject.active = value;
            }
        }

         // A zero-size box cannot be hit, so a hidden ground takes no clicks.
         BoxCollider box = collider as BoxCollider;

        if (value)
        {
            box.size = boxSize;
        }else
        {
            box.size = Vector3.zero;
        }
    }

    public abstract int GetCost(InventoryCard card);
    protected abstract InventoryCard.InventoryPosition GetPosType();
    public abstract void AddCard(InventoryCard card);
}
