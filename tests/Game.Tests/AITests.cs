/*
 * Plays the AI opponent's turns in real battles and checks what it chose. StartBattle starts a new
 * game, registers the prefabs the battle loads, reaches the map and enters a battle by id, with a
 * LevelLoading hook that builds the Battle scene's objects. It stops at the start of the play
 * state, before the first flip. Each test then lays chosen cards on the attack hands and steps
 * frames through RunUntil, which joins the Thread held in AIController's private field before
 * every frame, so no calculation runs while the board changes. Each test ends by asserting that no
 * exception reached PlayerLoop.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

// J25-J26: the AI opponent's turns in a battle started from the map, and the decision-tree AI on the battle's board.
public class AITests : IDisposable
{
    /// <summary>
    /// One folder per test instance, since xUnit builds a new instance for each test; the Guid
    /// keeps the name unique, so no test starts with another's saved data.
    /// </summary>
    private readonly string mDisk = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ai-" + Guid.NewGuid().ToString("N"));

    public AITests()
    {
        // From here on the game saves and loads under that folder; Dispose sets the variable back
        // to null.
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", mDisk);
    }

    public void Dispose()
    {
        // A battle still open may have a calculation in progress, which is awaited before the
        // battle is left.
        if (LevelManager.Instance.CurrentState is LevelManager_State_Battle)
            JoinAI();
        if (!(LevelManager.Instance.CurrentState is LevelManager_State_Menu))
        {
            // Each test leaves from the menu state so that the next one's StartGame starts from
            // it; 120 frames give the change time to play out.
            LevelManager.Instance.ChangeState(typeof(LevelManager_State_Menu));
            PlayerLoop.Run(120);
        }
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", null);
        // The variable is cleared first; the delete is recursive because the game may have written
        // files under the folder.
        if (Directory.Exists(mDisk)) Directory.Delete(mDisk, true);
    }

    // the boss (PBLevel 100, offensive) begins; the duelist (magical) lets the player begin
    const string Boss = "5ef8aa715af224e212692d90fe30afa7";
    const string Duel = "battle_duel";

    [Fact]
    public void AtPBLevel100TheAIAttacksWithAHandThatKillsBeforeItHeals()
    {
        // The boss begins, so its turn starts by itself after the deal, with no end-turn press.
        StartBattle(Boss);
        // Side 1 is the AI: its stack 0 gets a complete five-card hand, three kings with a 2 and a
        // 3, while its other stacks get two cards each.
        Deal(1, "KC KD KH 2S 3S", "4C 4D", "6C 7D", "8C 8D", "TC JD", "QC QD", "AS AH");
        Deal(0, "4H 4S", "6H 7S", "8H 8S", "TH JS", "QH QS", "2C 2D", "3C 3D");
        // Low enough that the kings' attack is expected to take the player to 0.
        Player.Health = 9;
        // Lowered so that a heal would be open to the AI; the last check shows it stayed at 40.
        Enemy.Health = 40;

        // The hand leaving stack 0 (fewer than five cards) marks the attack, within 600 frames.
        Assert.True(RunUntil(() => Hand(1, 0).Count < 5, 600));
        // One action point spent: the attack was the AI's first action, with no move or card
        // before it.
        Assert.Equal(Enemy.mMaxAP - 1, Enemy.ActionPoint);
        // The damage lands over later frames, so this waits again.
        Assert.True(RunUntil(() => Player.Health == 0, 300));
        Assert.Equal(40, Enemy.Health);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    // The duelist plans to steal the player's full house, yet its health rule puts the heal first
    [Fact]
    public void UnderEightyPercentHealthTheAIHealsEvenWhenItMeansToSteal()
    {
        // The duelist lets the player begin, so the player's turn is ended before the AI plays.
        StartBattle(Duel);
        Deal(1, "5H 5S", "9C", "2C 7S", "3D 8S", "4S JD", "6D QS", "TC AD");
        // The player's three kings on stack 0 and the fives alone on stacks 1 and 2 are the cards
        // the AI aims at.
        Deal(0, "KS KH KD", "5C", "5D", "2H 3H", "7C 8D", "4D 9H", "6C JC");
        // Lowered so that the AI's health rule applies; the heal later brings it to 30.
        Enemy.Health = 20;
        // The turn is only ended once HasDistributed holds.
        Assert.True(RunUntil(() => LevelManager.Instance.HasDistributed, 300));
        EndTurn();

        // The heal is found by its card id on the AI's half-board; IsActivated is read on its
        // first active action.
        PowerCardAction heal = Enemy.mHalfboard.mPowercards.Find(c => c.mPowerCardBaseRef.Id == "pc_blessing_heal").mPowerCardRef.ActiveActions[0];
        // The first action point the AI spends marks its first action. At that moment the heal
        // must be active and the player's five still alone on stack 1, so the heal came before any
        // steal.
        Assert.True(RunUntil(() => Enemy.ActionPoint < Enemy.mMaxAP, 600));
        Assert.True(heal.IsActivated);
        Assert.Equal(1, Hand(0, 1).Count);
        // The heal adds 10, 20 to 30, over the following frames.
        Assert.True(RunUntil(() => Enemy.Health == 30, 300));
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void OtherwiseTheAIMovesTowardItsBestHandAndEndsItsTurnOutOfActionPoints()
    {
        StartBattle(Boss);
        // Three kings and two fives, each alone on stacks 0 to 4, can be gathered into K K K 5 5.
        Deal(1, "KH", "KS", "KD", "5C", "5D", "2D 9S", "3H 8C");
        // The cards shown by stacks 0 to 4 once emptied are fixed, so the shuffled deck cannot
        // change the outcome.
        Next(1, "2S 3S 4S 6S 7S");
        Deal(0, "4H 4S", "6H 7S", "8H 8S", "TH JS", "QH QS", "2C 2D", "3C 3D");

        // The turn coming back to side 0 after the deal marks the end of the AI's whole turn; 1200
        // frames cover its series of moves.
        Assert.True(RunUntil(() => LevelManager.Instance.HasDistributed && Battle.CurrentTurn == 0, 1200));
        Assert.Equal(0, Enemy.ActionPoint);
        // One AI stack holds the five-card full house, so the moves led to that hand.
        Assert.Contains(Enemy.mHalfboard.Stacks, s => s.AttackHand.Count == 5 && s.AttackHand.Combination == CardCombination.FullHouse);
        // The player took no damage: no attack was made in that turn.
        Assert.Equal(Player.MaxHealth, Player.Health);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    // The smart AI's calculation, twice on the duelist's board: the best value is the chosen smart move's (the trips of its pair,
    // not the straight of single cards), also after a calculation that found a higher smart move (quads); with every attack hand
    // of its own full, it plays none of the player's cards, whose quads it means to steal
    [Fact]
    public void TheSmartAIsBestValueIsItsChosenMovesAndAFullBoardPlaysNoneOfThePlayersCards()
    {
        StartBattle(Duel);
        // The deal must be complete before Set replaces dealt cards by index.
        Assert.True(RunUntil(() => LevelManager.Instance.HasDistributed, 300));
        // The battle's own AI must be idle before this second instance reads the same stacks.
        JoinAI();
        // A second smart AI, driven only by the direct calls below and tied to the battle's AI
        // controller.
        Pokerblitz ai = new Pokerblitz(AI_Pokerblitz_type.Smart, 100f, (AIController)Enemy);
        // A pair of fives with the two other fives alone on stacks 1 and 2, so quads can be
        // reached, beside a 3, 4, 6 and 7 that make a straight with a five.
        Set(1, "5C 5D", "5H", "5S", "3D", "4C", "6S", "7D");
        Set(0, "8C", "9D", "TH", "JS", "QC", "KD", "AH");
        // Calculate takes the AI's stacks first, then the player's.
        ai.Calculate(Battle.HalfBoards[1].Stacks, Battle.HalfBoards[0].Stacks);
        Assert.Equal(CardCombination.FourOfAKind, ai.GetBestCardValue());

        // Only stack 2 changes, 5S to 2S, so at most three fives can be gathered.
        Set(1, "5C 5D", "5H", "2S", "3D", "4C", "6S", "7D");
        ai.Calculate(Battle.HalfBoards[1].Stacks, Battle.HalfBoards[0].Stacks);
        Assert.Equal(CardCombination.ThreeOfAKind, ai.GetBestCardValue());

        // Seven five-card hands: none of the AI's attack hands has room for another card.
        Set(1, "2C 3C 4C 6C 7C", "2D 3D 4D 6D 7D", "2H 3H 4H 6H 7H", "2S 3S 4S 6S 7S", "8C 9D TH JS QC", "8D 9H TS JC QD", "8H 9S TC JD QH");
        // Three kings on stack 0 and a fourth alone on stack 1 make the quads.
        Set(0, "KC KD KH", "KS", "AC", "9C", "TD", "JH", "QS");
        // Calculate returns the moves it plans; the list is empty.
        Assert.Empty(ai.Calculate(Battle.HalfBoards[1].Stacks, Battle.HalfBoards[0].Stacks));
        Assert.Equal(CardCombination.FourOfAKind, ai.GetHandToStealValue());
        Assert.False(ai.IsStealingACard());
        Assert.Empty(PlayerLoop.Exceptions);
    }

    // J26: RunAI plays the first move of the best path (the king onto the straight flush, then its attack); none on an empty board
    [Fact]
    public void RunAIPlaysTheFirstMoveOfTheBestPathAndNothingWhenThereIsNone()
    {
        StartBattle(Duel);
        Halfboard player = Battle.HalfBoards[0], ai = Battle.HalfBoards[1];
        // Set by hand because RunAI is called directly here, outside the AI's turn.
        Enemy.ActionPoint = 3;
        // No card is dealt yet, so there is no path and the 3 points stay.
        AIParcours.GetInstance().RunAI(Player, player, Enemy, ai);
        Assert.Equal(3, Enemy.ActionPoint);

        // Four hearts 9 to queen on stack 0 and the king of hearts alone on stack 1: the king
        // moved onto stack 0 makes the straight flush.
        Deal(1, "9H TH JH QH", "KH");
        AIParcours.GetInstance().RunAI(Player, player, Enemy, ai);

        Assert.Equal(5, Hand(1, 0).Count);
        Assert.Equal(CardCombination.StraightFlush, Hand(1, 0).Combination);
        // One point spent, 3 to 2: a call plays only the first move, and the attack waits for a
        // later call.
        Assert.Equal(2, Enemy.ActionPoint);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    /// <summary>
    /// Each helper reads the current state anew; the cast throws if that state is not a battle.
    /// </summary>
    static LevelManager_State_Battle Battle { get { return (LevelManager_State_Battle)LevelManager.Instance.CurrentState; } }
    static PlayerController Player { get { return LevelManager.Instance.Player; } }
    static Controller Enemy { get { return Player.mEnemy; } }
    static AttackHand Hand(int side, int stack) { return Battle.HalfBoards[side].Stacks[stack].AttackHand; }

    /// <summary>
    /// Scene creates two end-turn buttons; FindObjectOfType returns one of them, and its MouseUp
    /// ends the current turn.
    /// </summary>
    static void EndTurn()
    {
        ((EndTurnButton)UnityEngine.Object.FindObjectOfType(typeof(EndTurnButton))).MouseUp();
    }

    // The attack hands of a side before its first flip (as the tutorials set their boards), one "KC KD" a stack
    static void Deal(int side, params string[] hands)
    {
        // String i goes to stack i; empty pieces, as from a double space, are skipped. Deal(1, "KC
        // KD", "5H") adds two kings to the AI's stack 0 and a five to its stack 1.
        for (int i = 0; i < hands.Length; i++)
            foreach (string card in hands[i].Split(' '))
                if (card.Length > 0)
                    Hand(side, i).AddCard(Value(card), false);
    }

    // The attack hands of a side once dealt, one "KC KD" a stack, over the cards they have (as the developer cheat T sets them)
    static void Set(int side, params string[] hands)
    {
        // A card at an index the hand already has replaces that card, the rest are added: on a
        // one-card hand "5C 5D" puts 5C at index 0 and adds 5D. Cards beyond the list are kept, so
        // a hand never gets shorter; each piece must be two characters.
        for (int i = 0; i < hands.Length; i++)
        {
            string[] cards = hands[i].Split(' ');
            for (int j = 0; j < cards.Length; j++)
            {
                if (j < Hand(side, i).Count) Hand(side, i).ReplaceCard(Value(cards[j]), j);
                else Hand(side, i).AddCard(Value(cards[j]), false);
            }
        }
    }

    // The cards that the next flips of a side's stacks show (the tutorials' hook), so that no dealt card changes the best hand
    static void Next(int side, string cards)
    {
        // Card i is the next card of stack i, so a string names at most one card per stack.
        string[] values = cards.Split(' ');
        for (int i = 0; i < values.Length; i++)
            Battle.HalfBoards[side].Stacks[i].SetNextCard(Value(values[i]));
    }

    /// <summary>
    /// The rank is the index in 23456789TJQKA, 0 for a 2 up to 12 for an ace, and the suit the
    /// index in CDHS: "KH" gives CardValue(11, 2). A character outside them gives -1.
    /// </summary>
    static CardValue Value(string card) { return new CardValue("23456789TJQKA".IndexOf(card[0]), "CDHS".IndexOf(card[1])); }

    // Frames until done, the AI's calculation finished before each as in the editor
    static bool RunUntil(Func<bool> done, int frames)
    {
        // done is checked before each frame, so no frame runs once it holds, and once more at the
        // end so a condition met on the last frame counts; with frames at 0 only that last check
        // is made.
        for (int i = 0; i < frames && !done(); i++)
        {
            JoinAI();
            PlayerLoop.Frame();
        }
        return done();
    }

    // the AI calculates on a worker thread
    static void JoinAI()
    {
        // AIController's private instance field "t" is read by reflection as a Thread; an enemy
        // that is not an AIController, or a null field, leaves nothing to wait for.
        Thread t = Enemy is AIController ? (Thread)typeof(AIController).GetField("t", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Enemy) : null;
        // Join blocks until the thread has finished; a finished thread returns at once.
        if (t != null) t.Join();
    }

    // A new game, on the map, then the battle through its manager, up to its deal (before the first flip)
    static LevelManager_State_Battle StartBattle(string id)
    {
        StartTests.StartGame();
        Prefabs();
        GameManager.Instance.firstLoad = false;
        BattleTests.NewGame();
        // The current map's id goes into the player's Counter before the frames that reach the
        // map.
        Player.Counter.Add(Manager<MapData, MapManager>.Instance.Current.Id);
        // Entering a battle waits for the map state and a finished transition.
        Assert.True(RunUntil(() => LevelManager.Instance.CurrentState is LevelManager_State_Map && TransitionManager.Instance.isDone, 600));
        // Scene runs each time a level named Battle loads, building that scene's objects before
        // the battle reads them.
        PlayerLoop.LevelLoading += level => { if (level == "Battle") Scene(); };
        Manager<BattleData, BattleManager>.Instance.GoToScene(id);
        // Stops at the play substate, before any flip, so the tests' Deal calls come first.
        Assert.True(RunUntil(() => Battle.CurrentState is LevelManager_State_Battle.LevelManager_State_Battle_State_Play, 300));
        return Battle;
    }

    // The prefabs that the battle loads from Resources
    static void Prefabs()
    {
        // Each prefab gets only the components the battle's code reads; clips are 0 or 0.5 seconds
        // long.
        GameObject transition = PlayerLoop.CreatePrefab("DefaultTransition");
        transition.AddComponent<MeshRenderer>();
        transition.AddComponent<GUIGraphic>();
        transition.AddComponent<DefaultTransition>();
        BattleTests.Clips(transition, 0f, "OnOpenTransition", "OnCloseTransition");

        GameObject card = PlayerLoop.CreatePrefab("Card");
        BattleTests.Child<MeshRenderer>(card, "Mesh").materials = new[] { new Material((Shader)null), new Material((Shader)null) };
        BattleTests.Clips(BattleTests.Child<CardSheen>(card, "Sheen").gameObject, 0.5f, "vfx_pokerBlitzSheen");
        BattleTests.Clips(card, 0.5f, "Flip", "Steal");
        card.AddComponent<Rigidbody>();
        card.AddComponent<Card>().cardSheen = card.transform.Find("Sheen").gameObject;
        foreach (string material in new[] { "Cards_Clubs", "Cards_Diamonds", "Cards_Hearts", "Cards_Spades", "_flagMA Sprite" })
            PlayerLoop.SetResource(material, new Material((Shader)null));

        QuadRenderer quad = PlayerLoop.CreatePrefab("QuadLine").AddComponent<QuadRenderer>();
        quad.texturesList = new Texture2D[4];
        quad.materialList = new[] { new Material((Shader)null), new Material((Shader)null) };

        PowerCard(PlayerLoop.CreatePrefab("Powercard"));
        PowercardAnimation slide = PowerCard(PlayerLoop.CreatePrefab("VFX_powerCard_default_Prefab")).gameObject.AddComponent<PowercardAnimation>();
        BattleTests.Clips(slide.gameObject, 0.5f, "VFX_slidePowercard_0_5sec_bounce_LEFT", "VFX_slidePowercard_0_5sec_bounce_RIGHT");
        PlayerLoop.CreatePrefab("spellVFX_heal").AddComponent<SpellVFX>();
        PlayerLoop.CreatePrefab("Location01");
        PlayerLoop.CreatePrefab("StealTracer");
        foreach (string mesh in new[] { "changeling", "wolfpriest", "skullgrim" })
        {
            GameObject avatar = PlayerLoop.CreatePrefab(mesh);
            BattleTests.Clips(avatar, 0.5f, Character.IDLE, Character.FUMBLE, Character.ATTACK01, Character.HIT, Character.ACTIVATE, Character.CAST);
            // The fumble and attack clips call ApplyDmg 0.1 seconds in, where the blow's damage is
            // applied.
            foreach (string clip in new[] { Character.FUMBLE, Character.ATTACK01 })
                avatar.animation.GetClip(clip).AddEvent(new AnimationEvent { functionName = "ApplyDmg", time = 0.1f });
            avatar.AddComponent<Character>();
        }
    }

    static PowerCardObject PowerCard(GameObject go)
    {
        PowerCardObject card = go.AddComponent<PowerCardObject>();
        card.mButtons = new[] { BattleTests.Child<PowerCardActionButton>(go, "Button") };
        card.mGlow = BattleTests.Child<Transform>(go, "Glow").gameObject;
        BattleTests.Clips(card.mGlow, 0.5f, "VFX_SelectionGlow_idle", "VFX_SelectionGlow");
        card.mAbilityN = BattleTests.Child<TextMesh>(go, "Name");
        card.mAbilityN.gameObject.AddComponent<MeshRenderer>();
        return card;
    }

    // The objects of the "Battle" scene that the code reads
    static void Scene()
    {
        // Built inactive so that BattleValue wakes only once every reference below is set; the
        // activation at the end wakes it.
        GameObject go = new GameObject("BattleValue");
        go.active = false;
        BattleValue bv = go.AddComponent<BattleValue>();
        // Each public field of type UnityPosition gets a child named after the field.
        foreach (FieldInfo f in typeof(BattleValue).GetFields())
            if (f.FieldType == typeof(UnityPosition)) f.SetValue(bv, BattleTests.Child<UnityPosition>(go, f.Name));
        bv.PokerBlitzCard = BattleTests.Child<MeshRenderer>(go, "Card").gameObject;
        bv.PowercardSize = BattleTests.Child<MeshRenderer>(go, "Size").gameObject;
        bv.Cameras = BattleTests.Child<Transform>(go, "Cameras").gameObject;
        bv.EndTurnButton1 = PlayerLoop.CreatePrefab("EndTurn1");
        bv.EndTurnButton2 = PlayerLoop.CreatePrefab("EndTurn2");
        foreach (GameObject button in new[] { bv.EndTurnButton1, bv.EndTurnButton2 })
        {
            button.AddComponent<UnityButton>();
            button.AddComponent<EndTurnButton>();
        }
        bv.AttackHandButton = PlayerLoop.CreatePrefab("AttackButton");
        bv.AttackHandButton.AddComponent<AttackButton>();
        bv.PowercardCard = (GameObject)Resources.Load("Powercard");
        bv.audioSourceAll = go.AddComponent<AudioSource>();
        bv.InitiativeText = BattleTests.Child<Transform>(go, "Initiative").gameObject;
        InitText init = BattleTests.Child<InitText>(bv.InitiativeText, "Text");
        init.mainText = BattleTests.Child<TextMesh>(init.gameObject, "Main");
        init.mainText.gameObject.AddComponent<MeshRenderer>();
        init.upperText = BattleTests.Child<TextMesh>(init.gameObject, "Upper");
        bv.ActionTextMesh = BattleTests.Child<TextMesh>(go, "ActionText");
        bv.ActionTextMesh.gameObject.AddComponent<MeshRenderer>();
        bv.Player1 = BattleTests.Feedback(go, "Player1");
        bv.Player2 = BattleTests.Feedback(go, "Player2");
        bv.bordUserFeedback = BattleTests.Child<BoardUserFeedback>(go, "Board");
        bv.bordUserFeedback.RoundP1 = BattleTests.Child<TextMesh>(go, "RoundP1");
        bv.bordUserFeedback.RoundP2 = BattleTests.Child<TextMesh>(go, "RoundP2");
        bv.bordUserFeedback.TextP1 = BattleTests.Child<TextMesh>(go, "TextP1");
        bv.bordUserFeedback.TextP2 = BattleTests.Child<TextMesh>(go, "TextP2");
        bv.zoomController = BattleTests.Child<ZoomController>(go, "Zoom");
        // Tagged MainCamera, so Camera.main finds it.
        new GameObject("Camera").AddComponent<Camera>().gameObject.tag = "MainCamera";
        go.active = true;
    }
}
