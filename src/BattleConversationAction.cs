/*
 * Holds one action of a BattleConversationActionList and passes activation, with the list's shared
 * waiting queue, to its action object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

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
