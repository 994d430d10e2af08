/*
 * Shows a centered box with one button per card, labelled with the card's full name, on a
 * GameObject that Create makes. A click raises Selected with that card's scene object and then
 * destroys the selector.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// Lets the player pick one of some power cards (the card to lock)
public class PowercardsSelector : MonoBehaviour
{
	public event EventHandler<TEventArgs<PowerCardObject>> Selected;

	private List<PowerCard> mCards;

	public static PowercardsSelector Create(List<PowerCard> cards)
	{
		PowercardsSelector selector = new GameObject("PowercardsSelector").AddComponent<PowercardsSelector>();
		selector.mCards = cards;
		return selector;
	}

	void OnGUI()
	{
		// The area is 200×200 and centered; at 1280×720 it spans x 540–740 and y 260–460.
		GUILayout.BeginArea(new Rect(Screen.width / 2 - 100, Screen.height / 2 - 100, 200, 200));
		foreach (PowerCard card in mCards)
		{
			if (GUILayout.Button(card.FullName))
			{
				Select(card.SceneReference);
				// Destroy is deferred to the end of the frame, so without this break a second
				// button could also fire in the same pass.
				break;
			}
		}
		GUILayout.EndArea();
	}

	public void Select(PowerCardObject card)
	{
		if (Selected != null)
			Selected(this, new TEventArgs<PowerCardObject>(card));
		// The selector goes away even when nobody listens to Selected.
		Destroy(gameObject);
	}
}
