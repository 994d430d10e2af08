/*
 * Runs the profile picker window. Awake wires each button to its handler. ShowProfileWindow opens
 * the window and records which profile was current through ResetProfiles(true). Picking a radio
 * button makes that profile current at once, so Cancel and MacSetRezCancel restore the recorded
 * one. Ok applies the chosen profile's options, saves and closes. On the macOS player, a
 * resolution mismatch detours through a confirm dialog that ends in MacSetRezCancel or
 * MacSetRezAndQuit. ConfirmDelete removes the selected profile and rebuilds the list.
 */
using System.Xml.Serialization;

using UnityEngine;

public class ProfileWindow : MonoBehaviour {
	/// <summary>
	/// This caps the radio buttons that are enabled and decides when the New button stops creating
	/// profiles.
	/// </summary>
	const int MAX_PROFILES = 13;
	
	public GUIButton okButton;		 // "Ok" button
	public GUIButton newButton;		 // "New" button
	public GUIButton editButton;		 // "Edit" button
	public GUIButton deleteButton;		 // "Delete" button
	public GUIButton cancelButton;	 // "Cancel" button
	
	public GUIRadioButtonGroup profileGroup; // Radio buttons for profiles
	public TextMesh selProfileText;	  // Text for selected profile
	
	public GUIGraphic box0;			  // Profile box 0
	public GUIGraphic box1;			  // Profile box 1
	public GUIGraphic box2;			  // Profile box 2
	public GUIGraphic box3;			  // Profile box 3
	
	private int selIndex;			 // Selected profile index
	bool inited = false;			 // Trigger
	/// <summary>
	/// This is the profile that was current when the window opened. Cancel and the macOS cancel
	/// path return to it.
	/// </summary>
	int originalIndex;
	bool shown;						 // Window open
    
	void Awake() {
		// Set delegates
		this.okButton.SetButtonClickedDelegate(this.OkDelegate);
		this.newButton.SetButtonClickedDelegate(this.NewDelegate);
		this.editButton.SetButtonClickedDelegate(this.EditDelegate);
		this.deleteButton.SetButtonClickedDelegate(this.DeleteDelegate);
		this.cancelButton.SetButtonClickedDelegate(this.CancelDelegate);
		this.profileGroup.SetButtonClickedDelegate(this.ProfileDelegate);
		
		// Default
		this.selIndex = -1;
		
		inited = false;
	}
	
	public void Start() {
		inited = true;
	}
	
	public void ShowProfileWindow() {
		this.gameObject.SetActiveRecursively(true);
		this.ResetProfiles(true);
		this.gameObject.animation["settings_enter"].time = 0;
		this.gameObject.animation.Play("settings_enter");
		shown = true;
	}
	
	public void ResetProfiles(bool original) {
		selIndex = -1;
		// Disable all buttons in button group
		profileGroup.SetActiveRecursively(false);
		box0.gameObject.SetActiveRecursively(false);
		box1.gameObject.SetActiveRecursively(false);
		box2.gameObject.SetActiveRecursively(false);
		box3.gameObject.SetActiveRecursively(false);
		
		// The backing box grows with the count: up to 3 names use box0, 4 to 6 use box1, 7 to 9
		// use box2, and 10 to 13 use box3. Above 13 no box is shown.
		if (GameManager.Instance.Profiles.Names.Length <= 3) {
			box0.gameObject.SetActiveRecursively(true);
		} else if(GameManager.Instance.Profiles.Names.Length <= 6) {
			box1.gameObject.SetActiveRecursively(true);
		} else if(GameManager.Instance.Profiles.Names.Length <= 9) {
			box2.gameObject.SetActiveRecursively(true);
		} else if(GameManager.Instance.Profiles.Names.Length <= MAX_PROFILES) {
			box3.gameObject.SetActiveRecursively(true);
		}
		
		Debug.Log("Names Count = " + GameManager.Instance.Profiles.Names.Length);
		
		// Enable and name buttons in button group
		for (int i = 0; i < GameManager.Instance.Profiles.Names.Length && i < MAX_PROFILES; i++) {
			Debug.Log("loop");
			// Names are matched against the current profile's name. If none matches, selIndex
			// stays -1 and nothing is toggled.
			if(GameManager.Instance.Profiles.Current.Name == GameManager.Instance.Profiles.Names[i]) {
				selIndex = i;
				selProfileText.text = GameManager.Instance.Profiles.Names[i];
				// Only the opening call records originalIndex. Rebuilds after a delete or a macOS
				// cancel keep the recorded value.
				if(original) {
					originalIndex = i;
				}
			}
			profileGroup.mGUIRadioButtons[i].gameObject.SetActiveRecursively(true);
			profileGroup.mGUIRadioButtons[i].GetComponentInChildren<TextMesh>().text = 
				GameManager.Instance.Profiles.Names[i];
		}
		
		// At the cap the New button gets a different label, and NewDelegate ignores clicks.
		if (GameManager.Instance.Profiles.Names.Length >= MAX_PROFILES) {
			newButton.GetComponentInChildren<TextMesh>().text = 
			StringTable.Instance.GetString("46b009b77e6742607f7ee0f0081a3979");
		} else {
			newButton.GetComponentInChildren<TextMesh>().text = 
			StringTable.Instance.GetString("921787fc5a76da21e53f95b54c7f6d75");
		}
		Debug.Log("Selindex = " + selIndex);
		profileGroup.ToggleSelection(selIndex);
	}
	
