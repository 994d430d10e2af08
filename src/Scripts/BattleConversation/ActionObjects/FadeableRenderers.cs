/*
 * Activating this starts the shared FadeRenderers coroutine on the game manager for the container
 * object, target color and speed, passing the waiting queue along.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class FadeableRenderers : BattleConversationActionObject
{
	public GameObject container;	
	public Color fadeColor;	
	public float fadeSpeed;	 
	
	public override void Activate (Queue<bool> waitingQueue)
	{
		GameManager.Instance.StartCoroutine (BattleConversationActionObject.FadeRenderers(container, fadeColor, fadeSpeed, waitingQueue));		
	}
}
