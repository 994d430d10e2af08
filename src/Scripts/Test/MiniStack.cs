/*
 * Keeps its own list of card references copied from a CardStack's attack hand or from another
 * MiniStack. Adding or removing cards here leaves the source list unchanged.
 */
using System.Collections.Generic;

// The attack hand of a CardStack as the decision-tree AI sees it
public class MiniStack
{
    /// <summary>
    /// Five is only the starting capacity; the list grows past it.
    /// </summary>
    List<Card> mCards = new List<Card>(5);

    public MiniStack(CardStack stack)
    {
        SetMiniAttackHand(stack);
    }

    public MiniStack(MiniStack stack)
    {
        SetMiniAttackHand(stack);
    }

    public void SetMiniAttackHand(CardStack stack)
    {
        mCards.Clear();
        mCards.AddRange(stack.GetAttackHand().GetCards());
    }

    public void SetMiniAttackHand(MiniStack stack)
    {
        mCards.Clear();
        mCards.AddRange(stack.mCards);
    }

    public int GetLength()
    {
        return mCards.Count;
    }

    public List<Card> GetCards()
    {
        // Returns the inner list itself, so a caller's changes alter this stack.
        return mCards;
    }

    public void AddCards(List<Card> cards)
    {
        mCards.AddRange(cards);
    }

    public List<Card> GetAndRemoveCards()
    {
        // The cards are copied before the clear so the caller gets them while this stack empties.
        List<Card> cards = new List<Card>(mCards);
        mCards.Clear();
        return cards;
    }
}
