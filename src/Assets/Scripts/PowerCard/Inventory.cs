/*
 * Keeps the player's power cards: one InventoryItems per card id, grouped by PowerCardType, a deck
 * of DECK_SIZE slots that may be empty, and the entries gained during a battle. Every add goes
 * through AddingCardImmediate, which fires emHandler, and losing a card's last copy also clears it
 * from the deck. RemoveTemporaryCards undoes the battle gains by looking each one up by card id
 * with FindItem. ChangeCard, RemoveCardFromDeck and SortDeck keep the deck slots and each item's
 * isEquipped and equippedIndex in step.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Inventory : IComparer<InventoryItems>
{
    /// <summary>
    /// mDecks is built with this many null entries, so the valid slots run from 0 to 7.
    /// </summary>
    public const int DECK_SIZE = 8;

    public delegate void ExternalMsgHandler(object sender, EventArgs e);
    /// <summary>
    /// NonSerialized on the event's backing field keeps listeners out of the saved data, so after
    /// loading it is null until something subscribes, which the check before firing covers.
    /// </summary>
    [field: NonSerialized]
    public event ExternalMsgHandler emHandler;

    /// <summary>
    /// The constructor fills this with an empty list for every PowerCardType value, so indexing it
    /// by a card's Type does not throw for a declared type.
    /// </summary>
    public Dictionary<PowerCardType, List<InventoryItems>> mCurrentItems;
    /// <summary>
    /// Fixed length; a null entry is an empty slot, and ChangeCard empties an item's old slot so
    /// that an item sits in at most one slot.
    /// </summary>
    public List<InventoryItems> mDecks;
    /// <summary>
    /// Each entry holds the uses gained in the current battle by one add, so the same card id can
    /// appear several times.
    /// </summary>
    public List<InventoryItems> mTemporaryCards;

    public Inventory()
    {
        mCurrentItems = new Dictionary<PowerCardType, List<InventoryItems>>();
        foreach (PowerCardType type in Enum.GetValues(typeof(PowerCardType)))
        {
            mCurrentItems.Add(type, new List<InventoryItems>());
        }
        mDecks = new List<InventoryItems>(new InventoryItems[DECK_SIZE]);
        mTemporaryCards = new List<InventoryItems>();
    }

    #region Cards
    /// <summary>
    /// Always adds one use.
    /// </summary>
    public void AddCard(PowerCardBase card, bool inBattle)
    {
        AddingCardImmediate(card, 1, inBattle);
    }

    /// <summary>
    /// Never counts as gained in battle.
    /// </summary>
    public void AddingCard(PowerCardBase card, int uses)
    {
        AddingCardImmediate(card, uses, false);
    }

    public void AddUsesCard(PowerCardBase card, int uses, bool inBattle)
    {
        AddingCardImmediate(card, uses, inBattle);
    }

    // One item per card id: nb counts the copies, mUses the uses. Cards gained in a battle stay temporary until it is won.
    public InventoryItems AddingCardImmediate(PowerCardBase card, int uses, bool inBattle)
    {
        // For example, a new id gives an item with nb 1 and mUses equal to uses, and adding the
        // same id again with 3 uses gives nb 2 and 3 more uses.
        InventoryItems item = FindItem(card.Id);
        if (item == null)
        {
            item = card;
            item.IsNew = true;
            mCurrentItems[card.Type].Add(item);
        }
        item.nb++;
        item.mUses += uses;

        if (inBattle)
        {
            // The temporary entry keeps only this call's uses, so RemoveTemporaryCards can later
            // subtract exactly them.
            InventoryItems temp = card;
            temp.mUses = uses;
            mTemporaryCards.Add(temp);
        }

        if (emHandler != null)
        {
            emHandler(this, EventArgs.Empty);
        }
        return item;
    }

    public void RemoveCard(PowerCardBase card)
    {
        InventoryItems item = FindItem(card.Id);
        if (item == null)
        {
            return;
        }

        // The player loses the card: a usable card whole, as its copies share its uses; a card without uses a copy at a time (sold and counted by the copy)
        item.nb = item.card.Usable ? 0 : item.nb - 1;
        // For a card without uses, 3 copies become 2 and the item stays; only the last copy takes
        // it out of its list and out of the deck.
        if (item.nb <= 0)
        {
            mCurrentItems[item.card.Type].Remove(item);
            RemoveCardFromDeck(item);
        }
    }

    public void RemoveTemporaryCards()
    {
        foreach (InventoryItems temp in mTemporaryCards)
        {
            InventoryItems item = FindItem(temp.cardId);
            if (item != null)
            {
                // For example, 5 uses with 2 gained in battle leave 3, and the Max keeps the count
                // from going below 0.
                item.mUses = Math.Max(0, item.mUses - temp.mUses);
                item.nb--; // the copy gained in the battle only
                if (item.nb <= 0)
                {
                    // When the battle copy was the last one, RemoveCard takes the item out of its
                    // type list and out of the deck.
                    RemoveCard(temp.card);
                }
            }
        }
        // Cleared after the walk, so a second call has nothing left to undo.
        mTemporaryCards.Clear();
    }

    public bool isCardInventory(PowerCardBase card)
    {
        return FindItem(card.Id) != null;
    }

    public int GetNumOfPCType(string id)
    {
        InventoryItems item = FindItem(id);
        return item == null ? 0 : item.nb;
    }

    public int SearchForNumOfUses(string id)
    {
        InventoryItems item = FindItem(id);
        return item == null ? 0 : item.mUses;
    }

    private InventoryItems FindItem(string id)
    {
        // A null id never matches an item.
        if (id == null)
        {
            return null;
        }
        // Walks every type's list in turn and returns the first item with that id.
        foreach (List<InventoryItems> items in mCurrentItems.Values)
        {
            foreach (InventoryItems item in items)
            {
                if (item.cardId == id)
                {
                    return item;
                }
            }
        }
        return null;
    }
    #endregion

    #region Deck
    // The slot's own card is left in place: InventoryPopup.PlaceCards equips the deck while it walks it
    public void ChangeCard(int slot, InventoryItems item)
    {
        // For example, with deck [A, B, empty...], ChangeCard(0, B) unequips A, empties B's old
        // slot 1 and leaves [B, empty...] with B's equippedIndex 0.
        if (mDecks[slot] != item)
        {
            if (mDecks[slot] != null)
            {
                mDecks[slot].isEquipped = false;
            }
            // The item may already be equipped elsewhere, and its old slot is emptied so it is not
            // in the deck twice.
            int oldSlot = mDecks.IndexOf(item);
            if (oldSlot >= 0)
            {
                mDecks[oldSlot] = null;
            }
            mDecks[slot] = item;
        }
        item.isEquipped = true;
        item.equippedIndex = slot;
    }

    public void RemoveCardFromDeck(InventoryItems item)
    {
        if (item == null)
        {
            return;
        }
        // The slot is emptied only if the item is in the deck, but isEquipped is cleared either
        // way.
        int slot = mDecks.IndexOf(item);
        if (slot >= 0)
        {
            mDecks[slot] = null;
        }
        item.isEquipped = false;
    }

    // Packs the equipped cards at the front, in slot order, the empty slots after them.
    public void SortDeck()
    {
        // For example, [empty, A, empty, B, ...] becomes [A, B, empty...], with the equippedIndex
        // of A set to 0 and of B to 1.
        List<InventoryItems> cards = mDecks.FindAll(delegate(InventoryItems item) { return item != null; });
        for (int i = 0; i < mDecks.Count; i++)
        {
            mDecks[i] = i < cards.Count ? cards[i] : null;
            if (mDecks[i] != null)
            {
                mDecks[i].equippedIndex = i;
            }
        }
    }
    #endregion

    /// <summary>
    /// Orders items by card id, comparing the strings ordinally.
    /// </summary>
    public int Compare(InventoryItems x, InventoryItems y)
    {
        return string.CompareOrdinal(x.cardId, y.cardId);
    }
}
