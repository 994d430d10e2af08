/*
 * Checks the records kept across games: battle statistics folded into the current profile's
 * PlayerStatistics, achievement unlocks and their toasts, the achievements and high-scores screen,
 * Steam stats, leaderboard and cloud files, the credits scroll and the ending. Each test calls
 * Start, with Steam or without, then usually NewGame to reach the map, and Fight to produce a
 * battle's statistics and push them into the profile without a battle scene. StatsScreen,
 * EndingStuff and Credits assemble inactive objects, set their fields, then activate them. Stored
 * reads back the files kept under steam_cloud. Dispose restores the frame step, returns to Idle
 * and the menu, and deletes the temporary folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// J34-J37: a battle's statistics and achievements, the achievements and high-score screens, Steam (its glue stand-in), the credits and the ending.
public class RecordsTests : IDisposable
{
    /// <summary>
    /// A GUID-named folder per test instance under the temp directory; Dispose deletes it only if
    /// it exists.
    /// </summary>
    private readonly string mDisk = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "records-" + Guid.NewGuid().ToString("N"));

    /// <summary>
    /// Saved at construction, because the credits and ending tests set the frame step to one second
    /// and later tests need the default back.
    /// </summary>
    private readonly float mFrameStep = PlayerLoop.FrameStep;

    public RecordsTests()
    {
        // The constructor sets only the folder; each test calls Start itself, since the Steam test
        // needs Start(true).
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", mDisk);
    }

    public void Dispose()
    {
        PlayerLoop.FrameStep = mFrameStep;
        // the ending's movie would go back to idle at its end
        if (!(LevelManager.Instance.CurrentSubState is LevelManager_SubState_Idle))
            LevelManager.Instance.ChangeSubState(typeof(LevelManager_SubState_Idle));
        if (!(LevelManager.Instance.CurrentState is LevelManager_State_Menu))
        {
            LevelManager.Instance.ChangeState(typeof(LevelManager_State_Menu));
            // 120 frames let the change to the menu finish before the folder is removed.
            PlayerLoop.Run(120);
        }
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", null);
        if (Directory.Exists(mDisk)) Directory.Delete(mDisk, true);
    }

    /// <summary>
    /// Ids used as they stand in the game data: a battle for Fight and the quest whose completion
    /// starts the ending.
    /// </summary>
    const string BOSS_BATTLE = "5ef8aa715af224e212692d90fe30afa7";
    const string LAST_QUEST = "dd3def5b20473bfc76c6337517638bff";

    [Fact]
    public void ABattlesEndUpdatesTheStatisticsAndUnlocksTheAchievementsReachedWithTheirPopup()
    {
        Start(false);
        PlayerController player = NewGame("Ann");
        // Money of 600 gives maxMoney 600 after the battle.
        player.Money = 600;
        // Three hands but two kinds, OnePair and Flush, so GetCombinations returns 2.
        BattleStatistics stats = Fight(player, BOSS_BATTLE, false, CardCombination.OnePair, CardCombination.Flush, CardCombination.OnePair);
        PlayerLoop.Run(2);

        // The 30 done and 5 taken are the hits Fight lands.
        Assert.Equal(30, stats.totalDamageDone);
        Assert.Equal(5, stats.totalDamageReceived);
        Assert.Equal(2, stats.GetCombinations());
        PlayerStatistics records = GameManager.Instance.Profiles.Current.mPlayerStats;
        Assert.Equal(1, records.gamesWon);
        Assert.Equal(600, records.maxMoney);
        List<string> unlocked = records.achievements.FindAll(a => a.unlocked).ConvertAll(a => a.mId);
        // Unlocks are listed in the order of the profile's achievement list.
        Assert.Equal(new[] { "ach_loot", "ach_cardmaster", "ach_defeat" }, unlocked);
        AchievementUnlock toast = GameManager.Instance.UICamera.GetComponentInChildren<AchievementUnlock>();
        Assert.Equal("Rich", toast.title.text);
        // Each toast's one-second clip ends with AnimFinished; 70 frames pass that end and the
        // next title shows.
        PlayerLoop.Run(70);
        Assert.Equal("Card master", toast.title.text);
        // each toast's end plays the next one
        Assert.True(toast.animation.IsPlaying("achievementUnlock"));
        PlayerLoop.Run(70);
        Assert.Equal("Boss slayer", toast.title.text);
        Assert.True(toast.animation.IsPlaying("achievementUnlock"));

        // A new profile made current starts with its own records, none unlocked.
        GameManager.Instance.Profiles.SetCurrent(GameManager.Instance.Profiles.New("Bob"));
        Assert.DoesNotContain(GameManager.Instance.Profiles.Current.mPlayerStats.achievements, a => a.unlocked);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void ALostBattleRaisesNoRecordAndTheRecordsAreTheProfilesOwnAfterARestart()
    {
        Start(false);
        PlayerController player = NewGame("Ann");
        player.Money = 600;
        // A lost battle counts no win and unlocks nothing, even with 600 money.
        Fight(player, BOSS_BATTLE, true, CardCombination.OnePair);
        PlayerStatistics records = GameManager.Instance.Profiles.Current.mPlayerStats;
        Assert.Equal(0, records.gamesWon);
        Assert.DoesNotContain(records.achievements, a => a.unlocked);
        // The progress values of these three achievements also stay at 0 after a loss.
        Assert.Equal(new[] { 0, 0, 0 }, new[] { "ach_streak", "ach_loot", "ach_damage" }.Select(id => records.achievements.Find(a => a.mId == id).curValue));

        // A won battle, not checked here; it must survive the save and restart below.
        Fight(player, BOSS_BATTLE, false);
        // saved, back to the menu, and the game starts again
        GameManager.Instance.Save(true);
        LevelManager.Instance.ChangeState(typeof(LevelManager_State_Menu));
        PlayerLoop.Run(120);
        Start(false);
        records = GameManager.Instance.Profiles.Current.mPlayerStats;
        Assert.Equal(1, records.gamesWon);
        Assert.Equal(new[] { "ach_loot", "ach_cardmaster", "ach_defeat" }, records.achievements.FindAll(a => a.unlocked).ConvertAll(a => a.mId));
        // Unlocks are kept in the profile's statistics, not in the AchievementManager's own list,
        // which stays locked.
        Assert.DoesNotContain(Manager<Achievement, AchievementManager>.Instance.sortedList, a => a.unlocked);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void WithSteamTheStatsTheAchievementsAndTheHighScoreReachTheSteamGlueAndACloudFileIsReadBack()
    {
        // Start(true) swaps in a GameManager with Steam on and app id 102200.
        Start(true);
        PlayerController player = NewGame("Ann");
        player.Money = 600;
        BattleStatistics stats = Fight(player, BOSS_BATTLE, false, CardCombination.OnePair, CardCombination.Flush);
        GameObject screen = new GameObject("ResultScreen");
        screen.active = false;
        ResultScreen result = screen.AddComponent<ResultScreen>();
        // Every TextMesh field of the result screen gets a child of its own name before SetText
        // fills them.
        foreach (System.Reflection.FieldInfo f in typeof(ResultScreen).GetFields())
            if (f.FieldType == typeof(TextMesh)) f.SetValue(result, Child<TextMesh>(result.gameObject, f.Name));
        result.SetText(stats, 3);

        Dictionary<string, int> stored = Stored("stats");
        // Read from the stats file: STAT_DAMAGE is Fight's 30 and STAT_LOOT the 600 money.
        Assert.Equal(new[] { 1, 30, 600, 1, 3 }, Array.ConvertAll(new[] { "STAT_STREAK", "STAT_DAMAGE", "STAT_LOOT", "STAT_TREASURES", "STAT_ACHIEVEMENTS" }, id => stored[id]));
        Assert.Contains("ach_defeat", File.ReadAllLines(System.IO.Path.Combine(STEAM, "achievements")));
        // With Steam, the game's toast shows no title.
        Assert.Equal("", GameManager.Instance.UICamera.GetComponentInChildren<AchievementUnlock>().title.text);
        int score = GameManager.Instance.Profiles.Current.mPlayerStats.highScore;
        Assert.True(score > 0);
        // The profile's high score reaches the leaderboard file under the name "High Score".
        Assert.Equal(score, Stored("leaderboards")["High Score"]);

        PropulsorSteam steam = GameManager.Instance.propulsor;
        byte[] file = System.Text.Encoding.UTF8.GetBytes("profiles of Ann");
        // A cloud write, then its size and bytes read back through the same PropulsorSteam.
        steam.WriteToCloud("records.sav", file, file.Length);
        Assert.Equal(file.Length, steam.GetFileSizeFromCloud("records.sav"));
        Assert.Equal(file, steam.ReadFromCloud("records.sav", file.Length));
        // steam_cloud lies under the working directory, not mDisk, so it is removed here.
        Directory.Delete("steam_cloud", true);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void TheAchievementsScreenListsTheUnlockedFirstSevenAPageAndTheHighScoresPlaceTheProfile()
    {
        Start(false);
        Fight(NewGame("Ann"), BOSS_BATTLE, false);
        // A high score of 10000 is what places the profile on the board below.
        GameManager.Instance.Profiles.Current.mPlayerStats.highScore = 10000;
        AchievementHighScore screen = StatsScreen();
        screen.ShowAchievements();
        // 60 frames let the 0.5 second enter clip end and raise EnterAnimFinished.
        PlayerLoop.Run(60);

        List<string> shown = Shown();
        // Seven achievements a page.
        Assert.Equal(7, shown.Count);
        // Unlocked achievements come first; their order among themselves is not checked, hence the
        // sort.
        Assert.Equal(new[] { "Boss slayer", "Card master" }, shown.GetRange(0, 2).OrderBy(t => t));
        // A locked one shows its progress: title then "1/3".
        Assert.Equal("Unstoppable 1/3", shown.Find(t => t.StartsWith("Unstoppable")));
        screen.nextButton.buttonClicked();
        screen.nextButton.buttonClicked();
        screen.nextButton.buttonClicked();
        PlayerLoop.Run(1);
        // After three next clicks the last page holds two achievements.
        Assert.Equal(2, Shown().Count);

        screen.leaderboardButton.buttonClicked();
        List<HighScoreInfo> rows = Live<HighScoreInfo>("UI/Achievement_HighScoreList/Highscore_PlayerInfoGroup");
        // The board shows 15 rows; "Nova" is not among them.
        Assert.Equal(15, rows.Count);
        HighScoreInfo ann = rows.Find(r => Text(r.name) == "Ann");
        // A score of 10000 ranks the profile 10th.
        Assert.Equal("10", Text(ann.rank));
        Assert.Equal("1", Text(ann.battlesWon));
        Assert.DoesNotContain(rows, r => Text(r.name) == "Nova");

        // another win, and the high scores opened again show it
        Fight(LevelManager.Instance.Player, BOSS_BATTLE, false);
        GameManager.Instance.Profiles.Current.mPlayerStats.highScore = 20000;
        // Switching tabs away and back rebuilds the board, so the new win and score of 20000 show.
        screen.achievementButton.buttonClicked();
        screen.leaderboardButton.buttonClicked();
        ann = Live<HighScoreInfo>("UI/Achievement_HighScoreList/Highscore_PlayerInfoGroup").Find(r => Text(r.name) == "Ann");
        Assert.Equal("2", Text(ann.battlesWon));
        Assert.Equal("20000", Text(ann.score));
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void TheCreditsWindowScrollsTheCreditsStrings()
    {
        Start(false);
        GameObject text = PlayerLoop.CreatePrefab("UI/Credits/credit_text");
        // The credits prefab holds the Credits component on a child named Credits.
        Credits(Child<Transform>(text, "Credits").gameObject);
        GameObject go = new GameObject("CreditsGUI");
        go.active = false;
        go.AddComponent<Animation>();
        AnimationClip enter = new AnimationClip { length = 0.5f };
        // EnterAnimFinished is raised at the end of the 0.5 second enter clip.
        enter.AddEvent(new AnimationEvent { functionName = "EnterAnimFinished", time = 0.5f });
        go.animation.AddClip(enter, "credits_enter");
        go.AddComponent<CreditWindow>().backButton = Child<GUIButton>(go, "Back");
        go.active = true;

        go.GetComponent<CreditWindow>().ShowWindow();
        PlayerLoop.Run(60);
        Credits credits = Live<Credits>("UI/Credits/credit_text")[0];
        // The three fields start on the first three strings.
        Assert.Equal(new[] { "<b>POKER BLITZ RPG</b>", "<b>Game design</b><BR/>The Poker Blitz RPG team", "<b>Programming</b><BR/>The Poker Blitz RPG team" }, credits.textFields.Select(f => f.Text));
        PlayerLoop.FrameStep = 1f;
        // 40 frames at one second each are 40 seconds of scrolling.
        PlayerLoop.Run(40);
        Assert.Equal("<b>Art, music and sound</b><BR/>The Poker Blitz RPG team", credits.textFields[2].Text);
        // The third field has moved on to the fourth string and stays below the first.
        Assert.True(credits.textFields[2].transform.position.y < credits.textFields[0].transform.position.y);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void TheLastQuestsCompletionRunsTheEndingItsConversationTheCreditsThenTheEndingCutScene()
    {
        Start(false);
        PlayerController player = NewGame("Ann");
        // The ending's scene objects and the popup prefabs it opens must exist before the quest
        // completes.
        EndingByPass ending = EndingStuff();
        GameManager.Instance.EndingCutscene = PlayerLoop.CreatePrefab("EndingCutscene");
        // Raising ARCHIVED on the last quest opens its completion popup; accepting it and the card
        // notice runs the ending.
        Manager<Quest, QuestManager>.Instance.Get(LAST_QUEST).OnPopup(QuestStatusType.ARCHIVED);
        PlayerLoop.Run(2);
        ((CompleteQuestPopUp)LevelManager.Instance.CurrentWindow).OnAcceptClicked();
        PlayerLoop.Run(2);
        ((NewPowercardPopup)LevelManager.Instance.CurrentWindow).OnOkClicked();
        PlayerLoop.Run(2);

        // The finish sets mFinishedTheGame and unlocks ach_finished.
        Assert.True(player.mFinishedTheGame);
        Assert.True(GameManager.Instance.Profiles.Current.mPlayerStats.achievements.Find(a => a.mId == "ach_finished").unlocked);
        Assert.True(ending.cameraGroup.animation.IsPlaying("Nexus03_camera_Ending_Part01"));
        // the end of the nexus camera's first clip (EnterNexus.EndingHack): the closing conversation, read to its end
        ending.StartPart2();
        PlayerLoop.Run(2);
        UserMessagePopup message = Live<UserMessagePopup>("UI/UserFeedback/UserMessagePopup")[0];
        Assert.Equal("The storm over the Scarred Gate breaks at last.", message.textfield.Text);
        // Two clicks read the closing conversation to its end, which starts the second camera
        // clip.
        message.okButton.buttonClicked();
        message.okButton.buttonClicked();
        PlayerLoop.Run(2);
        Assert.True(ending.cameraGroup.animation.IsPlaying("Nexus03_camera_Ending_Part02"));
        Assert.IsType<LevelManager_SubState_Idle>(LevelManager.Instance.CurrentSubState);
        // the credits scroll for two minutes, a second a frame
        PlayerLoop.FrameStep = 1f;
        // 130 frames at one second pass the two minutes of credits; then the cut scene runs with
        // no window.
        PlayerLoop.Run(130);
        Assert.IsType<LevelManager_SubState_CutScene>(LevelManager.Instance.CurrentSubState);
        Assert.Null(LevelManager.Instance.CurrentWindow);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    // The achievements shown, top to bottom: title, then the progress text of a locked one
    static List<string> Shown()
    {
        // Rows are sorted top to bottom by y; the progress text is added only when active and Trim
        // drops the trailing space, so unlocked ones give just their title, e.g. "Boss slayer",
        // and locked ones e.g. "Unstoppable 1/3".
        return Live<AchievementInfo>("UI/Achievement_HighScoreList/Achievement_InfoGroup").OrderByDescending(i => i.transform.position.y).Select(i => (Text(i.title) + " " + (i.progressText.active ? Text(i.progressText) : "")).Trim()).ToList();
    }

    // The active copies of a prefab's component
    static List<T> Live<T>(string prefab) where T : Component
    {
        // FindObjectsOfTypeAll also returns prefabs and inactive objects, so only active copies
        // whose root is not the prefab are kept.
        return UnityEngine.Object.FindObjectsOfTypeAll(typeof(T)).Cast<T>().Where(c => c.gameObject.active && c.transform.root.gameObject != Resources.Load(prefab)).ToList();
    }

    static string Text(GameObject go)
    {
        return go.GetComponent<TextMesh>().text;
    }

    // The menu's stats window as its prefab holds it, with the prefabs of its rows
    static AchievementHighScore StatsScreen()
    {
        // The row prefabs the screen instantiates: an achievement row and a high-score row, each
        // field a TextMesh child or a graphic.
        GameObject info = PlayerLoop.CreatePrefab("UI/Achievement_HighScoreList/Achievement_InfoGroup");
        AchievementInfo ai = info.AddComponent<AchievementInfo>();
        ai.icon = Child<MeshRenderer>(info, "Icon").gameObject.AddComponent<GUIGraphic>();
        ai.progressBar = Child<MeshRenderer>(info, "Bar").gameObject.AddComponent<GUIGraphic>();
        ai.progressBarBG = Child<MeshRenderer>(info, "BarBG").gameObject.AddComponent<GUIGraphic>();
        ai.title = Child<TextMesh>(info, "Title").gameObject;
        ai.desc = Child<TextMesh>(info, "Desc").gameObject;
        ai.unlocked = Child<TextMesh>(info, "Unlocked").gameObject;
        ai.unlockDate = Child<TextMesh>(info, "Date").gameObject;
        ai.progressText = Child<TextMesh>(info, "Progress").gameObject;
        GameObject row = PlayerLoop.CreatePrefab("UI/Achievement_HighScoreList/Highscore_PlayerInfoGroup");
        HighScoreInfo hs = row.AddComponent<HighScoreInfo>();
        hs.rank = Child<TextMesh>(row, "Rank").gameObject;
        hs.name = Child<TextMesh>(row, "Name").gameObject;
        hs.battlesWon = Child<TextMesh>(row, "Won").gameObject;
        hs.score = Child<TextMesh>(row, "Score").gameObject;

        GameObject go = new GameObject("Stats");
        go.active = false;
        go.AddComponent<MeshRenderer>();
        go.AddComponent<Animation>();
        AnimationClip enter = new AnimationClip { length = 0.5f };
        enter.AddEvent(new AnimationEvent { functionName = "EnterAnimFinished", time = 0.5f });
        // The screen plays settings_enter when shown; its EnterAnimFinished event comes at 0.5
        // seconds.
        go.animation.AddClip(enter, "settings_enter");
        AchievementHighScore screen = go.AddComponent<AchievementHighScore>();
        screen.AchievementGui = Child<Transform>(go, "Achievements").gameObject;
        screen.HighScoreGui = Child<Transform>(go, "HighScores").gameObject;
        screen.closeButton = Child<GUIButton>(go, "Close");
        screen.prevButton = Child<GUIButton>(go, "Prev");
        screen.nextButton = Child<GUIButton>(go, "Next");
        GameObject group = Child<Transform>(go, "Group").gameObject;
        screen.achievementButton = Child<GUIRadioButton>(group, "Achievements");
        screen.leaderboardButton = Child<GUIRadioButton>(group, "Leaderboard");
        screen.buttonGroup = group.AddComponent<GUIRadioButtonGroup>();
        // Activated only after every field is set, so the screen's Awake finds them.
        go.active = true;
        return screen;
    }

    // The nexus scene's ending objects (tag EndingStuff): its camera group, its credits; the prefabs of the quest completion and message popups
    static EndingByPass EndingStuff()
    {
        // The completion popup's parts are built at the paths its Awake looks them up.
        GameObject popup = PlayerLoop.CreatePrefab("CompleteQuestPopUp");
        GameObject items = Child<Transform>(Child<GUIScrollView>(popup, "Scrollview All").gameObject, "Items").gameObject;
        foreach (string name in new[] { "questTitle", "questTitleShadow", "questInfoText" })
            Field(items, name);
        Child<GUIGraphic>(Child<Transform>(items, "Portrait_Frame").gameObject, "Portrait").gameObject.AddComponent<MeshRenderer>();
        Child<GUIButton>(popup, "Ok Button");
        popup.AddComponent<CompleteQuestPopUp>();
        GameObject loot = PlayerLoop.CreatePrefab("NewPowercardPopup");
        Child<Transform>(loot, "Item");
        NewPowercardPopup npp = loot.AddComponent<NewPowercardPopup>();
        npp.okButton = Child<GUIButton>(loot, "Ok Button");
        npp.labelText = Child<TextMesh>(loot, "Label");
        npp.mTextShadow = Child<TextMesh>(loot, "Shadow");
        npp.textfield = Field(loot, "Text");
        PlayerLoop.CreatePrefab("Powercard").AddComponent<PowerCardObject>();

        GameObject message = PlayerLoop.CreatePrefab("UI/UserFeedback/UserMessagePopup");
        UserMessagePopup ump = message.AddComponent<UserMessagePopup>();
        ump.okButton = Child<GUIButton>(message, "Ok");
        ump.okButtonText = Child<TextMesh>(message, "OkText");
        ump.labelText = Child<TextMesh>(message, "Label");
        ump.textfield = Field(message, "Text");

        // The ending finds its objects by the EndingStuff tag.
        GameObject stuff = new GameObject("EndingStuff");
        stuff.tag = "EndingStuff";
        GameObject go = Child<Transform>(stuff, "Ending").gameObject;
        // Inactive until its camera group and credits are set.
        go.active = false;
        EndingByPass ending = go.AddComponent<EndingByPass>();
        ending.cameraGroup = Child<Animation>(go, "Cameras").gameObject;
        // Both camera clips last 5 seconds; the ending plays them one after the other.
        ending.cameraGroup.animation.AddClip(new AnimationClip { length = 5f }, "Nexus03_camera_Ending_Part01");
        ending.cameraGroup.animation.AddClip(new AnimationClip { length = 5f }, "Nexus03_camera_Ending_Part02");
        ending.creditGroup = Credits(Child<Transform>(go, "Credits").gameObject);
        go.active = true;
        return ending;
    }

    // Credits with three text fields a screen apart, over the credits' strings
    static Credits Credits(GameObject go)
    {
        List<TextFieldMesh> fields = new List<TextFieldMesh>();
        for (int i = 0; i < 3; i++)
        {
            TextFieldMesh field = Field(go, "Text" + i);
            // Fields a screen of 1200 units apart: y 0, -1200 and -2400.
            field.transform.position = new Vector3(0f, -1200f * i, 0f);
            fields.Add(field);
        }
        Credits credits = go.AddComponent<Credits>();
        credits.textFields = fields;
        // Five string ids for three fields.
        credits.credits = new List<string> { "credits_title", "credits_design", "credits_code", "credits_art", "credits_thanks" };
        return credits;
    }

    // What the Steam glue keeps between runs, read from its file of "name=value" lines in its folder (the app's cloud folder)
    const string STEAM = "steam_cloud/102200";

    static Dictionary<string, int> Stored(string file)
    {
        // Each "name=value" line becomes an entry, e.g. "STAT_DAMAGE=30" gives STAT_DAMAGE → 30; a
        // line with no '=' or a non-integer value throws.
        return File.ReadAllLines(System.IO.Path.Combine(STEAM, file)).Select(line => line.Split('=')).ToDictionary(kv => kv[0], kv => int.Parse(kv[1]));
    }

    // The first scene as the example makes it, with the achievement toast's prefab that the UI camera loads; with Steam, its
    // GameManager is the scene's with usePropulsorSteam set, as its inspector would have it
    static void Start(bool steam)
    {
        // Resets the player loop, so each test starts without a former test's objects.
        PlayerLoop.Reset();
        GameObject toast = PlayerLoop.CreatePrefab("UI/Achievement_HighScoreList/achievementsUnlock");
        toast.AddComponent<Animation>();
        AnimationClip clip = new AnimationClip { length = 1f };
        // The toast's AnimFinished at the clip's end is what plays the next queued toast.
        clip.AddEvent(new AnimationEvent { functionName = "AnimFinished", time = 1f });
        toast.animation.AddClip(clip, "achievementUnlock");
        toast.AddComponent<AchievementUnlock>().title = Child<TextMesh>(toast, "Title");
        PlayerLoop.CreatePrefab("TextLine").AddComponent<TextMesh>();
        FirstScene.Create();
        if (steam)
        {
            GameObject game = GameManager.Instance.gameObject;
            // The object is deactivated so the new GameManager's Awake waits until its fields are
            // copied from the scene's one; destroying that one leaves a single GameManager.
            game.active = false;
            GameManager scene = GameManager.Instance;
            GameManager manager = game.AddComponent<GameManager>();
            manager.isDemo = true;
            manager.UICamera = scene.UICamera;
            manager.Tooltip = scene.Tooltip;
            manager.usePropulsorSteam = true;
            manager.steamAppId = 102200;
            UnityEngine.Object.DestroyImmediate(scene);
            game.active = true;
        }
        // 120 frames let the first scene reach the menu.
        PlayerLoop.Run(120);

        GameObject transition = PlayerLoop.CreatePrefab("DefaultTransition");
        transition.AddComponent<MeshRenderer>();
        transition.AddComponent<GUIGraphic>().renderCamera = Camera.main;
        transition.AddComponent<Animation>();
        transition.animation.AddClip(new AnimationClip(), "OnOpenTransition");
        transition.animation.AddClip(new AnimationClip(), "OnCloseTransition");
        transition.AddComponent<DefaultTransition>();
        // Same transition prefab as QuestTests' Start; firstLoad is cleared after it.
        GameManager.Instance.firstLoad = false;
    }

    // New game from the menu: the name popup in NEW_GAME mode and its OK; the game goes on to the map
    static PlayerController NewGame(string name)
    {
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
        ((LevelManager_State_Menu)LevelManager.Instance.CurrentState).ShowNamePopup(NamePopup.Mode.NEW_GAME, name);
        popup.OkDelegate();
        // on to the map, its intro seen
        LevelManager.Instance.Player.Counter.Add(Manager<MapData, MapManager>.Instance.Current.Id);
        PlayerLoop.Run(150);
        Assert.IsType<LevelManager_State_Map>(LevelManager.Instance.CurrentState);
        return LevelManager.Instance.Player;
    }

    // A battle as LevelManager_State_Battle runs it for its statistics: they listen to the player from the battle's start, the
    // player's hits land (30 done, 5 taken), its hands attack and the chest opens, then the battle's end updates the profile's records
    static BattleStatistics Fight(PlayerController player, string id, bool lost, params CardCombination[] hands)
    {
        // The current battle must be set before BattleStatistics is created, since it listens to
        // the player from then on.
        Manager<BattleData, BattleManager>.Instance.Current = Manager<BattleData, BattleManager>.Instance.Get(id);
        BattleStatistics stats = new BattleStatistics(player, id);
        player.BattleLogs.Add(id, new BattleLog(Manager<BattleData, BattleManager>.Instance.GetData(id)));
        // One try is counted, as a real battle's start would.
        player.BattleLogs.Get(id).NbTry++;
        player.OnDoDamage(new PlayerAttack(30, "HP"));
        player.ApplyDamage(new PlayerAttack(5, "HP"), true, true, false);
        foreach (CardCombination hand in hands)
            player.OnPokerBlitzAttack(hand);
        stats.ChestOpened();
        // The win or loss is set before UpdatePlayerStats folds the statistics into the current
        // profile's records.
        player.BattleLogs.Get(id).HasWin = !lost;
        GameManager.Instance.Profiles.Current.mPlayerStats.UpdatePlayerStats(stats, lost);
        return stats;
    }

    // A text field writing its lines with the TextLine prefab
    static TextFieldMesh Field(GameObject parent, string name)
    {
        TextFieldMesh field = Child<TextFieldMesh>(parent, name);
        // Loaded from the TextLine prefab that Start creates.
        field.prefabText = (GameObject)Resources.Load("TextLine");
        return field;
    }

    static T Child<T>(GameObject parent, string name) where T : Component
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        // Always adds T to a new child named name under parent.
        return child.AddComponent<T>();
    }
}
