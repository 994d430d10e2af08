/*
 * Drives LevelManager's main menu state. enter clears the manager's save-and-quit and popup flags
 * and loads the Menu scene through a transition. execute waits until levelLoaded is set and an
 * InterfaceLink instance exists, then wires the menu's buttons, welcome text and music. NewGame
 * and Continue then leave for a map state; a new game first runs a save coroutine. The other
 * public methods are entry points for the menu's popups and windows, and isFinished reports what
 * endState set.
 */
using System.Collections;
using UnityEngine;

public class LevelManager_State_Menu : IState<LevelManager>
{
    /// <summary>
    /// Cleared by enter and read by execute. Nothing in this class sets it, so the menu is wired
    /// only after other code marks the scene as loaded.
    /// </summary>
    public bool levelLoaded;

    public void enter(IStateMachine<LevelManager> stateMachine, LevelManager objectInstance, object message)
    {
        levelLoaded = false;
        objectInstance.IsSavingAndQuitting = false;
        objectInstance.HasUserMessagePopup = false;

        // A new transition object is instantiated from the DefaultTransition resource on every
        // entry and handed to TransitionManager, which loads the Menu scene with it.
        Transition trans = (Object.Instantiate(Resources.Load("DefaultTransition")) as GameObject).GetComponent<DefaultTransition>();
        TransitionManager.Instance.LoadLevel(trans, "Menu");
    }

    public void execute(IStateMachine<LevelManager> stateMachine, LevelManager objectInstance)
    {
        // Comparing against the cached mLink makes SetUpMenu run once per InterfaceLink instance.
        // Later frames do nothing, while a new instance, as after the scene loads again, is wired
        // afresh.
        if (levelLoaded && InterfaceLink.instance != null && InterfaceLink.instance != mLink)
        {
            mLink = InterfaceLink.instance;
            SetUpMenu();
        }
    }

    // The Menu level is in: its buttons get their windows, the welcome and the music come on
    private void SetUpMenu()
    {
        InterfaceLink link = mLink;
        link.NewGame.SetButtonClickedDelegate(NewGame);
        link.Continue.SetButtonClickedDelegate(Continue);
        // Each window button first turns the menu buttons off, then shows its window.
        link.Profile.SetButtonClickedDelegate(delegate { link.SetButtonsActive(false); link.ProfileGUI.GetComponent<ProfileWindow>().ShowProfileWindow(); });
        link.Option.SetButtonClickedDelegate(delegate { link.SetButtonsActive(false); link.OptionsGUI.GetComponent<SettingsWindow>().ShowWindow(); });
        link.Achievements.SetButtonClickedDelegate(delegate { link.SetButtonsActive(false); link.StatsGUI.GetComponent<AchievementHighScore>().ShowAchievements(); });
        link.Leaderboard.SetButtonClickedDelegate(delegate { link.SetButtonsActive(false); link.StatsGUI.GetComponent<AchievementHighScore>().ShowHighScore(); });
        link.Credits.SetButtonClickedDelegate(delegate { link.SetButtonsActive(false); link.CreditsGUI.GetComponent<CreditWindow>().ShowWindow(); });
        link.QuitButton.SetButtonClickedDelegate(Application.Quit);
        link.BuyButton.SetButtonClickedDelegate(delegate { Application.OpenURL("http://store.steampowered.com/app/102200/?snr=1_5_9__13"); });
        link.Twitter.SetButtonClickedDelegate(delegate { Application.OpenURL("http://www.twitter.com/examplegame"); });
        link.Facebook.SetButtonClickedDelegate(delegate { Application.OpenURL("http://www.facebook.com/examplegame"); });
        link.Forum.SetButtonClickedDelegate(delegate { Application.OpenURL("http://www.examplegame.example/forums"); });
        link.Website.SetButtonClickedDelegate(delegate { Application.OpenURL("http://www.examplegame.example"); });

        Profile current = GameManager.Instance.Profiles.Current;
        // With no current profile the welcome line is left empty; otherwise the string table entry
        // is formatted with the profile's name in upper case.
        link.welcomeText.text = current != null ? StringTable.Instance.GetString("fb868db1f80c8d1c4837688c05a0abf0", current.Name.ToUpper()) : "";
        link.ProcessContinuePlus();
        SoundManager.Instance.PlayMusic(MusicTrack.MAINMENU, 0f);
    }

