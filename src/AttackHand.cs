/*
 * Holds the face-up cards of one CardStack and turns them into a poker combination, an attack and
 * the button that starts it. Every change to mCards ends in UpdateCombination, and callers of
 * AddCard and ReplaceCard, such as ReceiveCards, Swap, Distort and Fill, follow with UpdateButton
 * so the button matches CanAttack. A drag takes several calls: OnBeginDrag stores the first
 * dragged index, CanReceiveCards on the target checks the drop, and ReceiveCards moves the run
 * from that index to the end. The static evaluators work on lists sorted by CompareCards, and
 * while dragging they also rate unfinished hands.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Object = UnityEngine.Object;

// The face-up cards on top of a CardStack: at most five, they make a poker combination.
public class AttackHand
{
	/// <summary>
	/// Result of CanReceiveCards: NOERROR when the drop is allowed, otherwise the first check that
	/// refused it.
	/// </summary>
	public enum ReceiveCardMessage
	{
		NOERROR,
		STEALTOEMPTYSTACK,
		MOVETOEMPTYSTACK,
		TOOMUCHCARDS,
		COMBINATIONERROR,
	}

	/// <summary>
	/// Also the size that straights and flushes need, and combined lists longer than this rate as
	/// None.
	/// </summary>
	public const int MaxCards = 5;

	private CardStack mStack;
	private List<Card> mCards = new List<Card>();
	/// <summary>
	/// Recomputed by UpdateCombination after every change to mCards.
	/// </summary>
	private CardCombination mCombination = CardCombination.None;
	/// <summary>
	/// Start of the dragged run, which takes every card from it to the end; it returns to 0 after
	/// the cards are taken or the hand attacks.
	/// </summary>
	private int mCardDraggedIndex;
	/// <summary>
	/// Created on demand by UpdateButton and destroyed by RemoveButton.
	/// </summary>
	private AttackButton mButton;

	public AttackHand(CardStack stack)
	{
		mStack = stack;
	}

	#region Properties
	public CardStack Stack { get { return mStack; } }
	public Controller Owner { get { return mStack.Halfboard.Owner; } }
	public List<Card> Cards { get { return mCards; } }
	public int Count { get { return mCards.Count; } }
	public CardCombination Combination { get { return mCombination; } }
	public int CardDraggedIndex { get { return mCardDraggedIndex; } set { mCardDraggedIndex = value; } }
	private Rules Rules { get { return mStack.Rules; } }
	#endregion

	#region Evaluation
	public static CardCombination GetCombination(List<Card> cards)
	{
		return GetCombination(cards, null, false);
	}

	public static CardCombination GetCombination(List<Card> cards, List<Card> otherCards)
	{
		return GetCombination(cards, otherCards, false);
	}

	// The combination of both lists together; with partial, an unfinished hand (less than five cards)
	// that is no pair yet gives what it can still become.
	public static CardCombination GetCombination(List<Card> cards, List<Card> otherCards, bool partial)
	{
		// Works on a copy, so sorting never reorders the caller's lists.
		List<Card> sorted = new List<Card>(cards);
		if (otherCards != null)
			sorted.AddRange(otherCards);
		if (sorted.Count == 0 || sorted.Count > MaxCards)
			return CardCombination.None;

		sorted.Sort(CompareCards);
		CardCombination combination = EvaluateCards(sorted);
		// The partial guesses below apply only to a short hand with no pair yet; any other hand
		// returns its real combination.
		if (!partial || sorted.Count == MaxCards || combination != CardCombination.None)
			return combination;

		bool flush = GetFlushStatus(sorted) > 0;
		bool straight = GetStraightStatus(sorted) > 0;
		if (flush && straight)
			return (sorted[0].Number >= 10) ? CardCombination.BeginRoyalFlush : CardCombination.BeginStraightFlush;
		if (flush)
			return CardCombination.BeginFlush;
		if (straight)
			return CardCombination.BeginStraight;
		return CardCombination.None;
	}

	// The best combination made by the cards, sorted by CompareCards; straights and flushes need five cards.
	public static CardCombination EvaluateCards(List<Card> sorted)
	{
		// Counts the cards of each number.
		Dictionary<int, int> numbers = new Dictionary<int, int>();
		foreach (Card card in sorted)
		{
			int count;
			numbers.TryGetValue(card.Number, out count);
			numbers[card.Number] = count + 1;
		}

		// pairs and trips count numbers with exactly two and exactly three cards; most is the
		// largest count. For example, 5,5,5,9,9 gives trips 1, pairs 1, most 3, a FullHouse.
		int pairs = 0, trips = 0, most = 0;
		foreach (int count in numbers.Values)
		{
			if (count == 2) pairs++;
			if (count == 3) trips++;
			most = Math.Max(most, count);
		}

		CardCombination combination = CardCombination.None;
		if (most >= 5) combination = CardCombination.FiveOfAKind;
		else if (most == 4) combination = CardCombination.FourOfAKind;
		else if (trips == 1 && pairs == 1) combination = CardCombination.FullHouse;
		else if (trips == 1) combination = CardCombination.ThreeOfAKind;
		else if (pairs == 2) combination = CardCombination.TwoPair;
		else if (pairs == 1) combination = CardCombination.OnePair;

		if (sorted.Count == MaxCards)
		{
			bool flush = GetFlushStatus(sorted) == MaxCards;
			bool straight = GetStraightStatus(sorted) == MaxCards;
			CardCombination suited = CardCombination.None;
			if (flush && straight)
				suited = (sorted[0].Number == 10) ? CardCombination.RoyalFlush : CardCombination.StraightFlush;
			else if (flush)
				suited = CardCombination.Flush;
			else if (straight)
				suited = CardCombination.Straight;
			// The flag values grow with rank, so this comparison keeps the higher hand, for
			// example a Flush (32) over a OnePair (2).
			if (suited > combination)
				combination = suited;
		}
		return combination;
	}

	// The number of cards if they all have one suit, else 0
	public static int GetFlushStatus(List<Card> cards)
	{
		if (cards.Count == 0)
			return 0;
		foreach (Card card in cards)
		{
			// Every card is compared with the first one.
			if (card.Color != cards[0].Color)
				return 0;
		}
		return cards.Count;
	}

	// The number of cards (sorted by CompareCards) if they can still be part of one straight, else 0;
	// the ace counts high or low.
	public static int GetStraightStatus(List<Card> sorted)
	{
		if (sorted.Count == 0)
			return 0;
		// Cards of the same number sit next to each other once sorted, and any such pair rules out
		// a straight.
		for (int i = 1; i < sorted.Count; i++)
		{
			if (sorted[i].Number == sorted[i - 1].Number)
				return 0;
		}

		int low = sorted[0].Number;
		int high = sorted[sorted.Count - 1].Number;
		// For example, [3,5,7] spans 4 and can still fill a straight, while [3,9] spans 6 and
		// falls through to the ace check.
		if (high - low < MaxCards)
			return sorted.Count;

		// ace low: A,2,3,4,5
		if (high == 14 && (sorted.Count == 1 || sorted[sorted.Count - 2].Number <= 5))
			return sorted.Count;
		return 0;
	}

	public static int CompareCards(Card a, Card b)
	{
		// Orders by number first, then by color.
		int result = a.Number.CompareTo(b.Number);
		return (result != 0) ? result : a.Color.CompareTo(b.Color);
	}

	// Exchanges the cards of two attack hands (the Switch power card)
	public static void Swap(AttackHand a, AttackHand b)
	{
		// The copies are taken before clearing because AddCard appends to mCards and renumbers
		// each card's Id and position under its new hand.
		List<Card> fromA = new List<Card>(a.mCards);
		List<Card> fromB = new List<Card>(b.mCards);
		a.mCards.Clear();
		b.mCards.Clear();
		foreach (Card card in fromB)
			a.AddCard(card, false);
		foreach (Card card in fromA)
			b.AddCard(card, false);
		// Both hands have new cards, so whether they can attack may have changed.
		a.UpdateButton();
		b.UpdateButton();
	}

	public int GetDamage(CardCombination combination)
	{
		Rules rules = Rules;
		switch (combination)
		{
			case CardCombination.OnePair: return rules.attack_OnePairDamage;
			case CardCombination.TwoPair: return rules.attack_TwoPairDamage;
			case CardCombination.ThreeOfAKind: return rules.attack_ThreeOfAKindDamage;
			case CardCombination.Straight: return rules.attack_StraightDamage;
			case CardCombination.Flush: return rules.attack_FlushDamage;
			case CardCombination.FullHouse: return rules.attack_FullHouseDamage;
			case CardCombination.FourOfAKind: return rules.attack_FourOfAKindDamage;
			case CardCombination.FiveOfAKind: return rules.attack_FiveOfAKindDamage;
			case CardCombination.StraightFlush: return rules.attack_StraightFlushDamage;
			case CardCombination.RoyalFlush: return rules.attack_RoyalFlushDamage;
			default: return 0;
		}
	}
	#endregion

	#region Cards
	public List<Card> GetCards()
	{
		return mCards;
	}

	public List<Card> GetDraggedCards()
	{
		return mCards.GetRange(mCardDraggedIndex, mCards.Count - mCardDraggedIndex);
	}

	public void AddCard(Card card, bool flip)
	{
		// The hand takes over the card: its stack, its hand, and an Id equal to its index, which
		// the position on the board is computed from.
		card.Stack = mStack;
		card.AttackHand = this;
		card.Id = mCards.Count;
		card.Flipped = true;
		mCards.Add(card);
		card.transform.position = BattleValue.CalculatePokerBlitzCardPositionFaceUp(mStack.Index, mStack.Count, card.Id, mStack.Halfboard.Id == 0);
		if (flip)
			card.Flip();
		// Only the combination is refreshed here; the button is left to the caller.
		UpdateCombination();
	}

	public void ReplaceCard(CardValue value, int index)
	{
		// Keeps the Card object and its place, changing only its value and texture.
		mCards[index].CardValue = value;
		mCards[index].UpdateTexture();
		UpdateCombination();
	}

	// Removes the cards from the dragged index on and gives them back
	private List<Card> TakeDraggedCards()
	{
		List<Card> cards = GetDraggedCards();
		// The cards are taken out before the index resets, so GetDraggedCards no longer returns
		// them.
		mCards.RemoveRange(mCardDraggedIndex, cards.Count);
		mCardDraggedIndex = 0;
		UpdateCombination();
		return cards;
	}

	public ReceiveCardMessage CanReceiveCards(AttackHand from)
	{
		List<Card> cards = from.GetDraggedCards();
		// A steal is a drop onto a hand on the other half-board.
		bool steal = from.mStack.Halfboard != mStack.Halfboard;

		if (mCards.Count == 0)
		{
			if (steal && !Rules.steal_ToEmptyStack)
				return ReceiveCardMessage.STEALTOEMPTYSTACK;
			if (!steal && !Rules.move_Empty && !Rules.move_Free)
				return ReceiveCardMessage.MOVETOEMPTYSTACK;
		}
		// For example, 3 cards here plus 3 dragged makes 6, which is refused.
		if (mCards.Count + cards.Count > MaxCards)
			return ReceiveCardMessage.TOOMUCHCARDS;
		// Rated together as a partial hand: [9♣] onto [7♥, 8♥] can still make a straight and is
		// allowed, while [2♣] onto them spans 2 to 8 and is refused.
		if (GetCombination(mCards, cards, true) == CardCombination.None)
			return ReceiveCardMessage.COMBINATIONERROR;
		return ReceiveCardMessage.NOERROR;
	}

	// Moves (or steals) the dragged cards of the other hand onto this one; it costs the mover an action point.
	public void ReceiveCards(AttackHand from)
	{
		// Expects CanReceiveCards to have returned NOERROR and does not check again.
		bool steal = from.mStack.Halfboard != mStack.Halfboard;
		// The cards leave the source first, then AddCard numbers them from this hand's end.
		foreach (Card card in from.TakeDraggedCards())
		{
			AddCard(card, false);
			if (steal)
				card.WaitEndOfSteal();
		}
		from.UpdateButton();
		UpdateButton();

		if (steal)
		{
			from.mStack.CardStolen++;
			(LevelManager.Instance.CurrentState as LevelManager_State_Battle).NbSteals++;
		}
		// Reads as steal ? steal_flipOnSteal : (move_Flip || move_Free); an emptied source hand
		// flips its stack only when the rule for that kind of drop allows it.
		if (from.Count == 0 && (steal ? Rules.steal_flipOnSteal : Rules.move_Flip || Rules.move_Free))
			from.mStack.PerformFlip();

		Owner.OnCardAction();
	}
	#endregion

	#region Drag
	public void OnBeginDrag(int index, bool steal)
	{
		mCardDraggedIndex = index;
		List<Card> cards = GetDraggedCards();
		for (int i = 0; i < cards.Count; i++)
			cards[i].OnBeginDrag(steal && i == 0);
	}

	public void OnDrag(float x, float y)
	{
		foreach (Card card in GetDraggedCards())
			card.OnDrag(x, y);
	}

	public void OnEndDrag()
	{
		foreach (Card card in GetDraggedCards())
			card.OnEndDrag();
	}

	public void Highlight()
	{
		// The glow runs from the first card to the last.
		if (mCards.Count > 0)
			mCards[0].UpdateGlow(true, mCards[mCards.Count - 1]);
	}
	#endregion

	#region Attack
	public void UpdateCombination()
	{
		mCombination = GetCombination(mCards);
	}

	public bool CanAttack
	{
		// A full hand can always attack, even with no combination. A shorter one needs at least
		// one card, a combination, and attack_FullAttackHandOnly off; for example, a three-card
		// pair can attack only when that rule is off.
		get { return mCards.Count == MaxCards || (mCards.Count > 0 && !Rules.attack_FullAttackHandOnly && mCombination != CardCombination.None); }
	}

	// Shows the attack button over the last card while the hand can attack
	public void UpdateButton()
	{
		if (!CanAttack)
		{
			RemoveButton();
			return;
		}
		if (mButton == null)
		{
			// Instantiated once, then reused and moved on later calls.
			GameObject button = Object.Instantiate(BattleValue.Instance.AttackHandButton) as GameObject;
			mButton = button.GetComponentInChildren<AttackButton>();
			mButton.mAttackHandRef = this;
		}
		// The button follows the hand's last card.
		mButton.mCardRef = mCards[mCards.Count - 1];
		mButton.transform.position = BattleValue.CalculateAttackButton(mStack.Index, mStack.Count, mCards.Count - 1, mStack.Halfboard.Id == 0);
		if (mButton.dmgText != null)
			mButton.dmgText.text = GetDamage(mCombination).ToString();
		if (mButton.text != null)
			mButton.text.text = CombinationText.GetText(mCombination);
	}

	public void RemoveButton()
	{
		if (mButton != null)
		{
			Object.Destroy(mButton.gameObject);
			mButton = null;
		}
	}

	// A five-card hand without combination fumbles and hurts its owner
	public void Attack()
	{
		// Recomputed so the attack uses the cards as they are now.
		UpdateCombination();
		CardCombination combination = mCombination;
		if (combination == CardCombination.None)
			Owner.mChararacter.Fumble(Rules.attack_FumbleDamage);
		else
			Owner.Attack(GetDamage(combination), "HP", combination.ToString(), null);
		Owner.OnPokerBlitzAttack(combination);

		// After the attack the cards are destroyed and the hand is empty, with its drag index back
		// at 0.
		RemoveButton();
		foreach (Card card in mCards)
			Object.Destroy(card.gameObject);
		mCards.Clear();
		mCardDraggedIndex = 0;
		UpdateCombination();
		if (Rules.attack_FlipOnAttack)
			mStack.PerformFlip();
	}

	// The pokerblitz power cards: Distort gives the last cards new values from the deck, Decimate takes
	// the last cards away, Fill adds cards from the deck, Delete takes the whole hand away.
	public void Distort(int nbCards)
	{
		// For example, 4 cards with nbCards 2 redraw cards 2 and 3; an nbCards above the count
		// starts at 0 and redraws the whole hand.
		for (int i = Mathf.Max(mCards.Count - nbCards, 0); i < mCards.Count; i++)
			ReplaceCard(mStack.Halfboard.Deck.GetNextCard(), i);
		UpdateButton();
	}

	public void Decimate(int nbCards)
	{
		// Reuses the drag path to take the last nbCards; the stack flips even when nothing was
		// taken.
		mCardDraggedIndex = Mathf.Max(mCards.Count - nbCards, 0);
		foreach (Card card in TakeDraggedCards())
			Object.Destroy(card.gameObject);
		UpdateButton();
		mStack.PerformFlip();
	}

	public void Fill(int nbCards)
	{
		// Stops at five cards even if fewer than nbCards were added.
		for (int i = 0; i < nbCards && mCards.Count < MaxCards; i++)
		{
			Card card = mStack.Halfboard.Deck.GetNextCard();
			card.SetSide(mStack.Halfboard.Id == 0);
			AddCard(card, true);
		}
		UpdateButton();
	}

	public void Delete()
	{
		// Decimating every card empties the hand, then flips its stack.
		Decimate(mCards.Count);
	}
	#endregion
}
