/*
 * Scores a WorldNode for the AI search. EvaluateWorldNode starts from the node's attacked value
 * and adds a potential score for each non-empty AI stack. GetPointPotential rates one stack by the
 * highest AIPriority weight among three things: its best poker combination, the card count its
 * flush check reports, and the count its straight check reports.
 */
using System;
using UnityEngine;
using System.Collections.Generic;



class PokerBlitzCardCombinationValue
{
    public PokerBlitzCardCombinationValue()
    {
    }
    /// <summary>
    /// Shared scratch list reused by every GetPointPotential call to hold the cards being rated.
    /// </summary>
    static List<Card> potentialCards = new List<Card>(5);
    


    public static void EvaluateWorldNode(WorldNode node)
    {
        node.mNodeValue = node.mNodeAttackedValue;

        for (int i = 0; i < node.mAiMiniHalBoard.GetLength(); i++)
        {
            if (node.mAiMiniHalBoard.GetStack(i).GetLength() != 0)
            {
                // A one-card stack adds -1, because GetPointPotential returns -1 below two cards;
                // e.g. an attacked value of 5 with one single-card stack and one empty stack gives
                // 5 - 1 = 4.
                node.mNodeValue += GetPointPotential(node.mAiMiniHalBoard.GetStack(i));
            }
        }
    }

    public static short GetPointPotential(MiniStack stack)
    {
        int potential = -1;
        // Fewer than two cards returns -1 at once, a small penalty, unlike the 0 that a stack with
        // no match gets.
        if (stack.GetCards().Count < 2) return -1;
        potentialCards.Clear();
        potentialCards.AddRange(stack.GetCards());
        // The sort acts on the buffer, not on the list GetCards returns, and the evaluation
        // helpers below receive the cards in AttackHand.CompareCards order.
        potentialCards.Sort(AttackHand.CompareCards);

        CardCombination bestCombination = AttackHand.EvaluateCards(potentialCards);

        if (bestCombination == CardCombination.RoyalFlush) potential = Math.Max(potential, AIPriority.mRoyalFlush);

        if (bestCombination == CardCombination.StraightFlush) potential = Math.Max(potential, AIPriority.m5StraightFlush);

        if (bestCombination == CardCombination.FourOfAKind) potential = Math.Max(potential, AIPriority.mFourOfAKind);
        
        if (bestCombination == CardCombination.FullHouse) potential = Math.Max(potential, AIPriority.mFullHousse);

        // Flush and straight counts only raise potential through Math.Max, so e.g. a flush count
        // of 4 with a straight count of 4 yields max(25, 20) = 25.
        int flush = AttackHand.GetFlushStatus(potentialCards);

        switch (flush)
        {
            case 5:
                potential = Math.Max(potential, AIPriority.m5Flush);
                break;
            case 4:
                potential = Math.Max(potential, AIPriority.m4Flush);
                break;
            case 3:
                potential = Math.Max(potential, AIPriority.m3Flush);
                break;
            case 2:
                potential = Math.Max(potential, AIPriority.m2Flush);
                break;
        }

        int straight = AttackHand.GetStraightStatus(potentialCards);

        switch (straight)
        {
            case 5:
                potential = Math.Max(potential, AIPriority.m5Straight);
                break;
            case 4:
                potential = Math.Max(potential, AIPriority.m4Straight);
                break;
            case 3:
                potential = Math.Max(potential, AIPriority.m3Straight);
                break;
            case 2:
                potential = Math.Max(potential, AIPriority.m2Straight);
                break;
        }
        if (bestCombination == CardCombination.ThreeOfAKind) potential = Math.Max(potential, AIPriority.mThreeOfAKind);
        if (bestCombination == CardCombination.TwoPair) potential = Math.Max(potential, AIPriority.mtwoPair);
        if (bestCombination == CardCombination.OnePair) potential = Math.Max(potential, AIPriority.mOnePair);
        // With nothing matched the score is 0; every weight fits in a short.
        if (potential == -1) potential = 0;
        return (short)potential;
    }
}
