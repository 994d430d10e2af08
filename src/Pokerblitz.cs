/*
 * Picks moves for a computer player in a card game where cards sit in stacks of up to five and a
 * five-card stack can attack. Calculate runs first: except for the Easy type, it searches the
 * opponent's best five-card hand to find cards worth stealing, then searches its own best hand.
 * CalculateBestHand feeds stack contents and lone cards to the recursive Evaluate, which scores
 * every five-card result and stores the winner in the m_ and m_Smart fields. PlayBestMoveCard and
 * the query methods later read those fields, so they are only meaningful after a Calculate call.
 * PlayBestMoveCard turns the stored hand into one stack merge through GetOptimizeMoveList and
 * GetAllMovesLeft, and uses ProcessNoBestMoveCase when no such merge is found.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

internal class Pokerblitz
{
    /// <summary>
    /// One candidate merge built by GetAllMovesLeft: the whole stack moveFrom goes onto moveTo, and
    /// the score fields are the tie-break values GetOptimizeMoveList compares between candidates.
    /// </summary>
    private struct Move
    {
        public CardStack moveTo;
        public CardStack moveFrom;
        public int totalDamage;
        public int damageUpgrade;
        public int singleCards;
        public int suitCards;
        public int closeCards;
        public int sameCards;
        public bool defensiveMove;
    }

    /// <summary>
    /// Best hand found by the last CalculateBestHand run. That method returns this same list, so a
    /// caller that holds the returned list sees it cleared and refilled by the next calculation.
    /// </summary>
    private List<Card> m_cardsToPlay = new List<Card>();
    /// <summary>
    /// Best combination so far, stored as the CardCombination value cast to uint, so a larger
    /// number is a stronger combination as far as these comparisons go.
    /// </summary>
    private uint m_bestCardsValue;
    /// <summary>
    /// How many of the recorded best cards are steal targets. Evaluate's ladders use it to prefer
    /// the first hand that takes at least one target.
    /// </summary>
    private uint m_numCardsToSteal;
    /// <summary>
    /// Number of distinct source stacks the recorded best hand draws from. A lower count breaks
    /// ties between equal combinations.
    /// </summary>
    private int m_moveCount;

    /// <summary>
    /// Separate record kept only for hands that pass UpgradeMatrix.ExecuteSmartTest. It is filled
    /// without the HasWinRandom roll, and when available it takes priority in GetBestCardValue and
    /// PlayBestMoveCard.
    /// </summary>
    private List<Card> m_SmartCard2Play = new List<Card>();
    private uint m_SmartBestCardsValue;
    private uint m_SmartNumCardsToSteal;
    private int m_SmartMoveCount;
    /// <summary>
    /// Set once Evaluate stores a smart hand. Calculate resets it, but CalculateBestHand does not,
    /// so a smart hand found while scoring the opponent is still set when the player's own search
    /// starts.
    /// </summary>
    private bool m_SmartMoveAvailable;
    /// <summary>
    /// Result of the smart test for the hand Evaluate is currently scoring. It selects which
    /// record, smart or normal, the lethal-hand tie-break reads.
    /// </summary>
    private bool smartMove;
    /// <summary>
    /// Cards the opponent would need for its best hand. Calculate fills this list, and it stays
    /// empty for the Easy type or when the opponent's combination is below the type's threshold.
    /// </summary>
    private List<Card> m_cardsToSteal = new List<Card>();
    /// <summary>
    /// Whether the recorded best hand was flagged reactive: a one-card finish in the opponent
    /// search, or a lethal hand in the player's own search. Reactive hands outrank non-reactive
    /// ones in Evaluate.
    /// </summary>
    private bool m_isReactiveMove;
    private AI_Pokerblitz_type m_aiType;
    private AIController m_Owner;
    private UpgradeMatrix m_UpgradeMatrix = new UpgradeMatrix();
    /// <summary>
    /// Percentage read by HasWinRandom. At 100 every roll passes, and lower values make Evaluate
    /// skip some qualifying hands at random.
    /// </summary>
    private float m_winRandom = 100f; //0 to 100

    private Pokerblitz() { }

    /// <summary>
    /// The type controls which scoring ladders Evaluate and the move pickers use. The owner
    /// supplies the enemy health, action points and halfboard used in the kill and ownership
    /// checks.
    /// </summary>
    public Pokerblitz(AI_Pokerblitz_type value, float chances, AIController owner)
    {
        m_aiType = value;
        m_winRandom = chances;
        m_Owner = owner;
    }

    /// <summary>
    /// Copies the outer list and every inner list, so changing one copy's groups never touches the
    /// caller's lists. The cards themselves are still shared.
    /// </summary>
    private static List<List<T>> CopyListOfList<T>(List<List<T>> lists)
    {
        List<List<T>> result = new List<List<T>>();

        for (int i = 0; i < lists.Count; ++i)
        {
            result.Add(new List<T>(lists[i]));
        }

        return result;
    }

    /// <summary>
    /// Combination of the hand PlayBestMoveCard will work toward: the smart record when one exists,
    /// else the normal record.
    /// </summary>
    public CardCombination GetBestCardValue()
    {
        if (!m_SmartMoveAvailable)
            return (CardCombination)m_bestCardsValue;

        return (CardCombination)m_SmartBestCardsValue;
    }

    /// <summary>
    /// Evaluates the steal targets as a hand, whatever size they are after Calculate trimmed them.
    /// </summary>
    public CardCombination GetHandToStealValue()
    {
        return AttackHand.GetCombination(m_cardsToSteal, null, false);
    }

    /// <summary>
    /// True when any full five-card stack already deals at least the enemy's current health, for
    /// example 40 damage against 35 health. Stacks with fewer cards are ignored.
    /// </summary>
    public bool isBestAttackHandKillPlayer(CardStack[] stack)
    {
        int enemyHealth = m_Owner.mEnemy.Health;

        for (int i = 0; i < stack.Length; i++)
        {
            if (stack[i].GetAttackHand().Count == 5)
            {
                int damage = stack[i].GetAttackHand().GetDamage(AttackHand.GetCombination(stack[i].GetAttackHand().Cards));

                if (damage >= enemyHealth)
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Compares steal targets only against the normal best hand, not against m_SmartCard2Play.
    /// </summary>
    public bool IsStealingACard()
    {
        for (int i = 0; i < m_cardsToSteal.Count; ++i)
        {
            if (m_cardsToPlay.Contains(m_cardsToSteal[i]))
                return true;
        }

        return false;
    }

    public void SetWinRandomChances(float chances)
    {
        m_winRandom = chances;
    }

    public void SetAiType(AI_Pokerblitz_type value)
    {
        m_aiType = value;
    }

    /// <summary>
    /// Returns the chosen hand as the shared m_cardsToPlay list. The smart record is also reset
    /// here, because Evaluate can only raise it, and stale values would block new candidates.
    /// </summary>
    public List<Card> Calculate(CardStack[] yourStack, CardStack[] enemyStack)
    {
        m_cardsToSteal.Clear();
        m_SmartCard2Play.Clear();
        m_SmartMoveAvailable = false;
        m_SmartBestCardsValue = 0;
        m_SmartNumCardsToSteal = 0;
        m_SmartMoveCount = 0;

        // Easy never looks at the opponent, so m_cardsToSteal stays empty and every steal ladder
        // in Evaluate takes its no-target branch.
        if (m_aiType != AI_Pokerblitz_type.Easy)
        {
            // The stacks are swapped so the opponent's side is searched as if it were ours. The
            // steal list passed in is still empty at this point, so no steal preference applies.
            List<Card> hand2play = CalculateBestHand(enemyStack, yourStack, m_cardsToSteal, true);
            CardCombination combination = AttackHand.GetCombination(hand2play);
            // Copied rather than referenced because hand2play is m_cardsToPlay, which the final
            // CalculateBestHand call clears at its start.
            m_cardsToSteal.AddRange(hand2play);

            switch (m_aiType)
            {
                case AI_Pokerblitz_type.Defence:
                    // Defence keeps targets only from OnTrip upward, or for ThreeOfAKind. Anything
                    // weaker leaves it with nothing to steal.
                    if (combination < CardCombination.OnTrip &&
                    combination != CardCombination.ThreeOfAKind)
                    {
                        hand2play.Clear();
                        m_cardsToSteal.Clear();
                    }
                    break;
                case AI_Pokerblitz_type.Smart:
                    // Smart only bothers stealing when the opponent can reach FourOfAKind or
                    // better.
                    if (combination < CardCombination.FourOfAKind)
                    {
                        hand2play.Clear();
                        m_cardsToSteal.Clear();
                    }
                    break;
            }

            // Keeps only cards the combination depends on. Each card is removed in turn and put
            // back only if the rest no longer evaluates to the same combination. For example, a
            // kicker beside three of a kind is dropped, while each card of the three comes back.
            // When the lists were cleared above, this loop does nothing.
            for (int i = 0; i < hand2play.Count; ++i)
            {
                m_cardsToSteal.Remove(hand2play[i]);
                CardCombination testCombination = AttackHand.GetCombination(m_cardsToSteal, null, true);

                if (testCombination != combination)
                {
                    m_cardsToSteal.Add(hand2play[i]);
                }
            }
        }

        // Second search, with the players in their real roles. It records into the same fields and
        // prefers hands that take the remaining targets.
        return CalculateBestHand(yourStack, enemyStack, m_cardsToSteal, false);
    }

    /// <summary>
    /// Builds every hand the side can form: a stack with fewer than five cards, alone or joined
    /// with one other multi-card stack, then filled to five with draggable lone cards. Evaluate
    /// scores each hand and records the best one.
    /// </summary>
    private List<Card> CalculateBestHand(CardStack[] yourStack, CardStack[] enemyStack,
        List<Card> cardsToSteal, bool isEvaluateOpponent)
    {
        Profiler.BeginSample("Calculate Best Hand");

        m_bestCardsValue = 0;
        m_numCardsToSteal = 0;
        // Six is more than the five stacks a five-card hand can come from, so the first five-card
        // candidate always wins the fewer-stacks tie-break.
        m_moveCount = 6;
        m_isReactiveMove = false;
        m_cardsToPlay.Clear();
        uint[] cardSums = new uint[yourStack.Length];

        List<Card> singleCards = new List<Card>(15);
        List<Card> cardsToEvaluate = new List<Card>(5);

        Profiler.BeginSample("Check your stack");
        //get all the cards alone on the left side
        for (int i = 0; i < yourStack.Length; i++)
        {
            cardSums[i] = 0;
            // Only stacks holding exactly one card, whose card CanDrag allows, become fillers that
            // the recursion may add to other stacks.
            if (yourStack[i].GetAttackHand().Count == 1 &&
                yourStack[i].GetAttackHand().Cards[0].CanDrag(yourStack[i].Halfboard.Id, false, true, isEvaluateOpponent))
            {
                singleCards.Add(yourStack[i].GetAttackHand().Cards[0]);
            }
        }
        Profiler.EndSample();

        Profiler.BeginSample("Check enemy stack");
        //get all the cards alone on the right side
        if (yourStack[0].Rules.steal_Allow)
        {
            // Opponent lone cards become fillers only when the rules allow stealing. The CanDrag
            // check uses the halfboard of this side's stack at the same index.
            for (int i = 0; i < enemyStack.Length; i++)
            {
                if (enemyStack[i].GetAttackHand().Count == 1 &&
                    enemyStack[i].GetAttackHand().Cards[0].CanDrag(yourStack[i].Halfboard.Id, false, true, isEvaluateOpponent))
                {
                    singleCards.Add(enemyStack[i].GetAttackHand().Cards[0]);
                }
            }
        }
        Profiler.EndSample();

        Profiler.BeginSample("Process stack");
        // Full stacks are skipped, since they cannot take another card.
        for (int j = 0; j < yourStack.Length; j++)
        {
            if (yourStack[j].GetAttackHand().Count < 5)
            {
                if (yourStack[j].GetAttackHand().Count == 1)
                    singleCards.Remove(yourStack[j].GetAttackHand().Cards[0]);

                // j2 starts at j, so each unordered pair of stacks is tried once. A pair made of
                // two multi-card stacks is caught when the loop reaches the smaller index.
                for (int j2 = j; j2 < yourStack.Length; j2++)
                {
                    if (j2 == j)
                    {
                        cardsToEvaluate.Clear();
                        cardsToEvaluate.AddRange(yourStack[j].GetAttackHand().Cards);
                        // Base stack on its own, topped up only by fillers.
                        cardSums[j] |= Evaluate(cardsToEvaluate, singleCards, cardsToSteal, isEvaluateOpponent);
                    }
                    else
                    {
                        // The partner must hold more than one card, because lone cards already
                        // take part as fillers. Together the two stacks must not go over five
                        // cards.
                        if (yourStack[j2].GetAttackHand().Count > 1 &&
                            (yourStack[j2].GetAttackHand().Count + yourStack[j].GetAttackHand().Count <= 5))
                        {
                            cardsToEvaluate.Clear();
                            cardsToEvaluate.AddRange(yourStack[j].GetAttackHand().Cards);
                            cardsToEvaluate.AddRange(yourStack[j2].GetAttackHand().Cards);
                            cardSums[j] |= Evaluate(cardsToEvaluate, singleCards, cardsToSteal, isEvaluateOpponent);
                        }
                    }
                }

                if (yourStack[j].GetAttackHand().Count == 1)
                    singleCards.Add(yourStack[j].GetAttackHand().Cards[0]);
            }
        }
        Profiler.EndSample();

        Profiler.EndSample();

        // Same list object as m_cardsToPlay, so the caller must copy it if it needs to outlive the
        // next calculation.
        return m_cardsToPlay;
    }

    /// <summary>
    /// Only applies to the opponent search. It returns true to reject a candidate hand because of
    /// how its cards are spread over stacks: a 3+2 split of two stacks that is not OnPair,
    /// FourOfAKind whose four already sit in one stack, or a Flush where a bucket of cards from one
    /// stack already evaluates to ThreeOfAKind.
    /// </summary>
    private bool EvaluationException(List<Card> stack, bool isEvaluateOpponent)
    {
        if (!isEvaluateOpponent) return false;

        uint stackCombination = (uint)AttackHand.GetCombination(stack);

        //FULL HOUSE -> RE-PATTERN
        List<List<Card>> stackFHList = new List<List<Card>>();
        int indexSuitToEqual = -1;
        int indexSuitToEqual2 = -1;

        // Seventeen buckets: stack index for the owner's halfboard and index plus 10 for the
        // other, so indices are expected to stay below 7.
        for (int i = 0; i < 17; ++i)
        {
            stackFHList.Add(new List<Card>());
        }

        // Runs are counted wherever the stack index changes between neighbouring cards. pileCount
        // holds the sizes of the first two runs.
        int numIndexFound = 0;
        int oldIndex = -1;
        int pileIndex = -1;
        int[] pileCount = { 0, 0 };

        // Scanning stops once a third run starts. The card that starts that run is still put in a
        // bucket, and later cards are not.
        for (int i = 0; i < stack.Count && numIndexFound <= 2; ++i)
        {
            if (stack[i].Stack.Index != oldIndex)
            {
                ++numIndexFound;
                oldIndex = stack[i].Stack.Index;
                pileIndex = i;
            }

            if (numIndexFound <= 2)
                ++pileCount[numIndexFound - 1];

            // The halfboard offset keeps equal stack indices on the two sides in separate buckets.
            stackFHList[stack[i].Stack.Index + (stack[i].Stack.Halfboard.Id != m_Owner.mHalfboard.Id ? 10 : 0)].Add(stack[i]);
        }

        // After the loop, indexSuitToEqual is the last bucket with more than one card, and
        // indexSuitToEqual2 is the one found before it, or -1 if there was only one.
        foreach (List<Card> sameStackList in stackFHList)
        {
            if (sameStackList.Count > 1)
            {
                if (indexSuitToEqual != -1)
                    indexSuitToEqual2 = indexSuitToEqual;

                indexSuitToEqual = stackFHList.IndexOf(sameStackList);
            }
        }

        // Exactly two runs means a five-card hand is either a 3+2 or a 4+1 split.
        if (numIndexFound == 2)
        {
            // A 3+2 split (3 and 2 differ by 1) is rejected unless it is only OnPair.
            if (Math.Abs(pileCount[0] - pileCount[1]) == 1 && stack.Count == 5)
            {
                if (stackCombination == (uint)CardCombination.OnPair)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            //4OAK NOT EVEN
            else if (stackCombination == (uint)CardCombination.FourOfAKind &&
                stack.Count == 5)
            {
                //observe full house pile
                //check if repeat card count == 4 => dont play this
                int cardPile = pileCount[0] > pileCount[1] ? 0 : 1;

                int repeatCount4OAC = 1;

                // The larger run's card position is 0 when the split is 4+1 and 1 when it is 1+4,
                // so stack[cardPile..cardPile+3] are the four cards from the big stack. For
                // example, 1+4 with four sevens at positions 1 to 4 counts 4 and rejects the hand.
                int cardValue = stack[cardPile].CardValue.Number;
                for (int i = cardPile + 1; i < cardPile + 4; ++i)
                {
                    if (cardValue == stack[i].CardValue.Number)
                        repeatCount4OAC++;
                }

                if (repeatCount4OAC == 4)
                {
                    return true;
                }
            }
        }
        // Exactly one stack contributes several cards. If those cards alone are ThreeOfAKind, a
        // Flush built on them is rejected.
        if (indexSuitToEqual > -1 && indexSuitToEqual2 == -1)
        {
            //FLUSH TRIP DRAW AND ALREADY DRAWN TRIP =>  NO FLUSH
            if (stackCombination == (uint)CardCombination.Flush &&
                AttackHand.EvaluateCards(stackFHList[indexSuitToEqual]) == CardCombination.ThreeOfAKind)
            {
                return true;
            }
        }
        else if (indexSuitToEqual > -1 && indexSuitToEqual2 > -1 &&
            stackCombination == (uint)CardCombination.Flush)
        {
            //FLUSH TRIP DRAW AND ALREADY DRAWN TRIP =>  NO FLUSH
            if (AttackHand.EvaluateCards(stackFHList[indexSuitToEqual]) == CardCombination.ThreeOfAKind ||
                AttackHand.EvaluateCards(stackFHList[indexSuitToEqual2]) == CardCombination.ThreeOfAKind)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Recursive scorer. Below five cards it tries each remaining filler in turn. At five cards it
    /// scores the hand, updates the normal or smart record if the hand wins, and returns the
    /// combination value. Results are combined with bitwise OR.
    /// </summary>
    private uint Evaluate(List<Card> stack, List<Card> singleCards, List<Card> cardsToSteal, bool isEvaluateOpponent)
    {
        Profiler.BeginSample("Evaluate");

        uint retval = 0;
        // Reset on every call, so after recursion it reflects only the last five-card hand scored.
        smartMove = false;

        if (stack.Count == 5)
        {
            Profiler.BeginSample("Get Combination");
            // The combination enum value cast to uint is the score every comparison below uses.
            uint cardSum = (uint)AttackHand.GetCombination(stack);
            Profiler.EndSample();

            uint numCardsToSteal = 0;

            // How many steal targets this hand would take.
            for (int i = 0; i < cardsToSteal.Count; i++)
            {
                if (stack.Contains(cardsToSteal[i]))
                    numCardsToSteal++;
            }

            // One entry per source stack, with the number of cards taken from it. Count is the
            // number of stacks this hand merges.
            FailSafeDictionary<CardStack, int> movesList = new FailSafeDictionary<CardStack, int>();
            for (int i = 0; i < stack.Count; ++i)
            {
                if (movesList.ContainsKey(stack[i].Stack))
                    ++movesList[stack[i].Stack];
                else
                    movesList[stack[i].Stack] = 1;
            }

            bool isCurrentMoveBestMove = false;
            bool isCurrentMoveReactiveMove = false;
            bool isSmartCurrentMove = false;

            // The opponent search needs no randomness or type rules: a higher combination wins, or
            // an equal one from fewer stacks.
            if (isEvaluateOpponent)
            {
                isCurrentMoveBestMove = cardSum > m_bestCardsValue ||
                    (movesList.Count < m_moveCount && cardSum == m_bestCardsValue);
            }
            else
            {
                Profiler.BeginSample("Check Ai Type");

                // Easy matches no case here, so only the lethal check further down can mark one of
                // its hands as best.
                switch (m_aiType)
                {
                    case AI_Pokerblitz_type.Smart:
                        {
                            // UpgradeMatrix decides whether this hand also competes for the smart
                            // record, which is ranked by the same ladder against the m_Smart
                            // fields.
                            smartMove = m_UpgradeMatrix.ExecuteSmartTest(stack, m_Owner);

                            if (smartMove)
                            {
                                // Ladder with steal targets: the first hand taking a target beats
                                // a non-stealing record, and a higher combination beats a stealing
                                // record even without stealing. Between two non-stealing hands, a
                                // higher combination or the same one from fewer stacks wins.
                                if (cardsToSteal.Count > 0)
                                {
                                    if (m_SmartNumCardsToSteal == 0 &&
                                        numCardsToSteal > 0)
                                        isSmartCurrentMove = true;
                                    else if (m_SmartNumCardsToSteal > 0 &&
                                        cardSum > m_SmartBestCardsValue)
                                        isSmartCurrentMove = true;
                                    else if (m_SmartNumCardsToSteal > 0 &&
                                        cardSum == m_SmartBestCardsValue &&
                                        m_SmartMoveCount > movesList.Count)
                                        isSmartCurrentMove = true;
                                    else if (m_SmartNumCardsToSteal == 0 &&
                                        numCardsToSteal == 0 &&
                                        cardSum > m_SmartBestCardsValue)
                                        isSmartCurrentMove = true;
                                    else if (m_SmartNumCardsToSteal == 0 &&
                                        numCardsToSteal == 0 &&
                                        cardSum == m_SmartBestCardsValue &&
                                        m_SmartMoveCount > movesList.Count)
                                        isSmartCurrentMove = true;
                                }
                                else
                                {
                                    if (cardSum > m_SmartBestCardsValue)
                                        isSmartCurrentMove = true;
                                    else if (cardSum == m_SmartBestCardsValue &&
                                        m_SmartMoveCount > movesList.Count)
                                        isSmartCurrentMove = true;

                                }
                            }

                            // Same ladder against the normal record. The smart test does not
                            // affect it, so a smart hand can update both records.
                            if (cardsToSteal.Count > 0)
                            {
                                if (m_numCardsToSteal == 0 &&
                                    numCardsToSteal > 0)
                                    isCurrentMoveBestMove = true;
                                else if (m_numCardsToSteal > 0 &&
                                    cardSum > m_bestCardsValue)
                                    isCurrentMoveBestMove = true;
                                else if (m_numCardsToSteal > 0 &&
                                    cardSum == m_bestCardsValue &&
                                    m_moveCount > movesList.Count)
                                    isCurrentMoveBestMove = true;
                                else if (m_numCardsToSteal == 0 &&
                                    numCardsToSteal == 0 &&
                                    cardSum > m_bestCardsValue)
                                    isCurrentMoveBestMove = true;
                                else if (m_numCardsToSteal == 0 &&
                                    numCardsToSteal == 0 &&
                                    cardSum == m_bestCardsValue && m_moveCount > movesList.Count)
                                    isCurrentMoveBestMove = true;
                            }
                            else
                            {
                                if (cardSum > m_bestCardsValue)
                                    isCurrentMoveBestMove = true;
                                else if (cardSum == m_bestCardsValue && m_moveCount > movesList.Count)
                                    isCurrentMoveBestMove = true;
                            }

                            break;
                        }
                    case AI_Pokerblitz_type.Defence:
                        {
                            // Defence uses the Smart steal ladder, but without steal targets it
                            // only accepts a strictly higher combination, with no tie-break on
                            // stack count.
                            smartMove = m_UpgradeMatrix.ExecuteSmartTest(stack, m_Owner);

                            if (smartMove)
                            {
                                if (cardsToSteal.Count > 0)
                                {
                                    if (m_SmartNumCardsToSteal == 0 &&
                                        numCardsToSteal > 0)
                                        isSmartCurrentMove = true;
                                    else if (m_SmartNumCardsToSteal > 0 &&
                                        cardSum > m_SmartBestCardsValue)
                                        isSmartCurrentMove = true;
                                    else if (m_SmartNumCardsToSteal > 0 &&
                                        cardSum == m_SmartBestCardsValue &&
                                        m_SmartMoveCount > movesList.Count)
                                        isSmartCurrentMove = true;
                                    else if (m_SmartNumCardsToSteal == 0 &&
                                        numCardsToSteal == 0 &&
                                        cardSum > m_SmartBestCardsValue)
                                        isSmartCurrentMove = true;
                                    else if (m_SmartNumCardsToSteal == 0 &&
                                        numCardsToSteal == 0 &&
                                        cardSum == m_SmartBestCardsValue &&
                                        m_SmartMoveCount > movesList.Count)
                                        isSmartCurrentMove = true;
                                }
                                else
                                {
                                    if (cardSum > m_SmartBestCardsValue)
                                        isSmartCurrentMove = true;
                                }
                            }

                            if (cardsToSteal.Count > 0)
                            {
                                if (m_numCardsToSteal == 0 &&
                                    numCardsToSteal > 0)
                                    isCurrentMoveBestMove = true;
                                else if (m_numCardsToSteal > 0 &&
                                    cardSum > m_bestCardsValue)
                                    isCurrentMoveBestMove = true;
                                else if (m_numCardsToSteal > 0 &&
                                    cardSum == m_bestCardsValue && m_moveCount > movesList.Count)
                                    isCurrentMoveBestMove = true;
                                else if (m_numCardsToSteal == 0 &&
                                    numCardsToSteal == 0 &&
                                    cardSum > m_bestCardsValue)
                                    isCurrentMoveBestMove = true;
                                else if (m_numCardsToSteal == 0 &&
                                    numCardsToSteal == 0 &&
                                    cardSum == m_bestCardsValue && m_moveCount > movesList.Count)
                                    isCurrentMoveBestMove = true;
                            }
                            else
                            {
                                if (cardSum > m_bestCardsValue)
                                    isCurrentMoveBestMove = true;
                            }
                            break;
                        }
                    case AI_Pokerblitz_type.Normal:
                        {
                            // Normal type: a higher combination, or the same combination from
                            // fewer stacks.
                            isCurrentMoveBestMove = cardSum > m_bestCardsValue ||
                            (movesList.Count < m_moveCount && cardSum == m_bestCardsValue);
                            break;
                        }
                }
                Profiler.EndSample();
            }

            // Only Defence and Smart look for the opponent's reactive hands.
            if (m_aiType == AI_Pokerblitz_type.Defence ||
            m_aiType == AI_Pokerblitz_type.Smart)
            {
                if (isEvaluateOpponent)
                {
                    //test if it violates the reactive move counter measure
                    if (cardSum >= (uint)CardCombination.OnTrip &&
                        m_moveCount != 2 &&
                        movesList.Count == 2)
                    {
                        // With five cards from exactly two stacks, a stack giving one card means a
                        // 4+1 split: one lone card finishes an OnTrip-or-better hand. The check is
                        // skipped once the recorded best already uses two stacks.
                        foreach (KeyValuePair<CardStack, int> item in movesList)
                        {
                            if (item.Value == 1)
                            {
                                isCurrentMoveReactiveMove = true;
                            }
                        }
                    }

                    // A reactive hand always replaces a non-reactive record. A non-reactive hand
                    // never replaces a reactive one, and between two reactive hands a higher
                    // combination wins.
                    if (isCurrentMoveReactiveMove && !m_isReactiveMove)
                    {
                        isCurrentMoveBestMove = true;
                    }
                    else if (!isCurrentMoveReactiveMove && m_isReactiveMove)
                    {
                        isCurrentMoveBestMove = false;
                    }
                    else if (isCurrentMoveReactiveMove && m_isReactiveMove)
                    {
                        if (cardSum > m_bestCardsValue)
                            isCurrentMoveBestMove = true;
                    }
                }
            }

            //attack if we can kill player
            if (!isEvaluateOpponent)
            {
                // Damage comes from the hand's owning attack hand, applied to this hand's
                // combination. The hand counts as lethal only if it kills and the owner has an
                // action point for each stack merged, for example two stacks with two points.
                int enemyHealth = stack[0].AttackHand.Owner.mEnemy.Health;
                int cardSumDamage = stack[0].AttackHand.GetDamage((CardCombination)cardSum);

                if (cardSumDamage >= enemyHealth &&
                    m_Owner.GetActionPoint() >= movesList.Count)
                {
                    isCurrentMoveReactiveMove = true;
                }

                bool isReactiveMoveAndWinner = false;

                // A lethal hand beats a non-lethal record. Otherwise the type ladder's verdict
                // above stands.
                if (isCurrentMoveReactiveMove && !m_isReactiveMove)
                {
                    isReactiveMoveAndWinner = true;
                }
                else if (!isCurrentMoveReactiveMove && m_isReactiveMove)
                {
                    isReactiveMoveAndWinner = false;
                }
                else if (isCurrentMoveReactiveMove && m_isReactiveMove)
                {
                    // Between two lethal hands, the one from fewer stacks wins, then a higher
                    // combination, read from the smart or normal record depending on smartMove.
                    if ((!smartMove ? m_moveCount : m_SmartMoveCount) > movesList.Count ||
                        ((!smartMove ? m_moveCount : m_SmartMoveCount) == movesList.Count &&
                        cardSum > (!smartMove ? m_bestCardsValue : m_SmartBestCardsValue)))
                        isReactiveMoveAndWinner = true;
                }

                if (isReactiveMoveAndWinner)
                {
                    if(smartMove)
                    {
                        isSmartCurrentMove = isReactiveMoveAndWinner;
                        isCurrentMoveBestMove = isReactiveMoveAndWinner;
                    }
                    else
                    {
                        isCurrentMoveBestMove = isReactiveMoveAndWinner;
                    }
                }
            }

            // The smart record is updated only if at least one merge exists to work toward this
            // hand and the opponent-side exception does not reject it. No random roll applies
            // here.
            if (isSmartCurrentMove &&
                GetOptimizeMoveList(stack, stack[0].Stack.Halfboard.Owner, cardsToSteal).Count > 0 &&
                !EvaluationException(stack, isEvaluateOpponent))
            {
                m_SmartBestCardsValue = cardSum;
                m_SmartNumCardsToSteal = numCardsToSteal;
                m_SmartMoveCount = movesList.Count;
                m_SmartCard2Play.Clear();
                m_SmartCard2Play.AddRange(stack);
                m_SmartMoveAvailable = true;
            }

            // The random roll is taken only when the hand already qualifies, so a failed roll
            // skips just this hand and later hands can still be recorded.
            if (isCurrentMoveBestMove &&
                HasWinRandom() &&
                GetOptimizeMoveList(stack, stack[0].Stack.Halfboard.Owner, cardsToSteal).Count > 0 &&
                !EvaluationException(stack, isEvaluateOpponent))
            {
                // Reactive status is stored only with a committed hand, so the ladders compare
                // against the record, not against the last hand scored.
                m_isReactiveMove = isCurrentMoveReactiveMove;
                m_bestCardsValue = cardSum;
                m_numCardsToSteal = numCardsToSteal;
                m_moveCount = movesList.Count;
                m_cardsToPlay.Clear();
                m_cardsToPlay.AddRange(stack);
            }
            Profiler.EndSample();

            return cardSum;
        }
        else
        {
            // Tries each filler in each order, so the same set of cards is scored several times.
            // For example, three cards with fillers a and b are scored as +a+b and as +b+a.
            for (int i = 0; i < singleCards.Count; i++)
            {
                Card removedCard = singleCards[i];

                stack.Add(removedCard);
                singleCards.Remove(removedCard);

                retval |= Evaluate(stack, singleCards, cardsToSteal, isEvaluateOpponent);

                // The filler goes back at index i so the loop's indices stay valid for the next
                // iteration.
                singleCards.Insert(i, removedCard);
                stack.Remove(removedCard);
            }
        }

        Profiler.EndSample();
        return retval;
    }

    /// <summary>
    /// True if any stack already holds five cards.
    /// </summary>
    public bool HasAttackHand(CardStack[] stack)
    {
        for (int i = 0; i < stack.Length; i++)
        {
            if (stack[i].GetAttackHand().Count == 5)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Attacks with the full stack that has the highest damage. Ties keep the earliest stack, and
    /// starting from -1 lets even a zero-damage stack be chosen.
    /// </summary>
    public void PlayBestAttackHand(CardStack[] stack, Controller owner)
    {
        int bestStackIndex = 0;
        int bestDamage = -1;

        for (int i = 0; i < stack.Length; i++)
        {
            if (stack[i].GetAttackHand().Count == 5)
            {
                CardCombination combination = AttackHand.GetCombination(stack[i].GetAttackHand().Cards);
                int damage = stack[i].GetAttackHand().GetDamage(combination);

                if (damage > bestDamage)
                {
                    bestDamage = damage;
                    bestStackIndex = i;
                }
            }
        }

        if (bestDamage > -1)
        {
            stack[bestStackIndex].GetAttackHand().Attack();
            // The owner is notified only when an attack actually happened.
            owner.OnCardAction();
        }
    }

    /// <summary>
    /// Carries out one stack merge toward the recorded hand and returns whether anything moved. The
    /// gate reads the normal record even when a smart hand exists.
    /// </summary>
    public bool PlayBestMoveCard(CardStack[] yourStack, CardStack[] enemyStack, Controller owner)
    {
        if (m_bestCardsValue > 1)
        {
            List<Card> tempStack = new List<Card>();
            List<Card> currentBestCards = new List<Card>();
            // The smart record takes priority over the normal one.
            if (m_SmartMoveAvailable)
            {
                tempStack.AddRange(m_SmartCard2Play);

                for (int i = 0; i < m_SmartCard2Play.Count; ++i)
                {
                    tempStack.Remove(m_SmartCard2Play[i]);

                    CardCombination testCombination = AttackHand.GetCombination(tempStack, null, true);

                    // A card is kept as a move target if removing it changes the combination, if
                    // its stack holds more than one card, or if it is a steal target. For example,
                    // in three sevens plus two lone kickers, the kickers drop out and only the
                    // sevens' stacks remain.
                    if ((uint)testCombination != m_SmartBestCardsValue ||
                        m_SmartCard2Play[i].AttackHand.Count > 1 ||
                        m_cardsToSteal.Contains(m_SmartCard2Play[i]))
                    {
                        tempStack.Add(m_SmartCard2Play[i]);
                    }
                    else
                    {
                        currentBestCards.Add(m_SmartCard2Play[i]);
                    }
                }
            }
            else
            {
                tempStack.AddRange(m_cardsToPlay);

                for (int i = 0; i < m_cardsToPlay.Count; ++i)
                {
                    tempStack.Remove(m_cardsToPlay[i]);

                    CardCombination testCombination = AttackHand.GetCombination(tempStack, null, true);

                    if ((uint)testCombination != m_bestCardsValue ||
                        m_cardsToPlay[i].AttackHand.Count > 1 ||
                        m_cardsToSteal.Contains(m_cardsToPlay[i]))
                    {
                        tempStack.Add(m_cardsToPlay[i]);
                    }
                    else
                    {
                        currentBestCards.Add(m_cardsToPlay[i]);
                    }
                }
            }

            // Gives a list of at most one merge, on the stacks the trimmed hand touches.
            List<Move> bestMoves = GetOptimizeMoveList(tempStack, owner, m_cardsToSteal);

            if (bestMoves.Count > 0)
            {
                // Special case, only when steal targets exist and no smart hand is stored: if the
                // chosen source stack has a single dragged card and adding it to the destination
                // does not change the destination's combination, a better destination is searched
                // for.
                Move currentMove = bestMoves[0];

                //check if the stack is empty after this move - modify bestMoves[0] if yes
                if (currentMove.moveFrom.GetAttackHand().GetDraggedCards().Count == 1 &&
                    m_cardsToSteal.Count > 0 &&
                    !m_SmartMoveAvailable)
                {
                    Move move = bestMoves[0];
                    Card leavingCard = move.moveFrom.GetAttackHand().GetDraggedCards()[0];
                    List<Card> moveableCards = new List<Card>();
                    List<Card> otherStack = new List<Card>();

                    otherStack.AddRange(bestMoves[0].moveTo.GetAttackHand().GetDraggedCards());
                    moveableCards.AddRange(otherStack);
                    moveableCards.Add(leavingCard);
                    CardCombination leftCombination = AttackHand.GetCombination(otherStack, null, true);
                    CardCombination combination = AttackHand.GetCombination(moveableCards, null, true);

                    // An unchanged combination means this move gains nothing. FourOfAKind is left
                    // as chosen.
                    if (leftCombination == combination && combination != CardCombination.FourOfAKind)
                    {
                        int indexNewStack = -1;
                        CardCombination bestCombination = CardCombination.VOID;

                        //find a better stack to move it to
                        for (int i = 0; i < m_Owner.mHalfboard.Stacks.Length; ++i)
                        {
                            // Candidates are the owner's stacks other than the planned destination
                            // that hold one to four cards.
                            if (i != bestMoves[0].moveTo.Index)
                            {
                                CardStack checkStack = m_Owner.mHalfboard.Stacks[i];

                                if (checkStack.GetAttackHand().Cards.Count > 0 &&
                                    checkStack.GetAttackHand().Cards.Count < 5)
                                {
                                    // The card must not land back on the stack it came from.
                                    if (leavingCard.Stack.Halfboard.Id != checkStack.Halfboard.Id ||
                                        (leavingCard.Stack.Halfboard.Id == checkStack.Halfboard.Id &&
                                         leavingCard.Stack.Index != i))
                                    {

                                        moveableCards.Clear();
                                        otherStack.Clear();
                                        otherStack.AddRange(checkStack.GetAttackHand().GetDraggedCards());
                                        moveableCards.AddRange(otherStack);
                                        moveableCards.Add(leavingCard);

                                        leftCombination = AttackHand.GetCombination(otherStack, null, true);
                                        combination = AttackHand.GetCombination(moveableCards, null, true);

                                        if (leftCombination != combination)
                                        {
                                            // A move that breaks BeginFlush or BeginStraight
                                            // without reaching Flush or Straight is refused, even
                                            // if the new combination ranks higher.
                                            bool postMove = true;

                                            //protect from overstepping combinations
                                            if (leftCombination == CardCombination.BeginFlush && combination < CardCombination.Flush)
                                                postMove = false;
                                            if (leftCombination == CardCombination.BeginStraight && combination < CardCombination.Straight)
                                                postMove = false;

                                            // Keeps the destination giving the highest resulting
                                            // combination. It starts from VOID, so any accepted
                                            // stack beats it.
                                            if (combination > bestCombination)
                                            {
                                                if (postMove)
                                                {
                                                    indexNewStack = i;
                                                    bestCombination = combination;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Falls back to the first planned destination when no better stack was
                        // found.
                        if (indexNewStack != -1)
                        {
                            Card.StartPokerBlitzAnimation(bestMoves[0].moveFrom, m_Owner.mHalfboard.Stacks[indexNewStack]);
                            m_Owner.mHalfboard.Stacks[indexNewStack].GetAttackHand().ReceiveCards(bestMoves[0].moveFrom.GetAttackHand());
                        }
                        else
                        {
                            Card.StartPokerBlitzAnimation(bestMoves[0].moveFrom, bestMoves[0].moveTo);
                            bestMoves[0].moveTo.GetAttackHand().ReceiveCards(bestMoves[0].moveFrom.GetAttackHand());
                        }
                    }
                    else
                    {
                        Card.StartPokerBlitzAnimation(bestMoves[0].moveFrom, bestMoves[0].moveTo);
                        bestMoves[0].moveTo.GetAttackHand().ReceiveCards(bestMoves[0].moveFrom.GetAttackHand());
                    }
                }
                else
                {
                    Card.StartPokerBlitzAnimation(bestMoves[0].moveFrom, bestMoves[0].moveTo);
                    bestMoves[0].moveTo.GetAttackHand().ReceiveCards(bestMoves[0].moveFrom.GetAttackHand());
                }
            }
            else
            {
                // Reached when no merge leads to the recorded hand.
                return ProcessNoBestMoveCase(yourStack, enemyStack, owner);
            }

            return true;
        }
        else
        {
            return ProcessNoBestMoveCase(yourStack, enemyStack, owner);
        }
    }

    /// <summary>
    /// Fallback merges, tried in order: build toward a flush by colour, then toward a straight,
    /// then take any opponent lone card, then join any two of our stacks. The first one found is
    /// played, and false means nothing could be moved.
    /// </summary>
    private bool ProcessNoBestMoveCase(CardStack[] yourStack, CardStack[] enemyStack, Controller owner)
    {
        List<CardStack> testStack = new List<CardStack>();
        int[] suitCount = { 0, 0, 0, 0 };
        int bestCardCount = 0, bestSuitCount = 0;
        CardStack bestFrom = null, bestTo = null;

        for (int i = 0; i < suitCount.Length; ++i)
        {
            suitCount[i] = 0;
        }

        // Our stacks that are lone cards or whose GetFlushStatus is above 1 go first, so any
        // opponent stacks sit at the end of the list.
        for (int i = 0; i < yourStack.Length; ++i)
        {
            if (AttackHand.GetFlushStatus(yourStack[i].GetAttackHand().Cards) > 1 ||
               yourStack[i].GetAttackHand().Count == 1)
            {
                testStack.Add(yourStack[i]);
                // The first card's Color indexes suitCount, so colours must be 0 to 3. suitCount
                // counts candidate stacks per colour.
                ++suitCount[yourStack[i].GetAttackHand().Cards[0].Color];
            }
        }

        if (yourStack[0].Rules.steal_Allow)
        {
            for (int i = 0; i < enemyStack.Length; ++i)
            {
                if (enemyStack[i].GetAttackHand().Count == 1)
                {
                    testStack.Add(enemyStack[i]);
                    ++suitCount[enemyStack[i].GetAttackHand().Cards[0].Color];
                }
            }
        }

        // Pairs stacks whose first cards share a colour. A larger merged size wins, and on a tie
        // the colour with more candidate stacks wins.
        for (int i = 0; i < testStack.Count - 1; ++i)
        {
            if (testStack[i].Halfboard.Owner.Equals(owner))
            {
                for (int j = i + 1; j < testStack.Count; ++j)
                {
                    if (testStack[i].GetAttackHand().Cards[0].Color ==
                        testStack[j].GetAttackHand().Cards[0].Color)
                    {
                        int combinedCount = testStack[i].GetAttackHand().Count + testStack[j].GetAttackHand().Count;
                        if (combinedCount <= 5)
                        {
                            if (combinedCount > bestCardCount ||
                               (combinedCount == bestCardCount &&
                                suitCount[testStack[i].GetAttackHand().Cards[0].Color] > bestSuitCount))
                            {
                                bestCardCount = combinedCount;
                                bestSuitCount = suitCount[testStack[i].GetAttackHand().Cards[0].Color];
                                bestFrom = testStack[i];
                                bestTo = testStack[j];
                            }
                        }
                    }
                }
            }
            else
            {
                // The first stack not owned by owner ends the scan, so opponent stacks can only be
                // the j partner.
                break;
            }
        }

        if (bestFrom != null &&
            bestTo != null &&
            bestFrom != bestTo)
        {
            // The later stack in the list, bestTo, is moved onto bestFrom, so an opponent card is
            // always the one taken.
            Card.StartPokerBlitzAnimation(bestTo, bestFrom);
            bestFrom.GetAttackHand().ReceiveCards(bestTo.GetAttackHand());

            return true;
        }
        else
        {
            // bestCardCount carries over from the colour pass; it is 0 when that pass chose no
            // pair.
            bestFrom = null;
            bestTo = null;
            if (yourStack[0].Rules.steal_Allow)
            {


                // Tries putting one opponent lone card onto our stack and rates the sorted result
                // with GetStraightStatus. The list may hold fewer than five cards.
                for (int i = 0; i < yourStack.Length; ++i)
                {
                    if (yourStack[i].GetAttackHand().Count < 5)
                    {
                        for (int j = 0; j < enemyStack.Length; ++j)
                        {
                            if (enemyStack[j].GetAttackHand().Count == 1 &&
                               yourStack[i].GetAttackHand().Count + enemyStack[j].GetAttackHand().Count <= 5)
                            {
                                List<Card> fiveCards = new List<Card>();
                                fiveCards.AddRange(yourStack[i].GetAttackHand().Cards);
                                fiveCards.AddRange(enemyStack[j].GetAttackHand().Cards);
                                fiveCards.Sort(AttackHand.CompareCards);

                                int straightStatus = AttackHand.GetStraightStatus(fiveCards);
                                // Strictly greater, so the first pair found keeps ties, and our
                                // own pairs below must beat the steal candidates.
                                if (straightStatus > bestCardCount)
                                {
                                    bestCardCount = straightStatus;
                                    bestFrom = yourStack[i];
                                    bestTo = enemyStack[j];
                                }
                            }
                        }
                    }
                }
            }

            // Pairs of our own stacks. Stack j is merged into i.
            for (int i = 0; i < yourStack.Length - 1; ++i)
            {
                if (yourStack[i].GetAttackHand().Count < 5)
                {
                    for (int j = i + 1; j < yourStack.Length; ++j)
                    {
                        if (yourStack[i].GetAttackHand().Count + yourStack[j].GetAttackHand().Count <= 5)
                        {
                            List<Card> fiveCards = new List<Card>();
                            fiveCards.AddRange(yourStack[i].GetAttackHand().Cards);
                            fiveCards.AddRange(yourStack[j].GetAttackHand().Cards);
                            fiveCards.Sort(AttackHand.CompareCards);

                            int straightStatus = AttackHand.GetStraightStatus(fiveCards);
                            if (straightStatus > bestCardCount)
                            {
                                bestCardCount = straightStatus;
                                bestFrom = yourStack[i];
                                bestTo = yourStack[j];
                            }
                        }
                    }
                }
            }

            if (bestFrom != null && bestTo != null && bestFrom != bestTo)
            {
                Card.StartPokerBlitzAnimation(bestTo, bestFrom);
                bestFrom.GetAttackHand().ReceiveCards(bestTo.GetAttackHand());

                return true;
            }
            else
            {
                bestFrom = null;
                bestTo = null;
                // Last resort when stealing is allowed: the first opponent lone card goes onto our
                // first stack holding two to four cards.
                if (yourStack[0].Rules.steal_Allow)
                {
                    for (int i = 0; i < yourStack.Length; ++i)
                    {
                        if (yourStack[i].GetAttackHand().Count < 5)
                        {
                            for (int j = 0; j < enemyStack.Length; ++j)
                            {
                                if (enemyStack[j].GetAttackHand().Count == 1 &&
                                    yourStack[i].GetAttackHand().Count > 1)
                                {
                                    Card.StartPokerBlitzAnimation(enemyStack[j], yourStack[i]);
                                    yourStack[i].GetAttackHand().ReceiveCards(enemyStack[j].GetAttackHand());

                                    return true;
                                }
                            }
                        }
                    }
                }

                // Otherwise the first multi-card stack j after i that fits is merged into stack i.
                for (int i = 0; i < yourStack.Length; ++i)
                {
                    if (yourStack[i].GetAttackHand().Count < 5)
                    {
                        if (i < yourStack.Length - 1)
                        {
                            for (int j = i + 1; j < yourStack.Length; ++j)
                            {
                                if (yourStack[i].GetAttackHand().Count + yourStack[j].GetAttackHand().Count <= 5 &&
                                    yourStack[j].GetAttackHand().Count > 1)
                                {
                                    Card.StartPokerBlitzAnimation(yourStack[j], yourStack[i]);
                                    yourStack[i].GetAttackHand().ReceiveCards(yourStack[j].GetAttackHand());

                                    return true;
                                }
                            }
                        }
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Groups the target cards by source stack and tries each group on our own halfboard as the
    /// destination. It returns the best candidate's move list, or an empty list. cardsToPlay must
    /// not be empty.
    /// </summary>
    private List<Move> GetOptimizeMoveList(List<Card> cardsToPlay, Controller owner, List<Card> cardsToSteal)
    {
        List<List<Move>> optimizeMove = new List<List<Move>>();
        List<List<Card>> cardGroups = new List<List<Card>>();

        cardGroups.Add(new List<Card>());
        cardGroups[0].Add(cardsToPlay[0]);

        // Groups follow the order in which stacks first appear in cardsToPlay.
        for (int i = 1; i < cardsToPlay.Count; ++i)
        {
            bool added = false;

            for (int j = 0; j < cardGroups.Count; ++j)
            {
                if (cardGroups[j][0].Stack.Equals(cardsToPlay[i].Stack))
                {
                    cardGroups[j].Add(cardsToPlay[i]);
                    added = true;
                    break;
                }
            }

            if (added == false)
            {
                cardGroups.Add(new List<Card>());
                cardGroups[cardGroups.Count - 1].Add(cardsToPlay[i]);
            }
        }

        // Only groups on the owner's halfboard can receive cards.
        for (int i = 0; i < cardGroups.Count; ++i)
        {
            if (cardGroups[i][0].Stack.Halfboard.Id == owner.mHalfboard.Id)
            {
                // Each destination gets its own copy without itself, so the original groups stay
                // intact for the next destination.
                List<List<Card>> testCardGroups = new List<List<Card>>(CopyListOfList(cardGroups));
                testCardGroups.Remove(testCardGroups[i]);
                List<Card> startingCards = new List<Card>(cardGroups[i]);

                List<Move> testedMoves = GetAllMovesLeft(startingCards, testCardGroups, cardsToSteal);
                if (testedMoves.Count > 0)
                    optimizeMove.Add(testedMoves);
            }
        }

        // Each GetAllMovesLeft result holds exactly one move, so below the inner loop only
        // compares j = 0 against index 0.
        if (optimizeMove.Count == 0)
        {
            return new List<Move>();
        }
        else
        {
            int bestOptimizeMove = 0;

            for (int i = 1; i < optimizeMove.Count; ++i)
            {
                for (int j = 0; j < optimizeMove[i].Count; ++j)
                {
                    // Compares against the best list's last move when the candidate list is
                    // longer.
                    int lastTimeCards = j;
                    if (j >= optimizeMove[bestOptimizeMove].Count)
                        lastTimeCards = optimizeMove[bestOptimizeMove].Count - 1;

                    bool isCompareTrue = false;

                    switch (m_aiType)
                    {
                        // Checked in order: a defensive move over a non-defensive one, then fewer
                        // lone cards left, more equal numbers, larger damage change, more matching
                        // colours, more adjacent numbers.
                        case AI_Pokerblitz_type.Defence:
                        case AI_Pokerblitz_type.Smart:
                            {
                                if (!optimizeMove[bestOptimizeMove][lastTimeCards].defensiveMove && optimizeMove[i][j].defensiveMove)
                                {
                                    isCompareTrue = true;
                                }
                                else if (optimizeMove[bestOptimizeMove][lastTimeCards].singleCards > optimizeMove[i][j].singleCards)
                                {
                                    isCompareTrue = true;
                                }
                                else if (optimizeMove[bestOptimizeMove][lastTimeCards].singleCards == optimizeMove[i][j].singleCards &&
                                    optimizeMove[bestOptimizeMove][lastTimeCards].sameCards < optimizeMove[i][j].sameCards)
                                {
                                    isCompareTrue = true;
                                }
                                else if (optimizeMove[bestOptimizeMove][lastTimeCards].singleCards == optimizeMove[i][j].singleCards &&
                                     optimizeMove[bestOptimizeMove][lastTimeCards].sameCards == optimizeMove[i][j].sameCards &&
                                    optimizeMove[bestOptimizeMove][lastTimeCards].damageUpgrade < optimizeMove[i][j].damageUpgrade)
                                {
                                    isCompareTrue = true;
                                }
                                else if (optimizeMove[bestOptimizeMove][lastTimeCards].singleCards == optimizeMove[i][j].singleCards &&
                                     optimizeMove[bestOptimizeMove][lastTimeCards].sameCards == optimizeMove[i][j].sameCards &&
                                     optimizeMove[bestOptimizeMove][lastTimeCards].damageUpgrade == optimizeMove[i][j].damageUpgrade &&
                                    optimizeMove[bestOptimizeMove][lastTimeCards].suitCards < optimizeMove[i][j].suitCards)
                                {
                                    isCompareTrue = true;
                                }
                                else if (optimizeMove[bestOptimizeMove][lastTimeCards].singleCards == optimizeMove[i][j].singleCards &&
                                     optimizeMove[bestOptimizeMove][lastTimeCards].sameCards == optimizeMove[i][j].sameCards &&
                                     optimizeMove[bestOptimizeMove][lastTimeCards].damageUpgrade == optimizeMove[i][j].damageUpgrade &&
                                     optimizeMove[bestOptimizeMove][lastTimeCards].suitCards == optimizeMove[i][j].suitCards &&
                                    optimizeMove[bestOptimizeMove][lastTimeCards].closeCards < optimizeMove[i][j].closeCards)
                                {
                                    isCompareTrue = true;
                                }

                                break;
                            }
                        // Normal ranks by total damage first, then lone cards, equal numbers,
                        // adjacent numbers, colours and finally defensive. Easy matches no case
                        // and keeps the first candidate.
                        case AI_Pokerblitz_type.Normal:
                            {
                                if (optimizeMove[bestOptimizeMove][lastTimeCards].totalDamage < optimizeMove[i][j].totalDamage)
                                {
                                    isCompareTrue = true;
                                }
                                else if (optimizeMove[bestOptimizeMove][lastTimeCards].totalDamage == optimizeMove[i][j].totalDamage &&
                                    optimizeMove[bestOptimizeMove][lastTimeCards].singleCards > optimizeMove[i][j].singleCards)
                                {
                                    isCompareTrue = true;
                                }
                                else if (optimizeMove[bestOptimizeMove][lastTimeCards].totalDamage == optimizeMove[i][j].totalDamage &&
                                    optimizeMove[bestOptimizeMove][lastTimeCards].singleCards == optimizeMove[i][j].singleCards &&
                                    optimizeMove[bestOptimizeMove][lastTimeCards].sameCards < optimizeMove[i][j].sameCards)
                                {
                                    isCompareTrue = true;
                                }
                                else if (optimizeMove[bestOptimizeMove][lastTimeCards].totalDamage == optimizeMove[i][j].totalDamage &&
                                    optimizeMove[bestOptimizeMove][lastTimeCards].singleCards == optimizeMove[i][j].singleCards &&
                                    optimizeMove[bestOptimizeMove][lastTimeCards].sameCards == optimizeMove[i][j].sameCards &&
                                    optimizeMove[bestOptimizeMove][lastTimeCards].closeCards < optimizeMove[i][j].closeCards)
                                {
                                    isCompareTrue = true;
                                }
                                else if (optimizeMove[bestOptimizeMove][lastTimeCards].totalDamage == optimizeMove[i][j].totalDamage &&
                                    optimizeMove[bestOptimizeMove][lastTimeCards].singleCards == optimizeMove[i][j].singleCards &&
                                    optimizeMove[bestOptimizeMove][lastTimeCards].sameCards == optimizeMove[i][j].sameCards &&
                                    optimizeMove[bestOptimizeMove][lastTimeCards].closeCards == optimizeMove[i][j].closeCards &&
                                    optimizeMove[bestOptimizeMove][lastTimeCards].suitCards < optimizeMove[i][j].suitCards)
                                {
                                    isCompareTrue = true;
                                }
                                else if (optimizeMove[bestOptimizeMove][lastTimeCards].totalDamage == optimizeMove[i][j].totalDamage &&
                                    optimizeMove[bestOptimizeMove][lastTimeCards].singleCards == optimizeMove[i][j].singleCards &&
                                    optimizeMove[bestOptimizeMove][lastTimeCards].sameCards == optimizeMove[i][j].sameCards &&
                                    optimizeMove[bestOptimizeMove][lastTimeCards].closeCards == optimizeMove[i][j].closeCards &&
                                    optimizeMove[bestOptimizeMove][lastTimeCards].suitCards == optimizeMove[i][j].suitCards &&
                                    !optimizeMove[bestOptimizeMove][lastTimeCards].defensiveMove &&
                                    optimizeMove[i][j].defensiveMove)
                                {
                                    isCompareTrue = true;
                                }

                                break;
                            }
                    }

                    if (isCompareTrue)
                    {
                        bestOptimizeMove = i;
                        break;
                    }
                    else
                    {
                        // A candidate that leaves more lone cards stops comparing this list.
                        if (optimizeMove[bestOptimizeMove][lastTimeCards].singleCards < optimizeMove[i][j].singleCards)
                        {
                            break;
                        }
                    }
                }
            }

            return optimizeMove[bestOptimizeMove];
        }
    }

    /// <summary>
    /// From the destination group to and the other groups, picks the one group to merge into it and
    /// returns it as a single Move, or an empty list if no group qualifies.
    /// </summary>
    private List<Move> GetAllMovesLeft(List<Card> to, List<List<Card>> cardGroups, List<Card> cardsToSteal)
    {
        List<Move> retval = new List<Move>();

        int bestCardsGroupId = -1;

        int bestDamageDone = -1;
        int bestUpgradeDone = -1;
        // Starts at 5 because a hand with at most four other groups leaves at most three lone
        // groups, so the first qualifying candidate always beats this start.
        int bestSingleCards = 5;
        int bestSuitCards = 0;
        int bestCloseCards = 0;
        int bestSameCards = 0;

        bool bestDefensiveMove = false;

        for (int i = 0; i < cardGroups.Count; i++)
        {
            // A lone destination needs the combination check to give something other than None. A
            // larger destination accepts every group.
            if (to.Count > 1 || AttackHand.GetCombination(to, cardGroups[i], true) != CardCombination.None)
            {
                int totalDamage = 0;

                // Total damage of the board after this merge: the merged group plus every
                // untouched group at its own damage.
                for (int j = 0; j < cardGroups.Count; j++)
                {
                    if (i == j)
                    {
                        totalDamage += to[0].Stack.GetAttackHand().GetDamage(AttackHand.GetCombination(to, cardGroups[j]));
                    }
                    else
                    {
                        totalDamage += to[0].Stack.GetAttackHand().GetDamage(AttackHand.GetCombination(cardGroups[j]));
                    }
                }

                int toDamage = to[0].Stack.GetAttackHand().GetDamage(AttackHand.GetCombination(to));
                int fromDamage = to[0].Stack.GetAttackHand().GetDamage(AttackHand.GetCombination(cardGroups[i]));
                int combinedDamage = to[0].Stack.GetAttackHand().GetDamage(AttackHand.GetCombination(to, cardGroups[i]));
                // Size of the change from merging. For example, damage 10 and 5 that become 30
                // when joined give |15 − 30| = 15.
                int damageUpgrade = Math.Abs(toDamage + fromDamage - combinedDamage);

                bool isStealingCard = false;
                bool testResult = false;

                // Only a single-card group can count as a steal, and that makes it a defensive
                // move.
                if (cardGroups[i].Count == 1)
                    isStealingCard = cardsToSteal.Contains(cardGroups[i][0]);

                // Lone groups that would still be left after this merge. Fewer is better in every
                // ladder.
                int singleCards = 0;
                for (int k = 0; k < cardGroups.Count; ++k)
                {
                    if (i != k)
                    {
                        if (cardGroups[k].Count == 1)
                            ++singleCards;
                    }
                }

                // Set to 1 when the merge forms a straight or flush shape and the destination's
                // last card is one number away from the group's first card.
                int spreadCards = 0;
                List<Card> testList = new List<Card>();
                testList.AddRange(to);
                testList.AddRange(cardGroups[i]);

                CardCombination testCombination = AttackHand.GetCombination(testList, null, true);
                if (testCombination == CardCombination.BeginStraight ||
                testCombination == CardCombination.BeginFlush ||
                testCombination == CardCombination.Straight ||
                testCombination == CardCombination.StraightFlush ||
                testCombination == CardCombination.Flush ||
                testCombination == CardCombination.RoyalFlush)
                {
                    if (to[to.Count - 1].CardValue.Number == (cardGroups[i][0].CardValue.Number + 1) ||
                       to[to.Count - 1].CardValue.Number == (cardGroups[i][0].CardValue.Number - 1))
                    {
                        ++spreadCards;
                    }
                }

                // Counts destination/group card pairs of equal colour, restarting at 0 after a
                // mismatch. For example, two hearts joined by a heart give 2, and a club then a
                // heart joined by a heart give 1.
                int suitCardColors = 0;
                for (int j = 0; j < to.Count; ++j)
                {
                    foreach (Card card in cardGroups[i])
                    {
                        if (to[j].CardValue.Color == card.Color)
                        {
                            ++suitCardColors;
                        }
                        else
                        {
                            suitCardColors = 0;
                            break;
                        }
                    }
                }

                // Counts destination/group card pairs with equal numbers. For example, two sevens
                // joined by a seven give 2.
                int sameCardNumbers = 0;
                for (int j = 0; j < to.Count; ++j)
                {
                    foreach (Card card in cardGroups[i])
                    {
                        if (to[j].CardValue.Number == card.CardValue.Number)
                        {
                            ++sameCardNumbers;
                        }
                    }
                }

                if (m_aiType == AI_Pokerblitz_type.Defence ||
                m_aiType == AI_Pokerblitz_type.Smart)
                {
                    // When both candidates are equally defensive, the ladder decides. A stealing
                    // candidate always replaces a non-stealing best, and a non-stealing one can
                    // never replace a stealing best.
                    if (bestDefensiveMove == isStealingCard)
                    {
                        if (bestSingleCards > singleCards)
                            testResult = true;
                        else if (bestSingleCards == singleCards && bestSameCards < sameCardNumbers)
                            testResult = true;
                        else if (bestSingleCards == singleCards && bestSameCards == sameCardNumbers && bestUpgradeDone < damageUpgrade)
                            testResult = true;
                        else if (bestSingleCards == singleCards && bestSameCards == sameCardNumbers && bestUpgradeDone == damageUpgrade &&
                        bestSuitCards < suitCardColors)
                            testResult = true;
                        else if (bestSingleCards == singleCards && bestSameCards == sameCardNumbers && bestUpgradeDone == damageUpgrade &&
                        bestSuitCards == suitCardColors && bestCloseCards < spreadCards)
                            testResult = true;
                    }
                    else if (!bestDefensiveMove)
                    {
                        if (isStealingCard)
                            testResult = true;
                    }
                }
                else
                {
                    // Fewer lone groups left wins outright. The chain below can also accept a
                    // candidate with equal counts.
                    if (bestSingleCards > singleCards)
                        testResult = true;
                    // When every score ties, the last condition still accepts, so the later group
                    // wins.
                    if (bestSingleCards == singleCards && bestCloseCards > 0 && bestSuitCards > 0 &&
                    bestCloseCards < spreadCards && bestSuitCards < suitCardColors)
                        testResult = true;
                    else if (bestSingleCards == singleCards && bestSameCards > 0 && bestSuitCards > 0 &&
                    bestSameCards < sameCardNumbers && bestSuitCards < suitCardColors)
                        testResult = true;
                    else if (bestSingleCards == singleCards && bestSameCards < sameCardNumbers)
                        testResult = true;
                    else if (bestSingleCards == singleCards && bestSameCards == sameCardNumbers && bestSuitCards < suitCardColors)
                        testResult = true;
                    else if (bestSingleCards == singleCards && bestSameCards == sameCardNumbers &&
                    bestSuitCards == suitCardColors && bestCloseCards < spreadCards)
                        testResult = true;
                    else if (bestSingleCards == singleCards && bestSameCards == sameCardNumbers &&
                    bestSuitCards == suitCardColors && bestCloseCards == spreadCards)
                        testResult = true;
                }

                if (testResult == true)
                {
                    bestCardsGroupId = i;
                    bestDamageDone = totalDamage;
                    bestUpgradeDone = damageUpgrade;
                    bestDefensiveMove = isStealingCard;
                    bestSingleCards = singleCards;
                    bestCloseCards = spreadCards;
                    bestSuitCards = suitCardColors;
                    bestSameCards = sameCardNumbers;

                }
            }
        }

        // Builds the single move from the winning group's stack onto the destination's stack.
        if (bestCardsGroupId != -1)
        {
            Move newMove = new Move();

            newMove.moveTo = to[0].Stack;
            newMove.moveFrom = cardGroups[bestCardsGroupId][0].Stack;
            newMove.totalDamage = bestDamageDone;
            newMove.damageUpgrade = bestUpgradeDone;
            newMove.singleCards = bestSingleCards;
            newMove.closeCards = bestCloseCards;
            newMove.suitCards = bestSuitCards;
            newMove.defensiveMove = bestDefensiveMove;
            newMove.sameCards = bestSameCards;

            retval.Add(newMove);
        }

        return retval;
    }

    /// <summary>
    /// Rolls 0 to 1 against the percentage. At 100 every roll passes, and at 50 about half do.
    /// </summary>
    private bool HasWinRandom()
    {
        return UnityEngine.Random.Range(0f, 1f) <= (m_winRandom / 100f);
    }

    /// <summary>
    /// Writes the cards and, when there are any, their combination to the Unity log.
    /// </summary>
    private void OutputCardsList(List<Card> cardsList, string title)
    {
        string output = title + " ";
        for (int i = 0; i < cardsList.Count; ++i)
        {
            output += cardsList[i] + ", ";
        }

        if (cardsList.Count > 0)
        {
            Debug.Log(output + " => " + AttackHand.GetCombination(cardsList, null, true));
        }
        else
        {
            Debug.Log(output);
        }
    }

    /// <summary>
    /// Logs each move by the first card of its source and destination stacks, so both stacks must
    /// be non-empty.
    /// </summary>
    private void OutputMoveList(List<Move> movesList, string title)
    {
        string output = title + " ";
        for (int i = 0; i < movesList.Count; ++i)
        {
            output += movesList[i].moveFrom.GetAttackHand().Cards[0] + " to " + movesList[i].moveTo.GetAttackHand().Cards[0] + ", ";
        }

        Debug.Log(output);
    }
}
