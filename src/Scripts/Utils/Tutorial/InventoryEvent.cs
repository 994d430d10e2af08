using UnityEngine;
using System.Collections;

public class InventoryEvent : TutorialEvent 
{
	public override IEnumerator Activate()
	{
		popUp.cancelDelegate = OnCancel;
		popUp.acceptDelegate = Next;

	    popUp.isDying = false;
		next = false;
		escClicked = false;
		
		yield return null;
		
		gameObject.SetActiveRecursively(true);
		// We start the popup transparent and fade the gameObject in
		Color myColor = popUp.renderer.material.color;
		myColor.a = 0.0f;
		popUp.renderer.material.color = myColor;
		iTween.fadeTo(gameObject, 0.5f, null, 1f);
		popUp.yesButton.gameObject.SetActiveRecursively(false);
		yield return new WaitForSeconds(0.5f);

		while (popUp != null && !escClicked) 
		{
			yield return null;

			if (!confirmationPopup.gameObject.active)
			{
				if (Input.GetKeyUp(KeyCode.Escape))
					Confirm();
				else if (Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.Space) || next)
					break;
			}
		}

		// The event does not ask for an answer, so it is faded right away.
		iTween.fadeTo(gameObject, 0.5f, null, null);
		yield return new WaitForSeconds(0.5f);
		gameObject.SetActiveRecursively(false);
	}
}
