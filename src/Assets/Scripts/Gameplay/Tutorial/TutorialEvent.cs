/*
 * Runs one tutorial pop-up step as a coroutine. Activate points the pop-up's accept at Next and
 * its cancel at OnCancel, fades the step in, and then polls each frame until Return, Space or Next
 * ends it, or until escape is confirmed, before fading it out. Cancel and the Escape key go
 * through Confirm, which shows the optional confirmation pop-up. Accepting that pop-up sets
 * escClicked, which ends any wait loop and starts Close when the pop-up does not close on click.
 * ActivateButNotClose and ActivateNoContinue leave the step visible, and Close must be run later
 * to hide it.
 */
using UnityEngine;
using System.Collections;

public class TutorialEvent : MonoBehaviour
{
	public GameObject blank;
	public YesNoPopup popUp;
	public YesNoPopup confirmationPopup;

	/// <summary>
	/// Set only by OnConfirmEscape; once true, the wait loops exit.
	/// </summary>
	public bool escClicked = false;

	/// <summary>
	/// Set by Next when the pop-up is accepted; ActivateNoContinue sets it to true in advance, so
	/// its loop ends on the first polled frame.
	/// </summary>
	protected bool next = false;
	
	void Awake()
	{
	}
	
	/// <summary>
	/// The Escape key counts only when no confirmation is showing, the pop-up is missing or active,
	/// and the left mouse button is not held.
	/// </summary>
	void Update()
	{
		if(confirmationPopup == null || !confirmationPopup.gameObject.active)
		{
			if(popUp == null || popUp.gameObject.active)
			{
				if(!Input.GetMouseButton(0) && Input.GetKeyUp(KeyCode.Escape))
					Confirm();
			}
		}
	}
	
	public virtual IEnumerator Activate()
	{
		if(confirmationPopup != null)
		{
			// The text field is enabled just long enough to set its text, then hidden again.
			confirmationPopup.textfield.gameObject.SetActiveRecursively(true);
			confirmationPopup.textfield.SetText(StringTable.Instance.GetString("bdee918a12a2967bf185a86c83d62036"));
			confirmationPopup.textfield.gameObject.SetActiveRecursively(false);
			
			popUp.closeOnClick = false;
			
			confirmationPopup.acceptDelegate = OnConfirmEscape;
			confirmationPopup.SetOnClosed(OnCloseConfirm);
			confirmationPopup.gameObject.SetActiveRecursively(false);
		}
		
		popUp.cancelDelegate = OnCancel;
		popUp.acceptDelegate = Next;
		
		popUp.isDying = false;
		
		next = false;
		escClicked = false;
		
		yield return null;
		
		gameObject.SetActiveRecursively(true);

		// The pop-up's material alpha is zeroed, so the fade that follows starts from invisible.
		Color color = popUp.GetComponent<Renderer>().material.color;
		color.a = 0;
		popUp.GetComponent<Renderer>().material.color = color;

		iTween.fadeTo(gameObject, 0.5f, null, 1f);
		yield return new WaitForSeconds(0.5f);
		// The loop ends when the pop-up is destroyed or escape is confirmed, or, while no
		// confirmation is showing, on Return, Space or Next.
		while(popUp != null && !escClicked)
		{
			yield return null;
			
			if((confirmationPopup == null || !confirmationPopup.gameObject.active) && (Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.Space) || next))
				break;
		}

		// The fade-out and deactivation run whichever way the loop ended.
		iTween.fadeTo(gameObject, 0.5f, null, null);
        yield return new WaitForSeconds(0.5f);

        gameObject.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Waits for the player to continue, then leaves the step on screen.
	/// </summary>
	public IEnumerator ActivateButNotClose()
	{
		return ActivateInterne(true);
	}
	
	/// <summary>
	/// Hides the blank and the yes button; because next starts true, this returns right after the
	/// half-second delay.
	/// </summary>
	public IEnumerator ActivateNoContinue()
	{
		return ActivateInterne(false);
	}
	
