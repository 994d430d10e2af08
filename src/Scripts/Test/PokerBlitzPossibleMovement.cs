/*
 * Describes one candidate AI move and lists the moves open on a WorldNode's AI half board. A stack
 * of exactly five cards yields an attack with that stack. A stack holding a single card yields a
 * one-card move onto each other stack of fewer than five cards, provided the pairing forms a
 * combination. In each move the fields its kind does not use stay at -1, and the leaf ranking in
 * AIParcours reads mStackTobeAttacked to tell attacks from card moves.
 */
using System.Collections.Generic;

using UnityEngine;


public class PokerBlitzPossibleMovement
{
    /// <summary>
    /// -1 means the field is not used by this move's kind.
    /// </summary>
    public sbyte mStackNumberSource = -1;
    public sbyte mStackNumberDestination = -1;
    public sbyte mNumeroDeLaCarteAfaireBougerDansLaStack = -1;
    public sbyte mCardsToMove = -1;
    public sbyte mStackTobeAttacked = -1;

    public PokerBlitzPossibleMovement()
    {

    }

    /// <summary>
    /// Builds a new list each call and does not change the board; a node whose stacks all hold two
    /// to four cards, or where no single card forms a combination, yields an empty list.
    /// </summary>
    public List<PokerBlitzPossibleMovement> GetAllPossibleMoove(WorldNode world)
    {
        List<PokerBlitzPossibleMovement> moves = new List<PokerBlitzPossibleMovement>();
        int size = world.mAiMiniHalBoard.GetLength();
        for (int i = 0; i < size; i++)
        {
            if (i < world.mAiMiniHalBoard.GetLength())
            {
                // Only a full stack of five cards can attack; such a stack is never also a source
                // or target of a card move.
                if (world.mAiMiniHalBoard.GetStack(i).GetLength() == 5)
                {
                    PokerBlitzPossibleMovement move = new PokerBlitzPossibleMovement();
                    move.mStackTobeAttacked = (sbyte)i;
                    moves.Add(move);
                }
                else
                {
                    for (int j = 0; j < world.mAiMiniHalBoard.GetLength(); j++)
                    {
                        if (i != j)
                        {
                            // The source must hold exactly one card and the target must have room
                            // below five, so a move never fills a stack past five.
                            if (world.mAiMiniHalBoard.GetStack(i).GetLength() == 1 && world.mAiMiniHalBoard.GetStack(j).GetLength() < 5)
                            {
                                // The move is listed only when AttackHand finds a combination
                                // between the target's cards and the lone source card.
                                if (AttackHand.GetCombination(
                                  world.mAiMiniHalBoard.GetStack(j).GetCards(),
                                  world.mAiMiniHalBoard.GetStack(i).GetCards(), true) != CardCombination.None)
                                {
                                    PokerBlitzPossibleMovement move = new PokerBlitzPossibleMovement();
                                    move.mStackNumberSource = (sbyte)i;
                                    move.mStackNumberDestination = (sbyte)j;
                                    move.mCardsToMove = 1;
                                    moves.Add(move);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                int j = i - world.mAiMiniHalBoard.GetLength();
                if (world.mPlayerMiniHalBoard.GetStack(j).GetLength() == 1)
                {
                    for (int h = 0; h < world.mAiMiniHalBoard.GetLength(); h++)
                    {
                        if (world.mAiMiniHalBoard.GetStack(h).GetLength() < 5)
                        {
                            if (AttackHand.GetCombination(
                                world.mAiMiniHalBoard.GetStack(h).GetCards(),
                                world.mPlayerMiniHalBoard.GetStack(j).GetCards(), true) != CardCombination.None)
                            {
                                PokerBlitzPossibleMovement move = new PokerBlitzPossibleMovement();
                                move.mStackNumberSource = (sbyte)i;
                                move.mStackNumberDestination = (sbyte)h;
                                move.mCardsToMove = 1;
                                moves.Add(move);
                            }
                        }
                    }
                }
            }
        }
        return moves;
    }
}
