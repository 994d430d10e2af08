/*
 * Avatar editor state for the main machine with empty enter, execute, exit and render steps; its
 * only behaviour is quitting the application when Escape is pressed during input checks, and
 * endState sets the flag isFinished returns.
 */
using UnityEngine;

public class LevelManager_State_AvatarEditor : IState<LevelManager>
{
    public bool m_isFinished;
    public LevelManager_State_AvatarEditor()
    {
    }

    public void enter(IStateMachine<LevelManager> stateMachine, LevelManager objectInstance, object message)
    {
    }

    public void execute(IStateMachine<LevelManager> stateMachine, LevelManager objectInstance)
    {
    }

    public void exit(IStateMachine<LevelManager> stateMachine, LevelManager objectInstance)
    {
    }


    public void checkInput(IStateMachine<LevelManager> statemachine, LevelManager ObjectInstance)
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }

    }
    public void render2D(IStateMachine<LevelManager> statemachine, LevelManager ObjectInstance)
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
