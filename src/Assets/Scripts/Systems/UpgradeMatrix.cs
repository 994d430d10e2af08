/*
 * Tests whether the combination the whole hand forms is allowed by fixed bit tables, given the
 * combinations of the owner's stacks that hold several cards. ExecuteSmartTest groups the owner's
 * cards by stack and keeps at most two multi-card stacks. ProcessData turns their combinations
 * into a ten-bit row from one of two tables, and isUpgradeLegal checks the bit that
 * GetBinairyCCOrder assigns to the hand's combination.
 */
using System;
using System.Collections.Generic;

public class UpgradeMatrix {

	/// <summary>
	/// Rows for a single stack, keyed by that stack's combination and then by its card count (2 to
	/// 4).
	/// </summary>
	Dictionary<CardCombination, Dictionary<int, int>> m_Matrix1;
	/// <summary>
	/// Rows for two stacks, keyed by the later stack's combination and then by the earlier one's.
	/// </summary>
	Dictionary<CardCombination, Dictionary<CardCombination, int>> m_Matrix2;

	public UpgradeMatrix()
	{
		m_Matrix1 = new Dictionary<CardCombination, Dictionary<int, int>>();
		m_Matrix1.Add(CardCombination.OnePair, 				new Dictionary<int, int>());
		m_Matrix1.Add(CardCombination.TwoPair, 				new Dictionary<int, int>());
		m_Matrix1.Add(CardCombination.ThreeOfAKind, 		new Dictionary<int, int>());
		m_Matrix1.Add(CardCombination.Straight, 			new Dictionary<int, int>());
		m_Matrix1.Add(CardCombination.Flush, 				new Dictionary<int, int>());
		m_Matrix1.Add(CardCombination.FourOfAKind, 			new Dictionary<int, int>());
		m_Matrix1.Add(CardCombination.StraightFlush, 		new Dictionary<int, int>());
		m_Matrix1.Add(CardCombination.RoyalFlush, 			new Dictionary<int, int>());

		m_Matrix2 = new Dictionary<CardCombination, Dictionary<CardCombination, int>>();
		m_Matrix2.Add(CardCombination.OnePair, 				new Dictionary<CardCombination, int>());
		m_Matrix2.Add(CardCombination.ThreeOfAKind, 		new Dictionary<CardCombination, int>());
		m_Matrix2.Add(CardCombination.Straight, 			new Dictionary<CardCombination, int>());
		m_Matrix2.Add(CardCombination.Flush, 				new Dictionary<CardCombination, int>());
		m_Matrix2.Add(CardCombination.StraightFlush, 		new Dictionary<CardCombination, int>());
		m_Matrix2.Add(CardCombination.RoyalFlush, 			new Dictionary<CardCombination, int>());

		// Each string is parsed as base 2, so of its ten digits the leftmost is bit 9 and the
		// rightmost bit 0. This matches GetBinairyCCOrder, which runs from bit 9 for OnePair down
		// to bit 0 for RoyalFlush.
		m_Matrix1[CardCombination.OnePair].Add(2, 			Convert.ToInt32("0110111100", 2));
		m_Matrix1[CardCombination.OnePair].Add(3, 			Convert.ToInt32("0110111000", 2));
		m_Matrix1[CardCombination.OnePair].Add(4, 			Convert.ToInt32("0110000000", 2));

		m_Matrix1[CardCombination.TwoPair].Add(4, 			Convert.ToInt32("0010010000", 2));

		m_Matrix1[CardCombination.ThreeOfAKind].Add(3, 		Convert.ToInt32("0000011100", 2));
		m_Matrix1[CardCombination.ThreeOfAKind].Add(4, 		Convert.ToInt32("0000011000", 2));

		m_Matrix1[CardCombination.Straight].Add(2, 			Convert.ToInt32("0111011000", 2));
		m_Matrix1[CardCombination.Straight].Add(3, 			Convert.ToInt32("0011000000", 2));
		m_Matrix1[CardCombination.Straight].Add(4, 			Convert.ToInt32("0001000000", 2));

		m_Matrix1[CardCombination.Flush].Add(2, 			Convert.ToInt32("0011100011", 2));
		m_Matrix1[CardCombination.Flush].Add(3, 			Convert.ToInt32("0000100011", 2));
		m_Matrix1[CardCombination.Flush].Add(4, 			Convert.ToInt32("0000100011", 2));

		m_Matrix1[CardCombination.FourOfAKind].Add(4, 		Convert.ToInt32("0000000100", 2));

		m_Matrix1[CardCombination.StraightFlush].Add(2, 	Convert.ToInt32("0001100010", 2));
		m_Matrix1[CardCombination.StraightFlush].Add(3, 	Convert.ToInt32("0001100010", 2));
		m_Matrix1[CardCombination.StraightFlush].Add(4, 	Convert.ToInt32("0000000010", 2));

		m_Matrix1[CardCombination.RoyalFlush].Add(2, 		Convert.ToInt32("0001100001", 2));
		m_Matrix1[CardCombination.RoyalFlush].Add(3, 		Convert.ToInt32("0000000001", 2));
		m_Matrix1[CardCombination.RoyalFlush].Add(4, 		Convert.ToInt32("0000000001", 2));




		m_Matrix2[CardCombination.OnePair].Add(CardCombination.OnePair, 			Convert.ToInt32("0100111100", 2));
		m_Matrix2[CardCombination.OnePair].Add(CardCombination.ThreeOfAKind, 		Convert.ToInt32("0000110100", 2));

		m_Matrix2[CardCombination.ThreeOfAKind].Add(CardCombination.Flush, 			Convert.ToInt32("0000111100", 2));

		m_Matrix2[CardCombination.Straight].Add(CardCombination.Straight, 			Convert.ToInt32("0001100011", 2));
		m_Matrix2[CardCombination.Straight].Add(CardCombination.Flush, 				Convert.ToInt32("0001100000", 2));
		
		m_Matrix2[CardCombination.Flush].Add(CardCombination.Flush, 				Convert.ToInt32("0000111111", 2));

		m_Matrix2[CardCombination.StraightFlush].Add(CardCombination.StraightFlush, Convert.ToInt32("0000000011", 2));

		m_Matrix2[CardCombination.StraightFlush].Add(CardCombination.Flush, 		Convert.ToInt32("0000110011", 2));
		m_Matrix2[CardCombination.StraightFlush].Add(CardCombination.Straight, 		Convert.ToInt32("0000000011", 2));
		m_Matrix2[CardCombination.StraightFlush].Add(CardCombination.RoyalFlush, 	Convert.ToInt32("0000100011", 2));

		m_Matrix2[CardCombination.RoyalFlush].Add(CardCombination.RoyalFlush, 		Convert.ToInt32("0000100011", 2));
		m_Matrix2[CardCombination.RoyalFlush].Add(CardCombination.Flush, 			Convert.ToInt32("0000110011", 2));
		m_Matrix2[CardCombination.RoyalFlush].Add(CardCombination.Straight, 			Convert.ToInt32("0000000011", 2));
	}

