/*
 * Runs a group of conversation actions together: Activate gives every action one fresh shared
 * queue, waits fixed updates until that queue is empty, then sets isFinish, which DoActions polls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class BattleConversationActionList : MonoBehaviour
{
    public BattleConversationAction[] actions;

    Queue<bool> waitingQueue;

    public bool isFinish;

    public IEnumerator Activate()
    {
        waitingQueue = new Queue<bool>();
        isFinish = false;

        foreach (BattleConversationAction a in actions)
        {
            a.Activate(waitingQueue);
        }
        while (waitingQueue.Count > 0)
        {
            yield return new WaitForFixedUpdate();
        }
        isFinish = true;
    }
}
