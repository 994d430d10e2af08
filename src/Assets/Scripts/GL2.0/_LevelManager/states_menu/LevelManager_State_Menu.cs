using System.Collections;
using UnityEngine;

public class LevelManager_State_Menu : IState<LevelManager>
{
    public bool levelLoaded;

    public void enter(IStateMachine<LevelManager> stateMachine, LevelManager objectInstance, object message)
    {
        levelLoaded = false;
        objectInstance.IsSavingAndQuitting = false;
        objectInstance.HasUserMessagePopup = false;

        Transition trans = (Object.Instantiate(Resources.Load("DefaultTransition")) as GameObject).GetComponent<DefaultTransition>();
        TransitionManager.Instance.LoadLevel(trans, "Menu");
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

    public void ShowNamePopup(NamePopup.Mode mode, string name)
    {
        throw new System.NotImplementedException();
    }

    public void StartNewGame()
    {
        throw new System.NotImplementedException();
    }

    public IEnumerator SaveNewGame()
    {
        throw new System.NotImplementedException();
    }

    public IEnumerator SaveAndQuit()
    {
        throw new System.NotImplementedException();
    }

    public void ConfirmDelete()
    {
        throw new System.NotImplementedException();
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
