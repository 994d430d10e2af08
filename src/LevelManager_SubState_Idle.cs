/// <summary>
/// An empty substate: enter, execute, render2D, checkInput and exit do nothing. isFinished only
/// reports the flag that endState sets, so while this substate is held it adds no per-frame work.
/// </summary>
public class LevelManager_SubState_Idle : IState<LevelManager>
{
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

    private bool m_isFinished;
}
