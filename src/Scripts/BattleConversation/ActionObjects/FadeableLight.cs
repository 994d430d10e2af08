/*
 * Activating this starts the shared FadeLightIntensity coroutine on the game manager with its
 * light, target intensity and speed, passing the waiting queue along.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class FadeableLight : BattleConversationActionObject
{
	public Light light;
	public float fadeValue;	
	public float fadeSpeed;	 
	
	public override void Activate (Queue<bool> waitingQueue)
	{
		GameManager.Instance.StartCoroutine (BattleConversationActionObject.FadeLightIntensity(light, fadeValue, fadeSpeed, waitingQueue));
	}
}
