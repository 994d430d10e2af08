/*
 * Exercises profiles, saving, continuing, options, the in-game quit menu and the demo ending by
 * calling the handlers that their buttons and popups call, with PlayerLoop running frames between
 * steps. Each instance points UNITY_PERSISTENT_DATA_PATH at its own temporary folder, so saved
 * profiles are written there. Start boots the game on that folder and is called again in some
 * facts to restart and read back what was saved. The other helpers build the windows and prefabs
 * the handlers look up: the name popup, quit and confirmation popups, and the profile, settings
 * and demo windows. Dispose returns the LevelManager to the menu and deletes the folder.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// J7-J11: profiles, save and continue, options, the in-game quit menu, the demo end, through the handlers their windows call.
public class MenuTests : IDisposable
{
    // each test has its own disk
    private readonly string mDisk = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "menus-" + Guid.NewGuid().ToString("N"));

    public MenuTests()
    {
        // The variable is set before Start, so the game's persistentDataPath, read back in the
        // first fact, is this folder.
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", mDisk);
        Start();
    }

    // The LevelManager outlives the scenes: each test leaves it in the menu, where the game starts, its level still to load
    public void Dispose()
    {
        // The order of the || matters: Menu casts CurrentState, so it is read only once the state
        // is known to be the menu state.
        if (!(LevelManager.Instance.CurrentState is LevelManager_State_Menu) || Menu.levelLoaded)
        {
            LevelManager.Instance.ChangeState(typeof(LevelManager_State_Menu));
            PlayerLoop.Run(120);
        }
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", null);
        // The folder may never have been written. Otherwise Delete with true removes it together
        // with its files.
        if (Directory.Exists(mDisk)) Directory.Delete(mDisk, true);
    }

    [Fact]
    public void NamePopupMakesANewProfileCurrentWithASaveAndProfilesGetSuffixesRenamesAndDeletes()
    {
        PlayerController player = NewGame("Ann");
        ProfileManager profiles = GameManager.Instance.Profiles;

        Assert.Equal("Ann", profiles.Current.Name);
        Assert.Same(player, profiles.Current.Save.PlayerController);
        Assert.True(File.Exists(System.IO.Path.Combine(Application.persistentDataPath, "profiles.sav")));
        // New trims " ann " and returns "ann 1", because "Ann" already exists regardless of case.
        Assert.Equal("ann 1", profiles.New(" ann "));
        profiles.SetNewName(profiles.Current, "ANN");
        // The second profile asks for " ANN " while the first is already "ANN", so it becomes "ANN
        // 1".
        profiles.SetNewName(profiles.Profiles[1], " ANN ");
        Assert.Equal(new[] { "ANN", "ANN 1" }, profiles.Names);
        // Deleting index 0, the current profile, leaves "ANN 1" current.
        profiles.Delete(0);
        Assert.Equal("ANN 1", profiles.Current.Name);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void SavedGameComesBackAfterARestartAndQuitWithoutSavingReverts()
    {
        PlayerController player = ToMap(NewGame("Ann"));
        PowerCardBase card = Manager<PowerCardBase, PowercardManager>.Instance.sortedList[0];
        // Two of the first sorted card are added, and their use count is kept to compare after the
        // reload.
        player.mInventory.AddingCard(card.Clone(), 2);
        int uses = player.mInventory.SearchForNumOfUses(card.Id);
        player.Money = 120;
        player.CurrentNode = "node_camp";
        GameManager.Instance.Profiles.Current.Options.isMusic = false;
        // Save in the quit menu saves and goes back to the menu. 240 frames let that finish.
        SubQuitPopup().OnSaveClicked();
        PlayerLoop.Run(240);

        // A restart on the same folder brings back the profile with its music option, and Continue
        // reloads money, node and cards from the save.
        Start();
        Assert.Equal("Ann", GameManager.Instance.Profiles.Current.Name);
        Assert.False(GameManager.Instance.isMusic);
        Menu.Continue();
        PlayerLoop.Run(120);
        player = LevelManager.Instance.Player;
        Assert.IsType<LevelManager_State_Map>(LevelManager.Instance.CurrentState);
        Assert.Equal(120, player.Money);
        Assert.Equal("node_camp", player.CurrentNode);
        Assert.Equal(uses, player.mInventory.SearchForNumOfUses(card.Id));

        player.Money = 5;
        SubQuitPopup quit = SubQuitPopup();
        // Yes on the confirmation quits without saving, so money is back to the saved 120 and not
        // 5.
        quit.CallConfirmation();
        ((ConfirmPopUp)UnityEngine.Object.FindObjectOfType(typeof(ConfirmPopUp))).OnYesClicked();
        PlayerLoop.Run(120);
        Assert.Equal(120, LevelManager.Instance.Player.Money);
        Assert.IsType<LevelManager_State_Menu>(LevelManager.Instance.CurrentState);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void OptionsAreAppliedAndSaved()
    {
        ProfileManager profiles = GameManager.Instance.Profiles;
        profiles.SetCurrent(profiles.New("Ann"));
        SettingsWindow window = SettingsWindow();
        window.ShowWindow();
        PlayerLoop.Run(2);
        // Index 1 of the music and control groups and index 6 of the 20-button resolution group
        // lead to music off, click control on and a screen width of 1920. After Start, the same
        // values come back from the saved profile.
        window.musicGroup.OnRadioButtonClicked(window.musicGroup.mGUIRadioButtons[1]);
        window.controlGroup.OnRadioButtonClicked(window.controlGroup.mGUIRadioButtons[1]);
        window.rezGroup.OnRadioButtonClicked(window.rezGroup.mGUIRadioButtons[6]);
        window.applyButton.buttonClicked();

        Assert.False(GameManager.Instance.isMusic);
        Assert.True(GameManager.Instance.isClick);
        Assert.Equal(1920, Screen.width);
        Start();
        Assert.False(GameManager.Instance.isMusic);
        Assert.True(GameManager.Instance.isClick);
        Assert.Equal(1920, Screen.width);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void SaveAndQuitReturnsToTheMenuWithInputWorking()
    {
        PlayerController player = ToMap(NewGame("Ann"));
        player.Money = 42;
        SubQuitPopup().OnSaveClicked();
        PlayerLoop.Run(240);

        Assert.IsType<LevelManager_State_Menu>(LevelManager.Instance.CurrentState);
        Assert.Equal("Menu", Application.loadedLevelName);
        // Once the Menu level is loaded, the saving flag is cleared and the transition has
        // finished. After a restart the save holds the money set before saving.
        Assert.False(LevelManager.Instance.IsSavingAndQuitting);
        Assert.True(TransitionManager.Instance.isDone);
        Start();
        Assert.Equal(42, GameManager.Instance.Profiles.Current.Save.PlayerController.Money);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void DeletingAProfileThenCancellingKeepsTheOthersAndBringsTheMenuBack()
    {
        ProfileManager profiles = GameManager.Instance.Profiles;
        InterfaceLink link;
        ProfileWindow window = OpenProfiles(out link);
        // The New Game button is hidden while the profiles window is open and shown again after
        // Cancel.
        Assert.False(link.NewGame.gameObject.active);
        window.deleteButton.buttonClicked();
        // OK on the confirmation box deletes a profile and leaves only Ann, and Cancel then closes
        // the window with Ann current.
        link.ConfirmBox.GetComponent<ConfirmationBox>().okButton.buttonClicked();
        window.cancelButton.buttonClicked();

        Assert.Equal(new[] { "Ann" }, profiles.Names);
        Assert.Equal("Ann", profiles.Current.Name);
        Assert.True(link.NewGame.gameObject.active);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void EscapeAfterTheProfilesWindowClosedOnAnotherProfileKeepsThatProfile()
    {
        ProfileManager profiles = GameManager.Instance.Profiles;
        InterfaceLink link;
        ProfileWindow window = OpenProfiles(out link);
        // Button 0 and OK make Ann current. The Escape press, held for one frame and then given
        // two more frames, leaves Ann current.
        window.profileGroup.OnRadioButtonClicked(window.profileGroup.mGUIRadioButtons[0]);
        window.okButton.buttonClicked();
        Input.SetKey(KeyCode.Escape, true);
        PlayerLoop.Frame();
        Input.SetKey(KeyCode.Escape, false);
        PlayerLoop.Run(2);

        Assert.Equal("Ann", profiles.Current.Name);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void OnOSXCancellingTheRestartThatAnotherProfilesScreenNeedsKeepsTheFirstProfileAndItsOptions()
    {
        ProfileManager profiles = GameManager.Instance.Profiles;
        profiles.New("Ann");
        profiles.SetCurrent(profiles.New("Bob"));
        // Bob gets click-and-click control. Ann is then made current by index, so GameManager's
        // isClick is expected to stay false.
        profiles.Current.Options.isClickAndClick = true;
        profiles.SetCurrent(0);
        GameObject mac = PlayerLoop.CreatePrefab("UI/UserFeedback/ScreenResolutionChange_MacOnly");
        MacRezConfirm rez = mac.AddComponent<MacRezConfirm>();
        rez.okButton = Child<GUIButton>(mac, "Ok");
        rez.cancelButton = Child<GUIButton>(mac, "Cancel");
        rez.text = Child<TextFieldMesh>(mac, "Text");
        rez.text.prefabText = PlayerLoop.CreatePrefab("TextLine");
        rez.text.prefabText.AddComponent<TextMesh>();
        // The OSX platform is set only inside try, and finally restores WindowsPlayer even when a
        // step throws.
        PlayerLoop.Platform = RuntimePlatform.OSXPlayer;
        try
        {
            InterfaceLink link = MenuScene();
            ProfileWindow window = link.ProfileGUI.GetComponent<ProfileWindow>();
            link.Profile.buttonClicked();
            // Button 1 and OK ask to switch to Bob. Cancel on the Mac resolution prompt keeps Ann
            // and her options.
            window.profileGroup.OnRadioButtonClicked(window.profileGroup.mGUIRadioButtons[1]);
            window.okButton.buttonClicked();
            link.MacRezConfirm.GetComponent<MacRezConfirm>().cancelButton.buttonClicked();
        }
        finally
        {
            PlayerLoop.Platform = RuntimePlatform.WindowsPlayer;
        }

        Assert.Equal("Ann", profiles.Current.Name);
        Assert.False(GameManager.Instance.isClick);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void CancellingTheOptionsTakesBackTheSoundsTriedInThem()
    {
        ProfileManager profiles = GameManager.Instance.Profiles;
        profiles.SetCurrent(profiles.New("Ann"));
        profiles.Current.Options.isSound = false;
        // Sound is turned off in the profile and applied to GameManager before the menu is built.
        GameManager.Instance.SetOptions(profiles.Current.Options);
        InterfaceLink link = MenuScene();
        // The link's OptionsGUI is replaced by the built window before the Option button opens it.
        link.OptionsGUI = SettingsWindow().gameObject;
        link.Option.buttonClicked();
        PlayerLoop.Run(2);
        SettingsWindow window = link.OptionsGUI.GetComponent<SettingsWindow>();
        // Trying button 0 makes CUTSOUNDS false while the window is open. Cancel sets it back to
        // true and leaves GameManager's isSound false.
        window.soundGroup.OnRadioButtonClicked(window.soundGroup.mGUIRadioButtons[0]);
        Assert.False(SoundManager.Instance.CUTSOUNDS);
        window.cancelButton.buttonClicked();

        Assert.False(GameManager.Instance.isSound);
        Assert.True(SoundManager.Instance.CUTSOUNDS);
        Assert.True(link.NewGame.gameObject.active);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void TheDemosEndingConversationShowsItsPromotionWhoseOkEndsTheDemoThatContinueDoesNotTakeUpAgain()
    {
        ToMap(NewGame("Ann"));
        DemoPromoPopup();
        // Going to this conversation scene shows the promotion, whose description is the string
        // table entry with its tags expanded.
        ConversationManager.Instance.GoToScene("5cebd78f03c05020b9bd7c91b1e13705");
        PlayerLoop.Run(2);
        DemoPromoPopup promo = (DemoPromoPopup)UnityEngine.Object.FindObjectOfType(typeof(DemoPromoPopup));
        Assert.Equal(StringTable.Instance.GetStringWithTags("7cdc87023350f5d50608620d520791bd"), promo.Description.Text);
        // OK on the promotion ends the demo and returns to the menu within 120 frames.
        promo.okButton.buttonClicked();
        PlayerLoop.Run(120);
        Assert.IsType<LevelManager_State_Menu>(LevelManager.Instance.CurrentState);

        // After a restart the save still marks the demo as finished, and Continue leaves the state
        // on the menu.
        Start();
        Assert.True(GameManager.Instance.isDemo);
        Assert.True(GameManager.Instance.Profiles.Current.Save.PlayerController.mFinishedTheDemo);
        Menu.Continue();
        Assert.IsType<LevelManager_State_Menu>(LevelManager.Instance.CurrentState);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void NewGameAndContinueEnterThe2DMapWhenTheGameHasIt()
    {
        GameManager.Instance.isMap2D = true;
        // The 2D map reads these icon resources, so they are set as in MapTests.
        foreach (string icon in new[] { "IconGuardian", "IconSpawnMonster", "IconChangeling" }) PlayerLoop.SetResource(icon, new Texture2D(32, 32));
        NewGame("Ann");
        PlayerLoop.Run(150);
        Assert.IsType<LevelManager_State_Map2D>(LevelManager.Instance.CurrentState);
        LevelManager.Instance.ChangeState(typeof(LevelManager_State_Menu));
        PlayerLoop.Run(120);

        Menu.Continue();
        PlayerLoop.Run(120);
        Assert.IsType<LevelManager_State_Map2D>(LevelManager.Instance.CurrentState);
        // Continue enters the 2D map state again, which runs on the empty level.
        Assert.Equal("empty", Application.loadedLevelName);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    /// <summary>
    /// Valid only while the current state is the menu. In any other state the cast throws
    /// InvalidCastException.
    /// </summary>
    static LevelManager_State_Menu Menu { get { return (LevelManager_State_Menu)LevelManager.Instance.CurrentState; } }

    // A (re)start of the game on the same disk, with the transition prefab that state changes load levels with
    static void Start()
    {
        StartTests.StartGame();
        // Each call builds a new transition prefab, so a restart has one as well.
        GameObject transition = PlayerLoop.CreatePrefab("DefaultTransition");
        transition.AddComponent<MeshRenderer>();
        transition.AddComponent<GUIGraphic>().renderCamera = Camera.main;
        transition.AddComponent<Animation>();
        transition.animation.AddClip(new AnimationClip(), "OnOpenTransition");
        transition.animation.AddClip(new AnimationClip(), "OnCloseTransition");
        transition.AddComponent<DefaultTransition>();
        // the black loading screen of the first map load preloads the battle scene: not on these tests' path
        GameManager.Instance.firstLoad = false;
    }

    // New game from the menu: the name popup (woken, then hidden, as InterfaceLink.Awake makes it) in NEW_GAME mode, and its OK
    static PlayerController NewGame(string name)
    {
        // The InterfaceLink object stays inactive, so its own Awake never runs and only its
        // NameGUI is set.
        GameObject link = new GameObject("InterfaceLink");
        link.active = false;
        GameObject go = new GameObject("profile_popup");
        go.active = false;
        NamePopup popup = go.AddComponent<NamePopup>();
        popup.okButton = Child<GUIButton>(go, "Ok");
        popup.cancelButton = Child<GUIButton>(go, "Cancel");
        go.active = true;
        go.SetActiveRecursively(false);
        link.AddComponent<InterfaceLink>().NameGUI = go;

        Menu.ShowNamePopup(NamePopup.Mode.NEW_GAME, name);
        // OkDelegate is the handler the OK button calls. In NEW_GAME mode it makes the profile
        // current with a save and leaves the new player on the LevelManager.
        popup.OkDelegate();
        return LevelManager.Instance.Player;
    }

    // The new game goes on to the map through its intro movie (a GUI camera in each scene)
    static PlayerController ToMap(PlayerController player)
    {
        GameManager.Instance.IntroMovie = ConversationTests.CutScene("IntroMovie").gameObject;
        // From here on, every level load gets a GUI camera. 300 frames cover the intro and the map
        // load.
        PlayerLoop.LevelLoading += level => new GameObject("GUI Camera") { tag = "GUI Camera" }.AddComponent<Camera>();
        PlayerLoop.Run(300);
        Assert.Equal("Map_GrimWhyte_newNodes", Application.loadedLevelName);
        Assert.IsType<LevelManager_SubState_Idle>(LevelManager.Instance.CurrentSubState);
        Assert.IsType<LevelManager_State_Map>(LevelManager.Instance.CurrentState);
        return player;
    }

    // The quit menu's "menu" choice, as QuitPopup.OnMenuClicked opens it, from its prefab
    internal static SubQuitPopup SubQuitPopup()
    {
        // The confirmation prefab is built first because the quit popup holds it in
        // ConfirmationPopup, and CallConfirmation opens it.
        GameObject confirm = PlayerLoop.CreatePrefab("ConfirmationPopup");
        ConfirmPopUp yesNo = confirm.AddComponent<ConfirmPopUp>();
        yesNo.yesButton = Child<GUIButton>(confirm, "Yes");
        yesNo.noButton = Child<GUIButton>(confirm, "No");
        yesNo.textfield = Child<TextFieldMesh>(confirm, "Text");
        yesNo.textfield.prefabText = PlayerLoop.CreatePrefab("TextLine");
        yesNo.textfield.prefabText.AddComponent<TextMesh>();

        GameObject prefab = PlayerLoop.CreatePrefab("SubQuitPopup");
        SubQuitPopup quit = prefab.AddComponent<SubQuitPopup>();
        quit.ConfirmationPopup = confirm;
        quit.saveButton = Child<GUIButton>(prefab, "Save");
        quit.quitButton = Child<GUIButton>(prefab, "Quit");
        quit.cancelButton = Child<GUIButton>(prefab, "Cancel");
        quit.SaveText = Child<TextMesh>(prefab, "SaveText");
        quit.QuitText = Child<TextMesh>(prefab, "QuitText");
        quit.CancelText = Child<TextMesh>(prefab, "CancelText");

        // IPopUp.Create makes the popup, its QuitType is set to MENU, and two frames let it open
        // before it is returned.
        SubQuitPopup popup = IPopUp.Create<SubQuitPopup>();
        popup.QuitType = global::SubQuitPopup.QuitGameType.MENU;
        PlayerLoop.Run(2);
        return popup;
    }

    // Ann and Bob, Bob the current one, and the menu with the profiles window opened by its button
    static ProfileWindow OpenProfiles(out InterfaceLink link)
    {
        ProfileManager profiles = GameManager.Instance.Profiles;
        profiles.New("Ann");
        profiles.SetCurrent(profiles.New("Bob"));
        link = MenuScene();
        // The Profile button opens the window, which hides the New Game button.
        link.Profile.buttonClicked();
        return link.ProfileGUI.GetComponent<ProfileWindow>();
    }

    // The Menu level as its scene holds it (InterfaceLink with its buttons, texts and profile window), with the prefabs that
    // InterfaceLink.Awake loads; the menu is entered again to load it
    static InterfaceLink MenuScene()
    {
        PlayerLoop.CreatePrefab("UI/Profile/profile_popup");
        GameObject box = PlayerLoop.CreatePrefab("UI/UserFeedback/confirmationBox");
        ConfirmationBox confirm = box.AddComponent<ConfirmationBox>();
        confirm.okButton = Child<GUIButton>(box, "Ok");
        confirm.cancelButton = Child<GUIButton>(box, "Cancel");
        confirm.text = Child<TextFieldMesh>(box, "Text");
        confirm.text.prefabText = PlayerLoop.CreatePrefab("TextLine");
        confirm.text.prefabText.AddComponent<TextMesh>();
        Action<string> menu = null;
        // The handler removes itself on its first call, so only the next load, the menu level's,
        // gets the InterfaceLink and its profile window. menu is declared null first so the lambda
        // can refer to itself.
        menu = level => { PlayerLoop.LevelLoading -= menu; BattleTests.Make<InterfaceLink>(new GameObject("Menu")).ProfileGUI = ProfileWindow(); };
        PlayerLoop.LevelLoading += menu;
        LevelManager.Instance.ChangeState(typeof(LevelManager_State_Menu));
        PlayerLoop.Run(120);
        return InterfaceLink.instance;
    }

    // The profile window as the Menu scene holds it, hidden: its buttons, radio group of profiles, boxes, text and animation
    static GameObject ProfileWindow()
    {
        GameObject go = new GameObject("Profile");
        go.active = false;
        // The window starts inactive. Its profile group has 13 radio buttons, and the window has
        // its four boxes and its enter and leave clips.
        BattleTests.Clips(go, 0.5f, "settings_enter", "settings_leave");
        ProfileWindow window = go.AddComponent<ProfileWindow>();
        window.okButton = Child<GUIButton>(go, "Ok");
        window.newButton = Child<GUIButton>(go, "New");
        Child<TextMesh>(window.newButton.gameObject, "Label");
        window.editButton = Child<GUIButton>(go, "Edit");
        window.deleteButton = Child<GUIButton>(go, "Delete");
        window.cancelButton = Child<GUIButton>(go, "Cancel");
        window.profileGroup = Group(go, 13);
        window.selProfileText = Child<TextMesh>(go, "Selected");
        window.box0 = Child<GUIGraphic>(go, "Box0");
        window.box1 = Child<GUIGraphic>(go, "Box1");
        window.box2 = Child<GUIGraphic>(go, "Box2");
        window.box3 = Child<GUIGraphic>(go, "Box3");
        return go;
    }

    // The demo's promotion as its prefab holds it: the message popup's parts, its buy, social and OK buttons, texts and entrance clip
    internal static void DemoPromoPopup()
    {
        DemoPromoPopup promo = BattleTests.Make<DemoPromoPopup>(PlayerLoop.CreatePrefab("UI/UserFeedback/DemoPromoPopup"));
        BattleTests.Clips(promo.gameObject, 0.5f, "demoEnding_enter");
        promo.Description.prefabText = promo.DescriptionShadow.prefabText = PlayerLoop.CreatePrefab("TextLine");
        promo.Description.prefabText.AddComponent<TextMesh>();
    }

    // The options window as its prefab holds it: radio groups of buttons with their labels, boxes, texts and its animation
    static SettingsWindow SettingsWindow()
    {
        GameObject go = new GameObject("Settings");
        // The window is built inactive and activated only after every field is set. The resolution
        // group has 20 buttons, enough for the index 6 used above.
        go.active = false;
        go.AddComponent<Animation>();
        go.animation.AddClip(new AnimationClip(), "settings_enter");
        go.animation.AddClip(new AnimationClip(), "settings_leave");
        SettingsWindow window = go.AddComponent<SettingsWindow>();
        window.cancelButton = Child<GUIButton>(go, "Cancel");
        window.applyButton = Child<GUIButton>(go, "Apply");
        window.musicGroup = Group(go, 2);
        window.soundGroup = Group(go, 2);
        window.controlGroup = Group(go, 2);
        window.windowGroup = Group(go, 2);
        window.rezGroup = Group(go, 20);
        window.qualityGroup = Group(go, 6);
        window.box0 = Child<GUIGraphic>(go, "Box0");
        window.box1 = Child<GUIGraphic>(go, "Box1");
        window.box2 = Child<GUIGraphic>(go, "Box2");
        window.box3 = Child<GUIGraphic>(go, "Box3");
        window.selQualityText = Child<TextMesh>(go, "Quality");
        window.selRezText = Child<TextMesh>(go, "Resolution");
        window.language = Child<TextMesh>(go, "Language");
        go.active = true;
        return window;
    }

    static GUIRadioButtonGroup Group(GameObject parent, int count)
    {
        GameObject go = new GameObject("Group");
        go.transform.parent = parent.transform;
        // The buttons and their labels are added while the group object is inactive, and the group
        // component after them, so all of them exist when it is activated.
        go.active = false;
        for (int i = 0; i < count; i++)
        {
            Child<TextMesh>(Child<GUIRadioButton>(go, "Button" + i).gameObject, "Label");
        }
        GUIRadioButtonGroup group = go.AddComponent<GUIRadioButtonGroup>();
        go.active = true;
        return group;
    }

    static T Child<T>(GameObject parent, string name) where T : Component
    {
        // Unlike the Child helper in MapTests, no MeshRenderer is added here.
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child.AddComponent<T>();
    }
}
