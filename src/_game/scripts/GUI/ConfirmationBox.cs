/*
 * A modal confirm box that starts hidden; SetModeAndShow shows it, sets the prompt and rebinds Ok,
 * with mode 0 meaning a new game and any other value meaning a profile delete. Each button hides
 * the box first, and Ok then calls into the menu state held by LevelManager.
 */
using System.Xml.Serialization;

using UnityEngine;

public class ConfirmationBox : MonoBehaviour {
	public GUIButton okButton;		 // "Ok" button
	public GUIButton cancelButton;	 // "Cancel" button
	public TextFieldMesh text;			// Confirmation text
	
	void Awake() {
		// Hide gameobject
		gameObject.SetActiveRecursively(false);
	}
	
	// Show window
	public void SetModeAndShow(int mode) {
		// Enable gameobject
		gameObject.SetActiveRecursively(true);
		
		// Choices based on mode
		if (mode == 0) {
			// New game
			okButton.SetButtonClickedDelegate(OkNewGameDelegate);
			
			text.Text = StringTable.Instance.GetString("c628fe15e33ddbafa42caa65cad695bd");
		} else {
			// Delete profile
			okButton.SetButtonClickedDelegate(OkDeleteDelegate);
			
			text.Text = StringTable.Instance.GetString("0670af5da6fc1a33042ed40d640d3785");
		}
		// Cancel is rebound on every show as well, so it acts the same in both modes.
		cancelButton.SetButtonClickedDelegate(CancelDelegate);

	}

#region Delegates

	/// <summary>
	/// Delegates
	/// </summary>
	
	private void OkNewGameDelegate() {
		gameObject.SetActiveRecursively(false);
		LevelManager_State_Menu lms = LevelManager.Instance.CurrentState as LevelManager_State_Menu;
		lms.StartNewGame();
	}
	
	private void OkDeleteDelegate() {
		gameObject.SetActiveRecursively(false);
		LevelManager_State_Menu lms = LevelManager.Instance.CurrentState as LevelManager_State_Menu;
		lms.ConfirmDelete();
	}
	
	private void CancelDelegate() {
		gameObject.SetActiveRecursively(false);
	}
}
#endregion