	public void ProfileDelegate() {
		selIndex = profileGroup.GetCurrentSelection();
		selProfileText.text = GameManager.Instance.Profiles.Names[selIndex];
		// The choice takes effect immediately, before Ok, which is why the cancel paths must
		// restore originalIndex.
		GameManager.Instance.Profiles.SetCurrent(selIndex);
		
		// Update welcome text
		InterfaceLink.instance.welcomeText.text = StringTable.Instance.GetString(
			"fb868db1f80c8d1c4837688c05a0abf0",
			GameManager.Instance.Profiles.Current.Name.ToUpper());
	}
	
	public void CancelDelegate() {
		// Resets
		if (GameManager.Instance.Profiles.Profiles.Count != 0) {
			selIndex = originalIndex;
			selProfileText.text = GameManager.Instance.Profiles.Names[selIndex];
			GameManager.Instance.Profiles.SetCurrent(selIndex);

			// Update welcome text
			InterfaceLink.instance.welcomeText.text = StringTable.Instance.GetString(
				"fb868db1f80c8d1c4837688c05a0abf0",
				GameManager.Instance.Profiles.Current.Name.ToUpper());
		}
		
		this.gameObject.animation.Play("settings_leave");
		InterfaceLink.instance.SetButtonsActive(true);
		shown = false;
	}
	
	public void OkDelegate() {
		// Options are applied only when a different, valid profile was chosen. Reselecting the
		// original profile just saves and closes.
		if (originalIndex != selIndex && selIndex != -1)
		{
			Debug.Log("Confirm on another profile");
			bool lastMusic = GameManager.Instance.isMusic;
			GameManager.Instance.SetOptions(GameManager.Instance.Profiles.Current.Options);
			
			if (Application.platform == RuntimePlatform.OSXPlayer)
			{
				if (GameManager.Instance.Profiles.Current.Options.rezWidth != Screen.width || 
					GameManager.Instance.Profiles.Current.Options.rezHeight != Screen.height || 
					GameManager.Instance.Profiles.Current.Options.fullscreen != Screen.fullScreen) {
					// The early return leaves the window open and unsaved. MacSetRezCancel or
					// MacSetRezAndQuit finishes this path.
					InterfaceLink.instance.MacRezConfirm.GetComponent<MacRezConfirm>().SetModeAndShow(1);

					return;
				}
				
			}
			
			// Music starts when the new profile turns it on and stops with a 1-second fade when it
			// turns it off. If both profiles agree, nothing changes.
			if (GameManager.Instance.Profiles.Current.Options.isMusic == true && lastMusic == false)
			{
				SoundManager.Instance.PlayMusic(MusicTrack.MAINMENU, 0f);
			}
			else if (GameManager.Instance.Profiles.Current.Options.isMusic == false)
			{
				if (lastMusic == true)
				{
					SoundManager.Instance.StopCurrentMusic(1.0f);
				}
			}
		}
		this.gameObject.animation.Play("settings_leave");
		InterfaceLink.instance.SetButtonsActive(true);
		shown = false;
		GameManager.Instance.Save(false);
		InterfaceLink.instance.ProcessContinuePlus();
	}
	
