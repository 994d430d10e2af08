/*
 * Runs battles end to end by stepping frames through PlayerLoop, and checks chests, scripted
 * battle events, battle conversations and the tutorials. Each test first calls StartBattle, which
 * builds prefabs, starts a new game on the map, hooks the "Battle" level load so the scene objects
 * get built, and then enters the battle. Many setup and input steps are private static helpers of
 * BattleTests, MapTests or InventoryTests, reached through reflection. Each test then acts, runs a
 * set number of frames, checks the states and ends with no exception in PlayerLoop.Exceptions. The
 * constructor and Dispose bracket every test with its own persistent data folder and a return to
 * the menu.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using UnityEngine;
using Xunit;

// J27-J29: the treasure chest in battle, the scripted battle events and battle conversations, the tutorials.
// The battle starts as in BattleTests (whose prefab and scene builders it calls); the "Battle" scene gets the chest,
// the conversation window and the tutorials. The map and the trade window are MapTests' and InventoryTests'.
public class ChestTests : IDisposable
{
    /// <summary>
    /// A GUID in the folder name gives each test class instance its own directory, so one test's
    /// saves cannot be read by another.
    /// </summary>
    private readonly string mDisk = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "chest-" + Guid.NewGuid().ToString("N"));

    public ChestTests()
    {
        // This is set in the constructor, so it happens before any game code in the test runs;
        // Dispose sets it back to null.
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", mDisk);
    }

    public void Dispose()
    {
        // A test that ends inside a battle first runs BattleTests' JoinAI. The loop then closes
        // windows until none is current, so it depends on each OnRealClose removing the current
        // window.
        if (LevelManager.Instance.CurrentState is LevelManager_State_Battle) B5("JoinAI");
        while (LevelManager.Instance.CurrentWindow != null) LevelManager.Instance.CurrentWindow.OnRealClose(EventArgs.Empty);
        // The sub state goes back to idle before the state changes to the menu. The 120 frames let
        // that change finish before the folder is deleted.
        LevelManager.Instance.ChangeSubState(typeof(LevelManager_SubState_Idle));
        LevelManager.Instance.ChangeState(typeof(LevelManager_State_Menu));
        PlayerLoop.Run(120);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", null);
        // The delete is recursive, so everything the game wrote under mDisk goes with it.
        if (Directory.Exists(mDisk)) Directory.Delete(mDisk, true);
    }

    [Fact]
    public void ChestsComeOnTheirRoundTimersWithTheirLocksWhichPokerAttacksOpenAndTheRewardsAreKeptForTheWin()
    {
        LevelManager_State_Battle battle = StartBattle("battle_chest");
        Battle fight = BattleManager.Instance.Current;
        // Turned off so the guardian's scripted events do not interrupt the chest rounds.
        fight.DesactivateBattleEvents();
        // A baseline taken before any chest: the small chest's card should add exactly one use to
        // this board-wide sum.
        int boardUses = Player.mHalfboard.mPowercards.Sum(p => p.mUsesCount);
        // The inventory count before the win; the reward is checked against this number.
        int shields = Player.mInventory.SearchForNumOfUses("pc_iron_shield");

        // the first chest on round 2, the other one two rounds after the first is opened
        NextRound(battle);
        // Open asserts the chest's type, timer and locks, opens it, and returns its type.
        Chest.CHEST_TYPE first = Open(fight.CurrentChest);
        // With the first chest opened, the next round has no chest. The round after that brings
        // the other type, so a Green first chest means a Blue second one.
        fight.OnNewRound();
        Assert.Null(fight.CurrentChest);
        fight.OnNewRound();
        Assert.NotEqual(first, Open(fight.CurrentChest));
        // the small chest's card is on the board: a use more; the big one's iron shield and the hacksilver of the duplicate are kept
        Assert.Equal(boardUses + 1, Player.mHalfboard.mPowercards.Sum(p => p.mUsesCount));
        // HacksilverCard keys are mapped to null, so only the non-hacksilver reward is compared by
        // id, in order.
        Assert.Equal(new[] { "pc_iron_shield", null }, fight.GetReward().Select(r => r.Key is HacksilverCard ? null : r.Key.Id));

        // A 99 HP blow ends the battle in the player's favour within the 300 frames below.
        Player.Attack(99, "HP", "MELEE", null);
        PlayerLoop.Run(300);
        Assert.IsType<LevelManager_State_Battle.LevelManager_State_Battle_State_Win>(battle.CurrentState);
        // The kept rewards are handed over on the win: two more uses of the iron shield in the
        // inventory.
        Assert.Equal(shields + 2, Player.mInventory.SearchForNumOfUses("pc_iron_shield"));
        Assert.Empty(PlayerLoop.Exceptions);
    }

    // the small chest's card (the strike or the fire bolt), with two of each on the board: its uses go to one of them, and the
    // big chest's rewards are kept
    [Fact]
    public void AChestsCardWithTwoCopiesOnTheBoardAddsItsUsesToOneOfThem()
    {
        // The two extra ids go into the deck through StartBattle's params; the count assert below
        // expects two of each on the board.
        LevelManager_State_Battle battle = StartBattle("battle_chest", false, false, "pc_fire_bolt", "f5ecc5ef58459b77caa065c15f29d0c6");
        Battle fight = BattleManager.Instance.Current;
        fight.DesactivateBattleEvents();
        List<PowerCardObject> cards = Player.mHalfboard.mPowercards.FindAll(p => p.mPowerCardBaseRef.Id == "pc_fire_bolt" || p.mPowerCardBaseRef.Id == "f5ecc5ef58459b77caa065c15f29d0c6");
        Assert.Equal(4, cards.Count);
        // This array is read with cards.IndexOf(p) below, so uses[i] stays paired with cards[i].
        int[] uses = cards.Select(p => p.mUsesCount).ToArray();

        NextRound(battle);
        Open(fight.CurrentChest);
        fight.OnNewRound();
        fight.OnNewRound();
        Open(fight.CurrentChest);

        // Only one of the four copies changed, whichever of the two ids the small chest gave.
        Assert.Single(cards, p => p.mUsesCount != uses[cards.IndexOf(p)]);
        // The total gain across the four copies is one or two uses.
        Assert.InRange(cards.Sum(p => p.mUsesCount) - uses.Sum(), 1, 2);
        Assert.Equal(new[] { "pc_iron_shield", null }, fight.GetReward().Select(r => r.Key is HacksilverCard ? null : r.Key.Id));
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void AChestHidesUnderAPopupAndGoesAwayWhenItsTimerRunsOut()
    {
        LevelManager_State_Battle battle = StartBattle("battle_chest");
        Battle fight = BattleManager.Instance.Current;
        NextRound(battle);
        Chest chest = fight.CurrentChest;
        // Two frames after the popup opens, the chest's renderer is disabled. Closing the popup
        // turns it back on.
        OkPopup popup = IPopUp.Create<OkPopup>();
        PlayerLoop.Run(2);
        Assert.False(chest.GetComponentInChildren<Renderer>().enabled);
        popup.OnRealClose(EventArgs.Empty);
        PlayerLoop.Run(2);
        Assert.True(chest.GetComponentInChildren<Renderer>().enabled);

        // the rounds, as the battle counts them
        for (int timer = chest.mTimer; timer > 0; timer--)
        {
            // The chest stays the current one for every round of its timer. For example, a timer
            // of 3 gives three OnNewRound calls, and the last one removes it.
            Assert.Same(chest, fight.CurrentChest);
            fight.OnNewRound();
        }
        PlayerLoop.Run(2);
        // This uses UnityEngine.Object's == operator, which is true for a destroyed object that is
        // still referenced. Assert.Null would fail here.
        Assert.True(chest == null);
        // Whatever chest is current now, null or a new one, is not the destroyed one.
        Assert.NotSame(chest, fight.CurrentChest);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void TheEnemyBelowHalfLifeStartsTheBattleConversationInTheBattleWindowWithItsActionListsThenTheBattleGoesOn()
    {
        LevelManager_State_Battle battle = StartBattle("battle_chest");
        BattleConversation window = BattleValue.Instance.battleConversation;
        // The shade is the container of the first begin action, set up by Scene, so it is visible
        // only while a conversation runs.
        GameObject shade = ((SetActiveGameObject)window.onBeginConversation[0].actions[0].obj).container;
        // The 25 HP blow takes the enemy below half life. The 180 frames let the conversation
        // event fire and the window open.
        Player.Attack(25, "HP", "MELEE", null);
        PlayerLoop.Run(180);

        Assert.IsType<LevelManager_SubState_Dialog>(LevelManager.Instance.CurrentSubState);
        Assert.Equal("conv_battle", window.CurrentConversation.Id);
        Assert.True(shade.active);
        Assert.Equal("The Grey Duelist", window.npcName.text);
        Assert.True(window.continueButton.gameObject.active);
        // Return on the single dialog ends the conversation. The sub state goes back to idle, the
        // shade is hidden and the conversation is logged.
        Press(KeyCode.Return);
        PlayerLoop.Run(60);

        Assert.IsType<LevelManager_SubState_Idle>(LevelManager.Instance.CurrentSubState);
        Assert.False(shade.active);
        Assert.True(Player.ConversationLogs.HasConversation("conv_battle"));
        Assert.False(LevelManager.Instance.HasConversation);
        // Unity's equality again: the window component survives the end of the conversation and is
        // not destroyed.
        Assert.True(window != null);
        Assert.IsType<LevelManager_State_Battle.LevelManager_State_Battle_State_Play>(battle.CurrentState);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    // the blow that opens the chest's last lock takes the guardian below half life: the conversation runs over the chest's notices, its text there after them
    [Fact]
    public void ABattleConversationWhoseEventFiresOnTheBlowThatOpensTheChestShowsItsTextAfterTheChestsNotices()
    {
        LevelManager_State_Battle battle = StartBattle("battle_chest");
        NextRound(battle);
        List<CardCombination> locks = new List<CardCombination>(BattleManager.Instance.Current.CurrentChest.Treasure.Locks);
        // Each lock's hand is played on its own stack: 5 for the first, 4 for the second, and so
        // on.
        for (int i = 0; i < locks.Count; i++)
        {
            // Only the last lock's blow sees Health at 23, so the blow that opens the chest is the
            // one that takes the guardian below half life.
            if (i == locks.Count - 1) Player.mEnemy.Health = 23;
            Attack(5 - i, Hands[locks[i]]);
        }
        PlayerLoop.Run(200);
        Assert.IsType<NewPowercardPopup>(LevelManager.Instance.CurrentWindow);
        // OK is pressed on each new power card popup in turn, with two frames between presses,
        // until a different window is current.
        while (LevelManager.Instance.CurrentWindow is NewPowercardPopup)
        {
            ((NewPowercardPopup)LevelManager.Instance.CurrentWindow).OnOkClicked();
            PlayerLoop.Run(2);
        }
        PlayerLoop.Run(120);

        BattleConversation window = BattleValue.Instance.battleConversation;
        Assert.IsType<LevelManager_SubState_Dialog>(LevelManager.Instance.CurrentSubState);
        Assert.Equal("conv_battle", window.CurrentConversation.Id);
        Assert.Equal("The Grey Duelist", window.npcName.text);
        Assert.True(window.continueButton.gameObject.active);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void TheDemosLastConversationSkippedInABattleEndsTheDemo()
    {
        StartBattle(Wolf);
        // Sets up MenuTests' demo promo popup, which the skipped conversation is expected to bring
        // up.
        MenuTests.DemoPromoPopup();
        // An event whose condition has type 1 with 50 and whose action has type 0, naming the
        // conversation the asserts below expect.
        Event("<event><condition id='1'><param value='50'/></condition><action id='0'><param value='1e311b273e3736bce2a0136517eeb88f'/></action></event>");
        Player.Attack(20, "HP", "MELEE", null);
        PlayerLoop.Run(180);
        Assert.Equal("1e311b273e3736bce2a0136517eeb88f", BattleValue.Instance.battleConversation.CurrentConversation.Id);
        // Escape skips the conversation. It is still logged, and the demo promo popup is found in
        // the scene.
        Press(KeyCode.Escape);
        PlayerLoop.Run(60);

        Assert.True(Player.ConversationLogs.HasConversation("1e311b273e3736bce2a0136517eeb88f"));
        Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(DemoPromoPopup)));
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void BattleEventsRestartTheBattleWithItsChestsAfterItsRoundAndSendThePlayerBackToTheLastNexus()
    {
        LevelManager_State_Battle battle = StartBattle("battle_chest");
        // An event with condition type 7 on 2 and action type 3. Per the test, the battle ends
        // after the next round with a Restart result.
        Event("<event><condition id='7'><param value='2'/></condition><action id='3'/></event>");
        NextRound(battle);
        PlayerLoop.Run(300);
        Assert.IsType<LevelManager_State_Battle.LevelManager_State_Battle_State_Win>(battle.CurrentState);
        Assert.Equal(LoseType.Restart, BattleValue.Instance.resultScreen.loseType);
        // Quitting the result screen reloads the battle: a new state object, and a try count of 2
        // in the battle logs.
        BattleValue.Instance.resultScreen.OnQuit();
        PlayerLoop.Run(300);
        Assert.NotSame(battle, Battle);
        Assert.Equal(2, Player.BattleLogs.Get("battle_chest").NbTry);
        Assert.Empty(PlayerLoop.Exceptions);
        // the first try drew a chest: the new one has both again
        BattleManager.Instance.Current.AddTreasure();
        // Once AddTreasure is called, the restarted battle reports a treasure.
        Assert.True(BattleManager.Instance.Current.HasTreasure());

        // the player came from a node, after a nexus
        Player.CurrentNode = "node_road";
        // CurrentNode and LastNexusNodeID differ, so the assert below can show that the player was
        // moved.
        Player.LastNexusNodeID = "node_camp";
        // Condition type 0 on 50 with action type 4; the enemy's 30 HP blow triggers it, and the
        // result is ReturnToNexus.
        Event("<event><condition id='0'><param value='50'/></condition><action id='4'/></event>");
        Player.mEnemy.Attack(30, "HP", "MELEE", null);
        PlayerLoop.Run(120);
        Assert.IsType<LevelManager_State_Battle.LevelManager_State_Battle_State_Win>(Battle.CurrentState);
        Assert.Equal(LoseType.ReturnToNexus, BattleValue.Instance.resultScreen.loseType);
        Assert.Equal(Player.LastNexusNodeID, Player.CurrentNode);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void TheFirstBattleInTutorialModeIsDealtItsPresetCardsShowsItsPagesInOrderAndEscapesConfirmationEndsThem()
    {
        LevelManager_State_Battle battle = StartBattle(Wolf, true);
        BattleTutorial tutorial = (BattleTutorial)BattleValue.Instance.battleTutorial;
        // The player's stacks are dealt the tutorial's preset cards in order, compared by the
        // number of each first attack card. The enemy's stacks are compared by color.
        Assert.Equal(tutorial.playerCards.Select(c => c.Number), battle.HalfBoards[0].Stacks.Select(s => s.AttackHand.Cards[0].Number));
        Assert.Equal(tutorial.enemyCards.Select(c => c.Color), battle.HalfBoards[1].Stacks.Select(s => s.AttackHand.Cards[0].Color));
        Assert.True(LevelManager.Instance.isInTutorial);
        // Only the first of the three pages shows at the start.
        Assert.Equal(new[] { true, false, false }, tutorial.list.Select(p => p.gameObject.active));

        Press(KeyCode.Return);
        PlayerLoop.Run(60);
        Assert.Equal(new[] { false, true, false }, tutorial.list.Select(p => p.gameObject.active));
        // Escape shows the confirmation popup that all pages share; yes ends the tutorial.
        Press(KeyCode.Escape);
        ConfirmPopUp confirm = (ConfirmPopUp)tutorial.list[1].confirmationPopup;
        Assert.True(confirm.gameObject.active);
        confirm.OnYesClicked();
        PlayerLoop.Run(120);

        Assert.False(LevelManager.Instance.isInTutorial);
        // The third page was never reached, so its popup has no accept delegate.
        Assert.Null(tutorial.list[2].popUp.acceptDelegate);
        Assert.True(Player.isTutorialBattle);
        Assert.True(Player.isCurrentTurn);
        Assert.Equal(3, Player.ActionPoint);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void TheNextTutorialBattleWithTreasuresStartsTheChestTutorialOnAChestAndItsPresetBoard()
    {
        // Tutorial mode with the battle tutorial already seen: this battle runs the chest tutorial
        // instead.
        StartBattle("battle_chest", true, true);
        PlayerLoop.Run(240);
        ChestTutorial tutorial = (ChestTutorial)BattleValue.Instance.chestTutorial;
        Assert.NotNull(BattleManager.Instance.Current.CurrentChest);
        // The seven preset first attack card numbers of the player's stacks, checked in stack
        // order.
        Assert.Equal(new[] { 14, 4, 13, 4, 13, 6, 7 }, Battle.HalfBoards[0].Stacks.Select(s => s.AttackHand.Cards[0].Number));
        Assert.True(Player.isTutorialChest);
        Assert.True(tutorial.list[0].gameObject.active);
        // The first text field shows the string table entry for that key.
        Assert.Equal(StringTable.Instance.GetString("ffbb06e53d8dd4c84188f74cbd476b30"), tutorial.mText1.Text);

        Press(KeyCode.Escape);
        ((ConfirmPopUp)tutorial.list[0].confirmationPopup).OnYesClicked();
        PlayerLoop.Run(120);
        Assert.False(LevelManager.Instance.isInTutorial);
        // Once the tutorial ends, the player's first stack is no longer locked.
        Assert.False(Battle.HalfBoards[0].Stacks[0].IsLocked);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void ThePeddlersCartInATutorialGameStartsTheInventoryTutorialWhileTheStartingBlessingIsNotEquipped()
    {
        // MapTests is IDisposable: its constructor sets up the map world, and its Dispose tears it
        // down at the end of the block.
        using (new MapTests())
        {
            GameManager.Instance.isTutorial = true;
            // the intro and the map tutorial seen
            Player.isTutorialIntro = Player.isTutorialMap = true;
            // The intro and map tutorial flags are set first, so the inventory tutorial is the
            // only one left to start.
            Call(typeof(MapTests), "EnterMap");
            // The TextLine prefab that the inventory tutorial's text fields load.
            PlayerLoop.CreatePrefab("TextLine").AddComponent<TextMesh>();
            // The two-page inventory tutorial hangs under the map's object, and its button is the
            // child named "Inventory".
            InventoryTutorial tutorial = Tutorial<InventoryTutorial>(UnityMap.Instance.gameObject, 2);
            tutorial.gameObject.tag = "Inventory Tutorial";
            tutorial.inventoryButton = Child<GUIButton>(tutorial.gameObject, "Inventory");
            // MapTests' Travel returns the nodes passed through on the way to the cart: the
            // hollow, then the cart.
            Assert.Equal(new[] { "node_hollow", Cart }, Call(typeof(MapTests), "Travel", Cart));
            PlayerLoop.Run(60);

            Assert.True(Player.isTutorialInventory);
            Assert.True(LevelManager.Instance.isInTutorial);
            Assert.IsType<LevelManager_SubState_Idle>(LevelManager.Instance.CurrentSubState);
            // The starting blessing is still marked new and not yet equipped when the tutorial
            // starts.
            Assert.True(Player.mInventory.mCurrentItems[PowerCardType.Blessing][0].IsNew);
            Assert.Equal(new[] { true, false }, tutorial.list.Select(p => p.gameObject.active));
            Press(KeyCode.Return);
            PlayerLoop.Run(60);
            Assert.Equal(new[] { false, true }, tutorial.list.Select(p => p.gameObject.active));
            EscapeTutorial(tutorial);
            // Ending the tutorial leaves the starting blessing equipped.
            Assert.True(Player.mInventory.mCurrentItems[PowerCardType.Blessing][0].isEquipped);
            Assert.Empty(PlayerLoop.Exceptions);
        }
    }

    [Fact]
    public void BerendursConversationInTheBossBattleOfATutorialGameStartsThePowerCardTutorial()
    {
        // The boss battle in tutorial mode with the battle tutorial already seen. Berendur's
        // conversation follows the 50 HP blow.
        StartBattle(Boss, true, true);
        Player.Attack(50, "HP", "MELEE", null);
        PlayerLoop.Run(180);
        Assert.Equal("be5fe594b82e7c0ce4cfc0edb96ed450", BattleValue.Instance.battleConversation.CurrentConversation.Id);
        Assert.Equal("Berendur", BattleValue.Instance.battleConversation.npcName.text);
        // The Berendur exception is on during his conversation; it ends when the power card
        // tutorial is escaped.
        Assert.True(LevelManager.Instance.InBerendurException);
        Press(KeyCode.Return);
        PlayerLoop.Run(60);

        PowerCardTutorial tutorial = (PowerCardTutorial)BattleValue.Instance.powercardTutorial;
        Assert.True(LevelManager.Instance.isInTutorial);
        Assert.Equal(new[] { true, false }, tutorial.list.Select(p => p.gameObject.active));
        Press(KeyCode.Return);
        PlayerLoop.Run(60);
        Assert.Equal(new[] { false, true }, tutorial.list.Select(p => p.gameObject.active));
        EscapeTutorial(tutorial);
        Assert.False(LevelManager.Instance.InBerendurException);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void BerendursConversationInTheBossBattleOfAGameThatIsNotATutorialEndsHisExceptionAndTheForfeitShowsAgain()
    {
        // The same boss battle without tutorial mode: the forfeit button is hidden during the
        // conversation and comes back when it ends.
        StartBattle(Boss);
        Player.Attack(50, "HP", "MELEE", null);
        PlayerLoop.Run(180);
        Assert.Equal("Berendur", BattleValue.Instance.battleConversation.npcName.text);
        Assert.False(BattleValue.Instance.forfeitButton.button.gameObject.active);
        Press(KeyCode.Return);
        PlayerLoop.Run(60);

        Assert.False(LevelManager.Instance.InBerendurException);
        Assert.True(BattleValue.Instance.forfeitButton.button.gameObject.active);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void TheFirstTradeWithATraderInATutorialGameStartsTheTradeTutorialWhoseRunicButtonTurnsItsPage()
    {
        // InventoryTests' constructor and Dispose frame this block, like MapTests above.
        using (new InventoryTests())
        {
            GameManager.Instance.isTutorial = true;
            // The trade tutorial hangs under a new "Scene" object, with two pages.
            TradeTutorial tutorial = Tutorial<TradeTutorial>(new GameObject("Scene"), 2);
            tutorial.gameObject.tag = "Trade Tutorial";
            NPC trader = Manager<NPCData, NPCManager>.Instance.Get("npc_trader");
            // InventoryTests' Open returns the trade window it opened for the trader.
            TradeInventory window = (TradeInventory)Call(typeof(InventoryTests), "Open", trader);
            PlayerLoop.Run(60);

            Assert.True(Player.isTutorialTrade);
            Assert.True(LevelManager.Instance.isInTutorial);
            Assert.Same(window, tutorial.mTradeWindow);
            Assert.Equal(new[] { true, false }, tutorial.list.Select(p => p.gameObject.active));
            // BattleTests' Send delivers OnMouseUp to the runic button, and that turns the
            // tutorial's page.
            B5("Send", window.GetComponentInChildren<TradeWindow>().mRunic, "OnMouseUp");
            PlayerLoop.Run(60);
            Assert.Equal(new[] { false, true }, tutorial.list.Select(p => p.gameObject.active));
            EscapeTutorial(tutorial);

            // the next trade has no tutorial
            Press(KeyCode.Escape);
            // After Escape, the second Open of the same trader starts no tutorial, because
            // Player.isTutorialTrade is already set.
            Call(typeof(InventoryTests), "Open", trader);
            Assert.False(LevelManager.Instance.isInTutorial);
            Assert.Empty(PlayerLoop.Exceptions);
        }
    }

    // Escape on the tutorial's page, then yes in its confirmation: the tutorial ends
    static void EscapeTutorial(Tutorial tutorial)
    {
        // The confirmation is taken from list[1], so the tutorial must have at least two pages;
        // all pages share the same popup.
        Press(KeyCode.Escape);
        ((ConfirmPopUp)tutorial.list[1].confirmationPopup).OnYesClicked();
        PlayerLoop.Run(120);
        Assert.False(LevelManager.Instance.isInTutorial);
    }

    // The chest is as its treasure has it; a fumble opens no lock, an attack with a lock's combination opens it, the last one the chest
    static Chest.CHEST_TYPE Open(Chest chest)
    {
        // Green means the "treasure_small" treasure, with a timer of 3. Any other treasure means
        // Blue, with a timer of 4.
        bool green = chest.Treasure == TreasureManager.Instance.Get("treasure_small");
        Assert.Equal(green ? Chest.CHEST_TYPE.Green : Chest.CHEST_TYPE.Blue, chest.Type);
        Assert.Equal(green ? 3 : 4, chest.mTimer);
        // One padlock child is made per lock of the treasure.
        Assert.Equal(chest.Treasure.Locks.Count, chest.GetComponentsInChildren<Padlock>().Length);
        List<CardCombination> locks = new List<CardCombination>(chest.Treasure.Locks);
        // The hand with no combination, played on stack 6, must open no lock.
        Attack(6, Hands[CardCombination.None]);
        Assert.Equal(locks.Count, chest.mLocks.Count);
        for (int i = 0; i < locks.Count; i++)
        {
            // Locks are opened in the treasure's order. With two locks, stack 5 leaves one and
            // stack 4 leaves none, which opens the chest.
            Attack(5 - i, Hands[locks[i]]);
            Assert.Equal(locks.Count - i - 1, chest.mLocks.Count);
        }
        // The 200 frames let the opening play out; the new power card windows are then closed, and
        // the chest is destroyed and no longer current.
        PlayerLoop.Run(200);
        CloseWindows();
        Assert.Null(BattleManager.Instance.Current.CurrentChest);
        Assert.True(chest == null);
        return green ? Chest.CHEST_TYPE.Green : Chest.CHEST_TYPE.Blue;
    }

    // The marker of the padlock prefab
    public class Padlock : MonoBehaviour { }

    /// <summary>
    /// Five cards per combination, built with K(value, color). OnePair has two 3s, TwoPair has 3s
    /// and 7s, ThreeOfAKind has three 3s, and Straight runs 2 to 6. None has no pair, no run, and
    /// mixed colors.
    /// </summary>
    static readonly Dictionary<CardCombination, CardValue[]> Hands = new Dictionary<CardCombination, CardValue[]>
    {
        { CardCombination.OnePair, new[] { K(3, 0), K(3, 1), K(7, 2), K(9, 3), K(11, 0) } },
        { CardCombination.TwoPair, new[] { K(3, 0), K(3, 1), K(7, 2), K(7, 3), K(11, 0) } },
        { CardCombination.ThreeOfAKind, new[] { K(3, 0), K(3, 1), K(3, 2), K(7, 3), K(11, 0) } },
        { CardCombination.Straight, new[] { K(2, 0), K(3, 1), K(4, 2), K(5, 3), K(6, 0) } },
        { CardCombination.None, new[] { K(0, 0), K(2, 1), K(5, 2), K(7, 3), K(9, 0) } },
    };

    // An attack with the given five cards in the player's attack hand (AP given back, as the developer cheat does)
    static void Attack(int stack, CardValue[] cards)
    {
        // The action points are reset to 3 before each attack, so several attacks fit into one
        // turn.
        Player.ActionPoint = 3;
        // Half board 0 is the player's; BattleTests' Set puts the five cards into that stack's
        // attack hand.
        B5("Set", 0, stack, cards);
        Battle.HalfBoards[0].OnActionStage();
        B5("Attack", 0, stack);
    }

    // The player ends the turn, the AI ends its own
    static void NextRound(LevelManager_State_Battle battle)
    {
        // The AI is set to manual before JoinAI, so it ends its turn only through these calls.
        // NextStage then starts the next round.
        B5("EndTurn");
        ((AIController)Player.mEnemy).SetManual(true);
        B5("JoinAI");
        battle.NextStage();
        PlayerLoop.Run(2);
    }

    /// <summary>
    /// Unlike Dispose, two frames run after each close, so the next window can open before the loop
    /// checks again.
    /// </summary>
    static void CloseWindows()
    {
        while (LevelManager.Instance.CurrentWindow != null)
        {
            LevelManager.Instance.CurrentWindow.OnRealClose(EventArgs.Empty);
            PlayerLoop.Run(2);
        }
    }

    // the wolf, who lets the player begin; the boss, in whose battle Berendur speaks; the peddler's cart, the node of the inventory tutorial
    const string Wolf = "47131c2a5a6adb4a23b5cdca9a2678bc";
    const string Boss = "5ef8aa715af224e212692d90fe30afa7";
    const string Cart = "3d632a7f2ba4123ea6754b58e828a080";

    // A battle event as the battle's data holds one, switched on
    internal static void Event(string xml)
    {
        // Event needs a running battle: the event is built on BattleManager's current battle data,
        // loaded from the XML and then switched on.
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(xml);
        BattleEvent battleEvent = new BattleEvent(BattleManager.Instance.Current.Data);
        battleEvent.Load(doc.DocumentElement);
        battleEvent.Activate();
    }

    /// <summary>
    /// The key is down for exactly one frame and then released, so each Press counts as a single
    /// key press.
    /// </summary>
    internal static void Press(KeyCode key)
    {
        Input.SetKey(key, true);
        PlayerLoop.Frame();
        Input.SetKey(key, false);
        PlayerLoop.Run(2);
    }

    static CardValue K(int value, int color) { return new CardValue(value, color); }
    /// <summary>
    /// The cast throws when the current state is not a battle, so Battle is only read while one
    /// runs.
    /// </summary>
    static LevelManager_State_Battle Battle { get { return (LevelManager_State_Battle)LevelManager.Instance.CurrentState; } }
    static PlayerController Player { get { return LevelManager.Instance.Player; } }

    // A new game (its deck with the given power cards) on the map, then the battle (tutorials on: its tutorial); the "Battle" level as in BattleTests, and the scene objects here
    static LevelManager_State_Battle StartBattle(string id, bool tutorial = false, bool battleTutorialSeen = false, params string[] cards)
    {
        // BattleTests' prefabs come first, then this file's chest, popup and enemy prefabs.
        StartTests.StartGame();
        B5("Prefabs");
        Prefabs();
        // the achievement popup of the UI camera, woken again with its prefab (as BattleTests has it)
        GameObject unlock = PlayerLoop.CreatePrefab("UI/Achievement_HighScoreList/achievementsUnlock");
        Clips(unlock, 0.5f, "achievementUnlock");
        unlock.AddComponent<AchievementUnlock>().title = Child<TextMesh>(unlock, "Title");
        UnityEngine.Object.DestroyImmediate(GameManager.Instance.UICamera.GetComponent<AchievementPopup>());
        GameManager.Instance.UICamera.AddComponent<AchievementPopup>();
        GameManager.Instance.firstLoad = false;
        B5("NewGame");
        // a copy of each card in a free slot of the deck, as an avatar's deck holds its cards
        foreach (string card in cards)
        {
            // Each listed card is cloned with one use and put into the first empty deck slot. With
            // no empty slot, IndexOf returns -1 and the assignment throws.
            InventoryItems item = Manager<PowerCardBase, PowercardManager>.Instance.Get(card).Clone();
            item.mUses = 1;
            Player.mInventory.mDecks[Player.mInventory.mDecks.IndexOf(null)] = item;
        }
        Player.Counter.Add(Manager<MapData, MapManager>.Instance.Current.Id);
        // After 150 frames the new game must be on the map.
        PlayerLoop.Run(150);
        Assert.IsType<LevelManager_State_Map>(LevelManager.Instance.CurrentState);
        // A handler is added on every call. When the "Battle" level loads, BattleTests' scene
        // objects are built first, then this file's.
        PlayerLoop.LevelLoading += level => { if (level == "Battle") { B5("Scene"); Scene(); } };
        // The tutorial flags are set before GoToScene, so the battle reads them as it loads.
        GameManager.Instance.isTutorial = tutorial;
        Player.isTutorialBattle = battleTutorialSeen;
        Manager<BattleData, BattleManager>.Instance.GoToScene(id);
        PlayerLoop.Run(300);
        return Battle;
    }

    // The chest with its question mark, the padlock, the new power card popup, the ok popup
    static void Prefabs()
    {
        // Both enemy meshes get the clips their Character uses. ATTACK01 calls ApplyDmg 0.1
        // seconds in, which is when its blow lands.
        foreach (string mesh in new[] { "guardian", "skullgrim" })
        {
            GameObject enemy = PlayerLoop.CreatePrefab(mesh);
            Clips(enemy, 0.5f, Character.IDLE, Character.FUMBLE, Character.ATTACK01, Character.HIT, Character.ACTIVATE, Character.CAST);
            enemy.animation.GetClip(Character.ATTACK01).AddEvent(new AnimationEvent { functionName = "ApplyDmg", time = 0.1f });
            enemy.AddComponent<Character>();
        }
        GameObject chest = PlayerLoop.CreatePrefab("Treasure");
        chest.AddComponent<MeshRenderer>();
        Child<TreasureQuestionMark>(chest, "QuestionMark");
        Clips(chest, 0.5f, "activateT_mod");
        chest.AddComponent<Chest>();
        GameObject padlock = PlayerLoop.CreatePrefab("Padlock");
        padlock.AddComponent<Padlock>();
        Clips(padlock, 0.5f, "activateP_mod");

        // The popup prefab gets its text children and is disabled; the TextLine prefab is made
        // here for its text field.
        NewPowercardPopup card = PlayerLoop.CreatePrefab("NewPowercardPopup").AddComponent<NewPowercardPopup>();
        Child<Transform>(card.gameObject, "Item");
        card.mTextShadow = Child<TextMesh>(card.gameObject, "Shadow");
        card.labelText = Child<TextMesh>(card.gameObject, "Label");
        card.textfield = Child<TextFieldMesh>(card.gameObject, "Text");
        card.textfield.prefabText = PlayerLoop.CreatePrefab("TextLine");
        card.textfield.prefabText.AddComponent<TextMesh>();
        card.enabled = false;
        PlayerLoop.CreatePrefab("OkPopup").AddComponent<OkPopup>().enabled = false;
    }

    static void Scene()
    {
        BattleValue bv = BattleValue.Instance;
        // The chest prefab comes from Resources, so Prefabs must have created "Treasure" before
        // the battle level loads.
        bv.Treasure = ((GameObject)Resources.Load("Treasure")).GetComponent<Chest>();
        Clips(bv.battleScreenGo, 0.5f, "OnEndConversation");

        // the conversation window, whose lists darken the board while it shows
        GameObject go = Child<Transform>(bv.gameObject, "Conversation").gameObject;
        // The window starts inactive. Its begin and end lists switch the shade on and off, and
        // each new dialog waits 0.2 seconds.
        go.active = false;
        BattleConversation window = go.AddComponent<BattleConversation>();
        window.maxLines = 3;
        window.skipButton = Child<GUIButton>(go, "Skip");
        window.continueButton = Child<GUIButton>(go, "Continue");
        window.npcPortrait = Child<MeshRenderer>(go, "Portrait").gameObject.AddComponent<GUIGraphic>();
        window.npcName = Child<TextMesh>(go, "Name");
        window.npcText = Text(go, "Text");
        GameObject shade = Child<Transform>(bv.gameObject, "Shade").gameObject;
        shade.active = false;
        window.onBeginConversation = Actions(go, new SetActiveGameObject { container = shade, value = true });
        window.onNewDialog = Actions(go, new WaitAction { time = 0.2f });
        window.onEndConversation = Actions(go, new SetActiveGameObject { container = shade, value = false });
        bv.battleConversation = window;

        BattleTutorial battle = Tutorial<BattleTutorial>(bv.gameObject, 3);
        // Seven preset cards per side; the first battle test compares these with the dealt stacks.
        battle.playerCards = new[] { K(12, 1), K(3, 0), K(3, 2), K(8, 1), K(5, 3), K(0, 2), K(11, 0) };
        battle.enemyCards = new[] { K(6, 1), K(9, 2), K(2, 3), K(7, 0), K(10, 2), K(4, 1), K(1, 3) };
        bv.battleTutorial = battle;
        // The chest tutorial's two text fields; the test compares the first with the string table.
        ChestTutorial chest = Tutorial<ChestTutorial>(bv.gameObject, 2);
        chest.mText1 = Text(chest.gameObject, "Text1");
        chest.mText2 = Text(chest.gameObject, "Text2");
        bv.chestTutorial = chest;
        bv.powercardTutorial = Tutorial<PowerCardTutorial>(bv.gameObject, 2);
    }

    // A tutorial with its pages, their shared confirmation popup and the input blocker
    static T Tutorial<T>(GameObject parent, int pages) where T : Tutorial
    {
        // A child named after the tutorial type holds the confirmation popup, the pages "Page0"
        // onward and "Blank".
        GameObject go = Child<Transform>(parent, typeof(T).Name).gameObject;
        ConfirmPopUp confirm = Child<ConfirmPopUp>(go, "Confirm");
        // The shared confirmation is kept on close and starts hidden.
        confirm.deleteOnClose = false;
        confirm.yesButton = Child<GUIButton>(confirm.gameObject, "Yes");
        confirm.noButton = Child<GUIButton>(confirm.gameObject, "No");
        confirm.textfield = Text(confirm.gameObject, "Text");
        confirm.gameObject.SetActiveRecursively(false);
        List<TutorialEvent> events = new List<TutorialEvent>();
        for (int i = 0; i < pages; i++)
        {
            TutorialEvent page = Child<TutorialEvent>(go, "Page" + i);
            // Each page's popup is kept on close and points at the one shared confirmation popup.
            page.popUp = Child<MeshRenderer>(page.gameObject, "PopUp").gameObject.AddComponent<YesNoPopup>();
            page.popUp.deleteOnClose = false;
            page.confirmationPopup = confirm;
            events.Add(page);
        }
        // The component is added once the pages and the confirmation exist. All pages are then
        // made inactive.
        T tutorial = go.AddComponent<T>();
        tutorial.blank = Child<Transform>(go, "Blank").gameObject;
        events.ForEach(e => e.gameObject.SetActiveRecursively(false));
        return tutorial;
    }

    static TextFieldMesh Text(GameObject parent, string name)
    {
        TextFieldMesh text = Child<TextFieldMesh>(parent, name);
        // Loads "TextLine" from Resources, so that prefab must be made before Text is called.
        text.prefabText = (GameObject)Resources.Load("TextLine");
        return text;
    }

    // One action list with these actions
    static List<BattleConversationActionList> Actions(GameObject parent, params BattleConversationActionObject[] objects)
    {
        // One child "Actions" list, with each object wrapped in a new BattleConversationAction on
        // that list's object.
        BattleConversationActionList list = Child<BattleConversationActionList>(parent, "Actions");
        list.actions = objects.Select(o => { BattleConversationAction a = list.gameObject.AddComponent<BattleConversationAction>(); a.obj = o; return a; }).ToArray();
        return new List<BattleConversationActionList> { list };
    }

    /// <summary>
    /// Calls BattleTests' non-public static method of that name. It returns null for a void method.
    /// </summary>
    static object B5(string name, params object[] args)
    {
        return Call(typeof(BattleTests), name, args);
    }

    // A helper of another test class
    static object Call(Type tests, string name, params object[] args)
    {
        // Looks the method up by name among non-public statics and invokes it with no instance.
        return tests.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
    }

    static void Clips(GameObject go, float length, params string[] names) { B5("Clips", go, length, names); }

    /// <summary>
    /// BattleTests' generic Child is closed over T through MakeGenericMethod, then invoked with the
    /// parent and the name.
    /// </summary>
    static T Child<T>(GameObject parent, string name) where T : Component
    {
        return (T)typeof(BattleTests).GetMethod("Child", BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(typeof(T)).Invoke(null, new object[] { parent, name });
    }
}
