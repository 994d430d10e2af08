using System;
using UnityEngine;

/// <summary>
/// Action holder. all action holder have this basis function and coresponded
/// subfuction reffered to ActionType Enum type. 
/// </summary>
/// <typeparam name="ActionType">The Sub actiuon type (CutScene,Battle ,Dialog ,etc).</typeparam>
/// <typeparam name="OwnerType">The Sub action type owner type (Room2D ,Dialog2D,etc).</typeparam>
public abstract class ActionHolder<ActionType, OwnerType> : Action  
{
    /// <summary>
    /// Owner.
    /// </summary>
    protected OwnerType mOwner;
    /// <summary>
    /// Type of action enum type. ex dialog action type (next choice , battle, etc)  
    /// </summary>
    private ActionType mType; 

    /// <summary>
    /// A generic Property that return Owner of the action
    /// </summary>
    /// <value>The Room or Conversation owner of this action</value>
    public OwnerType Owner
    {
        get { return mOwner; }
    }

    /// <summary>
    /// Sets the type. Time Line, Nexus
    /// </summary>
    /// <value>The type.</value>
    public new ActionType Type
    {
        get { return mType; }
        set
        {
            mType = value;
            mEnumType = value as System.Enum;
        }
    }
    #region Actions
    #region Common
    public void StartConversation(string id)
    {
        ConversationManager.Instance.GoToScene(id);
    }

    public void StartCutScene(string id)
    {
        LevelManager.Instance.ChangeSubState(typeof(LevelManager_SubState_CutScene), id);
    }
    public void StartQuest(string id, string questGiver)
    {
        Quest q = QuestManager.Instance.Get(id);
        if (q != null)
        {
            if (q.QuestStatus == QuestStatusType.DESACTIVATED)
            {
                q.NPCGiver = questGiver;
                q.ChangeQuestStatus(QuestStatusType.ACTIVATED);
                LevelManager.Instance.Player.cQuestGiver = questGiver;
            }
        }
    }
    
    public void StartTrade(NPC trader)
    {
        LevelManager.Instance.ChangeSubState(typeof(LevelManager_SubState_Inventory), trader);
    }
    #endregion

    #region LevelNexus

    public static void RemovePowerCard(string id, int uses)
    {
        NewPowercardPopup newP = IPopUp.Create<NewPowercardPopup>();
        newP.SetCard(id, false, uses);
        LevelManager.Instance.Player.mInventory.RemoveCard(PowercardManager.Instance.Get(id));
    }

    public static void AddPowerCard(string id, int uses)
    {
        if (PowercardManager.Instance.Get(id).Type == PowerCardType.Ally)
        {
            NewPowercardPopup newP = IPopUp.Create<NewPowercardPopup>();
            newP.SetCard(id, true, uses);

            //also pop up for Ally
            NewAllyPopup newA = IPopUp.Create<NewAllyPopup>();
            newA.SetAvatar(AvatarManager.Instance.Get(PowercardManager.Instance.Get(id).AllyAvatarId));
        }
        else
        {
            NewPowercardPopup newP = IPopUp.Create<NewPowercardPopup>();
            newP.SetCard(id, true, uses);
        }
        LevelManager.Instance.Player.mInventory.AddUsesCard(PowercardManager.Instance.Get(id).Clone(), uses, LevelManager.Instance.CurrentState.GetType() == typeof(LevelManager_State_Battle));
    }
    #endregion

    #endregion
}