	public bool ExecuteSmartTest(List<Card> hand, AIController owner)
	{
		bool foundValuableMove = false;
		
		// futureValue covers every card in the hand, including cards from other half-boards that
		// the grouping below skips.
		CardCombination futureValue = AttackHand.GetCombination(hand, null, true);
		
		List<List<Card>> peers = new List<List<Card>>();
		int peer1 = -1;
		int peer2 = -1;
		
		// There are seven buckets indexed by Stack.Index, so owner stack indexes must lie in 0 to
		// 6.
		for (int i = 0; i < 7; ++i)
		{
			peers.Add(new List<Card>());
		}
		
		foreach (Card aCard in hand)
		{
			if (aCard.Stack.Halfboard.Id == owner.mHalfboard.Id)
			{
				peers[aCard.Stack.Index].Add(aCard);
			}
		}

		// Buckets are walked in index order, and each bucket holding two or more cards shifts the
		// old peer1 into peer2. With groups at 1, 3 and 5, peer1 ends as 5, peer2 as 3, and 1 is
		// ignored.
		foreach (List<Card> aList in peers)
		{
			if (aList.Count > 1)
			{
				if (peer1 != -1)
					peer2 = peer1;

				// The first card's stack index equals the bucket index, since cards were bucketed
				// by it.
				peer1 = aList[0].Stack.Index;
			}
		}

		// If no stack holds two cards, the test returns false.
		if (peer1 != -1)
		{
			CardCombination basicValue = AttackHand.GetCombination(peers[peer1], null, true);
			
			if (peer2 != -1)
			{
				CardCombination basicValue2 = AttackHand.GetCombination(peers[peer2], null, true);
				// The later stack's combination comes first and selects the outer key of
				// m_Matrix2.
				foundValuableMove = ProcessData(new[]{basicValue, basicValue2}, futureValue);
			}
			else
			{
				// A single group also passes its card count, which selects the m_Matrix1 row.
				foundValuableMove = ProcessData(basicValue, peers[peer1].Count, futureValue);
			}
		}

		return foundValuableMove;
	}
	