	public void NewDelegate() {
		if (GameManager.Instance.Profiles.Names.Length < MAX_PROFILES) {
			// This relies on the current state being the menu state, because the as-cast is not
			// checked before it is used.
			LevelManager_State_Menu lms = LevelManager.Instance.CurrentState as LevelManager_State_Menu;

			lms.ShowNamePopup(NamePopup.Mode.NEW_PROFILE, null);
		}
	}
	
	public void EditDelegate() {
		LevelManager_State_Menu lms = LevelManager.Instance.CurrentState as LevelManager_State_Menu;

		lms.ShowNamePopup(NamePopup.Mode.EDIT_NAME, GameManager.Instance.Profiles.Current.Name);
	}
	
	public void DeleteDelegate() {
		InterfaceLink.instance.ConfirmBox.GetComponent<ConfirmationBox>().SetModeAndShow(1);	
	}
	
	/// <summary>
	/// For example, with originalIndex 2 and profile 1 deleted, originalIndex becomes 1. An
	/// originalIndex of 0 stays 0.
	/// </summary>
	public void ConfirmDelete() {
		// The profile the window opened on (originalIndex) moves up past the deleted one; deleted, the profile that Delete makes current (the one before it) takes its place
		if (originalIndex >= selIndex && originalIndex > 0) originalIndex--;
		// Delete profile
		GameManager.Instance.Profiles.Delete(selIndex);
		// ResetProfiles resets selIndex to -1 and then finds the new current profile by name, so
		// this 0 does not survive the rebuild.
		selIndex = 0;
		
		// If no more profiles, reset data
		if(GameManager.Instance.Profiles.Profiles.Count == 0) {
			selIndex = -1;
			Debug.Log("Selindex  -1  = " + selIndex);
			selProfileText.text = "";
			
			InterfaceLink.instance.welcomeText.text = "";
		}
		
		// Reset profiles
		ResetProfiles(false);
		
		// More than one profile left
		if(GameManager.Instance.Profiles.Profiles.Count != 0) {
			// Update welcome text
			InterfaceLink.instance.welcomeText.text = StringTable.Instance.GetString(
				"fb868db1f80c8d1c4837688c05a0abf0",
				GameManager.Instance.Profiles.Current.Name.ToUpper());
		}
	}
	
	public void EnterAnimFinished() {
		this.gameObject.transform.position = new Vector3(0.0f, 0.0f, 0.0f);
	}
	
	public void MacSetRezCancel() {
		// This reverts both the current profile and the applied options to the ones the window
		// opened with, then rebuilds the list without moving originalIndex.
		selIndex = originalIndex;
		selProfileText.text = GameManager.Instance.Profiles.Names[selIndex];
		GameManager.Instance.Profiles.SetCurrent(selIndex);
		GameManager.Instance.SetOptions(GameManager.Instance.Profiles.Current.Options);
		ResetProfiles(false);	
	}
	
	public void MacSetRezAndQuit() {
		Screen.SetResolution(GameManager.Instance.Profiles.Current.Options.rezWidth, GameManager.Instance.Profiles.Current.Options.rezHeight, GameManager.Instance.Profiles.Current.Options.fullscreen);
		
		LevelManager_State_Menu lms = LevelManager.Instance.CurrentState as LevelManager_State_Menu;
		// SaveAndQuit runs as a coroutine hosted by GameManager rather than by this window.
		GameManager.Instance.StartCoroutine(lms.SaveAndQuit());
	}
	
	void OnGUI() {
		// Escape acts as Cancel only while the window is open and the confirmation box is not
		// showing.
		if (shown && Input.GetKeyUp(KeyCode.Escape) && !InterfaceLink.instance.ConfirmBox.active) {
			CancelDelegate();
		}
	}
}
