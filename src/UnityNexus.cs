/*
 * Scene-wide controller for the nexus screen. It binds a Nexus's locations to the location
 * widgets, shows or hides them together with the menu, handles keyboard shortcuts and quitting,
 * and keeps the menu's leave indicator in step with quest state. Setting Nexus copies each data
 * location into the matching widget slot, and Visible turns the widgets and menu on or off.
 * CheckInput does nothing while the screen is hidden or while a popup, queued popup, held mouse
 * button or save-and-quit is active. CheckToLeave runs every frame and reads the bound nexus.
 */
using UnityEngine;

public class UnityNexus : MonoBehaviour {

    private static UnityNexus sInstance;
    public static UnityNexus Instance
    {
        get
        {
            if ( sInstance == null )
            {
                // If no object is found, the property returns null rather than throwing.
                sInstance = FindObjectOfType( typeof(UnityNexus) ) as UnityNexus;
            }
            return sInstance;
        }
    }
	
    public UnityNexusMenu menu;
    private Nexus nexus;
    public Nexus Nexus
    {
        get
        {
            return nexus;
        }
        set
        {
            nexus = value;
            if ( nexus != null )
            {
                // Slots are filled by index, so locations needs at least as many entries as
                // nexus.Locations. Slots past that count keep their previous data, and a null
                // entry hides its slot through UnityNexusLocation.Set.
                for ( int i = 0; i < nexus.Locations.Length; i++ )
                {
                    locations[i].Set( nexus.Locations[i] );
                }
            }

        }
    }

    public GameObject flamingPortrait;

    private bool visible;
    public bool Visible
    {
        get
        {
            return visible;
        }
        set
        {
            visible = value;
            foreach ( UnityNexusLocation location in locations )
            {
				// Showing activates only each widget's root and leaves its children for
				// UnityNexusLocation.Update to turn on. Hiding switches off the whole hierarchy.
				if( value )
				{
                	location.gameObject.active = value;
				}
				else
				{
					location.gameObject.SetActiveRecursively (value);
				}
            }
            menu.gameObject.SetActiveRecursively( value );
			
			if(value)
			{
				// On show, the indicator takes the value of hasPlayAnim; CheckToLeave recomputes
				// it on the next Update.
				menu.leaveIndicator.SetActiveRecursively (hasPlayAnim);
			}
        }
    }

    public UnityNexusLocation[] locations;
	
	// Nexus Title
	public GameObject nexusTitleGo;
	public TextMesh nexusTitleText;
	
	public bool HasAutoConversation = false;
	public bool OverrideAutoConversation = false;
	public string autoConversationId;

    private bool hasPlayAnim;
	
    private void Awake()
    {
		LevelManager_State_Nexus state = LevelManager.Instance.CurrentState as LevelManager_State_Nexus;
		// The current nexus is bound only when the level is in the nexus state.
		if( state != null )
		{
			Nexus = Manager<NexusData, NexusManager>.Instance.Current;
		}
    }

    public void OnQuitClicked()
    {
        LevelManager_State_Nexus state = LevelManager.Instance.CurrentState as LevelManager_State_Nexus;
        if ( state != null )
        {
            Nexus nexus = Manager<NexusData, NexusManager>.Instance.Current;
            // Talk-show and arena nexuses block quitting until they are complete. The popup shows
            // the localized WarningMsg, or a fixed English line when that lookup returns an empty
            // string.
            if ( nexus.Data.IsTalkshow && !nexus.isTalkShowComplete() )
            {
                Debug.Log("UnityNexus - OnQuitClicked, TALKING. NOT FINISHED");
                if(StringTable.Instance.GetString(nexus.Data.WarningMsg) != "")
                {
                    (IPopUp.Create<OkPopup>()).Set( string.Empty, StringTable.Instance.GetString(nexus.Data.WarningMsg) );
                }
                else
                {
                    (IPopUp.Create<OkPopup>()).Set( string.Empty, "You must talk to everyone!" );
                }
            }
            else if (nexus.Data.IsArena && !nexus.isArenaComplete())
            {
                Debug.Log("UnityNexus - OnQuitClicked, ARENA NOT FINISHED");
                if (StringTable.Instance.GetString(nexus.Data.WarningMsg) != "")
                {
                    (IPopUp.Create<OkPopup>()).Set(string.Empty, StringTable.Instance.GetString(nexus.Data.WarningMsg));
                }
                else
                {
                    (IPopUp.Create<OkPopup>()).Set(string.Empty, "You must battle to everyone!");
                }
            }
            else
            {
                Debug.Log("UnityNexus - OnQuitClicked, exiting nexus");
                state.Quit();
            }
        }
    }

