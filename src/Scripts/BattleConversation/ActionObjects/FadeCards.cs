/*
 * Hands its begin and end shader names, fade color and speed to the base class's FadeAllCards
 * coroutine, run on the game manager, along with the waiting queue.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class FadeCards : BattleConversationActionObject
{
	public string beginShaderName;
	public string endShaderName;
	
	public Color fadeColor;
	public float fadeSpeed;	 
	
	public override void Activate (Queue<bool> waitingQueue)
	{
		GameManager.Instance.StartCoroutine (BattleConversationActionObject.FadeAllCards(beginShaderName, endShaderName, fadeColor, fadeSpeed, waitingQueue));
	}
}
