using UnityEngine;
using System;
using System.Collections.Generic;

public class Deck
{
	public Deck()
	{
		NewDeck();
	}

    private static readonly System.Random sRandom = new System.Random();

	// (Fisher-Yates) this works by randomizing a single card with each iteration
	private void ShuffleDeck()
	{
		int n = mCards.Count;
		
		while (n > 1)
		{
			n--;
			
			int k = UnityEngine.Random.Range(0, n + 1);

			CardValue card = mCards[k];
			mCards[k] = mCards[n];
			mCards[n] = card;
		}
	}

	public List<CardValue> CardList {
		get { return mCards; }
	}
	
	/// <summary>
	/// Replaces the current deck with a new shuffled full deck containing all
	/// 52 cards in a standard playing card deck.
	/// </summary>
	public void NewDeck()
	{
		mCards = new List<CardValue>();
	
		for (int i = 0; i < 4; i++)
		{
			for (int j = 0; j < 13; j++) 
			{
				mCards.Add(new CardValue(j, i));
			}
		}

        ShuffleDeck();
	}
	
	/// <summary>
	/// Retrieves the next card in the deck.
	/// </summary>
	/// <returns>
	/// The next card.
	/// </returns>
	public CardValue GetNextCard()
	{
		if (mCards.Count <= 0)
		{
			NewDeck();
		}

        CardValue card = mCards[0];
		mCards.RemoveAt(0);
		return card;
	}

	private List<CardValue> mCards;
}
