// Desc: Popup for entering a name
using System;
using System.Text;

using UnityEngine;

/// <summary>
/// Name entry popup that draws its own IMGUI text field each frame; OkDelegate turns the name into
/// a new game, a rename or a new profile depending on mode.
/// </summary>
public class NamePopup : MonoBehaviour 
{
    #region definitions
    public enum Mode { NONE, NEW_GAME, EDIT_NAME, NEW_PROFILE }   // Popup modes
    
    #endregion
    #region public fields

    public GUIButton cancelButton;
    public GUIButton okButton;

    #endregion
    #region private fields

	private string name;		// Current name
    private Mode mode; 			// Current mode
	/// <summary>
	/// Makes focus be forced only on the first drawn frame, so the player can click away
	/// afterwards.
	/// </summary>
	private bool mSettedFocus = false;

    #endregion
    #region MonoBehaviour methods

    // Initialization
    private void Awake() { 
		// Default
		name = string.Empty;
		
		// Delegates
		this.cancelButton.SetButtonClickedDelegate(CancelDelegate);
		this.okButton.SetButtonClickedDelegate(OkDelegate);
		// By default, no mode
		mode = Mode.NONE;        
    }
	
	private void Start() {
	}
	
	private void OnGUI() {

		// Enter confirms; a blank name makes OkDelegate return early and the popup stays open.
		if(Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.KeypadEnter)) {
			OkDelegate ();
		}
		
		// While Enter is held the field is neither drawn nor allowed to update name.
		if(!Input.GetKey(KeyCode.Return) && !Input.GetKey(KeyCode.KeypadEnter)) {
			Vector3 discrepancy;
			
			discrepancy = new Vector3();
			
			// Outside NEW_GAME, ShowPopup places the popup at (245, -245), so the field shifts 245
			// on both GUI axes to follow it; GUI y grows downward, hence +245.
			if (mode != NamePopup.Mode.NEW_GAME) {
				discrepancy.x = 245;
				discrepancy.y = 245;
			}
			
			// Origin at screen centre, scaled by height/1200: at 600 pixels high the 440-wide
			// field draws 220 wide.
			GUI.matrix = Matrix4x4.TRS(new Vector3(Screen.width/2, Screen.height/2), 
				Quaternion.identity, new Vector3(1.0f*Screen.height/1200.0f, 1.0f*Screen.height/1200.0f, 1.0f));

			GUI.SetNextControlName("NameTextField");
			// Input is capped at 12 characters and name is rewritten from the field on each GUI
			// event.
			name = GUI.TextField(new Rect(-218 + discrepancy.x, 23 + discrepancy.y,440,33),name,12,GameManager.Instance.enterNameWindowSkin.textField);
			if (!mSettedFocus) {
				mSettedFocus = true;
				GUI.FocusControl("NameTextField");
			}
			GUI.matrix = Matrix4x4.identity;
		}
		
