/*
 * Runs LevelManager's nexus state. enter reads the current nexus from NexusManager and loads the
 * scene named by its location through a new DefaultTransition, which is white for one load when
 * NextNexusLoadIsWhite is set. While the state runs, input goes to UnityNexus when an instance
 * exists, and Quit sends LevelManager back to the 2D or 3D map state.
 */
using UnityEngine;
using System.Collections;

public class LevelManager_State_Nexus : IState<LevelManager>
{
    public void render2D(IStateMachine<LevelManager> statemachine, LevelManager ObjectInstance)
    {
    }

    public void enter(IStateMachine<LevelManager> stateMachine, LevelManager objectInstance, object message)
    {
        // NexusManager.GoToScene sets Current before it changes to this state.
        Nexus nexus = Manager<NexusData, NexusManager>.Instance.Current;

        Transition trans = (Object.Instantiate(Resources.Load("DefaultTransition")) as GameObject).GetComponent<DefaultTransition>();
        // The flag is cleared as it is used, so only the next nexus load gets a white transition.
        if (LevelManager.Instance.NextNexusLoadIsWhite)
        {
            LevelManager.Instance.NextNexusLoadIsWhite = false;
            trans.renderer.material.color = Color.white;
        }
        // each nexus location has its scene
        TransitionManager.Instance.LoadLevel(trans, nexus.Data.Location);
    }

    public void execute(IStateMachine<LevelManager> stateMachine, LevelManager objectInstance)
    {
    }

    public void checkInput(IStateMachine<LevelManager> statemachine, LevelManager ObjectInstance)
    {
        if (UnityNexus.Instance != null)
        {
            UnityNexus.Instance.CheckInput();
        }
    }

    public void exit(IStateMachine<LevelManager> stateMachine, LevelManager objectInstance)
    {
    }

    public void Quit()
    {
        LevelManager.Instance.ChangeState(GameManager.Instance.isMap2D ? typeof(LevelManager_State_Map2D) : typeof(LevelManager_State_Map));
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
