/// <summary>
/// Resting state of the moving icon. On enter, it clears IsMoving and, if a target was queued
/// during a move, passes it through the Destination setter and then clears the queue. Since
/// IsMoving is already false, an accepted target switches the machine back to Moving from inside
/// enter; a rejected one is lost. The per-frame, exit, render and input hooks do nothing.
/// isFinished reports the flag set by endState.
/// </summary>
public class UnityMovingIcon_State_Idle : IState<UnityMovingIcon>
{
    protected bool m_isFinished;

    public UnityMovingIcon_State_Idle()
    {
        m_isFinished = false;
    }

    #region IState<UnityMovingIcon> Members

    public void enter(IStateMachine<UnityMovingIcon> stateMachine, UnityMovingIcon objectInstance, object message)
    {
        objectInstance.IsMoving = false;
        if (objectInstance.NextDestination != null)
        {
            objectInstance.Destination = objectInstance.NextDestination;
            objectInstance.NextDestination = null;
        }
    }

    public void execute(IStateMachine<UnityMovingIcon> stateMachine, UnityMovingIcon objectInstance)
    {
    }

    public void exit(IStateMachine<UnityMovingIcon> stateMachine, UnityMovingIcon objectInstance)
    {
    }

    public void render2D(IStateMachine<UnityMovingIcon> statemachine, UnityMovingIcon ObjectInstance)
    {
    }

    public void checkInput(IStateMachine<UnityMovingIcon> statemachine, UnityMovingIcon ObjectInstance)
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

    #endregion
}
