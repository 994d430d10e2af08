/*
 * Drives conversations and cut scenes through the game's own singletons, with PlayerLoop running
 * frames and Input faking key presses. The constructor starts a game, registers the transition and
 * text-line prefabs, resets the player onto the map state and installs a conversation window
 * prefab. Dispose closes every open window, sets every quest to DESACTIVATED and returns
 * LevelManager to the menu, because these objects carry over from one test to the next. Tests
 * either open a talk with GoToScene and press keys, or call the Conversation model directly. Entry
 * restarts a conversation and reads its entry dialog, and Choices and Pick build on Entry. Status
 * records a quest log and a status, so each restart sees the quest states set so far.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// J16-J17: conversations in the conversation window (GameManager.ConversationWindow) with their conditions, actions and logs;
// cut scenes with their movie, fades and conversation.
public class ConversationTests : IDisposable
{
    /// <summary>
    /// The player as it is after ResetPlayer; the tests read its conversation logs, inventory and
    /// nodes through this field.
    /// </summary>
    readonly PlayerController mPlayer;

    // A new game on the map (its intro seen), with the conversation window
    public ConversationTests()
    {
        StartTests.StartGame();
        // Prefabs made with CreatePrefab can be loaded by name, as ConversationWindow later loads
        // TextLine with Resources.Load.
        GameObject transition = PlayerLoop.CreatePrefab("DefaultTransition");
        transition.AddComponent<MeshRenderer>();
        transition.AddComponent<GUIGraphic>().renderCamera = Camera.main;
        transition.AddComponent<Animation>();
        transition.AddComponent<DefaultTransition>();
        GameManager.Instance.firstLoad = false;
        GameManager.Instance.ResetPlayer();
        // Read only after ResetPlayer, so the field and the counter entry below belong to the new
        // player rather than any earlier one.
        mPlayer = LevelManager.Instance.Player;
        mPlayer.Counter.Add(MapManager.Instance.Current.Id);
        LevelManager.Instance.ChangeState(typeof(LevelManager_State_Map));
        // 150 frames let the change to the map state complete before a test acts.
        PlayerLoop.Run(150);
        PlayerLoop.CreatePrefab("TextLine").AddComponent<TextMesh>();
        // Must follow the TextLine prefab just above, because ConversationWindow loads it by name
        // for the choice text.
        ConversationWindow();
    }

    // The quests are shared by the games: they go back as they were; the LevelManager goes back to the menu, its popups closed
    public void Dispose()
    {
        // Each close is followed by two frames so the window is gone before CurrentWindow is read
        // again. The loop stops only once no window remains, including notices queued behind
        // others.
        while (LevelManager.Instance.CurrentWindow != null)
        {
            LevelManager.Instance.CurrentWindow.OnRealClose(EventArgs.Empty);
            PlayerLoop.Run(2);
        }
        // Tests set ACTIVATED, ARCHIVED and FINISHED through Status; left in place, those states
        // would change the entry dialogs and choices of the next test.
        foreach (Quest quest in QuestManager.Instance.sortedList) quest.ChangeQuestStatus(QuestStatusType.DESACTIVATED);
        // The sub-state goes to idle before the state goes to the menu, then 120 frames let both
        // changes finish.
        LevelManager.Instance.ChangeSubState(typeof(LevelManager_SubState_Idle));
        LevelManager.Instance.ChangeState(typeof(LevelManager_State_Menu));
        PlayerLoop.Run(120);
    }

    [Fact]
    public void TheTalkShowsTheChoicesThatHoldRunsThePickedOneGoesToItsDialogAndLogsTheTalkBackToIdle()
    {
        // Picking the shelter choice brings up this notice; the prefab is disabled so the prefab
        // object itself does not act as a live popup.
        PlayerLoop.CreatePrefab("NewQuestPopUp").AddComponent<NewQuestPopUp>().enabled = false;

        // GoToScene, then 120 frames, puts LevelManager into the Dialog sub-state, whose
        // unityConversation is the window read below.
        ConversationManager.Instance.GoToScene("conv_trader");
        PlayerLoop.Run(120);
        UnityConversation window = Assert.IsType<LevelManager_SubState_Dialog>(LevelManager.Instance.CurrentSubState).unityConversation;
        Assert.Equal("hello", window.CurrentDialog.Id);
        Assert.Equal("Mossback the Peddler", window.npcName.text);
        // The choice texts carry a 1-based number, and number keys pick them in that order: Alpha2
        // picks the second text, whose choice id is 1.
        Assert.Equal(new[] { "1- Show me your wares.", "2- Where can I rest tonight?", "3- Any work for me?",
            "4- Will you take my Fire Bolt for a Blessing?", "5- I am in a hurry." }, window.choices.Select(c => c.choice.Text));

        Press(KeyCode.Alpha2);
        Assert.Equal("shelter", window.CurrentDialog.Id);
        // The shelter dialog offers no choices, and the quest_nexus notice is now the current
        // window.
        Assert.Same(QuestManager.Instance.Get("quest_nexus"), ((NewQuestPopUp)LevelManager.Instance.CurrentWindow).quest);
        Assert.Empty(window.choices);
        // the quest's notice, over the talk: its OK, and the talk goes on
        Press(KeyCode.Return);
        PlayerLoop.Run(120);
        // After the notice's OK the talk is still open and not yet in the logs; the second Return
        // ends it.
        Assert.False(mPlayer.ConversationLogs.HasConversation("conv_trader"));
        Press(KeyCode.Return);

        Assert.IsType<LevelManager_SubState_Idle>(LevelManager.Instance.CurrentSubState);
        // Unity's overloaded == reports the destroyed window as null even though the reference is
        // still held.
        Assert.True(window == null);
        Assert.False(LevelManager.Instance.HasConversation);
        // The log holds choice 1 of hello, the one picked with Alpha2, and both dialogs passed
        // through, hello and shelter, which the count of 2 confirms.
        Assert.True(mPlayer.ConversationLogs.HasChoice("conv_trader", "hello", 1));
        Assert.True(mPlayer.ConversationLogs.HasDialogs("conv_trader", "shelter"));
        Assert.Equal(2, mPlayer.ConversationLogs.Get("conv_trader").Dialogs.Count);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void TheFirstRootConditionThatHoldsPicksTheEntryDialogAndTheChoicesConditionsFilterItsChoices()
    {
        // Each call restarts the conversation, so each assertion sees the quest states set by the
        // Status calls before it. With no quest set, conv_elder enters at intro with choices 0 and
        // 1.
        Assert.Equal("intro", Entry("conv_elder"));
        Assert.Equal(new[] { 0, 1 }, Choices("conv_elder"));
        Status("quest_gather", QuestStatusType.ACTIVATED);
        Assert.Equal("relic_wait", Entry("conv_elder"));
        // With quest_gather active the trader offers all six choices, 0 to 5; the first test, with
        // no quest set, listed five.
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, Choices("conv_trader"));
        Status("quest_gather", QuestStatusType.ARCHIVED);
        // Archiving one quest and activating the next moves the entry on each time: intro,
        // relic_wait, guardian, lair, then victory once the last quest is FINISHED.
        Status("001bc108e168df9add154f09dd91fe68", QuestStatusType.ACTIVATED);
        Assert.Equal("guardian", Entry("conv_elder"));
        Assert.Equal(new[] { 1 }, Choices("conv_elder"));
        Status("001bc108e168df9add154f09dd91fe68", QuestStatusType.ARCHIVED);
        Assert.Equal("lair", Entry("conv_elder"));
        Status("dd3def5b20473bfc76c6337517638bff", QuestStatusType.FINISHED);
        Assert.Equal("victory", Entry("conv_elder"));
        // no more Fire Bolt: no swap
        mPlayer.mInventory.RemoveCard(PowercardManager.Instance.Get("pc_fire_bolt"));
        // Without the Fire Bolt, the swap (choice 4) is no longer offered, and neither is choice 3
        // under the quest states now set.
        Assert.Equal(new[] { 0, 1, 2, 5 }, Choices("conv_trader"));
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void TheChoicesActionsSwapCardsFinishAQuestReturnToTheLastNodeTradeAndBattle()
    {
        // The notices and the trade raised by the choices need these prefabs; each one is disabled
        // so the prefab itself stays inert.
        PlayerLoop.CreatePrefab("Powercard").AddComponent<PowerCardObject>();
        NewPowercardPopup card = PlayerLoop.CreatePrefab("NewPowercardPopup").AddComponent<NewPowercardPopup>();
        Child<Transform>(card.gameObject, "Item");
        card.mTextShadow = Child<TextMesh>(card.gameObject, "Shadow");
        card.labelText = Child<TextMesh>(card.gameObject, "Label");
        card.textfield = Child<TextFieldMesh>(card.gameObject, "Text");
        card.enabled = false;
        PlayerLoop.CreatePrefab("CompleteQuestPopUp").AddComponent<CompleteQuestPopUp>().enabled = false;
        TradeInventory trade = PlayerLoop.CreatePrefab("TradeInventory").AddComponent<TradeInventory>();
        trade.mSlideMaster = trade.gameObject.AddComponent<SlideMaster>();
        trade.mSlideMaster.slider = Child<Transform>(trade.gameObject, "Slider").gameObject;
        trade.enabled = false;
        // The count taken before the swap, so the check below expects exactly one more Blessing
        // use.
        int blessings = mPlayer.mInventory.SearchForNumOfUses("pc_blessing_heal");

        // Choice 4 of the trader gives up the Fire Bolt, leaving 0 uses, for one more Blessing
        // use, and a card notice appears.
        Pick("conv_trader", 4);
        Assert.Equal(0, mPlayer.mInventory.SearchForNumOfUses("pc_fire_bolt"));
        Assert.Equal(blessings + 1, mPlayer.mInventory.SearchForNumOfUses("pc_blessing_heal"));
        Assert.IsType<NewPowercardPopup>(UnityEngine.Object.FindObjectOfType(typeof(NewPowercardPopup)));

        Quest skullgrim = QuestManager.Instance.Get("dd3def5b20473bfc76c6337517638bff");
        Status(skullgrim.Id, QuestStatusType.FINISHED);
        // With the quest FINISHED, choice 0 of the elder's entry dialog leaves an inactive
        // complete notice for that quest.
        Pick("conv_elder", 0);
        // queued behind the card notices: hidden until its turn
        Assert.Contains(UnityEngine.Object.FindObjectsOfTypeAll(typeof(CompleteQuestPopUp)).Cast<CompleteQuestPopUp>(), p => p.quest == skullgrim && !p.gameObject.active);

        // Two assignments in a row leave node_camp as the node before node_stones, and choice 5 of
        // the trader sends the player back to node_camp.
        mPlayer.CurrentNode = "node_camp";
        mPlayer.CurrentNode = "node_stones";
        Pick("conv_trader", 5);
        Assert.Same(NodeManager.Instance.Get("node_camp"), mPlayer.NewDestination);

        // Choice 0 opens the trade: two frames later the Inventory sub-state holds a trade window
        // bound to the trader NPC.
        Pick("conv_trader", 0);
        PlayerLoop.Run(2);
        Assert.IsType<LevelManager_SubState_Inventory>(LevelManager.Instance.CurrentSubState);
        Assert.Same(NPCManager.Instance.Get("npc_trader"), LevelManager.Instance.tradeWindow.mTraderNPC);

        // Choice 3 of the duelist switches to the Battle state with battle_duel as the current
        // battle.
        Pick("conv_duelist", 3);
        Assert.IsType<LevelManager_State_Battle>(LevelManager.Instance.CurrentState);
        Assert.Equal("battle_duel", BattleManager.Instance.Current.Id);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void TheCutSceneOfAChoicePlaysItsMovieAndConversationThenGoesBackToIdle()
    {
        // A camera tagged GUI Camera is placed in the scene for the cut scene to run with.
        GameObject guiCamera = new GameObject("GUI Camera");
        guiCamera.tag = "GUI Camera";
        guiCamera.AddComponent<Camera>();
        // The prefab named 39 gets conv_battle as the conversation it plays.
        CutScene("39").conversation = "conv_battle";
        // With that quest archived the elder enters at lair, as in the second test, so Alpha2
        // below picks lair's choice 1, the choice that starts the cut scene.
        Status("001bc108e168df9add154f09dd91fe68", QuestStatusType.ARCHIVED);

        ConversationManager.Instance.GoToScene("conv_elder");
        PlayerLoop.Run(150);
        Press(KeyCode.Alpha2);
        PlayerLoop.Run(60);
        // After 60 frames the CutScene sub-state is active, and its window plays conv_battle with
        // specialCase set, over a movie inset to the full screen.
        Assert.IsType<LevelManager_SubState_CutScene>(LevelManager.Instance.CurrentSubState);
        UnityConversation window = (UnityConversation)UnityEngine.Object.FindObjectOfType(typeof(UnityConversation));
        Assert.Equal("conv_battle", window.CurrentConversation.Id);
        Assert.True(window.specialCase);
        Assert.Equal(new Rect(0, 0, Screen.width, Screen.height), ((MovieCutScene)UnityEngine.Object.FindObjectOfType(typeof(MovieCutScene))).movie.pixelInset);
        Assert.True(mPlayer.ConversationLogs.HasChoice("conv_elder", "lair", 1));

        // Skipping destroys the window at once, but the sub-state stays CutScene for 60 more
        // frames before going idle with the movie gone. The skipped talk is still logged with its
        // dialog d1.
        window.skipButton.buttonClicked();
        PlayerLoop.Run(2);
        Assert.True(window == null);
        Assert.IsType<LevelManager_SubState_CutScene>(LevelManager.Instance.CurrentSubState);
        PlayerLoop.Run(60);
        Assert.IsType<LevelManager_SubState_Idle>(LevelManager.Instance.CurrentSubState);
        Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(MovieCutScene)));
        Assert.True(mPlayer.ConversationLogs.HasDialogs("conv_battle", "d1"));
        Assert.Empty(PlayerLoop.Exceptions);
    }

    // A white fade given a time other than the clip's: the fade and its wait both last the clip's length times that time
    [Fact]
    public void TheWhiteFadeInAndOutWithATimeWaitAsLongAsTheirClipPlays()
    {
        GameObject guiCamera = new GameObject("GUI Camera");
        guiCamera.tag = "GUI Camera";
        guiCamera.AddComponent<Camera>();
        // A copy of the prefab, disabled so Unity does not run its per-frame updates; only the
        // fade coroutines started below drive it.
        MovieCutScene scene = ((GameObject)UnityEngine.Object.Instantiate(CutScene("fade").gameObject)).GetComponent<MovieCutScene>();
        scene.enabled = false;
        foreach (string fade in new[] { "FadeIn", "FadeOut" })
        {
            // FadeIn and FadeOut are non-public overloads taking a color and a time, found by
            // reflection on CutSceneBase. A time of 2 on 0.5-second clips gives 0.5 × 2 = 1
            // second, the range checked below.
            IEnumerator routine = (IEnumerator)typeof(CutSceneBase).GetMethod(fade, BindingFlags.NonPublic | BindingFlags.Instance, null,
                new[] { typeof(Color), typeof(float) }, null).Invoke(scene, new object[] { Color.white, 2f });
            List<float> ends = new List<float>();
            float start = Time.time;
            // Timed records the moment the fade finished, so the difference from start covers the
            // fade and its wait together.
            scene.StartCoroutine(Timed(scene, routine, ends));
            PlayerLoop.Run(120);
            Assert.InRange(ends.Single() - start, 0.99f, 1.05f);
            // By then the white fade's animation has stopped.
            Assert.False(scene.whiteFade.animation.isPlaying);
        }
        Assert.Empty(PlayerLoop.Exceptions);
    }

    /// <summary>
    /// Yielding the nested coroutine suspends until routine completes; only then is Time.time
    /// added, once per run.
    /// </summary>
    static IEnumerator Timed(MonoBehaviour owner, IEnumerator routine, List<float> ends)
    {
        yield return owner.StartCoroutine(routine);
        ends.Add(Time.time);
    }

    // A battle conversation's fade of an object whose parts have their own materials: each part fades, and keeps its texture and shader
    [Fact]
    public void FadingTheRenderersOfAnObjectKeepsEachOnesMaterial()
    {
        GameObject statue = new GameObject("Statue");
        Renderer[] parts = { Child<MeshRenderer>(statue, "Body"), Child<MeshRenderer>(statue, "Cape") };
        // Two parts with different shaders and separate textures, so a fade that swapped or shared
        // materials between them would fail the shader or texture checks.
        parts[0].sharedMaterial = new Material(Shader.Find("Diffuse")) { mainTexture = new Texture2D(1, 1) };
        parts[1].sharedMaterial = new Material(Shader.Find("Transparent/Cutout/Diffuse")) { mainTexture = new Texture2D(1, 1) };
        Material[] own = parts.Select(p => p.sharedMaterial).ToArray();
        // The fade target has red 0.2; the check below allows up to 0.25.
        Color dark = new Color(0.2f, 0.2f, 0.2f, 1f);
        Queue<bool> waiting = new Queue<bool>();

        // Activate is given the queue, which must be empty again after 60 frames.
        new FadeableRenderers { container = statue, fadeColor = dark, fadeSpeed = 2f }.Activate(waiting);
        PlayerLoop.Run(60);
        Assert.Empty(waiting);
        for (int i = 0; i < parts.Length; i++)
        {
            // Each part keeps the shader and texture objects it started with, and its red has
            // moved to within 0.05 above the dark value.
            Assert.Same(own[i].shader, parts[i].sharedMaterial.shader);
            Assert.Same(own[i].mainTexture, parts[i].sharedMaterial.mainTexture);
            Assert.InRange(parts[i].sharedMaterial.color.r, dark.r, dark.r + 0.05f);
        }
        Assert.Empty(PlayerLoop.Exceptions);
    }

    // A cut scene prefab as the game holds them: the movie class with its white fade (fade clips of half a second) and its movie
    public static MovieCutScene CutScene(string name)
    {
        GameObject prefab = PlayerLoop.CreatePrefab(name);
        MovieCutScene cutScene = prefab.AddComponent<MovieCutScene>();
        // Both fade clips are the same 0.5-second clip, the length the white fade test multiplies
        // by its time.
        cutScene.whiteFade = Child<GUITexture>(prefab, "White");
        cutScene.whiteFade.gameObject.AddComponent<Animation>();
        AnimationClip clip = new AnimationClip();
        clip.length = 0.5f;
        cutScene.whiteFade.animation.AddClip(clip, "GUITextureFadeIn");
        cutScene.whiteFade.animation.AddClip(clip, "GUITextureFadeOut");
        cutScene.movie = Child<GUITexture>(prefab, "Movie");
        cutScene.movie.texture = new MovieTexture();
        return cutScene;
    }

    /// <summary>
    /// Adds a log for the quest to the player, then sets the shared quest's status. Dispose resets
    /// the status, and the next constructor resets the player.
    /// </summary>
    void Status(string id, QuestStatusType status)
    {
        Quest quest = QuestManager.Instance.Get(id);
        mPlayer.QuestLogs.Add(id, new QuestLog(quest));
        quest.QuestStatus = status;
    }

    /// <summary>
    /// Start picks the entry dialog from the current quest and inventory state; the id of that
    /// dialog is returned.
    /// </summary>
    static string Entry(string id)
    {
        Conversation conversation = ConversationManager.Instance.Get(id);
        conversation.Start();
        return conversation.CurrentDialog.Id;
    }

    /// <summary>
    /// Restarts through Entry, so the ids are the choices the entry dialog offers now, in their
    /// order.
    /// </summary>
    static int[] Choices(string id)
    {
        Entry(id);
        return ConversationManager.Instance.Get(id).CurrentDialog.Choices.Select(c => c.Id).ToArray();
    }

    // The choice of the conversation's entry dialog, picked as UnityConversationChoice does
    static void Pick(string id, int choice)
    {
        // First throws InvalidOperationException when the entry dialog does not offer that choice
        // id, which fails the test.
        Entry(id);
        ConversationManager.Instance.Get(id).CurrentDialog.Choices.First(c => c.Id == choice).Activate();
    }

    static void Press(KeyCode key)
    {
        // The key is held for exactly one frame, then two more frames let the game act on it.
        Input.SetKey(key, true);
        PlayerLoop.Frame();
        Input.SetKey(key, false);
        PlayerLoop.Run(2);
    }

    // The conversation window that GameManager holds, with its choice prefab
    static void ConversationWindow()
    {
        GameObject prefab = PlayerLoop.CreatePrefab("ConversationWindow");
        UnityConversation window = prefab.AddComponent<UnityConversation>();
        window.maxLines = 3;
        window.skipButton = Child<GUIButton>(prefab, "Skip");
        window.continueButton = Child<GUIButton>(prefab, "Continue");
        window.npcPortrait = Child<GUIGraphic>(prefab, "Portrait");
        window.npcName = Child<TextMesh>(prefab, "Name");
        window.changelingInfo = Child<Transform>(prefab, "Changeling").gameObject;
        window.choicesPosition = Child<Transform>(prefab, "Choices").gameObject;
        window.npcText = Child<TextFieldMesh>(prefab, "Text");
        // Each choice row is a Choice prefab whose TextFieldMesh draws its lines from the TextLine
        // prefab, which the constructor creates before calling here.
        GameObject choice = PlayerLoop.CreatePrefab("Choice");
        TextFieldMesh text = choice.AddComponent<TextFieldMesh>();
        text.prefabText = (GameObject)Resources.Load("TextLine");
        choice.AddComponent<UnityConversationChoice>().text = text;
        window.choicePrefab = choice;
        GameManager.Instance.ConversationWindow = prefab;
    }

    static T Child<T>(GameObject parent, string name) where T : Component
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        child.AddComponent<MeshRenderer>();
        // When T is itself the renderer, as for the statue's MeshRenderer parts, the one just
        // added is returned instead of adding a second.
        T part = child.GetComponent<T>() ?? child.AddComponent<T>();
        // Every TextFieldMesh built here gets TextLine as its line prefab.
        if (part is TextFieldMesh) (part as TextFieldMesh).prefabText = (GameObject)Resources.Load("TextLine");
        return part;
    }
}
