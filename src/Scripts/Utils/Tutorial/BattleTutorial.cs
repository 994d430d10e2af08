using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// The tutorial of the first battle: its TutorialEvents, in order, over a preset board
public class BattleTutorial : Tutorial
{
    public override Coroutine StartTutorial(LevelManager_State_Battle outer)
    {
        base.StartTutorial(outer);
        return StartTutorial();
    }

    public void SetStartingCards(Halfboard[] mHalfBoards)
    {
        throw new System.NotImplementedException();
    }
}
