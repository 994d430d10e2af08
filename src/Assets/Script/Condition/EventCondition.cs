using System;
using UnityEngine;

/// <summary>
/// base class event condition, template abstract class all event condition
/// inherit from this base class depend on it's owner
/// </summary>
/// <typeparam name="ConditionOwner">The owner of this action.</typeparam>
[Serializable]
public abstract class  EventCondition<ConditionOwner> : Condition<ConditionOwner>
{
    /// <summary>
    /// flag if action is complete
    /// </summary>
    protected bool mIsComplete;
    public EventCondition(ConditionOwner owner) : base(owner)
    {
        mIsComplete = false;
    }
    public override bool isComplete()
    {
        return mIsComplete;
    }
    public virtual void ManageEventBroadcast(System.Object sender, EventArgs args)
    {
    }

    public override void Activate()
    {
        SetEventLink();
        mActivated = true;
    }

    public override void Desactivate()
    {
        UnsetEventLink();
        mActivated = false;
    }

    public virtual void SetEventLink()
    {
       throw new Exception("Need to be overridden in EventCondition Specialized Child");
    }

    public virtual void UnsetEventLink()
    {
        throw new Exception("Need to be overridden in EventCondition Specialized Child");
    }

}
