using UnityEngine;
using System.Collections;

public class LevelManager_SubState_CutScene : IState<LevelManager>
{
    public void render2D(IStateMachine<LevelManager> statemachine, LevelManager ObjectInstance)
    {
    }

    private CutSceneBase mCutScene;

    /// The message is a movie object of GameManager (it plays itself, then goes back to Idle) or a cut scene id.
    public void enter(IStateMachine<LevelManager> stateMachine, LevelManager objectInstance, object message)
    {
        GameObject movie = message as GameObject;
        if (movie == null)
        {
            // cut scenes by id ("39", action params): their objects are not in the fragment
            throw new System.NotImplementedException();
        }
        mCutScene = (Object.Instantiate(movie) as GameObject).GetComponent<CutSceneBase>();
    }

    public void execute(IStateMachine<LevelManager> stateMachine, LevelManager objectInstance)
    {
    }

    public void checkInput(IStateMachine<LevelManager> statemachine, LevelManager ObjectInstance)
    {
        if (mCutScene != null)
        {
            mCutScene.CheckInput();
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
