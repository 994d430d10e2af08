using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// The tutorial of the first battle: its TutorialEvents, in order, over a preset board, in the player's first turn
public class BattleTutorial : Tutorial
{
    // the deck deals row by row: the cards that end on top of the seven stacks
    static readonly int[] TOPCARDS = { 0, 7, 13, 18, 22, 25, 27 };

    // the top card of each stack of the player's and of the enemy's board, as the prefab sets them
    public CardValue[] playerCards;
    public CardValue[] enemyCards;

    public override Coroutine StartTutorial(LevelManager_State_Battle outer)
    {
        base.StartTutorial(outer);
        return StartTutorial();
    }

    public override IEnumerator BeforeTutorial()
    {
        PlayerTurn();
        mOuter.NextStage();
        yield return null;
    }

    public void SetStartingCards(Halfboard[] halfBoards)
    {
        // halfBoards[0] is the player's side and [1] the enemy's, so at least two entries are
        // needed.
        halfBoards[0].PreSetPokerblitzCards(PresetDeck(playerCards));
        halfBoards[1].PreSetPokerblitzCards(PresetDeck(enemyCards));
    }

    /// <summary>
    /// cards[i] is written to slot TOPCARDS[i]; for example, cards[2] goes to slot 13. More than
    /// seven cards overruns TOPCARDS, and all other slots keep what new Deck() holds.
    /// </summary>
    Deck PresetDeck(CardValue[] cards)
    {
        Deck deck = new Deck();
        for (int i = 0; i < cards.Length; i++)
            deck.CardList[TOPCARDS[i]] = cards[i];
        return deck;
    }
}
