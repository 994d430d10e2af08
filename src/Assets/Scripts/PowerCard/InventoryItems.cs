/*
 * Holds a stack of one power card in an inventory; the card object is not serialized and is
 * rebuilt from cardId after deserialization.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class InventoryItems
{
    private bool mIsNew;
    public int nb;
    public int mUses;
    public string cardId;

    [NonSerialized]
    public PowerCardBase card;
    bool mIsEquipped;
    public int equippedIndex;

    [NonSerialized]
    public bool isTrader;
    [NonSerialized]
    public List<bool> sellingList = new List<bool>();
    public bool isSelling
    {
        get
        {
            // Setting isSelling to true adds one entry and setting it to false removes one; with
            // nb 2 and two entries, the getter returns false.
            return sellingList.Count < nb;
        }
        set
        {
            if (value)
            {
                sellingList.Add(true);
            }
            else
            {
                sellingList.Remove(true);
            }
        }
    }

    public bool IsNew
    {
        set
        {
            mIsNew = value;
        }
        get { return mIsNew; }
    }
    public bool isEquipped
    {
        set { mIsEquipped = value; }
        get { return mIsEquipped; }
    }

    public void DestroyScript()
    {
        if (card != null)
        {
            card = null;
        }
        cardId = null;
    }

    [System.Runtime.Serialization.OnDeserialized]
    internal void OnDeserializedMethod(System.Runtime.Serialization.StreamingContext context)
    {
        // The card is cloned from the manager by cardId, and sellingList is made again because
        // non-serialized fields are not restored.
        card = Manager<PowerCardBase, PowercardManager>.Instance.Get(cardId).Clone();
        sellingList = new System.Collections.Generic.List<bool>();
    }

    public bool CanBeUsed()
    {
        // A card that is not Usable always passes; a usable one needs mUses above zero.
        return !card.Usable || mUses > 0;
    }

    public static implicit operator InventoryItems(PowerCardBase card)
    {
        // A converted card starts with nb and mUses at zero.
        InventoryItems invCard = new InventoryItems();
        invCard.cardId = card.Id;
        invCard.card = card;
        return invCard;
    }
}
