/*
 * Main-menu glue that holds the menu's buttons, texts and panels. It builds the hidden pop-ups it
 * needs from Resources and adjusts the layout for platform and demo builds. Other code can switch
 * the button set on or off and relabel Continue. A static instance gives access to the first
 * InterfaceLink created, and OnLevelWasLoaded tells the menu state that a scene has finished
 * loading.
 */
using UnityEngine;

public class InterfaceLink : MonoBehaviour {
	/// <summary>
	/// Set by the constructor to the first instance; later instances leave it unchanged.
	/// </summary>
	public static InterfaceLink instance;
	
	// ---------------------------------------------------------------------
	// 	Variables Initilization
	// ---------------------------------------------------------------------
	public GUIButton NewGame;
	public GUIButton Continue;
	public GUIButton Profile;
	public GUIButton Option;
	public GUIButton QuitButton;
	public GUIButton Leaderboard;
	public GUIButton Achievements;
	public GUIButton Credits;
	public GUIButton BuyButton;
	public GUIButton Twitter;
	public GUIButton Facebook;
	public GUIButton Forum;
	public GUIButton Website;
	public TextMesh welcomeText;
	public TextMesh controleMText;
	public Color normalColor;
	public Color overColor;
	public GameObject StatsGUI;
	public GameObject OptionsGUI;
	public GameObject ProfileGUI;
	public GameObject CreditsGUI;
	public GameObject NameGUI;
	public GameObject ConfirmBox;
	public GameObject MacRezConfirm;
	
	// ---------------------------------------------------------------------
	// 	Unity Main Function
	// ---------------------------------------------------------------------
	public InterfaceLink(){
		// Runs in the constructor rather than Awake, so instance is set as soon as the object is
		// created; a second one only logs a warning.
		if (instance == null) {
			instance = this;
		} else {
			Debug.Log("WARNING: Multiple Instance Link instantiated.");
		}
	}
	
	void Awake(){
		// Each pop-up is created from its Resources prefab and deactivated straight away, ready to
		// be shown later.
		NameGUI = MonoBehaviour.Instantiate(Resources.Load("UI/Profile/profile_popup")) as GameObject;
		NameGUI.SetActiveRecursively(false);
		
		ConfirmBox = MonoBehaviour.Instantiate(Resources.Load("UI/UserFeedback/confirmationBox")) as GameObject;
		ConfirmBox.SetActiveRecursively(false);

		// The resolution confirmation is built only in the macOS player; on other platforms
		// MacRezConfirm keeps whatever the inspector gave it.
		if(Application.platform == RuntimePlatform.OSXPlayer){
			this.MacRezConfirm = MonoBehaviour.Instantiate(Resources.Load("UI/UserFeedback/ScreenResolutionChange_MacOnly")) as GameObject;
			MacRezConfirm.SetActiveRecursively(false);
		}
		
		// Outside the macOS player and editor, controleMText is shifted 5000 units along x instead
		// of being deactivated; the buy button gets the same shift in non-demo builds.
		if (Application.platform != RuntimePlatform.OSXPlayer && Application.platform != RuntimePlatform.OSXEditor) {
			controleMText.gameObject.transform.Translate(5000f,0,0);
		}
		if(GameManager.Instance.isDemo == false){
			BuyButton.transform.Translate(5000f,0,0);
		}
	}
	
	
	
	//called after a scene was loaded
	void OnLevelWasLoaded(int lvlIdx){
		Debug.Log("Level Loaded");
		// The cast gives null if the current state is anything other than the menu state.
		LevelManager_State_Menu menu = LevelManager.Instance.CurrentState as LevelManager_State_Menu;
		menu.levelLoaded = true;
	}

	// ---------------------------------------------------------------------
	// 	Script Call Function
	// ---------------------------------------------------------------------
	public void Normal(){

	}

	public void Over(){
	}

	public void ProcessContinuePlus(){
		// Each link from the profile down to its PlayerController is checked before use, so with
		// no profile or save the label is left unchanged.
		if (GameManager.Instance.isProfile && GameManager.Instance.Profiles.Current!= null && GameManager.Instance.Profiles.Current.Save != null &&
			GameManager.Instance.Profiles.Current.Save.PlayerController != null)
		{
			// A finished game appends " +" to the same Continue string.
			if (GameManager.Instance.Profiles.Current.Save.PlayerController.mFinishedTheGame)
			{
				Continue.GetComponentInChildren<TextMesh>().text= StringTable.Instance.GetString("a2a42dc7bb3cef9d67f94d0788a7b026")+" +";
			}
			else
			{
				Continue.GetComponentInChildren<TextMesh>().text = StringTable.Instance.GetString("a2a42dc7bb3cef9d67f94d0788a7b026");
			}
		}
	}

	/// <summary>
	/// Toggles every menu button and the welcome text together; the pop-ups built in Awake are not
	/// part of this set.
	/// </summary>
	public void SetButtonsActive(bool active){
		NewGame.gameObject.SetActiveRecursively(active);
		Continue.gameObject.SetActiveRecursively(active);
		Profile.gameObject.SetActiveRecursively(active);
		Option.gameObject.SetActiveRecursively(active);
		QuitButton.gameObject.SetActiveRecursively(active);
		Leaderboard.gameObject.SetActiveRecursively(active);
		Achievements.gameObject.SetActiveRecursively(active);
		Credits.gameObject.SetActiveRecursively(active);
		welcomeText.gameObject.SetActiveRecursively(active);
		BuyButton.gameObject.SetActiveRecursively(active);
		Twitter.gameObject.SetActiveRecursively(active);
		Facebook.gameObject.SetActiveRecursively(active);
		Forum.gameObject.SetActiveRecursively(active);
		Website.gameObject.SetActiveRecursively(active);
	}

	
}