    // A first game asks for the profile's name; a new game over a save asks first
    public void NewGame()
    {
        Profile current = GameManager.Instance.Profiles.Current;
        // There are three cases. No profile asks for a name in NEW_GAME mode with no name given, a
        // profile with a save goes through the confirmation box, and a profile without a save
        // starts at once.
        if (current == null)
        {
            ShowNamePopup(NamePopup.Mode.NEW_GAME, null);
        }
        else if (current.HasSave)
        {
            mLink.ConfirmBox.GetComponent<ConfirmationBox>().SetModeAndShow(0);
        }
        else
        {
            StartNewGame();
        }
    }

    // The current profile's game, as last saved; in the demo, not once the demo is finished
    public void Continue()
    {
        // Either return ends the click silently: first when there is no profile or no save, then
        // when a demo run's saved player has finished the demo.
        if (GameManager.Instance.Profiles.Current == null || !GameManager.Instance.Profiles.Current.HasSave) return;
        if (GameManager.Instance.isDemo && GameManager.Instance.Profiles.Current.Save.PlayerController.mFinishedTheDemo) return;
        GameManager.Instance.Load();
        // The map state is chosen by isMap2D, the same choice SaveNewGame makes.
        LevelManager.Instance.ChangeState(GameManager.Instance.isMap2D ? typeof(LevelManager_State_Map2D) : typeof(LevelManager_State_Map));
    }

    public void render2D(IStateMachine<LevelManager> statemachine, LevelManager ObjectInstance)
    {
    }

    public void checkInput(IStateMachine<LevelManager> statemachine, LevelManager ObjectInstance)
    {
    }

    public void exit(IStateMachine<LevelManager> stateMachine, LevelManager objectInstance)
    {
    }

    public void ShowNamePopup(NamePopup.Mode mode, string name)
    {
        InterfaceLink.instance.NameGUI.GetComponent<NamePopup>().ShowPopup(mode, name);
    }

    // The current profile starts again with a new player
    public void StartNewGame()
    {
        GameManager.Instance.Reset();
        GameManager.Instance.ResetPlayer();
        // This state is not a MonoBehaviour, so the save coroutine runs on GameManager. The menu
        // interface is then hidden while the coroutine waits.
        GameManager.Instance.StartCoroutine(SaveNewGame());
        InterfaceLink.instance.gameObject.SetActiveRecursively(false);
    }

    // The new player becomes the current profile's save, then the game starts on the map
    public IEnumerator SaveNewGame()
    {
        GameManager.Instance.Save(true);
        // The state change comes 1.5 seconds after the save call returns.
        yield return new WaitForSeconds(1.5f);
        LevelManager.Instance.ChangeState(GameManager.Instance.isMap2D ? typeof(LevelManager_State_Map2D) : typeof(LevelManager_State_Map));
    }

    // A new resolution on OS X needs a restart: the profiles are saved, then the game quits
    public IEnumerator SaveAndQuit()
    {
        GameManager.Instance.Save(false);
        yield return new WaitForSeconds(1.5f);
        Application.Quit();
    }

    public void ConfirmDelete()
    {
        InterfaceLink.instance.ProfileGUI.GetComponent<ProfileWindow>().ConfirmDelete();
    }

    public bool isFinished()
    {
        return m_isFinished;
    }

    public void endState()
    {
        m_isFinished = true;
    }

    private bool m_isFinished;
    /// <summary>
    /// The InterfaceLink that SetUpMenu last wired; the button delegates and NewGame's confirmation
    /// box use it.
    /// </summary>
    private InterfaceLink mLink;
}
