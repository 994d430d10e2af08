/*
 * Activating this starts the shared PopWindow coroutine on the game manager with its text and the
 * waiting queue.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class PopWindow : BattleConversationActionObject
{
	public string text;

	public override void Activate (Queue<bool> waitingQueue)
	{
		GameManager.Instance.StartCoroutine(BattleConversationActionObject.PopWindow(text, waitingQueue));
	}
}