	private bool ProcessData(CardCombination basicValue, int numCard, CardCombination futureValue)
	{
		// Begin variants are looked up under the matching full combination, so the tables need
		// only full keys.
		if (basicValue == CardCombination.BeginFlush)
		{
			basicValue = CardCombination.Flush;
		}
		
		else if (basicValue == CardCombination.BeginStraight)
		{
			basicValue = CardCombination.Straight;
		}
		
		else if (basicValue == CardCombination.BeginStraightFlush)
		{
			basicValue = CardCombination.StraightFlush;
		}
		
		else if (basicValue == CardCombination.BeginRoyalFlush)
		{
			basicValue = CardCombination.RoyalFlush;
		}
		
		// Except for Flush and Straight, a stack that already forms the hand's combination yields
		// false.
		if (basicValue != CardCombination.Flush && basicValue != CardCombination.Straight && basicValue == futureValue)
		{
			return false;
		}
		
		int binaryLine = 0;
		
		try
		{
			// Missing keys, such as a card count of 5 or a FullHouse stack, throw
			// KeyNotFoundException and yield false.
			binaryLine = m_Matrix1[basicValue][numCard];
		}
		catch (Exception)
		{
			return false;
		}
		
		return this.isUpgradeLegal(binaryLine, futureValue);
	}

	private bool ProcessData(CardCombination[] basicValues, CardCombination futureValue)
	{
		// This changes the passed array in place; ExecuteSmartTest always passes a fresh one.
		for (int i = 0; i < basicValues.Length; ++i)
		{
			if (basicValues[i] == CardCombination.BeginFlush)
			{
				basicValues[i] = CardCombination.Flush;
			}
		
			else if (basicValues[i] == CardCombination.BeginStraight)
			{
				basicValues[i] = CardCombination.Straight;
			}
		
			else if (basicValues[i] == CardCombination.BeginStraightFlush)
			{
				basicValues[i] = CardCombination.StraightFlush;
			}
		
			else if (basicValues[i] == CardCombination.BeginRoyalFlush)
			{
				basicValues[i] = CardCombination.RoyalFlush;
			}
		}
		
		// This returns false early only when both stacks match the hand's combination and neither
		// is Flush or Straight.
		if (basicValues[0] != CardCombination.Flush && basicValues[0] != CardCombination.Straight 
		&& basicValues[1] != CardCombination.Flush && basicValues[1] != CardCombination.Straight
		&& basicValues[0] == futureValue && basicValues[1] == futureValue)
		{
			return false;
		}
		
		int binaryLine = 0;

		try
		{
			// Only the listed pairs exist, so TwoPair with anything, or OnePair followed by
			// Straight, reaches the catch and yields false.
			binaryLine = m_Matrix2[basicValues[0]][basicValues[1]];
		}
		catch (Exception)
		{
			return false;
		}

		return this.isUpgradeLegal(binaryLine, futureValue);
	}
	
	private bool isUpgradeLegal(int binaryLine, CardCombination upgrade)
	{
		// For a Flush hand the order is 5, giving 32, so the move is legal only if bit 5, the
		// sixth digit from the right, is set in the row.
		int order = (1 << this.GetBinairyCCOrder(upgrade));
		
		// Unlisted combinations get -1, and C# masks the shift count to 31, giving bit 31. No
		// ten-digit row sets that bit, so those combinations are never legal.
		return ((binaryLine & order) == order);
	}
	
	/// <summary>
	/// Begin variants share the bit of their full combination.
	/// </summary>
	private int GetBinairyCCOrder(CardCombination cardComby)
	{
		switch(cardComby)
		{			
			case CardCombination.OnePair: return 9;
			case CardCombination.TwoPair: return 8;
			case CardCombination.ThreeOfAKind: return 7;
			case CardCombination.BeginStraight:
			case CardCombination.Straight:	return 6;
			case CardCombination.BeginFlush:
			case CardCombination.Flush: return 5;
			case CardCombination.FullHouse: return 4;
			case CardCombination.FourOfAKind: return 3;
			case CardCombination.FiveOfAKind: return 2;
			case CardCombination.BeginStraightFlush:
			case CardCombination.StraightFlush: return 1;
			case CardCombination.BeginRoyalFlush:
			case CardCombination.RoyalFlush: return 0;
			default: return -1;
		}
	}
}
