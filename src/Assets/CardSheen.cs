/*
 * Plays a sheen animation; OnSheenEnd deactivates this object and its children.
 */
using UnityEngine;

public class CardSheen : MonoBehaviour {
	
	public void PlaySheen()
	{
		animation.Play("vfx_pokerBlitzSheen");
	}
	
	public void OnSheenEnd()
	{
		gameObject.SetActiveRecursively(false);
	}
}
