using System;
using System.Collections.Generic;

using UnityEngine;

// One of the seven columns of a Halfboard, as in Klondike: a pile of face-down cards with the
// face-up AttackHand on top.
public class CardStack
{
	private int mIndex;
	private Halfboard mHalfboard;
	private List<Card> mCards = new List<Card>();
	private AttackHand mAttackHand;
	private bool mIsLocked;
	private bool mIsMovable = true;
	private int mCardStolen;
	private CardValue mNextCard;

	public CardStack(int index)
	{
		mIndex = index;
		mAttackHand = new AttackHand(this);
	}

	#region Properties
	public int Index { get { return mIndex; } }
	public Halfboard Halfboard { get { return mHalfboard; } set { mHalfboard = value; } }
	// The face-down cards, the top one last
	public List<Card> Cards { get { return mCards; } }
	public int Count { get { return mCards.Count; } }
	public AttackHand AttackHand { get { return mAttackHand; } }
	public bool IsLocked { get { return mIsLocked; } }
	public bool IsMovable { get { return mIsMovable; } }
	public int CardStolen { get { return mCardStolen; } set { mCardStolen = value; } }
	/// <summary>
	/// Read from the current battle on each access, so it is valid only while a battle is current.
	/// </summary>
	public Rules Rules { get { return Manager<BattleData, BattleManager>.Instance.Current.Rules; } }
	#endregion

	public AttackHand GetAttackHand()
	{
		return mAttackHand;
	}

	/// <summary>
	/// Vector3 is a struct, so this returns a changed copy and leaves the caller's vector as it
	/// was.
	/// </summary>
	public static Vector3 SetZ(Vector3 v, float z)
	{
		v.z = z;
		return v;
	}

	/// <summary>
	/// The card joins the face-down pile: owned by this stack, in no hand, and not flipped.
	/// </summary>
	public void AddCardOnTop(Card card, Vector3 position)
	{
		card.transform.position = position;
		card.Stack = this;
		card.AttackHand = null;
		card.Flipped = false;
		mCards.Add(card);
	}

	public void Start()
	{
		mCardStolen = 0;
		mIsLocked = false;
		mIsMovable = true;
	}

	public void Lock(bool isLock)
	{
		mIsLocked = isLock;
	}

	public void SetMovable(bool movable)
	{
		mIsMovable = movable;
	}

	// The card the next flip shows (tutorials); null for the card dealt
	public void SetNextCard(CardValue value)
	{
		mNextCard = value;
	}

	// Turns the top face-down card into the attack hand
	public void PerformFlip()
	{
		// A flip happens only into an empty attack hand. An empty pile does nothing.
		if (mCards.Count == 0 || mAttackHand.Count > 0)
			return;
		Card card = mCards[mCards.Count - 1];
		mCards.RemoveAt(mCards.Count - 1);
		// A forced value is used for one flip and then cleared.
		if (mNextCard != null)
		{
			card.CardValue = mNextCard;
			mNextCard = null;
		}
		// The texture is updated after the value is set, so the shown face matches it.
		card.UpdateTexture();
		mAttackHand.AddCard(card, true);
		mAttackHand.UpdateButton();
	}

	public void UpdateGlow(bool visible, bool steal)
	{
		if (mAttackHand.Count == 0)
			return;
		// When the hand should not glow or the stack is locked, only the first card's glow is
		// turned off.
		if (visible && !mIsLocked)
			mAttackHand.Highlight();
		else
			mAttackHand.Cards[0].UpdateGlow(false);
	}

	#region Stages
	public void OnNewTurn()
	{
		// Side 0 glows on each new turn. The other side glows only in versus.
		UpdateGlow(mHalfboard.Id == 0 || LevelManager.Instance.HasVersus, false);
	}

	public void OnEndTurn()
	{
		UpdateGlow(false, false);
	}

	// Draws a card from the deck onto an empty column (draw_FillEmptyStack) or onto every column
	// (draw_StackAdding), or onto a random column of the board (draw_RandomStackAdding); face down, or
	// straight into an empty attack hand without draw_FacedownAdding. With draw_AttackHandAdding the card
	// joins the attack hand face up; a full hand takes it in place of its last card with draw_AddReplaceAttackHand.
	public void OnDrawStage()
	{
		Rules rules = Rules;
		// Without draw_StackAdding, only a column with no cards and an empty hand draws.
		if (!((rules.draw_FillEmptyStack && mCards.Count == 0 && mAttackHand.Count == 0) || rules.draw_StackAdding))
			return;
		// With random adding the card may go to any column, including this one. This stack only
		// triggers the draw.
		CardStack stack = rules.draw_RandomStackAdding ? mHalfboard.Stacks[UnityEngine.Random.Range(0, mHalfboard.Stacks.Length)] : this;
		CardValue value = mHalfboard.Deck.GetNextCard();
		// When the hand is full and replacing is off, the drawn card is placed nowhere.
		if (rules.draw_AttackHandAdding && stack.mAttackHand.Count > 0)
		{
			if (stack.mAttackHand.Count < AttackHand.MaxCards)
				stack.mAttackHand.AddCard(value, true);
			else if (rules.draw_AddReplaceAttackHand)
				stack.mAttackHand.ReplaceCard(value, AttackHand.MaxCards - 1);
			stack.mAttackHand.UpdateButton();
			return;
		}
		Card card = value;
		card.SetSide(mHalfboard.Id == 0);
		// The position is computed from the pile depth before the add, so the card takes the next
		// slot.
		stack.AddCardOnTop(card, BattleValue.CalculatePokerBlitzCardPosition(stack.mIndex, stack.mCards.Count, mHalfboard.Id == 0));
		if (!rules.draw_FacedownAdding)
			stack.PerformFlip();
	}

	public void OnFlipStage()
	{
		PerformFlip();
	}

	public void OnActionStage()
	{
		mAttackHand.UpdateButton();
	}

	public void OnBeginConversation()
	{
		mAttackHand.RemoveButton();
	}

	public void OnEndConversation()
	{
		mAttackHand.UpdateButton();
	}
	#endregion
}
