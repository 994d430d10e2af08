/*
 * Timed pause action: its coroutine calls OnBeginFade on the waiting queue, waits the given
 * seconds, then calls OnFinishFade on that same queue.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class WaitAction : BattleConversationActionObject
{
	public float time;

	public override void Activate (Queue<bool> waitingQueue)
	{
		GameManager.Instance.StartCoroutine(Wait(waitingQueue));
	}
	
	private IEnumerator Wait(Queue<bool> waitingQueue)
	{
		OnBeginFade (waitingQueue);		
		yield return new WaitForSeconds(time);
		OnFinishFade (waitingQueue);
	}
}
