/*
 * Takes a MiniHalfBoard snapshot of the AI and player Halfboards when constructed and returns them
 * through getters.
 */
using UnityEngine;

public class MiniBoard
{
    MiniHalfBoard m_AIHalfBoard;
    MiniHalfBoard m_playerHalfBoard;

    public MiniBoard(Halfboard aiHalfBoard, Halfboard playerHalfBoard)
    {
        m_AIHalfBoard = new MiniHalfBoard(aiHalfBoard);
        m_playerHalfBoard = new MiniHalfBoard(playerHalfBoard);
    }

    /// <summary>
    /// MiniHalfBoard is a struct, so the caller gets a copy, but that copy shares the same stack
    /// list.
    /// </summary>
    public MiniHalfBoard GetAIHalfBoard()
    {
        return m_AIHalfBoard;
    }
    public MiniHalfBoard GetPlayerHalfBoard()
    {
        return m_playerHalfBoard;
    }
}