    public void CheckInput ()
    {
		if( visible && !LevelManager.Instance.HasPopUp && !Input.GetMouseButton(0) && !LevelManager.Instance.HasPopUpQueued	&& !LevelManager.Instance.IsSavingAndQuitting)
		{
            // Escape is ignored for one fixed nexus id and while a conversation is running. If an
            // auto conversation is pending, Escape starts it and clears the flag instead of
            // quitting.
            if( Input.GetKeyUp( KeyCode.Escape ) && nexus.Data.Id != "cf10cb1760e7c8e7491b3ff06399ca69" && !LevelManager.Instance.HasConversation )
			{
                if (HasAutoConversation)
                {
                    Manager<ConversationData, ConversationManager>.Instance.GoToScene(UnityNexus.Instance.autoConversationId);
                    UnityNexus.Instance.HasAutoConversation = false;
                }
                else
                {

                    LevelManager_State_Nexus state = LevelManager.Instance.CurrentState as LevelManager_State_Nexus;
					if( state != null )
					{
						OnQuitClicked();
					}
                }
				
            }
			
            if( Input.GetKeyUp( KeyCode.I ) && !LevelManager.Instance.IsSavingAndQuitting)
            {
                LevelManager.Instance.ChangeSubState( typeof(LevelManager_SubState_Inventory));
            }
            else if( Input.GetKeyUp( KeyCode.Q ) || Input.GetKeyUp( KeyCode.J ) )
            {
                if(!LevelManager.Instance.IsSavingAndQuitting)
                (IPopUp.Create<QuestLogPopup>()).SetQuestLog( LevelManager.Instance.Player.QuestLogs );
            }
		}
    }

    private void Start()
    {
		CheckToLeave();
    }
	
	private void Update()
	{
		CheckToLeave();
	}

    private void CheckToLeave()
    {
        //Check if indicator should be turned on
        if (Visible && !LevelManager.Instance.HasUserMessagePopup && !LevelManager.Instance.HasPopUp && !LevelManager.Instance.mNewWindowComming && !LevelManager.Instance.HasConversation && !HasAutoConversation)
        {
            if ( !nexus.Data.IsArena || (nexus.Data.IsArena && nexus.isArenaComplete()) )
            {
                if (!nexus.Data.IsTalkshow || (nexus.Data.IsTalkshow && nexus.isTalkShowComplete() ) )
                {
                    foreach (UnityNexusLocation location in locations)
                    {
                        if (location != null && location.location != null)
                        {
                            if (location.location.HasQuestBegin || location.location.HasQuestFinish || location.location.HasQuestObjective)
                            {

                                // Checking active first avoids calling SetActiveRecursively on
                                // every frame.
                                if (menu.leaveIndicator.active)
                                {
                                    menu.leaveIndicator.SetActiveRecursively(false);
                                }
                                return;
                            }
                        }
                    }

                    if (!menu.leaveIndicator.active)
                    {
                        menu.leaveIndicator.SetActiveRecursively(true);
                    }
                    return;
                }
            }
        }

            // Any failed condition falls through to here and turns the indicator off.
            if (menu.leaveIndicator.active)
            {
                menu.leaveIndicator.SetActiveRecursively(false);
            }
    }

    public void HideNexusLocation( bool activate )
    {
        Debug.Log("Called for " + activate);
        foreach (UnityNexusLocation location in locations)
        {
            if (location != null && location.location != null)
            {
                // Sets each bound location's notVisible flag. EnterNexus passes false once the
                // scene transition has finished.
                location.location.notVisible = activate;
            }
        }
    }
}
