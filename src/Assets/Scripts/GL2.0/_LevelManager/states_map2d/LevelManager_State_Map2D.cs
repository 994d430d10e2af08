using UnityEngine;
using System.Collections;

public class LevelManager_State_Map2D : IState<LevelManager>
{
    private Map mCurrentMap;
    private Vector2 mOffset;

    public void render2D(IStateMachine<LevelManager> statemachine, LevelManager ObjectInstance)
    {
        mCurrentMap.Render();
        LevelManager.Instance.Player.OldIcon.Render2D();
    }

    /// Needs the scene of the 2D map and the icon (MapMovingObject) with its speed, which the fragment does not give.
    public void enter(IStateMachine<LevelManager> stateMachine, LevelManager objectInstance, object message)
    {
        throw new System.NotImplementedException();
    }

    public void execute(IStateMachine<LevelManager> stateMachine, LevelManager objectInstance)
    {
        mCurrentMap.Update(mOffset);
        LevelManager.Instance.Player.OldIcon.Update();
    }

    public void checkInput(IStateMachine<LevelManager> statemachine, LevelManager ObjectInstance)
    {
        Node node = mCurrentMap.CheckClick();
        if (node != null)
        {
            LevelManager.Instance.Player.OldIcon.Destination = node;
        }
    }

    public void exit(IStateMachine<LevelManager> stateMachine, LevelManager objectInstance)
    {
    }

    public bool isFinished()
    {
        return m_isFinished;
    }

    public void endState()
    {
        m_isFinished = true;
    }

    private bool m_isFinished;
}
