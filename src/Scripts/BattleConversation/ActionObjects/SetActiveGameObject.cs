/*
 * Activating this starts the shared SetGameobjectActive coroutine on the game manager with the
 * container, the active flag and the waiting queue.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class SetActiveGameObject : BattleConversationActionObject
{
	public GameObject container;
	public bool value;
	
	public override void Activate (Queue<bool> waitingQueue)
	{
		GameManager.Instance.StartCoroutine (BattleConversationActionObject.SetGameobjectActive(container, value, waitingQueue));		
	}
}
