/*
 * State machine contract keyed by System.Type: change, fetch or test the current state, and
 * update.
 */
using UnityEngine;

public interface IStateMachine<T>
{
    void changeState(System.Type stateID);
    IState<T> getCurrentState();
    bool currentStateIs(System.Type stateID);
    void update();
}
