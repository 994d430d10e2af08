using System;
using UnityEngine;
/// <summary>
/// Local condition class
/// </summary>
/// <typeparam name="ConditionOwner"></typeparam>
public class LocalCondition<ConditionOwner> : Condition<ConditionOwner> 
{
    /// <summary>
    /// A constructor
    /// </summary>
    /// <param name="owner"></param>
    public LocalCondition(ConditionOwner owner) : base(owner)
    {
    }
    /// <summary>
    /// check if it has met condition
    /// </summary>
    /// <returns></returns>
    public override bool isComplete()
    {
        throw new Exception("Need to be overridden in LocalCondition Specialized Child");
    }
    /// <summary>
    /// add counter for X times action 1x
    /// </summary>
    /// <param name="id"></param>
    public static void RegisterXTimes(string id)
    {
        if (Application.isPlaying)
        {
            Counter.ToCount.Add(id, 0);
        }
    }
}
