using UnityEngine;
using System;

/// <summary>
/// Base class Condition, Only for Condition component.
/// </summary>
public abstract class Condition<ConditionOwner> : ICondition 
{
    /// <summary>
    /// The owner of the condition
    /// </summary>
    protected ConditionOwner mOwner;
    /// <summary>
    /// type check of this condition is activated or not.
    /// </summary>
    protected bool mActivated;
    /// <summary>
    /// Gets a value indicating whether this <see cref="Condition"/> is activated.
    /// </summary>
    /// <value><c>true</c> if activated; otherwise, <c>false</c>.</value>
    public bool Activated
    {
        get { return mActivated; }
    }

    /// <summary>
    /// check whether this condition is activated.
    /// </summary>
    /// <returns><c>true</c>, if activated was ised, <c>false</c> otherwise.</returns>
    public bool isActivated()
    {
        return mActivated;
    }

    /// <summary>
    /// Constructor of this instance.
    /// </summary>
    /// <param name="owner">Owner.</param>
    public Condition(ConditionOwner owner)
    {
        mOwner = owner;
    }

    /// <summary>
    /// Activate this instance.
    /// </summary>
    public virtual void Activate()
    {
        mActivated = true;
    }
    /// <summary>
    /// Desactivate this instance.
    /// </summary>
    public virtual void Desactivate()
    {
        mActivated = false;
    }
    /// <summary>
    /// Determines whether this instance is complete.
    /// </summary>
    /// <returns><c>true</c> if this instance is complete; otherwise, <c>false</c>.</returns>
    public virtual bool isComplete()
    {
        // By default a condition is never complete; subclasses override this.
        return false;
    }
    /// <summary>
    /// Gets the owner.
    /// </summary>
    /// <returns>The owner.</returns>
    public ConditionOwner GetOwner()
    {
        return mOwner;
    }

    #region "Static method"

    public static bool isQuest(string questID, QuestStatusType status)
    {
        // IDs are separated by '|', and every listed quest must be in the player's log with the
        // given status. For "q1|q2", both must match.
        string[] SubQuests = questID.Split('|');

        foreach (string quest in SubQuests)
        {
            if (LevelManager.Instance.Player.QuestLogs.HasQuest(quest))
            {
                if (QuestManager.Instance.Get(quest).QuestStatus != status)
                    return false;
            }
            else
                return false;
        }

        return true;
    }

    /// <summary>
    /// True only when none of the '|'-separated quests is in the player's log.
    /// </summary>
    public static bool isQuestNotInLog(string questID)
    {
        string[] SubQuests = questID.Split('|');

        foreach (string quest in SubQuests)
        {
            if (LevelManager.Instance.Player.QuestLogs.HasQuest(quest))
                return false;
        }

        return true;
    }

    /// <summary>
    /// Every '|'-separated conversation must be in the player's conversation log.
    /// </summary>
    public static bool isConversation(string ConversationID)
    {
        string[] SubConversation = ConversationID.Split('|');

        foreach (string conversation in SubConversation)
        {
            if (!LevelManager.Instance.Player.ConversationLogs.HasConversation(conversation))
                return false;
        }

        return true;
    }

    public static bool isXTimes(int maxNb, string id)
    {
        int Occurence = LevelManager.Instance.Player.Counter.Get(id);
        
        // True while the counter is below maxNb, so a maxNb of 3 passes for counts 0, 1 and 2.
        if (Occurence < maxNb)
            return true;
        else
            return false;
    }

    public static bool hasWin(string battleId)
    {
        string[] battleIds = battleId.Split('|');

        foreach (string id in battleIds)
        {
            BattleLog win = LevelManager.Instance.Player.BattleLogs.Get(id) ;
            // A battle with no log entry counts as not won.
            if (win == null)
                return false;
            if (!win.HasWin)
                return false;
        }

        return true;
    }
    #endregion
}