	IEnumerator ActivateInterne(bool continueButton)
	{
		
		if(confirmationPopup != null)
		{
			confirmationPopup.textfield.gameObject.SetActiveRecursively(true);
			confirmationPopup.textfield.SetText(StringTable.Instance.GetString("bdee918a12a2967bf185a86c83d62036"));
			confirmationPopup.textfield.gameObject.SetActiveRecursively(false);
			
			popUp.closeOnClick = false;

			confirmationPopup.acceptDelegate = OnConfirmEscape;
			confirmationPopup.SetOnClosed(OnCloseConfirm);
			confirmationPopup.gameObject.SetActiveRecursively(false);
		}

		popUp.cancelDelegate = OnCancel;
		popUp.acceptDelegate = Next;

		popUp.isDying = false;
		popUp.closeOnClick = false;
		
		next = !continueButton;
		escClicked = false;
		
		iTween.fadeTo(gameObject, 0.5f, null, 1f);
		
		yield return null;
		
		gameObject.SetActiveRecursively(true);
		
		if(!continueButton)
		{
			blank.gameObject.SetActiveRecursively(false);			
			
			popUp.yesButton.gameObject.SetActiveRecursively(false);
		}

		yield return new WaitForSeconds(0.5f);

		while(popUp != null && !escClicked)
		{
			yield return null;
			
			if((confirmationPopup == null || !confirmationPopup.gameObject.active) && (Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.Space) || next))
			{
				// The step stays visible after the loop with its yes button hidden; Close restores
				// the button.
				popUp.yesButton.gameObject.SetActiveRecursively(false);
				break;
			}
		}
	}
	
	/// <summary>
	/// Restores closeOnClick and the yes button, which ActivateInterne changed, then raises the
	/// pop-up's closed event.
	/// </summary>
	public IEnumerator Close()
	{
		iTween.fadeTo(gameObject, 0.5f, null, null);
		yield return new WaitForSeconds(0.5f);
		
		popUp.closeOnClick = true;
		if(popUp.yesButton != null)
			popUp.yesButton.gameObject.SetActiveRecursively(true);
		popUp.OnClosed(System.EventArgs.Empty);
		gameObject.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Does nothing while the confirmation is already showing, so repeated cancels do not reopen
	/// it.
	/// </summary>
	protected void OnCancel()
	{
		if(confirmationPopup == null || !confirmationPopup.gameObject.active)
		{
			Confirm();
		}
	}
	
	public void Next()
	{
		next = true;
	}
	
	public void Escape()
	{
		OnCancel();
	}
	
	public void PopUpCheckInput()
	{
		if(popUp.gameObject.active)
			popUp.PopUpCheckInput();	
	}
	
	/// <summary>
	/// Without a confirmation pop-up, escape takes effect at once.
	/// </summary>
	protected void Confirm()
	{
		if(confirmationPopup != null)
		{
			confirmationPopup.isDying = false;
			confirmationPopup.Visible = true;
			
			confirmationPopup.gameObject.SetActiveRecursively(true);

			// Moves the confirmation to the x and y of the first YesNoPopup found under this
			// object, keeping its own z.
			confirmationPopup.gameObject.transform.localPosition = new Vector3(GetComponentInChildren<YesNoPopup>().gameObject.transform.localPosition.x,
			                                                                   GetComponentInChildren<YesNoPopup>().gameObject.transform.localPosition.y,
			                                                                   confirmationPopup.gameObject.transform.localPosition.z);
		}
		else
			OnConfirmEscape();
	}
	
	void OnConfirmEscape()
	{
		escClicked = true;
		
		if(popUp != null && !popUp.closeOnClick)
			StartCoroutine(Close());
	}

	/// <summary>
	/// Closing the confirmation only hides it; escClicked stays unchanged, so the step goes on.
	/// </summary>
	void OnCloseConfirm(object sender, System.EventArgs e)
	{
		confirmationPopup.gameObject.SetActiveRecursively(false);
	}
}
