/*
 * Runs a scripted battle tutorial as a state machine that is checked once per frame. StartTutorial
 * starts the GameTutorial coroutine, which steps mCurrentState from START to THE_END. Along the
 * way it shows localized text through the two events in list and waits for the player's
 * ActionPoint to drop between steps. The enemy is set to manual, so its moves in AI1 are played by
 * this script. On THE_END, or when escape is clicked in either event, it unlocks the boards,
 * restores the turn glows and hands the enemy back to automatic play.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChestTutorial : Tutorial
{
    /// <summary>
    /// GameTutorial moves through these states; each transition is written out in its switch, so
    /// the order here does not drive the sequence.
    /// </summary>
    enum TUTO_STATE
    {
        START,
        TUTO_ESCAPE,
        MOVE1,
        MOVE2,
        MOVE3,
        
        AI1,
        MOVEAI11,
        MOVEAI12,
        MOVEAI13,

        START2,
        MOVE4,
        MOVE5,
        POWER_CARD,
        
        THE_END,
    };
    TUTO_STATE mCurrentState;
    public TextFieldMesh mText1, mText2;
    public Animation mChessAnim;
    /// <summary>
    /// Hand picked in MOVE4 as the suggested move and highlighted in MOVE5 if the player waits too
    /// long.
    /// </summary>
    AttackHand mAttackHandTimer = null;
    /// <summary>
    /// -1 means no hint timer is running; otherwise it holds the Time.time at which MOVE5 began
    /// waiting.
    /// </summary>
    float mTimer = -1;

    protected override void Init()
    {
        base.Init();
        // Resetting here makes every run begin at the first step.
        mCurrentState = TUTO_STATE.START;
    }

    public override Coroutine StartTutorial(LevelManager_State_Battle outer)
    {
        base.StartTutorial(outer);
        // Returns the Coroutine so the battle state can yield on it until the tutorial finishes.
        return StartCoroutine(GameTutorial());
    }

	IEnumerator GameTutorial()
    {
        bool isActive = true;
        // Manual mode keeps the enemy from acting on its own while the scripted moves in AI1 run.
        mEnemy.SetManual(true);
        LevelManager.Instance.isInTutorial = true;
        // The as cast gives null if the owner is not an AIController; aicon is used only for the
        // AI sound in AI1.
        AIController aicon = mOuter.HalfBoards[1].Owner as AIController;

        // Each pass handles at most one state and then yields a frame, so the waiting states poll
        // once per frame.
        while (isActive)
        {
            // Escape is checked before the switch; continue then re-tests isActive, which is now
            // false, and falls through to the shared cleanup below.
            if (list[0].escClicked == true || list[1].escClicked == true)
            {
                isActive = false;
                blank.SetActiveRecursively(false);
                yield return StartCoroutine(list[0].Close());
                yield return StartCoroutine(list[1].Close());
                continue;
            }
            switch (mCurrentState)
            {
                // Locks the player's board and hides end turn, shows the initiative text for 3
                // seconds, then advances the battle stage and opens the first event.
                case TUTO_STATE.START:
                    PlayerTurn();
                    mOuter.HalfBoards[0].HideEndTurnButton();
                    mOuter.HalfBoards[0].Lock(true);

                    BattleValue.Instance.StartInitiativeText(StringTable.Instance.GetString("e84254eb1e80fc3c1beceeac3bee0d27"), StringTable.Instance.GetString("4a468f511ee2835d6c27b9a1492a0cf8"));
                    yield return new WaitForSeconds(3f);

                    mOuter.NextStage();
                    SetText(mText1, "ffbb06e53d8dd4c84188f74cbd476b30");
                    yield return StartCoroutine(list[0].Activate());

                    mCurrentState = TUTO_STATE.TUTO_ESCAPE;
                    break;
                case TUTO_STATE.TUTO_ESCAPE:
                    SetText(mText2, "8ff87f8bd646464bfa80d2d5100f5360");
                    SetupSuggestedFlow(new CardValue(5, 3), mOuter.HalfBoards[0].GetCardStack()[1], mOuter.HalfBoards[0].GetCardStack()[3]);
                    yield return StartCoroutine(list[1].ActivateNoContinue());
                    mCurrentState = TUTO_STATE.MOVE1;
                    break;
                case TUTO_STATE.MOVE1:
                    // Each MOVE state waits for ActionPoint to reach a value. For example, the
                    // first move drops it to 2, so this closes event 1 and suggests stacks 1, 2
                    // and 3.
                    if (mPlayer.ActionPoint == 2)
                    {
                        yield return StartCoroutine(list[1].Close());
                        SetupSuggestedFlow(new CardValue(5, 2), mOuter.HalfBoards[0].GetCardStack()[1], mOuter.HalfBoards[0].GetCardStack()[2], mOuter.HalfBoards[0].GetCardStack()[3]);
                        SetText(mText1, "4def086ce5d5e083019271b2a4262c51");
                        yield return StartCoroutine(list[0].ActivateNoContinue());
                        mCurrentState = TUTO_STATE.MOVE2;
                    }
                    break;
                case TUTO_STATE.MOVE2:
                    if (mPlayer.ActionPoint == 1)
                    {
                        CardStack[] tempCS = new CardStack[2];
                        int counter = 0;
                        // Scans player stacks 1 to 6, skipping stack 0, for a first card matching
                        // one of four Number and Color pairs. It stops at two matches because
                        // tempCS has two slots.
                        for (int i = 1; i < 7; ++i)
                        {
                            if ((mOuter.HalfBoards[0].GetCardStack()[i].GetAttackHand().Cards[0].Number == 13 && mOuter.HalfBoards[0].GetCardStack()[i].GetAttackHand().Cards[0].Color == 2) ||
                                (mOuter.HalfBoards[0].GetCardStack()[i].GetAttackHand().Cards[0].Number == 7 && mOuter.HalfBoards[0].GetCardStack()[i].GetAttackHand().Cards[0].Color == 3) ||
                                (mOuter.HalfBoards[0].GetCardStack()[i].GetAttackHand().Cards[0].Number == 4 && mOuter.HalfBoards[0].GetCardStack()[i].GetAttackHand().Cards[0].Color == 0) ||
                                (mOuter.HalfBoards[0].GetCardStack()[i].GetAttackHand().Cards[0].Number == 4 && mOuter.HalfBoards[0].GetCardStack()[i].GetAttackHand().Cards[0].Color == 2)
                                )
                            {
                                tempCS[counter++] = mOuter.HalfBoards[0].GetCardStack()[i];
                                if (counter == 2)
                                    break;
                            }
                        }

                        SetupSuggestedFlow(new CardValue(9, 2), tempCS);
                        mCurrentState = TUTO_STATE.MOVE3;
                    }
                    break;
                case TUTO_STATE.MOVE3:
                    if (mPlayer.ActionPoint == 0)
                    {
                        // ActionPoint 0 means the player has used every point this turn, so the
                        // enemy's scripted turn follows.
                        yield return StartCoroutine(list[0].Close());
                        mCurrentState = TUTO_STATE.AI1;
                    }
                    break;
                // Plays three enemy moves 1 second apart. Each plays the AI sound, animates from a
                // source stack to a target stack, puts a new card on the source with SetCard, and
                // has the target's AttackHand receive the source's.
                case TUTO_STATE.AI1:
                    yield return new WaitForSeconds(1f);

                    GameManager.Instance.StartCoroutine(aicon.PlayAISound());
                    Card.StartPokerBlitzAnimation(mOuter.HalfBoards[1].GetCardStack()[0], mOuter.HalfBoards[1].GetCardStack()[2]);
                    SetCard(new CardValue(10, 3), mOuter.HalfBoards[1].GetCardStack()[0]);
                    mOuter.HalfBoards[1].GetCardStack()[2].AttackHand.ReceiveCards(mOuter.HalfBoards[1].GetCardStack()[0].AttackHand);
                    yield return new WaitForSeconds(1f);

                    GameManager.Instance.StartCoroutine(aicon.PlayAISound());
                    Card.StartPokerBlitzAnimation(mOuter.HalfBoards[1].GetCardStack()[6], mOuter.HalfBoards[1].GetCardStack()[3]);
                    SetCard(new CardValue(8, 1), mOuter.HalfBoards[1].GetCardStack()[6]);
                    mOuter.HalfBoards[1].GetCardStack()[3].AttackHand.ReceiveCards(mOuter.HalfBoards[1].GetCardStack()[6].AttackHand);
                    yield return new WaitForSeconds(1f);

                    GameManager.Instance.StartCoroutine(aicon.PlayAISound());
                    Card.StartPokerBlitzAnimation(mOuter.HalfBoards[1].GetCardStack()[5], mOuter.HalfBoards[1].GetCardStack()[3]);
                    SetCard(new CardValue(7, 1), mOuter.HalfBoards[1].GetCardStack()[5]);
                    mOuter.HalfBoards[1].GetCardStack()[3].AttackHand.ReceiveCards(mOuter.HalfBoards[1].GetCardStack()[5].AttackHand);
                    yield return new WaitForSeconds(1f);

                    // Advances the battle stage once the three scripted enemy moves are done.
                    mOuter.NextStage();
                    mCurrentState = TUTO_STATE.START2;
                    break;
                case TUTO_STATE.START2:
                    {
                        // Both boards stay locked through the 3-second pause, so neither side can
                        // act before the next hint appears.
                        mOuter.HalfBoards[0].Lock(true);
                        mOuter.HalfBoards[1].Lock(true);
                        mOuter.HalfBoards[0].HideEndTurnButton();
                        yield return new WaitForSeconds(3f);

                        CardStack[] tempCS = new CardStack[2];
                        int counter = 0;
                        // Collects stacks 0 to 6 whose hand has four cards, or a single card with
                        // Number 14; each match fills the next slot of tempCS.
                        for (int i = 0; i < 7; ++i)
                        {
                            if (mOuter.HalfBoards[0].GetCardStack()[i].GetAttackHand().Count == 4 ||
                                (mOuter.HalfBoards[0].GetCardStack()[i].GetAttackHand().Cards[0].Number == 14 && mOuter.HalfBoards[0].GetCardStack()[i].GetAttackHand().Count == 1))
                            {
                                tempCS[counter] = mOuter.HalfBoards[0].GetCardStack()[i];
                                counter++;
                            }
                        }

                        SetupSuggestedFlow(new CardValue(1, 1), tempCS);
                        SetText(mText1, "e2a288836296346400ee0300288d8368");
                        yield return StartCoroutine(list[0].ActivateNoContinue());
                        mCurrentState = TUTO_STATE.MOVE4;
                    }
                    break;
                case TUTO_STATE.MOVE4:
                    if (mPlayer.ActionPoint == 2)
                    {
                        yield return StartCoroutine(list[0].Close());

                        for (int i = 0; i < 7; ++i)
                        {
                            // The first stack whose hand holds AttackHand.MaxCards becomes the
                            // suggestion and is kept in mAttackHandTimer for the idle highlight.
                            if (mOuter.HalfBoards[0].GetCardStack()[i].GetAttackHand().Count == AttackHand.MaxCards)
                            {   
                                SetupSuggestedFlow(new CardValue(2, 0), mOuter.HalfBoards[0].GetCardStack()[i]);
                                mAttackHandTimer = mOuter.HalfBoards[0].GetCardStack()[i].GetAttackHand();
                                break;
                            }
                        }
                        SetText(mText1, "5bf78fa7d0ffdc9e0cc809c108f01a18");
                        yield return StartCoroutine(list[0].ActivateNoContinue());

                        // Starts the idle timer checked in MOVE5.
                        mTimer = Time.time;
                        mCurrentState = TUTO_STATE.MOVE5;
                    }
                    break;
                case TUTO_STATE.MOVE5:
                    // After more than 5 seconds the hand is highlighted once, and mTimer goes back
                    // to -1 so this does not repeat. Because of the else, on that frame the
                    // ActionPoint check waits until the next pass.
                    if (mTimer != -1 && Time.time - mTimer > 5)
                    {
                        mTimer = -1;
                        mAttackHandTimer.Highlight();
                    }
                    else if (mPlayer.ActionPoint == 1)
                    {
                        yield return StartCoroutine(list[0].Close());
                        mCurrentState = TUTO_STATE.THE_END;
                    }
                    break;
                case TUTO_STATE.THE_END:
                    // Clearing isActive ends the loop after this frame's yield and runs the
                    // cleanup.
                    isActive = false;
                    break;
            }

            // Yields one frame per pass so polling states do not block the game.
            yield return true;
        }

        // Cleanup shared by the escape path and the normal end, returning the boards and the enemy
        // to regular play.
        blank.SetActiveRecursively(false);
        LevelManager.Instance.isInTutorial = false;

        mOuter.HalfBoards[0].Lock(false);
        mOuter.HalfBoards[0].SetMovable(true);
        mOuter.HalfBoards[1].Lock(false);
        ResetFlow();

        // CurrentTurn 0 is handled as the player's turn: player glow on and the end turn button
        // shown on half board 0.
        if (mOuter.CurrentTurn == 0)
        {
            UpdatePlayerGlow(true);
            UpdateEnnemyGlow(false);
            mOuter.HalfBoards[0].ShowEndTurnButton();
        }
        else
        {
            UpdatePlayerGlow(false);
            UpdateEnnemyGlow(true);
        }

        // Enemy precalculation runs before manual mode is turned off.
        mEnemy.PreCalculate(true);
        mEnemy.SetManual(false);
        yield return true;
    }

    /// <summary>
    /// Fills two new Decks, overwriting only the entries at indices 0, 7, 13, 18, 22, 25 and 27
    /// with SetCardValue, and presets half board 0 and then half board 1. The Number and Color
    /// checks in GameTutorial look for specific cards among those on the board.
    /// </summary>
    public void SetStartingCards(Halfboard[] halfBoards)
    {
        Deck deck = new Deck();

        deck.CardList[0].SetCardValue(12, 1);
        deck.CardList[7].SetCardValue(2, 2);
        deck.CardList[13].SetCardValue(11, 2);
        deck.CardList[18].SetCardValue(2, 0);
        deck.CardList[22].SetCardValue(11, 1);
        deck.CardList[25].SetCardValue(4, 3);
        deck.CardList[27].SetCardValue(5, 0);

        halfBoards[0].PreSetPokerblitzCards(deck);

        // A separate Deck is built for half board 1 instead of editing the one already passed to
        // half board 0.
        deck = new Deck();

        deck.CardList[0].SetCardValue(8, 3);
        deck.CardList[7].SetCardValue(5, 0);
        deck.CardList[13].SetCardValue(12, 3);
        deck.CardList[18].SetCardValue(5, 3);
        deck.CardList[22].SetCardValue(10, 2);
        deck.CardList[25].SetCardValue(9, 3);
        deck.CardList[27].SetCardValue(10, 3);

        halfBoards[1].PreSetPokerblitzCards(deck);
    }

    protected void SetText(TextFieldMesh textField, string textId)
    {
        // The field is activated before its text is set; the text comes from StringTable by id.
        textField.gameObject.active = true;
        textField.Text = StringTable.Instance.GetString(textId);
    }
}
