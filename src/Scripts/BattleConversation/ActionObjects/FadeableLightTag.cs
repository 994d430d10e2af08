/*
 * Light fade whose light is looked up at runtime by tag: in play mode, enabling starts a search on
 * parent, and Activate then behaves exactly as FadeableLight.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class FadeableLightTag : FadeableLight
{
	public string lightTag;

	public void OnEnable()
	{
		if(Application.isPlaying)
			parent.StartCoroutine(WaitForLight());
	}

	public override void Activate (Queue<bool> waitingQueue)
	{
		base.Activate (waitingQueue);
	}

	IEnumerator WaitForLight()
	{
		// The outer loop repeats if the tagged object turns up without a light component, so the
		// search polls once per fixed update until a light is found.
		while(light == null)
		{
			GameObject theLight = null;
			while(theLight == null)
			{
				theLight = GameObject.FindGameObjectWithTag(lightTag);
				yield return new WaitForFixedUpdate();
			}
			light = theLight.light;
		}
		if(fadeToDefaultValue)
			fadeValue = light.intensity;
	}
}
