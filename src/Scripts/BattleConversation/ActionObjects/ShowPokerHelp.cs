/*
 * Sets the battle state's helper flag from value and, when showing it, holds this conversation
 * step until any key is pressed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class ShowPokerHelp : BattleConversationActionObject
{
	public bool value;

	public override void Activate (Queue<bool> waitingQueue)
	{
		GameManager.Instance.StartCoroutine(ShowPokerHelper(waitingQueue));
	}

	private IEnumerator ShowPokerHelper(Queue<bool> waitingQueue)
	{
		OnBeginFade(waitingQueue);
		(LevelManager.Instance.CurrentState as LevelManager_State_Battle).ShowHelper = value;
		
		if(value)
		{
			// Waits one frame first, so a key pressed this frame doesn't dismiss the helper at
			// once.
			yield return null;
			while(!Input.anyKeyDown) yield return null;
		}
		OnFinishFade(waitingQueue);		
	}
}
