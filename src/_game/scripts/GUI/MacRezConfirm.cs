/*
 * Resolution-change confirm box shared by the settings and profile windows: mode 0 wires both
 * buttons to the settings window and any other mode to the profile window, each looked up through
 * InterfaceLink. Whichever button is pressed, the box hides itself, then calls that window's
 * MacSetRezAndQuit on Ok or MacSetRezCancel on Cancel.
 */
using System.Xml.Serialization;

using UnityEngine;

public class MacRezConfirm : MonoBehaviour {
	public GUIButton okButton;		 // "Ok" button
	public GUIButton cancelButton;	 // "Cancel" button
	public TextFieldMesh text;			// Confirmation text
	
	void Awake() {
		// The prompt does not depend on mode, so it is set once here before the object is hidden.
		text.Text = StringTable.Instance.GetString("e69bb12530065b325b4063739869d736");
		
		gameObject.SetActiveRecursively(false);
	}
	
	// Show window
	public void SetModeAndShow(int mode) {
		// Enable gameobject
		gameObject.SetActiveRecursively(true);
		
		// Choices based on mode
		if (mode == 0) {
			// Settings window
			okButton.SetButtonClickedDelegate(OkSettingsDelegate);
			// Both buttons are rebound on every show because the same box can serve either window
			// in turn.
			cancelButton.SetButtonClickedDelegate(CancelSettingsDelegate);
		} else {
			// Profile window
			okButton.SetButtonClickedDelegate(OkProfileDelegate);
			cancelButton.SetButtonClickedDelegate(CancelProfileDelegate);
		}

	}

#region Delegates

	/// <summary>
	/// Delegates
	/// </summary>
	
	private void OkSettingsDelegate() {
		gameObject.SetActiveRecursively(false);
		SettingsWindow sw = InterfaceLink.instance.OptionsGUI.GetComponent<SettingsWindow>();
		sw.MacSetRezAndQuit();
	}
	
	private void OkProfileDelegate() {
		gameObject.SetActiveRecursively(false);
		ProfileWindow pw = InterfaceLink.instance.ProfileGUI.GetComponent<ProfileWindow>();
		pw.MacSetRezAndQuit();
	}
	
	private void CancelSettingsDelegate() {
		gameObject.SetActiveRecursively(false);
		SettingsWindow sw = InterfaceLink.instance.OptionsGUI.GetComponent<SettingsWindow>();
		sw.MacSetRezCancel();
	}
	
	private void CancelProfileDelegate() {
		gameObject.SetActiveRecursively(false);
		ProfileWindow pw = InterfaceLink.instance.ProfileGUI.GetComponent<ProfileWindow>();
		pw.MacSetRezCancel();
	}
}
#endregion
