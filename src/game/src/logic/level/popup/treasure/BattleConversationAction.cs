using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public enum BattleConversationActionType
{
    OpenPopUp,
    ClosePopUp,
    MoveBattleConversation,
    RotateBattleConversation,
    ScaleBattleConversation,
    MovePlayer1,
    MovePlayer2,
    WaitForSeconds,
    ShowDialog,
    HideDialog,
    StartCombination,
    StartGodsBlessings,
    TooglePlayer1Portait,
    TooglePlayer2Portrait,
    ChangeAnimationBGPlayer1,
    ChangeAnimationBGPlayer2,
    StartAnimationPlayer1,
    StartAnimationPlayer2,
    HideHelpConversation,
    ShowHelpConversation,
    ShowTutoClickCombination,
    HideTutoClickCombination,
    StopBegin,
    StartBegin,
    TurnOffInteraction,
    TurnOnInteraction,
    ShowRefuseButton,
    PlayCutSceneP1,
    PlayCutSceneP2,
    ShowTutoClickGodsBlessings,
    HideTutoClickGodsBlessings,
    StopTweenBackground,
    TooglePlayer3Portrait,
    TooglePlayer4Portrait,
}

[System.Serializable]
public class BattleConversationAction : MonoBehaviour
{
    public BattleConversationActionList parent;
    public BattleConversationActionType type;
    public BattleConversationActionObject obj;

    public void Activate(Queue<bool> waitingQueue)
    {
        this.obj.Activate(waitingQueue);
    }
}
