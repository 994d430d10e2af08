/// <summary>
/// State contract for owner type T: only enter receives a message object, the other hooks take the
/// machine and the owner, and isFinished and endState take no arguments.
/// </summary>
public interface IState<T>
{    
    void enter(IStateMachine<T> statemachine, T ObjectInstance, object message);
    void execute(IStateMachine<T> statemachine, T ObjectInstance);
    void exit(IStateMachine<T> statemachine, T ObjectInstance);
	void render2D(IStateMachine<T> statemachine, T ObjectInstance);
    void checkInput(IStateMachine<T> statemachine, T ObjectInstance);
	bool isFinished();
	void endState();
}
