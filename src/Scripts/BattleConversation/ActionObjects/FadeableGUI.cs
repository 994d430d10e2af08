/*
 * Activating this starts the shared FadeGUIColor coroutine on the game manager for its sprite,
 * target color and speed, passing the waiting queue along.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class FadeableGUI : BattleConversationActionObject
{
	public SpriteBase sprite;	
	public Color fadeColor;	
	public float fadeSpeed;	 
	
	public override void Activate (Queue<bool> waitingQueue)
	{
		GameManager.Instance.StartCoroutine (BattleConversationActionObject.FadeGUIColor(sprite, fadeColor, fadeSpeed, waitingQueue));
	}
}
