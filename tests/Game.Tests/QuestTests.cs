/*
 * Drives the quest cycle through the game's own code. Each test starts a game on a fresh temporary
 * data folder, then picks conversation choices whose dialog actions accept, finish or turn in
 * quests, and presses Return to close each popup that follows. Start and NewGame build the quest
 * windows' prefabs and walk the menu's name popup to the map. Window, Wire, Place and Child give a
 * component's empty public fields generated children, at the paths its Awake looks up. The
 * managers are read through static Instance properties that outlive a test, so Dispose returns to
 * the menu before the folder is deleted.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// J18: quests accepted through their dialog action, progressed by each kind of condition, finished, turned in; the quest log; a save and a load.
public class QuestTests : IDisposable
{
    /// <summary>
    /// One folder per test instance under the system temp directory, named with a new GUID, so
    /// saves from one test never reach another; Dispose deletes it only if it was created.
    /// </summary>
    private readonly string mDisk = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "quests-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Reassigned after Continue in the save-and-load test, because the loaded game's player is
    /// read again from LevelManager.
    /// </summary>
    private PlayerController mPlayer;

    public QuestTests()
    {
        // Set before Start, so the game started there runs on this folder as its disk.
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", mDisk);
        Start();
        mPlayer = NewGame();
    }

    public void Dispose()
    {
        // Windows and states are closed while the folder still exists; only then is the variable
        // cleared and the folder removed.
        ToMenu();
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", null);
        if (Directory.Exists(mDisk)) Directory.Delete(mDisk, true);
    }

    // the windows left open close, the conversation ends, back to the menu
    static void ToMenu()
    {
        // Closing one window can leave another as current, so the loop runs until none is left,
        // with two frames after each close before CurrentWindow is read again.
        while (LevelManager.Instance.CurrentWindow != null)
        {
            LevelManager.Instance.CurrentWindow.OnClosed(EventArgs.Empty);
            PlayerLoop.Run(2);
        }
        // An open conversation is left for Idle before the state changes, so the menu is not
        // entered from inside a dialog.
        if (!(LevelManager.Instance.CurrentSubState is LevelManager_SubState_Idle))
        {
            LevelManager.Instance.ChangeSubState(typeof(LevelManager_SubState_Idle));
        }
        if (!(LevelManager.Instance.CurrentState is LevelManager_State_Menu))
        {
            LevelManager.Instance.ChangeState(typeof(LevelManager_State_Menu));
            // 120 frames give the change to the menu and its transition time to finish before the
            // next test's Start.
            PlayerLoop.Run(120);
        }
    }

    [Fact]
    public void AcceptingThroughTheDialogActionActivatesTheQuestWithItsGiverAndMarksItsObjectives()
    {
        // Choose returns the quest named by the choice's first action; until its popup's OK the
        // quest stays DESACTIVATED.
        Quest gather = Choose("conv_elder", "intro", 0);
        Assert.Equal(QuestStatusType.DESACTIVATED, gather.QuestStatus);
        Assert.IsType<NewQuestPopUp>(LevelManager.Instance.CurrentWindow);
        Ok();
        // Choice 2 of the trader's hello accepts quest_talk, as the log entry read below shows.
        Quest talk = Choose("conv_trader", "hello", 2);
        Ok();

        Assert.Equal(QuestStatusType.ACTIVATED, gather.QuestStatus);
        Assert.Equal("npc_elder", mPlayer.QuestLogs.Get("quest_gather").QuestGiver);
        Assert.Equal("npc_trader", mPlayer.QuestLogs.Get("quest_talk").QuestGiver);
        // The log entry's tempStatus follows the quest's status once it is accepted.
        Assert.Equal(QuestStatusType.ACTIVATED, mPlayer.QuestLogs.Get("quest_talk").tempStatus);
        Assert.True(gather.ConditionList[0].isActivated());
        // the relic is given in the trader's conversation; the duelist stands in the camp's nexus
        Assert.Contains(gather, NodeManager.Instance.Get("3d632a7f2ba4123ea6754b58e828a080").QuestObjective);
        Assert.True(NodeManager.Instance.Get("node_camp").HasQuestObjective);
        Assert.Contains(talk, Location("npc_duelist").QuestObjective);
        // accepted once only
        Choose("conv_elder", "intro", 0);
        // A second run of the same actions opens no NewQuestPopUp, so the quest is not accepted
        // twice.
        Assert.Null(LevelManager.Instance.CurrentWindow);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void GatheringTheCardsFinishesTheQuestAndTurningItInAtTheFinisherArchivesItWithItsLoot()
    {
        Quest gather = Choose("conv_elder", "intro", 0);
        Ok();
        // Shield uses counted before the reward, so the turn-in can be checked as exactly one
        // more.
        int shields = mPlayer.mInventory.SearchForNumOfUses("pc_iron_shield");
        // another card, and turning it in before it is finished, change nothing
        mPlayer.mInventory.AddingCard(PowercardManager.Instance.Get("pc_fire_bolt").Clone(), 1);
        Choose("conv_elder", "relic_found", 0);
        Assert.Equal(QuestStatusType.ACTIVATED, gather.QuestStatus);
        Assert.Null(LevelManager.Instance.CurrentWindow);
        // Choice 3 of the trader's hello hands over the relic, which meets the gather condition
        // and finishes the quest.
        Choose("conv_trader", "hello", 3);
        Ok();

        Assert.Equal(QuestStatusType.FINISHED, gather.QuestStatus);
        Assert.Equal(QuestStatusType.FINISHED, mPlayer.QuestLogs.Get("quest_gather").tempStatus);
        // Once finished, the finisher marks move onto the camp node and the elder's location, and
        // the objective mark is dropped.
        Assert.Contains(gather, NodeManager.Instance.Get("node_camp").QuestFinish);
        Assert.Contains(gather, Location("npc_elder").QuestFinish);
        Assert.Empty(NodeManager.Instance.Get("3d632a7f2ba4123ea6754b58e828a080").QuestObjective);
        Assert.IsType<FinishQuestPopUp>(LevelManager.Instance.CurrentWindow);
        Ok();
        // its finisher action takes the relic back
        Assert.Equal(0, mPlayer.mInventory.GetNumOfPCType("pc_quest_relic"));
        // A second Return after the relic is taken back; the quest still stays FINISHED until it
        // is turned in.
        Ok();
        Assert.Equal(QuestStatusType.FINISHED, gather.QuestStatus);

        // The same elder choice that changed nothing before now opens the completion popup,
        // because the quest is FINISHED.
        Choose("conv_elder", "relic_found", 0);
        Assert.IsType<CompleteQuestPopUp>(LevelManager.Instance.CurrentWindow);
        Ok();
        Assert.Equal(QuestStatusType.ARCHIVED, gather.QuestStatus);
        Assert.Equal(QuestStatusType.ARCHIVED, mPlayer.QuestLogs.Get("quest_gather").tempStatus);
        // The reward adds exactly one use of pc_iron_shield: with 2 uses before, 3 after.
        Assert.Equal(shields + 1, mPlayer.mInventory.SearchForNumOfUses("pc_iron_shield"));
        Assert.Empty(NodeManager.Instance.Get("node_camp").QuestFinish);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void TravellingToTheNexusFinishesTheQuestWhoseClosedPopupRunsItsConversationAndArchivesIt()
    {
        // Choice 1 of the trader's hello accepts the quest whose objective is the camp node.
        Quest travel = Choose("conv_trader", "hello", 1);
        Ok();
        Assert.Contains(travel, NodeManager.Instance.Get("node_camp").QuestObjective);
        NexusManager.Instance.GoToScene("nexus_camp", false);
        // 120 frames let the scene change and its transition run before the entry animation's end
        // is raised by hand.
        PlayerLoop.Run(120);
        // the nexus scene's entry animation ends: the window hidden by the transition shows
        LevelManager.Instance.SetPriority();

        Assert.Equal(QuestStatusType.FINISHED, travel.QuestStatus);
        Assert.IsType<FinishQuestPopUp>(LevelManager.Instance.CurrentWindow);
        Ok();
        // Closing the finish popup starts the quest's conversation, and the completion popup shows
        // inside that dialog substate.
        Assert.IsType<LevelManager_SubState_Dialog>(LevelManager.Instance.CurrentSubState);
        Assert.IsType<CompleteQuestPopUp>(LevelManager.Instance.CurrentWindow);
        // Fire bolt uses counted before the reward, to check the turn-in adds exactly one.
        int bolts = mPlayer.mInventory.SearchForNumOfUses("pc_fire_bolt");
        Ok();
        Assert.Equal(QuestStatusType.ARCHIVED, travel.QuestStatus);
        Assert.Equal(bolts + 1, mPlayer.mInventory.SearchForNumOfUses("pc_fire_bolt"));
        // the reward's card notice shows over the hidden talk; after its OK the talk goes on: the elder writes his words, then waits for the player
        UnityConversation talk = ((LevelManager_SubState_Dialog)LevelManager.Instance.CurrentSubState).unityConversation;
        Assert.True(Assert.IsType<NewPowercardPopup>(LevelManager.Instance.CurrentWindow).gameObject.active);
        Assert.False(talk.gameObject.active);
        Ok();
        Assert.True(talk.gameObject.active);
        // No popup is left queued behind the conversation once the card notice is closed.
        Assert.False(LevelManager.Instance.HasPopUpQueued);
        PlayerLoop.Run(120);
        // 120 frames let the elder's words be written before the continue button shows.
        Assert.True(talk.continueButton.gameObject.active);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void TalkingToTheNpcArchivesTheQuestAndWinningTheBattleFinishesIt()
    {
        // quest_talk is accepted first; its target is the duelist, as the first test checks.
        Quest talk = Choose("conv_trader", "hello", 2);
        Ok();
        Quest battle = Choose("conv_duelist", "hello", 0);
        Ok();
        Assert.Contains(battle, NodeManager.Instance.Get("node_road").QuestObjective);
        // Setting HasWin and running two frames is enough for the battle condition to finish the
        // quest, with no battle fought.
        mPlayer.BattleLogs.Get("battle_wolves").HasWin = true;
        PlayerLoop.Run(2);
        Assert.Equal(QuestStatusType.FINISHED, battle.QuestStatus);
        Assert.Contains(battle, Location("npc_duelist").QuestFinish);
        // Closes the finish popup; the turn-in mark stays on the duelist.
        Ok();

        // The talk event at the duelist finishes quest_talk and opens its completion popup right
        // away, so it goes straight to ARCHIVED.
        Location("npc_duelist").BroadcastTalkEvent();
        PlayerLoop.Run(2);
        Assert.IsType<CompleteQuestPopUp>(LevelManager.Instance.CurrentWindow);
        Ok();
        Assert.Equal(QuestStatusType.ARCHIVED, talk.QuestStatus);
        // A second Return closes what the completion popup leaves open before the next
        // conversation.
        Ok();
        // Choice 1 of the duelist's hello turns in the finished battle quest, which clears the
        // duelist's finish marks.
        Choose("conv_duelist", "hello", 1);
        Ok();
        Assert.Equal(QuestStatusType.ARCHIVED, battle.QuestStatus);
        Assert.Empty(Location("npc_duelist").QuestFinish);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    // a quest accepted in one game, its nexus entered in the next (each after a restart) before it is taken up there: each later game takes it up afresh, marks and all
    [Fact]
    public void ANewGameStartsTheQuestsAfreshWhateverTheFormerGamesMet()
    {
        Quest travel = Choose("conv_trader", "hello", 1);
        Ok();
        Choose("conv_duelist", "hello", 0);
        Ok();
        // ToMenu, Start and NewGame restart the game on the same folder, as a player would.
        ToMenu();
        Start();
        NewGame();
        // The camp nexus is entered before the quest is taken up again in this game, so a FINISHED
        // or skipped quest here would show the former game carried over.
        NexusManager.Instance.GoToScene("nexus_camp", false);
        PlayerLoop.Run(120);
        Choose("conv_trader", "hello", 1);
        Ok();
        // travel is the same Quest object across games, so this reads the status the new game gave
        // it.
        Assert.Equal(QuestStatusType.ACTIVATED, travel.QuestStatus);
        Assert.Contains(travel, NodeManager.Instance.Get("node_camp").QuestObjective);
        ToMenu();
        Start();
        NewGame();
        Choose("conv_trader", "hello", 1);
        Ok();
        Assert.Equal(QuestStatusType.ACTIVATED, travel.QuestStatus);
        Assert.Contains(travel, NodeManager.Instance.Get("node_camp").QuestObjective);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void AfterASaveAndALoadTheSavedQuestsComeBackActiveAndStillProgressAndLaterOnesAreGone()
    {
        Quest battle = Choose("conv_duelist", "hello", 0);
        Ok();
        // The save holds only the battle quest, accepted just before it.
        GameManager.Instance.Save(true);
        Quest talk = Choose("conv_trader", "hello", 2);
        Ok();
        // The win finishes the battle quest after the save; Return closes its finish popup.
        mPlayer.BattleLogs.Get("battle_wolves").HasWin = true;
        Ok();
        Assert.Equal(QuestStatusType.FINISHED, battle.QuestStatus);

        // Back to the menu without saving again, so quest_talk and the win are not in the save.
        LevelManager.Instance.ChangeState(typeof(LevelManager_State_Menu));
        PlayerLoop.Run(120);
        Start();
        // Continue loads the save on the fresh start.
        Menu.Continue();
        PlayerLoop.Run(120);
        mPlayer = LevelManager.Instance.Player;
        // The saved quest returns ACTIVATED, its objective mark restored, and quest_talk is back
        // to DESACTIVATED.
        Assert.Equal(QuestStatusType.ACTIVATED, battle.QuestStatus);
        Assert.Equal(QuestStatusType.DESACTIVATED, talk.QuestStatus);
        Assert.Contains(battle, NodeManager.Instance.Get("node_road").QuestObjective);
        mPlayer.BattleLogs.Get("battle_wolves").HasWin = true;
        // The loaded quest still listens to the battle log: a new win finishes it again.
        PlayerLoop.Run(2);
        Assert.Equal(QuestStatusType.FINISHED, battle.QuestStatus);
        Assert.IsType<FinishQuestPopUp>(LevelManager.Instance.CurrentWindow);
        Ok();
        Choose("conv_trader", "hello", 2);
        // quest_talk can be accepted again, since the loaded game never met it.
        Assert.IsType<NewQuestPopUp>(LevelManager.Instance.CurrentWindow);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void TheQuestLogShowsActiveAndFinishedQuestsUnderActiveFourAPageAndArchivedOnesUnderDone()
    {
        string[] ids = { "quest_nexus", "001bc108e168df9add154f09dd91fe68", "quest_talk", "dd3def5b20473bfc76c6337517638bff", "quest_gather", "quest_battle" };
        QuestStatusType[] statuses = { QuestStatusType.ACTIVATED, QuestStatusType.FINISHED, QuestStatusType.ACTIVATED, QuestStatusType.ARCHIVED, QuestStatusType.ACTIVATED, QuestStatusType.ACTIVATED };
        // Log entries and statuses are set directly, in this order, without dialog actions; the
        // order decides the list below.
        for (int i = 0; i < ids.Length; i++)
        {
            mPlayer.QuestLogs.Add(ids[i], new QuestLog(QuestManager.Instance.Get(ids[i])));
            QuestManager.Instance.Get(ids[i]).QuestStatus = statuses[i];
        }
        QuestLogPopup prefab = Window<QuestLogPopup>("questTitle=titleText", "questSummary=Scrollview Quest Summary/Items/Quest Summary GO/QuestSummary",
            "closeButton=Ok Button", "status=Items/Status_text/STATUS_active_done",
            "statusShadow=Items/Status_text/STATUS_active_done/STATUS_active_done_shadow");
        // The list page prefab holds four elements, so the Active tab shows four quests a page.
        QuestListPage page = PlayerLoop.CreatePrefab("UI/QuestLog/QuestListPage").AddComponent<QuestListPage>();
        page.mQuestElements = new System.Collections.Generic.List<QuestListElement>();
        for (int i = 0; i < 4; i++)
        {
            QuestListElement element = Child<QuestListElement>(page.gameObject, "Quest" + i);
            element.gameObject.AddComponent<GUIButton>();
            Wire(element, typeof(MonoBehaviour));
            page.mQuestElements.Add(element);
        }

        // the arrow's place in the window's layout
        prefab.mQuestArrow.transform.localPosition = new Vector3(-120, 150, -2);

        // the J key on the map
        QuestLogPopup log = IPopUp.Create<QuestLogPopup>();
        log.SetQuestLog(mPlayer.QuestLogs);
        PlayerLoop.Run(2);
        // Active quests come first in log order, then finished ones: nexus, talk, gather and
        // battle fill page one, and the FINISHED quest at index 1 goes to page two.
        Assert.Equal(new[] { "quest_nexus", "quest_talk", "quest_gather", "quest_battle" }, Quests(log.mSlideMaster.GetCurrentGOList()[0]));
        Assert.Equal(new[] { "001bc108e168df9add154f09dd91fe68", null, null, null }, Quests(log.mSlideMaster.GetCurrentGOList()[1]));
        Assert.Equal(StringTable.Instance.GetString("quest_nexus_name"), log.questTitle.Text);

        // The window keeps the arrow's position set on its prefab.
        Assert.Equal(new Vector3(-120, 150, -2), log.mQuestArrow.transform.localPosition);
        log.nextButton.buttonClicked();
        Assert.Equal(StringTable.Instance.GetString("quest_talk_name"), log.questTitle.Text);
        // One next click moves the arrow down one row, 80 units: y 150 becomes 70.
        Assert.Equal(new Vector3(-120, 70, -2), log.mQuestArrow.transform.localPosition);
        log.NextQuestListPage.buttonClicked();
        // Four quests a page, so the next page starts at index 4, the fifth quest.
        Assert.Equal(4, log.mCurrentQuestIndex);
        Assert.Equal(StringTable.Instance.GetString("3297ac2135fffb2006b6c5f423edd51b"), log.status.text);
        // The Done tab lists only the ARCHIVED quest; empty slots read null.
        log.doneButton.buttonClicked();
        Assert.Equal(new[] { "dd3def5b20473bfc76c6337517638bff", null, null, null }, Quests(log.mSlideMaster.GetCurrentGOList()[0]));
        Assert.Equal(StringTable.Instance.GetString("quest_skullgrim_name"), log.questTitle.Text);
        log.closeButton.buttonClicked();
        PlayerLoop.Run(2);
        // Closing the log leaves no window current.
        Assert.Null(LevelManager.Instance.CurrentWindow);
        // a window given no quest log opens on an empty log
        IPopUp.Create<QuestLogPopup>();
        PlayerLoop.Run(2);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    static string[] Quests(GameObject page)
    {
        // One entry per element of the page, null where an element holds no quest, so a page
        // always gives four entries.
        return page.GetComponent<QuestListPage>().mQuestElements.ConvertAll(e => e.mQuestData == null ? null : e.mQuestData.Id).ToArray();
    }

    /// <summary>
    /// Only valid while the menu state is current; the cast throws otherwise.
    /// </summary>
    static LevelManager_State_Menu Menu { get { return (LevelManager_State_Menu)LevelManager.Instance.CurrentState; } }

    // A (re)start of the game on the same disk, with the prefabs of the windows that quests open
    static void Start()
    {
        // Starts the game anew on the folder set by the constructor; a restart calls this again
        // after ToMenu.
        StartTests.StartGame();
        GameObject transition = PlayerLoop.CreatePrefab("DefaultTransition");
        transition.AddComponent<MeshRenderer>();
        transition.AddComponent<GUIGraphic>().renderCamera = Camera.main;
        transition.AddComponent<Animation>();
        // The transition needs these two clip names to play when windows open and close.
        transition.animation.AddClip(new AnimationClip(), "OnOpenTransition");
        transition.animation.AddClip(new AnimationClip(), "OnCloseTransition");
        transition.AddComponent<DefaultTransition>();
        GameManager.Instance.firstLoad = false;

        // TextLine is the prefab that TextFieldMesh fields write their lines with; Wire loads it
        // for them.
        PlayerLoop.CreatePrefab("TextLine").AddComponent<TextMesh>();
        PlayerLoop.CreatePrefab("Powercard").AddComponent<PowerCardObject>();
        // Each "field=path" places that field's part where the window's Awake looks it up.
        Window<NewQuestPopUp>("title=Scrollview All/Items/titleText", "titleShadow=Scrollview All/Items/titleTextShadow",
            "questObjectiveTitle=Scrollview All/Items/Quest Objectives", "rewardText=Scrollview All/Items/Rewards",
            "questObjectives=Scrollview All/Items/questObjectivesText", "questDescription=Scrollview All/Items/questInfoText",
            "portrait=Scrollview All/Items/Portrait_Frame/Portrait", "acceptButton=Ok Button");
        Window<FinishQuestPopUp>();
        Window<CompleteQuestPopUp>("title=Scrollview All/Items/questTitle", "titleShadow=Scrollview All/Items/questTitleShadow",
            "questCompleteDescription=Scrollview All/Items/questInfoText", "portrait=Scrollview All/Items/Portrait_Frame/Portrait",
            "acceptButton=Ok Button", "scrollview=Scrollview All");
        Window<NewPowercardPopup>();
        Window<NewAllyPopup>();
        GameObject conversation = PlayerLoop.CreatePrefab("ConversationWindow");
        // The conversation window's fields are filled the same way, up to MonoBehaviour, with no
        // paths.
        Wire(conversation.AddComponent<UnityConversation>(), typeof(MonoBehaviour));
        GameManager.Instance.ConversationWindow = conversation;
    }

    // A new game from the menu's name popup, on to the map (its intro seen)
    static PlayerController NewGame()
    {
        // Objects are made inactive and their fields set first, so their Awake runs with the
        // fields filled once activated.
        GameObject link = new GameObject("InterfaceLink");
        link.active = false;
        GameObject go = new GameObject("profile_popup");
        go.active = false;
        NamePopup popup = go.AddComponent<NamePopup>();
        popup.okButton = Child<GUIButton>(go, "Ok");
        popup.cancelButton = Child<GUIButton>(go, "Cancel");
        go.active = true;
        // The popup stays hidden until ShowNamePopup shows it.
        go.SetActiveRecursively(false);
        link.AddComponent<InterfaceLink>().NameGUI = go;
        Menu.ShowNamePopup(NamePopup.Mode.NEW_GAME, "Ann");
        popup.OkDelegate();
        // The map's id counted for the player marks its intro as seen, so the game goes straight
        // to the map.
        LevelManager.Instance.Player.Counter.Add(Manager<MapData, MapManager>.Instance.Current.Id);
        // 150 frames let the new game reach the map state.
        PlayerLoop.Run(150);
        Assert.IsType<LevelManager_State_Map>(LevelManager.Instance.CurrentState);
        return LevelManager.Instance.Player;
    }

    // The choice of a conversation's dialog, picked: its actions run; the quest of its first action
    static Quest Choose(string conversation, string dialog, int choice)
    {
        // Dialogs are looked up by key and choices by zero-based index.
        ChoiceData data = ConversationManager.Instance.GetData(conversation).Dialogs[dialog].Choices[choice];
        // Every action of the choice runs in order, as picking it in the dialog would.
        data.Actions.ForEach(delegate(DialogAction action) { action.Activate(); });
        PlayerLoop.Run(2);
        // The first action's first parameter is read as a quest id; a choice whose first action
        // names no quest returns what Get returns for that id.
        return QuestManager.Instance.Get(data.Actions[0].Params[0]);
    }

    static NexusLocation Location(string npc)
    {
        // An NPC's location is found through its nexus: the location data's owner id gives the
        // nexus, then its id gives the location.
        NexusLocationData data = NexusManager.Instance.GetNexusLocationDataByNPCID(npc);
        return NexusManager.Instance.Get(data.OwnerId).Locations[data.Id];
    }

    // Return pressed and let go over the current window
    static void Ok()
    {
        // The key is held for one frame so the window sees it pressed, then released, with two
        // frames to let the window's reaction settle.
        Input.SetKey(KeyCode.Return, true);
        PlayerLoop.Frame();
        Input.SetKey(KeyCode.Return, false);
        PlayerLoop.Run(2);
    }

    // A window's prefab as the editor holds it: under each of its fields, a child with that part; the parts that its Awake
    // finds by their path are at that path ("field=a/b/name")
    static T Window<T>(params string[] paths) where T : IPopUp
    {
        // The prefab is named after the window's type, e.g. "NewQuestPopUp", the name the game's
        // popup creation loads.
        GameObject prefab = PlayerLoop.CreatePrefab(typeof(T).Name);
        T window = prefab.AddComponent<T>();
        Wire(window, typeof(IPopUp), paths);
        return window;
    }

    static void Wire(Component part, Type upTo, params string[] paths)
    {
        // Walks from the concrete type up to, but not into, upTo or MonoBehaviour; DeclaredOnly
        // handles each field once, at the type that declares it. With upTo IPopUp, IPopUp's own
        // fields are left alone.
        for (Type t = part.GetType(); t != upTo && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (FieldInfo field in t.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                // Fields already set, by hand or by a field initializer, are kept.
                if (field.GetValue(part) != null) continue;
                if (field.FieldType == typeof(GameObject))
                {
                    field.SetValue(part, Place(part.gameObject, field.Name, paths));
                }
                else if (typeof(Component).IsAssignableFrom(field.FieldType))
                {
                    // A component field gets a new component of its exact declared type on the
                    // placed child.
                    Component child = Place(part.gameObject, field.Name, paths).AddComponent(field.FieldType);
                    field.SetValue(part, child);
                    // Graphics get a renderer, text fields the TextLine prefab, and slide masters
                    // and radio groups their own parts, as the windows use them.
                    if (child is GUIGraphic) child.gameObject.AddComponent<MeshRenderer>();
                    if (child is TextFieldMesh) ((TextFieldMesh)child).prefabText = (GameObject)Resources.Load("TextLine");
                    if (child is SlideMaster) Wire(child, typeof(MonoBehaviour));
                    if (child is GUIRadioButtonGroup) { Child<GUIRadioButton>(child.gameObject, "Active"); Child<GUIRadioButton>(child.gameObject, "Done"); }
                }
            }
        }
    }

    // The child of a field: named after it, or at its path when given, made along the path where missing
    static GameObject Place(GameObject root, string field, string[] paths)
    {
        // "questTitle=titleText" gives questTitle the path titleText; matching on field plus "="
        // keeps "title" from taking "titleShadow=…". Without a match the child is named after the
        // field.
        string path = Array.Find(paths, p => p.StartsWith(field + "="));
        foreach (string name in (path == null ? field : path.Substring(field.Length + 1)).Split('/'))
        {
            Transform next = root.transform.Find(name);
            // Existing children are reused, so paths sharing "Scrollview All/Items" build that
            // part once.
            root = next != null ? next.gameObject : Child<Transform>(root, name).gameObject;
        }
        return root;
    }

    static T Child<T>(GameObject parent, string name) where T : Component
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        // A component the new object already has, such as its Transform, is returned instead of
        // added again.
        return child.GetComponent<T>() ?? child.AddComponent<T>();
    }
}
