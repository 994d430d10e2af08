using UnityEngine;

public class MiniBoard
{
    MiniHalfBoard m_AIHalfBoard;
    MiniHalfBoard m_playerHalfBoard;

    public MiniHalfBoard GetAIHalfBoard()
    {
        return m_AIHalfBoard;
    }
    public MiniHalfBoard GetPlayerHalfBoard()
    {
        return m_playerHalfBoard;
    }
}
