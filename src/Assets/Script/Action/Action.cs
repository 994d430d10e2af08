using System;
using System.Collections.Generic;

/// <summary>
/// Base class Action, Only for Action component.
/// </summary>
public abstract class Action
{
    /// <summary>
    /// Type Enum hold set type of action
    /// </summary>
    protected System.Enum mEnumType;
    /// <summary>
    /// action effect parameter
    /// </summary>
    protected List<string> mParams;

    /// <summary>
    /// Type.
    /// </summary>
    public System.Enum Type
    {
        get { return mEnumType; }
    }
    /// <summary>
    /// Parameter.
    /// </summary>
    public List<string> Params
    {
        get { return mParams; }
    }

    /// <summary>
    /// check if this action has it's conditions meet.
    /// </summary>
    /// <returns><c>true</c>, if condition complete was hased, <c>false</c> otherwise.</returns>
    /// <param name="conditions">List of conditions.</param>
    public static bool HasConditionComplete<ConditionType>(List<ConditionType> conditions) where ConditionType : ICondition
    {
        // A null or empty list counts as met. Otherwise the conditions are OR-ed: one complete
        // condition is enough.
        if (conditions != null)
        {
            if (conditions.Count > 0)
            {
                for (int i = 0; i < conditions.Count; i++)
                {
                    if (conditions[i].isComplete())
                    {
                        return true;
                    }
                }

                // The list is non-empty and none of its conditions is complete.
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Determines if this Action has action type with the specified type and action.
    /// </summary>
    /// <returns><c>true</c> if this Action has action type with the specified type and action; otherwise, <c>false</c>.</returns>
    /// <param name="type">Type.</param>
    /// <param name="action">Action.</param>
    public static bool HasActionType<ActionType>(System.Enum type, ActionType action, string[] Args) where ActionType : Action
    {
        //check if valid type
        if (Equals(action.Type, type))
        {
            if (Args != null)
            {
                // Args are matched by position against Params, and Args must not be longer than
                // Params. Each Params[i] only has to contain Args[i], so "12" matches "ab12".
                for (int i = 0; i < Args.Length; i++)
                {
                    if (!action.Params[i].Contains(Args[i]))
                    {
                        return false;
                    }
                }
                // An empty Args array matches any action of the given type.
                return true;

            }
            else
                return true;
        }

        return false;
    }
    /// <summary>
    /// Determines if this instance has action type the specified type conditions actions and demands.
    /// </summary>
    /// <returns><c>true</c> if this instance has action type the specified type conditions actions demands; otherwise, <c>false</c>.</returns>
    /// <param name="type">Type.</param>
    /// <param name="conditions">Conditions.</param>
    /// <param name="actions">Actions.</param>
    public static bool HasActionType<ConditionType, ActionType>(System.Enum type, List<ConditionType> conditions, List<ActionType> actions, string[] Args) where ConditionType : ICondition where ActionType : Action
    {
        //check if this action is set to not it's conditions
        if (HasConditionComplete(conditions))
        {
            // Actions are only scanned when the conditions are met, and the scan stops at the
            // first match.
            for (int i = 0; i < actions.Count; i++)
            {
                if (HasActionType(type, actions[i], Args))
                {
                    return true;
                }
            }
        }

        return false;
    }

    public static bool HasActionType<ConditionType, ActionType>(System.Enum type, List<ConditionType> conditions, List<ActionType> actions, string[] Args, out string id) where ConditionType : ICondition where ActionType : Action
    {
        //check if this action is set to not it's conditions
        if (HasConditionComplete(conditions))
        {
            for (int i = 0; i < actions.Count; i++)
            {
                if (HasActionType(type, actions[i], Args))
                {
                    // The id is the first parameter of the first matching action, so that action
                    // must have at least one parameter.
                    id = actions[i].Params[0];
                    return true;
                }
            }
        }
        // The out value must be set on every path; an empty string means that no action matched.
        id = string.Empty;
        return false;
    }
}
