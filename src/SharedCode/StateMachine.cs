/*
 * Holds one current state of owner T, created by reflection from a Type at each change. Update,
 * input and 2D rendering calls are forwarded to it. changeState exits the old state and raises
 * StateExit, then creates and enters the new one. StateEnter is raised only if enter did not
 * switch again. A null type leaves no state, and the forwarding calls then do nothing.
 */
using System;
using UnityEngine;

public class StateMachine<T> : IStateMachine<T>
{
    public StateMachine(T owner, System.Type initialState)
    {
        mOwner = owner;
        // The initial state is created without enter being called and without any events.
        mCurrentState = CreateState(initialState);
    }

    public event EventHandler<TEventArgs<System.Type>> StateExit;
    public event EventHandler<TEventArgs<System.Type>> StateEnter;

    public void changeState(System.Type stateID)
    {
        changeState(stateID, null);
    }

    public void changeState(System.Type stateID, object message)
    {
        if (mCurrentState != null)
        {
            IState<T> oldState = mCurrentState;
            oldState.exit(this, mOwner);
            if (StateExit != null) StateExit(this, new TEventArgs<System.Type>(oldState.GetType()));
        }

        // A fresh instance is made on every change, so a state keeps no data between visits.
        mCurrentState = CreateState(stateID);
        // A null type leaves the machine without a state and raises no enter event.
        if (mCurrentState == null) return;

        IState<T> newState = mCurrentState;
        newState.enter(this, mOwner, message);
        // enter may already have changed the state again
        if (newState == mCurrentState && StateEnter != null) StateEnter(this, new TEventArgs<System.Type>(stateID));
    }

    public IState<T> getCurrentState()
    {
        return mCurrentState;
    }

    public System.Type getCurrentStateType()
    {
        return mCurrentState != null ? mCurrentState.GetType() : null;
    }

    public bool currentStateIs(System.Type stateID)
    {
        // Compares exact types, so a subclass state does not match its base type.
        return getCurrentStateType() == stateID;
    }

    public void update()
    {
        if (mCurrentState != null) mCurrentState.execute(this, mOwner);
    }

    public void CheckInput()
    {
        if (mCurrentState != null) mCurrentState.checkInput(this, mOwner);
    }

    public void Render2D()
    {
        if (mCurrentState != null) mCurrentState.render2D(this, mOwner);
    }

    public float getDeltaTime()
    {
        return Time.deltaTime;
    }

    private static IState<T> CreateState(System.Type stateID)
    {
        // The true argument allows a non-public parameterless constructor; a type without a
        // parameterless constructor throws.
        return stateID != null ? (IState<T>)Activator.CreateInstance(stateID, true) : null;
    }

    private T mOwner;
    private IState<T> mCurrentState;
}
