/*
 * These tests drive a running game through the PlayerLoop harness. Each one starts a new game on
 * the map, walks onto the camp's node, and checks the nexus that loads: its shown locations and
 * actions, the windows the action buttons open, and leaving. BuildLevel is hooked to
 * PlayerLoop.LevelLoading, so every loaded level gets a camera and each "Location" level gets its
 * nexus scene built as it loads, while mLevels records the load order. Popup and window prefabs
 * are made in each test just before the action that opens them. Conversation, battle and quest
 * logs are written straight into the player to meet a location's conditions.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using Xunit;

// J15: a nexus entered from its map node, its locations and their actions, leaving it. The nexus level is built
// as its scene holds it (UnityNexus, its locations with their action buttons, the menu, EnterNexus with its intro).
public class NexusTests : IDisposable
{
    /// <summary>
    /// The player taken after ResetPlayer; all logs the tests write go to this one.
    /// </summary>
    readonly PlayerController mPlayer;
    /// <summary>
    /// Names of the loaded levels in load order, filled by BuildLevel, e.g. the map and then
    /// Location01.
    /// </summary>
    readonly List<string> mLevels = new List<string>();
    /// <summary>
    /// Colour of the DefaultTransition material at the moment a Location level loads, read in
    /// BuildLevel so the gate test can check it.
    /// </summary>
    Color mTransitionColor;

    // A new game on the map, its intro seen
    public NexusTests()
    {
        StartTests.StartGame();
        // The transition prefab gets the components DefaultTransition uses, and its GUIGraphic
        // draws with the main camera.
        GameObject transition = PlayerLoop.CreatePrefab("DefaultTransition");
        transition.AddComponent<MeshRenderer>();
        transition.AddComponent<GUIGraphic>().renderCamera = Camera.main;
        transition.AddComponent<Animation>();
        transition.AddComponent<DefaultTransition>();
        GameManager.Instance.firstLoad = false;
        // Hooked before Reset and the state change, so the map level that ChangeState loads is
        // recorded first in mLevels and gets its camera.
        PlayerLoop.LevelLoading += BuildLevel;
        GameManager.Instance.Reset();
        GameManager.Instance.ResetPlayer();
        mPlayer = LevelManager.Instance.Player;
        // Puts the current map node's id in the player's Counter; entering a nexus later adds the
        // nexus id to the same Counter.
        mPlayer.Counter.Add(MapManager.Instance.Current.Id);
        LevelManager.Instance.ChangeState(typeof(LevelManager_State_Map));
        // Running 150 frames lets the map state and its level load settle before a test starts.
        PlayerLoop.Run(150);
    }

    // The quests are shared by the games: they go back as they were; the LevelManager goes back to the menu
    public void Dispose()
    {
        // Each quest is set back to DESACTIVATED, including any that a test set to FINISHED.
        foreach (Quest quest in QuestManager.Instance.sortedList) quest.ChangeQuestStatus(QuestStatusType.DESACTIVATED);
        // The substate goes to Idle before the state changes, so a dialog or inventory left open
        // by a test is closed first.
        LevelManager.Instance.ChangeSubState(typeof(LevelManager_SubState_Idle));
        LevelManager.Instance.ChangeState(typeof(LevelManager_State_Menu));
        PlayerLoop.Run(120);
    }

    [Fact]
    public void TheNodeEntersTheNexusWithItsVisibleLocationsAndActions()
    {
        // Counts the emHandler calls; the handler is removed right after entering so it does not
        // stay on the camp nexus.
        int entered = 0;
        Nexus camp = NexusManager.Instance.Get("nexus_camp");
        Nexus.ExternalMsgHandler onEnter = (s, e) => entered++;
        camp.emHandler += onEnter;
        UnityNexus nexus = Enter();
        camp.emHandler -= onEnter;

        Assert.IsType<LevelManager_State_Nexus>(LevelManager.Instance.CurrentState);
        // Exactly two loads are expected: the map from the constructor, then Location01 for the
        // camp.
        Assert.Equal(new[] { "Map_GrimWhyte_newNodes", "Location01" }, mLevels);
        Assert.Equal(1, entered);
        Assert.True(mPlayer.Counter.HasKey("nexus_camp"));
        Assert.Equal("nexus_camp", mPlayer.LastNexusID);
        Assert.Equal("node_camp", mPlayer.LastNexusNodeID);
        // With no logs only two locations are shown, and the trader stays hidden.
        Assert.Equal(new[] { "Elder Rowan: Talk Quest", "The Grey Duelist: Duel Talk" }, Shown(nexus));

        // Once conv_trader is logged, the trader's location shows after one frame, listed between
        // the others because Shown follows the locations' order.
        Talked("conv_trader");
        PlayerLoop.Frame();
        Assert.Equal(new[] { "Elder Rowan: Talk Quest", "Mossback the Peddler: Trade", "The Grey Duelist: Duel Talk" }, Shown(nexus));
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void ADuelOpensTheBattlePopupWithItsBattleAndTheLocationsShowAgainAfter()
    {
        UnityNexus nexus = Enter();
        // The popup prefab has to exist before the Duel button opens it.
        NewBattlePopupPrefab();

        Button(nexus, 2, "Duel").CallNexusAction();
        PlayerLoop.Run(2);

        NewBattlePopup popup = Assert.IsType<NewBattlePopup>(LevelManager.Instance.CurrentWindow);
        Assert.Equal("battle_duel", popup.battleId);
        Assert.Equal("battle_duel", BattleManager.Instance.Current.Data.Id);
        // While the battle popup is open, the duelist's location is marked not visible.
        Assert.True(nexus.locations[2].location.notVisible);
        popup.OnClosed(EventArgs.Empty);

        // back from the battle (ResultScreen), the nexus shows its locations again
        NexusManager.Instance.GoToScene(mPlayer.LastNexusID, false);
        PlayerLoop.Run(150);
        // UnityNexus.Instance is read again because BuildLevel builds a new scene on every
        // Location load, so the old reference is stale.
        Assert.Equal(new[] { "Elder Rowan: Talk Quest", "The Grey Duelist: Duel Talk" }, Shown(UnityNexus.Instance));
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void TradeOpensTheInventoryWithTheNPC()
    {
        UnityNexus nexus = Enter();
        Talked("conv_trader");
        PlayerLoop.Frame();
        GameObject prefab = PlayerLoop.CreatePrefab("TradeInventory");
        TradeInventory trade = prefab.AddComponent<TradeInventory>();
        trade.enabled = false; // its window (Start) is the inventory's part
        trade.mSlideMaster = prefab.AddComponent<SlideMaster>();
        // The slide master needs a slider object, made here as a child of the prefab.
        trade.mSlideMaster.slider = Child<Transform>(prefab, "Slider").gameObject;

        // Location 1 is the trader once its conversation is logged.
        Button(nexus, 1, "Trade").CallNexusAction();
        PlayerLoop.Run(2);

        Assert.IsType<LevelManager_SubState_Inventory>(LevelManager.Instance.CurrentSubState);
        Assert.Same(NPCManager.Instance.Get("npc_trader"), LevelManager.Instance.tradeWindow.mTraderNPC);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void TheQuestActionStartsTheQuestFromTheNPC()
    {
        UnityNexus nexus = Enter();
        // The quest popup prefab is disabled, like the trade one.
        PlayerLoop.CreatePrefab("NewQuestPopUp").AddComponent<NewQuestPopUp>().enabled = false;

        // Location 0 is the elder, whose Quest button gives quest_gather.
        Button(nexus, 0, "Quest").CallNexusAction();
        PlayerLoop.Run(2);

        NewQuestPopUp popup = Assert.IsType<NewQuestPopUp>(LevelManager.Instance.CurrentWindow);
        Assert.Same(QuestManager.Instance.Get("quest_gather"), popup.quest);
        Assert.Equal("npc_elder", popup.quest.NPCGiver);
        // The popup is closed and two frames run so the nexus handles the close before Dispose.
        popup.OnClosed(EventArgs.Empty);
        PlayerLoop.Run(2);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void TheWonDuelSwapsTheDuelistsIdentityAndOpensTheOtherDuel()
    {
        UnityNexus nexus = Enter();
        // With the duel won, one frame later the duelist shows a second Duel button, giving "The
        // Grey Duelist: Duel Talk Duel".
        Won("battle_duel");
        PlayerLoop.Frame();
        Assert.Equal("The Grey Duelist: Duel Talk Duel", Shown(nexus)[1]);

        // After 90 more frames the duelist's name has changed and exactly one FlamingPortrait sits
        // under its portrait.
        PlayerLoop.Run(90);
        Assert.Equal("The Wolf Priest", nexus.locations[2].npcName.text);
        Assert.Single(nexus.locations[2].npcPortrait.GetComponentsInChildren<Transform>(), t => t.name.StartsWith("FlamingPortrait"));
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void AFinishedQuestSwitchesToTheGateWhereTheConversationStartsItself()
    {
        // The quest log is added and the quest set to FINISHED before entering, so the camp
        // switches to the gate as it loads.
        Quest quest = QuestManager.Instance.Get("dd3def5b20473bfc76c6337517638bff");
        mPlayer.QuestLogs.Add(quest.Id, new QuestLog(quest));
        quest.QuestStatus = QuestStatusType.FINISHED;
        // The conversation window is given to GameManager before entering, because the gate starts
        // its conversation on its own.
        ConversationWindow();

        UnityNexus nexus = Enter();

        Assert.Equal("cf10cb1760e7c8e7491b3ff06399ca69", NexusManager.Instance.Current.Data.Id);
        // A third load, Location03, shows the switch from the camp to the gate nexus.
        Assert.Equal(new[] { "Map_GrimWhyte_newNodes", "Location01", "Location03" }, mLevels);
        Assert.Equal(Color.white, mTransitionColor);
        // The transition was white while Location03 loaded, and the white flag was cleared
        // afterwards.
        Assert.False(LevelManager.Instance.NextNexusLoadIsWhite);
        LevelManager_SubState_Dialog dialog = Assert.IsType<LevelManager_SubState_Dialog>(LevelManager.Instance.CurrentSubState);
        Assert.Equal("conv_elder", dialog.unityConversation.CurrentConversation.Data.Id);
        // After the automatic conversation has started, the gate no longer reports one pending.
        Assert.False(nexus.HasAutoConversation);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void LeavingIsRefusedWhileOneIsNotTalkedToOrTheDuelNotWonThenEscapeGoesBackToTheMap()
    {
        UnityNexus nexus = Enter();
        // Refused needs the OkPopup prefab for the nexus's message.
        OkPopupPrefab();

        // First the duel is won but no one is talked to, so leaving is refused.
        Won("battle_duel");
        Refused(nexus);
        // Then the win is cleared on the existing log while both conversations are logged, so
        // leaving is still refused.
        mPlayer.BattleLogs.Get("battle_duel").HasWin = false;
        Talked("conv_elder");
        Talked("conv_duelist");
        Refused(nexus);
        Won("battle_duel");
        // Escape is held for exactly one frame and then released, so it is read as a single press.
        Input.SetKey(KeyCode.Escape, true);
        PlayerLoop.Frame();
        Input.SetKey(KeyCode.Escape, false);
        PlayerLoop.Run(150);

        Assert.IsType<LevelManager_State_Map>(LevelManager.Instance.CurrentState);
        // The last level loaded is the map again.
        Assert.Equal("Map_GrimWhyte_newNodes", mLevels[mLevels.Count - 1]);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void AnActionWithoutConditionStartsItsQuestAndConversationAndALoadErrorDoesNotEscape()
    {
        UnityNexus nexus = Enter();
        // The elder's location data owns the actions built below.
        NexusLocationData elder = nexus.locations[0].location.Data;
        PlayerLoop.CreatePrefab("NewQuestPopUp").AddComponent<NewQuestPopUp>().enabled = false;
        ConversationWindow();

        // A choice with no condition whose action carries quest_gather opens the quest popup when
        // activated.
        Action(elder, "<choice><action id=\"3\"><param value=\"quest_gather\"/></action></choice>").Activate();
        PlayerLoop.Run(2);
        NewQuestPopUp popup = Assert.IsType<NewQuestPopUp>(LevelManager.Instance.CurrentWindow);
        Assert.Same(QuestManager.Instance.Get("quest_gather"), popup.quest);
        popup.OnClosed(EventArgs.Empty);
        PlayerLoop.Run(2);

        // A choice whose action carries conv_elder opens the dialog substate with that
        // conversation.
        Action(elder, "<choice><action id=\"2\"><param value=\"conv_elder\"/></action></choice>").Activate();
        PlayerLoop.Run(2);
        LevelManager_SubState_Dialog dialog = Assert.IsType<LevelManager_SubState_Dialog>(LevelManager.Instance.CurrentSubState);
        Assert.Equal("conv_elder", dialog.unityConversation.CurrentConversation.Data.Id);

        // Loading a choice that holds only a condition must not throw out of Load.
        Assert.Null(Record.Exception(() => Action(elder, "<choice><condition id=\"0\"/></choice>")));
        Assert.Empty(PlayerLoop.Exceptions);
    }

    // A choice of the location, as the nexus data holds one
    static NexusAction Action(NexusLocationData location, string xml)
    {
        // The XML is parsed and its root choice element is handed to Load, as when the nexus data
        // is read.
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(xml);
        NexusAction action = new NexusAction(location);
        action.Load(doc.DocumentElement);
        return action;
    }

    // The menu's leave button shows the nexus's message and the player stays
    static void Refused(UnityNexus nexus)
    {
        // Two frames let the popup open; after checking the message and the state, Ok closes it
        // and two more frames let it go.
        nexus.menu.leaveButton.buttonClicked();
        PlayerLoop.Run(2);
        OkPopup popup = Assert.IsType<OkPopup>(LevelManager.Instance.CurrentWindow);
        Assert.Equal("Talk to everyone and win your duel before you leave the camp.", popup.textfield.Text);
        Assert.IsType<LevelManager_State_Nexus>(LevelManager.Instance.CurrentState);
        popup.OnOkClicked();
        PlayerLoop.Run(2);
    }

    // The player reaches the camp's node on the map
    UnityNexus Enter()
    {
        // OnNode on the camp's node starts the load, and 150 frames cover the level load and the
        // nexus intro.
        NodeManager.Instance.Get("node_camp").OnNode();
        PlayerLoop.Run(150);
        return UnityNexus.Instance;
    }

    void Talked(string conversation)
    {
        // Writes a log for the conversation straight into the player, as if it had been held,
        // without running a dialog.
        mPlayer.ConversationLogs.Add(conversation, new ConversationLog(ConversationManager.Instance.Get(conversation)));
    }

    void Won(string battle)
    {
        mPlayer.BattleLogs.Add(battle, new BattleLog(BattleManager.Instance.GetData(battle)));
        // The win is set after Add, on the log the player now holds.
        mPlayer.BattleLogs.Get(battle).HasWin = true;
    }

    // "name: action action" for each location shown
    static List<string> Shown(UnityNexus nexus)
    {
        List<string> shown = new List<string>();
        foreach (UnityNexusLocation location in nexus.locations)
        {
            // A location counts as shown only if its name object is active, and only its active
            // buttons are listed.
            if (!location.npcName.gameObject.active) continue;
            string text = location.npcName.text + ":";
            foreach (UnityNexusAction action in location.npcActions)
                if (action.gameObject.active) text += " " + action.actionName.text;
            shown.Add(text);
        }
        return shown;
    }

    static UnityNexusAction Button(UnityNexus nexus, int location, string label)
    {
        // Array.Find returns null when no active button has that label, so a missing action fails
        // on the call that follows.
        return Array.Find(nexus.locations[location].npcActions, a => a.gameObject.active && a.actionName.text == label);
    }

    // Each level has its camera; the nexus scene: UnityNexus with 8 locations of 3 action buttons, its menu and title, EnterNexus with its intro
    void BuildLevel(string level)
    {
        mLevels.Add(level);
        // Every level gets a camera tagged MainCamera, so Camera.main finds one.
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        // Only Location levels get the nexus scene; the map gets just its camera.
        if (!level.StartsWith("Location")) return;
        // The colour is read while the level loads, that is, while the transition covers it.
        mTransitionColor = ((DefaultTransition)UnityEngine.Object.FindObjectOfType(typeof(DefaultTransition))).renderer.material.color;
        GameObject root = new GameObject("Nexus");
        root.tag = "Nexus";
        // The root stays inactive while it is built, so the components' Awake does not run until
        // every reference is set.
        root.active = false;
        UnityNexus nexus = root.AddComponent<UnityNexus>();
        GameObject menu = Inactive("Menu", root);
        nexus.menu = menu.AddComponent<UnityNexusMenu>();
        nexus.menu.inventoryButton = Child<GUIButton>(menu, "Inventory");
        nexus.menu.questlogButton = Child<GUIButton>(menu, "QuestLog");
        nexus.menu.openButton = Child<GUIButton>(menu, "Open");
        nexus.menu.leaveButton = Child<GUIButton>(menu, "Leave");
        nexus.menu.leaveIndicator = Inactive("LeaveIndicator", menu);
        // The nexus gets a FlamingPortrait prefab; the won duel shows one under the duelist's
        // portrait.
        nexus.flamingPortrait = PlayerLoop.CreatePrefab("FlamingPortrait");
        nexus.nexusTitleGo = Inactive("Title", root);
        // The title animation lasts one second and has no end event.
        nexus.nexusTitleGo.AddComponent<Animation>().clip = Clip("title", 1f, null);
        nexus.nexusTitleText = Child<TextMesh>(nexus.nexusTitleGo, "Text");
        nexus.locations = new UnityNexusLocation[8];
        // Eight locations of three buttons each; the buttons are made before the
        // UnityNexusLocation component is added.
        for (int i = 0; i < 8; i++)
        {
            GameObject go = Inactive("Location" + i, root);
            for (int j = 0; j < 3; j++)
            {
                GameObject action = Inactive("Action" + j, go);
                action.AddComponent<MeshRenderer>();
                action.AddComponent<GUIButton>();
                action.AddComponent<UnityNexusAction>();
                Child<TextMesh>(action, "Label");
            }
            UnityNexusLocation location = nexus.locations[i] = go.AddComponent<UnityNexusLocation>();
            location.npcName = Child<TextMesh>(go, "Name");
            location.portraitGlow = Child<GUIGraphic>(go, "Glow");
            location.exclamationMark = Child<GUIGraphic>(go, "Mark");
            location.npcFrame = Child<GUIGraphic>(go, "Frame");
            location.npcPortrait = Child<GUIGraphic>(go, "Portrait");
        }
        Animation intro = root.AddComponent<Animation>();
        // The intro ends with an OnAnimationFinish event at one second, and is also added under
        // the name "intro".
        intro.clip = Clip("intro", 1f, "OnAnimationFinish");
        intro.AddClip(intro.clip, "intro");
        root.AddComponent<EnterNexus>();
        // The children are switched on first and then the root, so everything wakes together.
        foreach (Transform child in root.transform) child.gameObject.active = true;
        root.active = true;
    }

    static AnimationClip Clip(string name, float length, string endEvent)
    {
        AnimationClip clip = new AnimationClip();
        clip.name = name;
        clip.length = length;
        // The end event is added only when a name is given, and it fires at the clip's length.
        if (endEvent != null) clip.AddEvent(new AnimationEvent { functionName = endEvent, time = length });
        return clip;
    }

    // The battle popup as its prefab holds it
    internal static void NewBattlePopupPrefab()
    {
        GameObject prefab = PlayerLoop.CreatePrefab("NewBattlePopup");
        prefab.AddComponent<Animation>();
        prefab.AddComponent<NewBattlePopup>();
        // The popup's children are nested: a group holding the avatar with its portrait and the
        // buttons object with its two buttons.
        GameObject group = Child<Transform>(prefab, "battleTransition_GUIGroup").gameObject;
        Child<GUIGraphic>(Child<Transform>(group, "battleTransition_avatar").gameObject, "Portrait");
        GameObject buttons = Child<Transform>(group, "battleTransitionButton").gameObject;
        Child<UnityButton>(buttons, "battleTransition_buttonRight");
        Child<UnityButton>(buttons, "battleTransition_buttonLeft");
    }

    static void OkPopupPrefab()
    {
        GameObject prefab = PlayerLoop.CreatePrefab("OkPopup");
        OkPopup ok = prefab.AddComponent<OkPopup>();
        ok.okButton = Child<GUIButton>(prefab, "Ok Button");
        ok.labelText = Child<TextMesh>(prefab, "Label");
        ok.textfield = Child<TextFieldMesh>(prefab, "Text");
        // The text field lays out its lines from a TextLine prefab, which needs a TextMesh.
        ok.textfield.prefabText = PlayerLoop.CreatePrefab("TextLine");
        ok.textfield.prefabText.AddComponent<TextMesh>();
    }

    // The conversation window that GameManager holds
    static void ConversationWindow()
    {
        GameObject prefab = PlayerLoop.CreatePrefab("ConversationWindow");
        UnityConversation window = prefab.AddComponent<UnityConversation>();
        window.skipButton = Child<GUIButton>(prefab, "Skip");
        window.continueButton = Child<GUIButton>(prefab, "Continue");
        window.npcPortrait = Child<GUIGraphic>(prefab, "Portrait");
        window.npcName = Child<TextMesh>(prefab, "Name");
        // changelingInfo is a plain object placed under the window.
        window.changelingInfo = new GameObject("Changeling");
        window.changelingInfo.transform.parent = prefab.transform;
        window.npcText = Child<TextFieldMesh>(prefab, "Text");
        window.npcText.prefabText = PlayerLoop.CreatePrefab("TextLine");
        window.npcText.prefabText.AddComponent<TextMesh>();
        // Kept by GameManager so the dialog substate can open this window.
        GameManager.Instance.ConversationWindow = prefab;
    }

    static GameObject Inactive(string name, GameObject parent)
    {
        GameObject go = new GameObject(name);
        // The object is made inactive before it is parented, so it stays off until BuildLevel
        // switches it on.
        go.active = false;
        go.transform.parent = parent.transform;
        return go;
    }

    internal static T Child<T>(GameObject parent, string name) where T : Component
    {
        // Each child gets a MeshRenderer and then the asked-for component, which is what the
        // helper returns.
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        child.AddComponent<MeshRenderer>();
        return child.AddComponent<T>();
    }
}
