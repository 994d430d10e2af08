using UnityEngine;
using System.Collections;

public class LevelManager_SubState_CutScene : IState<LevelManager>
{
    public void render2D(IStateMachine<LevelManager> statemachine, LevelManager ObjectInstance)
    {
    }

    private CutSceneBase mCutScene;

    /// The message is a movie object of GameManager or the resource name of a cut scene (it plays itself, then goes back to Idle).
    public void enter(IStateMachine<LevelManager> stateMachine, LevelManager objectInstance, object message)
    {
        // A GameObject message is used as it is; any other message is read as a resource path.
        GameObject movie = message as GameObject ?? Resources.Load(message as string) as GameObject;
        mCutScene = (Object.Instantiate(movie) as GameObject).GetComponent<CutSceneBase>();
    }

    public void execute(IStateMachine<LevelManager> stateMachine, LevelManager objectInstance)
    {
    }

    public void checkInput(IStateMachine<LevelManager> statemachine, LevelManager ObjectInstance)
    {
        // GetComponent gives null when the instance has no CutSceneBase; input is then not
        // forwarded.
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
