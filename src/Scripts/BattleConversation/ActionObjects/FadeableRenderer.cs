/*
 * Activating this starts the shared FadeRendererColor coroutine on the game manager for one
 * renderer, target color and speed, passing the waiting queue along.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class FadeableRenderer : BattleConversationActionObject
{
	public Renderer render;	
	public Color fadeColor;	
	public float fadeSpeed;	 
	
	public override void Activate (Queue<bool> waitingQueue)
	{
		GameManager.Instance.StartCoroutine (BattleConversationActionObject.FadeRendererColor(render, fadeColor, fadeSpeed, waitingQueue));
	}
}
