/*
 * Holds a struct snapshot of seven MiniStack entries, copied from a Halfboard or another
 * MiniHalfBoard. The Set overloads overwrite the existing stacks in place by index.
 */
using UnityEngine;
using System.Collections.Generic;

public struct MiniHalfBoard
{
    List<MiniStack> stacks;


    public MiniHalfBoard(Halfboard board)
    {
        stacks = new List<MiniStack>(7);
        // Reads exactly seven stacks, so a source with fewer throws an out-of-range error.
        for (int i = 0; i < 7; i++)
            stacks.Add(new MiniStack(board.GetCardStack()[i]));
    }

    public MiniHalfBoard(MiniHalfBoard board)
    {
        stacks = new List<MiniStack>(7);
        for (int i = 0; i < 7; i++)
        {
            stacks.Add(new MiniStack(board.stacks[i]));
        }
    }

    public void SetMiniHalfBoard(Halfboard board)
    {
        // The loop runs over the source's length, so the source may have at most seven stacks.
        for (int i = 0; i < board.GetCardStack().Length; i++)
        {
            stacks[i].SetMiniAttackHand(board.GetCardStack()[i]);
        }
    }
    public void SetMiniHalfBoard(MiniHalfBoard board)
    {
        for (int i = 0; i < board.stacks.Count; i++)
        {
            stacks[i].SetMiniAttackHand(board.stacks[i]);
        }
    }

    public MiniStack GetStack(int index)
    {
        return stacks[index];
    }

    public int GetLength()
    {
        return stacks.Count;
    }
}
