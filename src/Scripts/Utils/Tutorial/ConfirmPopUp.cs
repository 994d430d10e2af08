/*
 * Yes/no popup that runs the base class input check every frame.
 */
using UnityEngine;

public class ConfirmPopUp : YesNoPopup {

	private void Update () 
	{
        base.PopUpCheckInput();
	}
}
