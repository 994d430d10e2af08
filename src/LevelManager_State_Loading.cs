/*
 * Loading state for the main machine whose enter, execute, exit, input and render steps are empty;
 * it only tracks a finished flag that endState sets and isFinished returns, kept protected so
 * subclasses can reach it.
 */
using UnityEngine;

public class LevelManager_State_Loading : IState<LevelManager>
{
    protected bool m_isFinished;

    public LevelManager_State_Loading()
    {
    }

    public void enter(IStateMachine<LevelManager> stateMachine, LevelManager objectInstance, object message)
    {
    }

    public void execute(IStateMachine<LevelManager> stateMachine, LevelManager objectInstance)
    {
    }

    public void render2D(IStateMachine<LevelManager> statemachine, LevelManager ObjectInstance)
    {

    }

    public void checkInput(IStateMachine<LevelManager> statemachine, LevelManager ObjectInstance)
    {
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
}