		if(Input.GetKeyUp(KeyCode.Escape)) {
			this.CancelDelegate();
		}
	}
	
    #endregion
    #region public methods

    // Show popup with default text
    public void ShowPopup(Mode m, string n) {
		// A null default becomes empty so OkDelegate can always call Trim on name.
		if (n != null) {
			this.name = n;
		} else {
			this.name = string.Empty;
		}
        
        this.mode = m;

        this.gameObject.SetActiveRecursively(true);

		if(mode == NamePopup.Mode.NEW_GAME)
	        this.gameObject.transform.position = new Vector3(0, 0, 0);
		else
	        this.gameObject.transform.position = new Vector3(245, -245, 0);
    }

    #endregion
    #region delegation methods

    public void CancelDelegate() {
        this.gameObject.SetActiveRecursively(false);
		this.mode = Mode.NONE;
    }
	
	// Ok button
	public void OkDelegate() {
		// Whitespace-only names are rejected, but an accepted name is stored untrimmed.
		if(name.Trim().Length == 0)
		{
			return;
		}
		
        string id = string.Empty;
		
		switch(this.mode) {
		case Mode.NEW_GAME:
			// Reset profile and user data
			GameManager.Instance.Reset();
			GameManager.Instance.ResetPlayer();
			
			// Create player and save file
			id = GameManager.Instance.Profiles.New(this.name);
			GameManager.Instance.Profiles.SetCurrent(id);
			GameManager.Instance.Profiles.Current.Options.isClickAndClick = GameManager.Instance.isClick;
			GameManager.Instance.Profiles.Current.Options.isMusic = GameManager.Instance.isMusic;
			GameManager.Instance.Profiles.Current.Options.isSound = GameManager.Instance.isSound;
			GameManager.Instance.Profiles.Current.Options.fullscreen = Screen.fullScreen;
			GameManager.Instance.Profiles.Current.Options.quality = QualitySettings.currentLevel;
			GameManager.Instance.Profiles.Current.Options.rezWidth = Screen.width;
			GameManager.Instance.Profiles.Current.Options.rezHeight = Screen.height;
			GameManager.Instance.Profiles.Current.Options.language = StringTable.Instance.GetCurrentLanguage();
			LevelManager_State_Menu lms = LevelManager.Instance.CurrentState as LevelManager_State_Menu;
			// The save coroutine is hosted by GameManager, not this popup, which is deactivated at
			// the end of this method and would stop its own coroutines.
			GameManager.Instance.StartCoroutine(lms.SaveNewGame());
			
			InterfaceLink.instance.gameObject.SetActiveRecursively(false);
			break;
		case Mode.EDIT_NAME:
            Debug.Log("EDIT_NAME + " + name);
		
			// An unchanged name skips the rename and refresh but still closes the popup.
			if (this.name == GameManager.Instance.Profiles.Current.Name) {
				break;
			}
			// Edit name
			GameManager.Instance.Profiles.SetNewName(GameManager.Instance.Profiles.Current, this.name);
			
			// Update welcome text
			InterfaceLink.instance.welcomeText.text = StringTable.Instance.GetString(
				"fb868db1f80c8d1c4837688c05a0abf0",
				GameManager.Instance.Profiles.Current.Name.ToUpper());
			
			// Reset profile list
			InterfaceLink.instance.ProfileGUI.GetComponent<ProfileWindow>().ResetProfiles(false);
		    break;
        // Unlike NEW_GAME, nothing is reset or saved here.
        case Mode.NEW_PROFILE:
            Debug.Log("NEW PROFILE");
			
			id = GameManager.Instance.Profiles.New(this.name);
			GameManager.Instance.Profiles.SetCurrent(id);
			
			GameManager.Instance.Profiles.Current.Options.isClickAndClick = GameManager.Instance.isClick;
			GameManager.Instance.Profiles.Current.Options.isMusic = GameManager.Instance.isMusic;
			GameManager.Instance.Profiles.Current.Options.isSound = GameManager.Instance.isSound;
			GameManager.Instance.Profiles.Current.Options.fullscreen = Screen.fullScreen;
			GameManager.Instance.Profiles.Current.Options.quality = QualitySettings.currentLevel;
			GameManager.Instance.Profiles.Current.Options.rezWidth = Screen.width;
			GameManager.Instance.Profiles.Current.Options.rezHeight = Screen.height;
			GameManager.Instance.Profiles.Current.Options.language = StringTable.Instance.GetCurrentLanguage();
			
			InterfaceLink.instance.welcomeText.text = StringTable.Instance.GetString(
				"fb868db1f80c8d1c4837688c05a0abf0",
				GameManager.Instance.Profiles.Current.Name.ToUpper());
			InterfaceLink.instance.ProfileGUI.GetComponent<ProfileWindow>().ResetProfiles(false);
			break;
		}
		
		this.gameObject.SetActiveRecursively(false);
		this.mode = Mode.NONE;
	}

    #endregion
}
