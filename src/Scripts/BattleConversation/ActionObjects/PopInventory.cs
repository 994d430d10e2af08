/*
 * Activate has an empty body, so this action starts nothing and leaves the waiting queue
 * untouched.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class PopInventory : BattleConversationActionObject
{
	public override void Activate (Queue<bool> waitingQueue)
	{
	}
}
