/*
 * Plays battles end to end on the player loop. OnMap starts a new game with the prefabs and Battle
 * scene objects the code loads, optionally adding power cards to the deck, walking nodes or
 * turning on versus; StartBattle then enters a battle by id and runs 300 frames. Tests drive the
 * board as input does, setting attack-hand cards, invoking OnMouseUp by reflection for clicks and
 * attack buttons and pressing end-turn and forfeit, then run frames and check health, action
 * points, rage, cards and states. JoinAI waits for any AI thread before the board is changed
 * directly. Tests that change shared Rules restore them in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// J19-J24: a battle started from the map with a new player, its turns, moves and steals, poker-hand attacks, power cards, its end.
public class BattleTests : IDisposable
{
    /// <summary>
    /// One folder per test instance; the Guid keeps each test's saves apart.
    /// </summary>
    private readonly string mDisk = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "battle-" + Guid.NewGuid().ToString("N"));

    public BattleTests()
    {
        // From here on the game saves and loads under that folder; Dispose clears the variable
        // again.
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", mDisk);
    }

    public void Dispose()
    {
        // the avatar keeps its AI from battle to battle: a test that played its turn by hand gives it back
        if (LevelManager.Instance.CurrentState is LevelManager_State_Battle) { JoinAI(); if (Enemy is AIController) ((AIController)Enemy).SetManual(false); }
        // Going back to the menu leaves every test starting from the menu state; 120 frames let
        // the change play out.
        if (!(LevelManager.Instance.CurrentState is LevelManager_State_Menu))
        {
            LevelManager.Instance.ChangeState(typeof(LevelManager_State_Menu));
            PlayerLoop.Run(120);
        }
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", null);
        // Recursive, since saves may have been written under it.
        if (Directory.Exists(mDisk)) Directory.Delete(mDisk, true);
    }

    [Fact]
    public void ABattleStartedFromTheMapDealsEachSideTwentyEightCardsOfItsDeckInSevenStacks()
    {
        // The wolf lets the player begin, so turn 0 is the player's.
        LevelManager_State_Battle battle = StartBattle(Wolf);

        Assert.IsType<LevelManager_State_Battle.LevelManager_State_Battle_State_Play>(battle.CurrentState);
        foreach (Halfboard board in battle.HalfBoards)
        {
            // Stack i holds i cards beneath an attack hand of one: 0+1+...+6 = 21 beneath plus 7
            // on top makes the 28 dealt.
            for (int i = 0; i < 7; i++)
            {
                Assert.Equal(i, board.Stacks[i].Count);
                Assert.Equal(1, board.Stacks[i].AttackHand.Count);
            }
            // 52 - 28 = 24 cards left in each deck.
            Assert.Equal(52 - 28, board.Deck.CardList.Count);
        }
        // Four power cards on the player's half-board, one on the wolf's.
        Assert.Equal(4, battle.HalfBoards[0].mPowercards.Count);
        Assert.Single(battle.HalfBoards[1].mPowercards);
        Assert.Equal(0, battle.CurrentTurn);
        // Three action points at the start of the player's turn.
        Assert.Equal(3, Player.ActionPoint);
        // the passive of the Secret of Vigor in the starting deck
        Assert.Equal(50 + 10, Player.Health);
        // The wolf's health, 30.
        Assert.Equal(30, Enemy.Health);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void AVersusBattleGivesBothBoardsToPlayersWhoEndTheirTurnsAndItEndsOnTheResultScreen()
    {
        // "versus" makes OnMap set HasVersus, so the battle state is the versus kind and side 1
        // belongs to a second player.
        LevelManager_State_Battle battle = StartBattle(Wolf, "versus");
        Assert.IsType<LevelManager_State_BattleVersus>(battle);
        Assert.IsType<PlayerController>(battle.HalfBoards[1].Owner);

        // Player one ends the turn: the turn goes to side 1.
        EndTurn();
        Assert.Equal(1, battle.CurrentTurn);
        // a conversation that ends in player two's turn gives that player the end-turn button back
        foreach (Halfboard board in battle.HalfBoards) board.OnBeginConversation();
        foreach (Halfboard board in battle.HalfBoards) board.OnEndConversation();
        // Player two's end of turn brings back turn 0 and starts round 2.
        EndTurn();
        Assert.Equal(0, battle.CurrentTurn);
        Assert.Equal(2, battle.NbRounds);
        // Low enough that the full house of FullHouse, played by side 0, ends the battle.
        battle.HalfBoards[1].Owner.Health = 5;
        FullHouse();
        // 300 frames for the attack, its clip event and the switch to the Win substate.
        PlayerLoop.Run(300);
        Assert.IsType<LevelManager_State_Battle.LevelManager_State_Battle_State_Win>(battle.CurrentState);
        // Quitting the result screen goes back to the map and clears HasVersus.
        BattleValue.Instance.resultScreen.OnQuit();
        PlayerLoop.Run(120);

        Assert.IsType<LevelManager_State_Map>(LevelManager.Instance.CurrentState);
        Assert.False(LevelManager.Instance.HasVersus);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void EndTurnPassesThroughTheEnemysPhasesAndANewRoundDrawsOnTheEmptyStackAndGivesTheActionPointsBack()
    {
        LevelManager_State_Battle battle = StartBattle(Wolf);
        // K(3, 0) and K(3, 1) are two fives: the five of stack 0 moves onto stack 1's.
        Set(0, 0, K(3, 0));
        Set(0, 1, K(3, 1));
        Click(0, 0);
        Click(0, 1);
        // Stack 0 had no card beneath its hand, so the move empties it: 0 + 0.
        Assert.Equal(0, battle.HalfBoards[0].Stacks[0].Count + Hand(0, 0).Count);
        // The move costs one action point: 3 to 2.
        Assert.Equal(2, Player.ActionPoint);

        EndTurn();
        Assert.Equal(1, battle.CurrentTurn);
        // The AI's turn starts with three action points.
        Assert.Equal(3, Enemy.ActionPoint);
        Assert.Equal(1, battle.NbRounds);
        // the AI ends its turn
        ((AIController)Enemy).SetManual(true);
        // Any calculation already running is awaited before the stage changes.
        JoinAI();
        battle.NextStage();

        Assert.Equal(0, battle.CurrentTurn);
        // Back to side 0 in round 2, with the action points refilled.
        Assert.Equal(2, battle.NbRounds);
        Assert.Equal(3, Player.ActionPoint);
        // The empty stack drew one card for its hand, which leaves the deck at 24 - 1 = 23.
        Assert.Equal(1, Hand(0, 0).Count);
        Assert.Equal(23, battle.HalfBoards[0].Deck.CardList.Count);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    // phases written "a, d": after the action the player's emptied stack draws a card of the deck
    [Fact]
    public void PhasesWrittenWithASpaceAfterEachCommaAreAllPlayed()
    {
        // The rules manager needs a started game before Get.
        StartTests.StartGame();
        Rules rules = Manager<Rules, RuleManager>.Instance.Get("rules_default");
        // The Rules object is changed in place, so the original phases are put back in finally
        // whatever the outcome.
        string phases = rules.other_Phase;
        try
        {
            // The second phase name carries a leading space.
            rules.other_Phase = "a, d";
            StartBattle(Wolf);
            // The same two fives as in the end-turn test: the move empties stack 0.
            Set(0, 0, K(3, 0));
            Set(0, 1, K(3, 1));
            Click(0, 0);
            Click(0, 1);
            Assert.Equal(0, Battle.HalfBoards[0].Stacks[0].Count + Hand(0, 0).Count);
            // Ending the turn plays the phases; stack 0 holding one card and the deck at 23 show
            // the second phase ran.
            EndTurn();
            Assert.Equal(1, Battle.HalfBoards[0].Stacks[0].Count);
            Assert.Equal(23, Battle.HalfBoards[0].Deck.CardList.Count);
            Assert.Empty(PlayerLoop.Exceptions);
        }
        finally { rules.other_Phase = phases; }
    }

    // a card whose action switches random hands of more than one card, applied while every hand has one card: nothing is switched; then the two hands of more than one card
    [Fact]
    public void ARandomSwitchWithNoHandOfMoreThanOneCardSwitchesNothing()
    {
        // On the map, where the deck can still change before the battle.
        OnMap();
        System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
        // A runic power card built from XML: one active action costing 1 action point, whose
        // single action, id 9, has the TYPE parameter Switch.
        doc.LoadXml("<PowerCard id=\"pc_switch\" Type=\"RUNIC\" Name=\"pc_thunder_distort_name\" Name2=\"\" Description=\"pc_thunder_distort_desc\" sellable=\"true\" usable=\"true\" price=\"60\" worth=\"15\" quest=\"\" RunicType=\"THUNDER\" allyAvatar=\"\" exceptionImage=\"\">"
            + "<actives><actions name=\"pc_thunder_distort_name\" cooldown=\"3\" costRage=\"0\" costAP=\"1\" costHP=\"0\"><action id=\"9\" duration=\"0\"><param name=\"TYPE\" value=\"Switch\"/></action></actions></actives></PowerCard>");
        // Cloned, added with one use, and put in the first empty deck slot found by IndexOf(null).
        Player.mInventory.ChangeCard(Player.mInventory.mDecks.IndexOf(null), Player.mInventory.AddingCardImmediate(PowerCardBase.Create(doc.DocumentElement).Clone(), 1, false));
        Manager<BattleData, BattleManager>.Instance.GoToScene(Wolf);
        PlayerLoop.Run(300);

        // the effect as the caster's blow applies it
        BaseAction effect = Battle.HalfBoards[0].mPowercards.Find(c => c.mPowerCardBaseRef.Id == "pc_switch").mPowerCardRef.ActiveActions[0].Effects[0];
        // Called directly, without paying the card's cost, while each attack hand has one card.
        effect.ActivateEffects();
        // Both hands keep their single card.
        Assert.Equal(1, Hand(0, 0).Count);
        Assert.Equal(1, Hand(1, 0).Count);
        // The player's hand 0 now holds two fives and the wolf's hand 0 three sevens (K(5, …) is a
        // 7).
        Set(0, 0, K(3, 0), K(3, 1));
        Set(1, 0, K(5, 0), K(5, 1), K(5, 2));
        effect.ActivateEffects();
        // The two hands traded places: 3 cards for the player, 2 for the wolf.
        Assert.Equal(3, Hand(0, 0).Count);
        Assert.Equal(2, Hand(1, 0).Count);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    // T, the developer cheat that sets a test board, does nothing while the cheats are off
    [Fact]
    public void WithoutTheDeveloperCheatsTSetsNoTestBoard()
    {
        StartBattle(Wolf);
        // T held for one frame, then released; two more frames let any reaction run.
        Input.SetKey(KeyCode.T, true);
        PlayerLoop.Frame();
        Input.SetKey(KeyCode.T, false);
        PlayerLoop.Run(2);

        // Hands that still hold their one dealt card show no board was set.
        Assert.Equal(1, Hand(0, 6).Count);
        Assert.Equal(1, Hand(1, 2).Count);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void AMoveAndASteaLSpendActionPointsAndAnImpossibleCombinationOrAnAttackHandAreRefused()
    {
        LevelManager_State_Battle battle = StartBattle(Wolf);
        // Player stacks 1 and 2 get the fives of clubs and diamonds, stack 3 a 2 and stack 4 a 9
        // of another suit; the wolf's stack 0 gets a five and its stack 2 a pair of sevens.
        Set(0, 1, K(3, 0));
        Set(0, 2, K(3, 1));
        Set(0, 3, K(0, 0));
        Set(0, 4, K(7, 1));
        Set(1, 0, K(3, 2));
        Set(1, 2, K(5, 0), K(5, 1));

        // The five of stack 1 onto the five of stack 2 makes a pair.
        Click(0, 1);
        Click(0, 2);
        Assert.Equal(CardCombination.OnePair, Hand(0, 2).Combination);
        // Hand 1 has a card again: stack 1 had one card beneath it.
        Assert.Equal(1, Hand(0, 1).Count);
        // The wolf's five, clicked then dropped on the pair, is a steal: three fives.
        Click(1, 0);
        Click(0, 2);
        Assert.Equal(CardCombination.ThreeOfAKind, Hand(0, 2).Combination);
        // The wolf's stack 0 had nothing beneath, so its hand is empty.
        Assert.Equal(0, Hand(1, 0).Count);
        Assert.Equal(1, battle.HalfBoards[1].Stacks[0].CardStolen);
        Assert.Equal(1, battle.NbSteals);
        // One point for the move, one for the steal: 3 - 2 = 1.
        Assert.Equal(1, Player.ActionPoint);

        // The drag index tells CanReceiveCards which card of hand 3 is offered.
        Hand(0, 3).CardDraggedIndex = 0;
        // A 2 of clubs with a 9 of diamonds: different suits and seven ranks apart, so no pair,
        // flush or straight can grow from them; the ranking test finds None for the same two.
        Assert.Equal(AttackHand.ReceiveCardMessage.COMBINATIONERROR, Hand(0, 4).CanReceiveCards(Hand(0, 3)));
        Click(0, 3);
        // The refused move leaves hand 3 with its card and costs nothing.
        Click(0, 4);
        Assert.Single(Hand(0, 3).Cards);
        // Clicking the wolf's two-card hand selects nothing, and the action points stay at 1.
        Click(1, 2);
        Assert.Null(Halfboard.SelectedCard);
        Assert.Equal(2, Hand(1, 2).Count);
        Assert.Equal(1, Player.ActionPoint);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void AStealIsRefusedBeforeTheRulesCooldownAndAtTheTurnLimitTheSideAheadWins()
    {
        LevelManager_State_Battle battle = StartBattle(Wolf);
        // The battle's Rules object is changed in place; finally restores both values.
        Rules rules = battle.HalfBoards[0].Rules;
        int cooldown = rules.steal_Cooldown, limit = rules.other_TurnLimit;
        try
        {
            // A cooldown of 2 makes a steal in the first turn too early; a turn limit of 1 is
            // reached once the wolf's turn ends.
            rules.steal_Cooldown = 2;
            rules.other_TurnLimit = 1;
            Set(1, 0, K(3, 2));
            Click(1, 0);
            // The steal is refused at once: no card is selected.
            Assert.Null(Halfboard.SelectedCard);

            // 20 against the wolf's 30: at the limit the wolf is ahead.
            Player.Health = 20;
            EndTurn();
            ((AIController)Enemy).SetManual(true);
            JoinAI();
            battle.NextStage();
            Assert.IsType<LevelManager_State_Battle.LevelManager_State_Battle_State_Win>(battle.CurrentState);
            // Win is the battle's end substate; isLose tells that the player lost.
            Assert.True(BattleValue.Instance.resultScreen.isLose);
            Assert.Empty(PlayerLoop.Exceptions);
        }
        finally
        {
            rules.steal_Cooldown = cooldown;
            rules.other_TurnLimit = limit;
        }
    }

    [Fact]
    public void PokerHandsAreRankedWithTheAceLowAndHighAndFiveOfAKindAndAMoveNeedsAHandThatCanStillBeMade()
    {
        // Ranking needs only a started game and the prefabs, no battle.
        StartTests.StartGame();
        Prefabs();

        // K takes the rank first (0 is a 2, 12 an ace) and the suit second: here 5, 5, 9.
        Assert.Equal(CardCombination.OnePair, Rank(K(3, 0), K(3, 1), K(7, 3)));
        Assert.Equal(CardCombination.TwoPair, Rank(K(3, 0), K(3, 1), K(7, 3), K(7, 0), K(11, 2)));
        // Ace low: A 2 3 4 5 is a straight.
        Assert.Equal(CardCombination.Straight, Rank(K(12, 0), K(0, 1), K(1, 2), K(2, 3), K(3, 0)));
        // 10 J Q K A, ace high.
        Assert.Equal(CardCombination.Straight, Rank(K(8, 0), K(9, 1), K(10, 2), K(11, 3), K(12, 0)));
        // J Q K A 2 does not wrap round the ace: no combination.
        Assert.Equal(CardCombination.None, Rank(K(9, 0), K(10, 1), K(11, 2), K(12, 3), K(0, 0)));
        Assert.Equal(CardCombination.Flush, Rank(K(0, 2), K(3, 2), K(7, 2), K(9, 2), K(11, 2)));
        // Three 8s and two kings.
        Assert.Equal(CardCombination.FullHouse, Rank(K(6, 0), K(6, 1), K(6, 2), K(11, 0), K(11, 3)));
        // The 7 of each suit plus the 7 of the first suit again: five of a kind needs a repeated
        // card.
        Assert.Equal(CardCombination.FiveOfAKind, Rank(K(5, 0), K(5, 1), K(5, 2), K(5, 3), K(5, 0)));
        // A 2 3 4 5 in one suit.
        Assert.Equal(CardCombination.StraightFlush, Rank(K(12, 1), K(0, 1), K(1, 1), K(2, 1), K(3, 1)));
        // 10 to ace in one suit ranks as the royal flush.
        Assert.Equal(CardCombination.RoyalFlush, Rank(K(8, 3), K(9, 3), K(10, 3), K(11, 3), K(12, 3)));
        // The three-argument form judges a hand and the cards offered to it: a 9 and a 2 of other
        // suits give None.
        Assert.Equal(CardCombination.None, AttackHand.GetCombination(Cards(K(7, 1)), Cards(K(0, 0)), true));
        // 5 and 6 of one suit: a straight flush can still be made.
        Assert.Equal(CardCombination.BeginStraightFlush, AttackHand.GetCombination(Cards(K(3, 2)), Cards(K(4, 2)), true));
        // Ace and 3 with no card offered: a low straight is still open.
        Assert.Equal(CardCombination.BeginStraight, AttackHand.GetCombination(Cards(K(12, 2), K(1, 0)), null, true));
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void AFullHouseAttackHitsTheEnemyForTheRulesDamageLessItsShieldAndGivesRage()
    {
        LevelManager_State_Battle battle = StartBattle(Wolf);
        // The first effect of the first active action of a clone of the iron shield card, added to
        // the wolf.
        Shield shield = (Shield)((PowerCard)Manager<PowerCardBase, PowercardManager>.Instance.Get("pc_iron_shield").Clone()).ActiveActions[0].Effects[0];
        Enemy.AddShield(shield);

        FullHouse();
        PlayerLoop.Run(120);

        // The full-house damage less the shield's 8 comes off the wolf's 30.
        Assert.Equal(30 - (battle.HalfBoards[0].Rules.attack_FullHouseDamage - 8), Enemy.Health);
        // Six rage from the attack.
        Assert.Equal(6, Player.Rage);
        // One point for the move onto stack 3, one for the attack: 3 - 2 = 1.
        Assert.Equal(1, Player.ActionPoint);
        // The attack used up the hand; of stack 3's three cards beneath, one now forms the new
        // hand and two remain.
        Assert.Equal(1, Hand(0, 3).Count);
        Assert.Equal(2, battle.HalfBoards[0].Stacks[3].Count);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void AFiveCardHandWithoutCombinationFumblesAndHurtsTheAttacker()
    {
        LevelManager_State_Battle battle = StartBattle(Wolf);
        // 2, 4, 7, 9, J of four suits: no pair, flush or straight.
        Set(0, 5, K(0, 0), K(2, 1), K(5, 2), K(7, 3), K(9, 0));
        // OnActionStage is called by hand before the attack button is pressed.
        battle.HalfBoards[0].OnActionStage();

        Attack(0, 5);
        PlayerLoop.Run(120);

        // The fumble's damage comes off the attacker, and the wolf keeps its 30.
        Assert.Equal(Player.MaxHealth - battle.HalfBoards[0].Rules.attack_FumbleDamage, Player.Health);
        Assert.Equal(30, Enemy.Health);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void PowerCardsHealShieldAndLockPayingTheirCostAndRechargeAfterwards()
    {
        // The three cards are added to the deck before the battle.
        LevelManager_State_Battle battle = StartBattle(Wolf, "pc_blessing_heal", "pc_iron_shield", "pc_doom_chain");
        // Below the maximum so the heal shows, with 8 rage for the cards that cost it.
        Player.Health = 30;
        Player.Rage = 8;

        // The heal brings 30 to 40.
        PowerCardObject heal = Use("pc_blessing_heal");
        Assert.Equal(40, Player.Health);
        PowerCardObject shield = Use("pc_iron_shield");
        // The shield covers a full-house attack of 5 HP.
        Assert.NotNull(Player.mShields.GetShield(new PlayerAttack(5, "HP") { type = "FullHouse" }));
        Use("pc_doom_chain");
        // The lock needs a target: the wolf's only power card is picked in the selector.
        PowercardsSelector selector = (PowercardsSelector)UnityEngine.Object.FindObjectOfType(typeof(PowercardsSelector));
        selector.Select(battle.HalfBoards[1].mPowercards[0]);
        PlayerLoop.Run(180);

        Assert.True(battle.HalfBoards[1].mPowercards[0].mPowerCardRef.IsLocked);
        // The three cards used up the 3 action points and the 8 rage.
        Assert.Equal(0, Player.ActionPoint);
        Assert.Equal(0, Player.Rage);
        Assert.Equal(2, heal.mUsesCount); // of three: the two the player starts with and the one given with it
        Assert.True(heal.mPowerCardRef.ActiveActions[0].IsActivated);
        Assert.Equal(0, shield.mUsesCount);
        Player.Health = 30;
        Player.ActionPoint = 1;
        // With a point back and health lowered, the heal is still recharging: health stays at 30.
        Use("pc_blessing_heal");
        Assert.Equal(30, Player.Health);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    // Poison Sting (the boss's card): its spell is cast, then the burden takes the enemy's health turn after turn
    [Fact]
    public void PoisonStingBurdensTheEnemyWhoLosesHealthAtTheNextTurns()
    {
        LevelManager_State_Battle battle = StartBattle(Wolf, "pc_poison_sting");
        // Four rage, all of which the sting uses.
        Player.Rage = 4;
        Use("pc_poison_sting");
        Assert.Equal(0, Player.Rage);
        int health = Enemy.Health;
        EndTurn();
        // Frames until the wolf's turn ends, at most 1200, joining its calculation before each.
        for (int i = 0; i < 1200 && battle.CurrentTurn == 1; i++) { JoinAI(); PlayerLoop.Frame(); }
        // The burden took health during the wolf's turn.
        Assert.True(Enemy.Health < health);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    // the Strike hits once (the attack clip's event), a battle event on the player's blow fires, the AI plays its turn after
    [Fact]
    public void AStrikeHitsOnceFiresThePlayersDamageEventAndTheAIsTurnFollows()
    {
        // The player has walked node_camp, then node_road.
        LevelManager_State_Battle battle = StartBattle(Wolf, "node_camp", "node_road");
        // A battle event of one condition and one action, whose effect shows in NewDestination.
        ChestTests.Event("<event><condition id='2'><param value='4'/></condition><action id='2'/></event>");

        // The Strike deals 4.
        Use(Strike);
        Assert.Equal(30 - 4, Enemy.Health);
        // The event's action set the player's destination to node_camp.
        Assert.Equal("node_camp", Player.NewDestination?.Id);
        EndTurn();
        // Until the AI's turn is played; turn 0 and round 2 show it ended.
        for (int i = 0; i < 1200 && battle.CurrentTurn == 1; i++) { JoinAI(); PlayerLoop.Frame(); }
        Assert.Equal(0, battle.CurrentTurn);
        Assert.Equal(2, battle.NbRounds);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    // the Secret of Vigor of the starting deck; the battle's exit, once its cards are gone, gives no bonus that outlives it
    [Fact]
    public void AgainstAnEnemyWithoutDeckTheSecretsPassiveIsOffAndAfterTheWinNothingOfItIsLeft()
    {
        // The monster's battle, whose enemy has no deck.
        StartBattle("battle_monster");
        // 50, without the +10.
        Assert.Equal(50, Player.MaxHealth);
        // Waits out the monster's turn if it begins.
        for (int i = 0; i < 1200 && Battle.CurrentTurn == 1; i++) { JoinAI(); PlayerLoop.Frame(); }
        // Low enough for the full house to end it.
        Enemy.Health = 5;
        FullHouse();
        PlayerLoop.Run(300);
        Assert.IsType<LevelManager_State_Battle.LevelManager_State_Battle_State_Win>(Battle.CurrentState);
        BattleValue.Instance.resultScreen.OnQuit();
        PlayerLoop.Run(120);
        // The later battle with the card unequipped starts at 50.
        Assert.Equal(50, BattleWithoutTheSecret().MaxHealth);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    // the first battle after a save and Continue runs (its effect icons too); the Secret of Vigor's passive comes off with the battle's cards:
    // once in that battle, not once the card is unequipped
    [Fact]
    public void TheFirstBattleAfterAContinueRunsAndTheSecretsPassiveCountsOnceInItAndNotOnceUnequipped()
    {
        StartBattle(Wolf, "node_camp", "node_road");
        // Forfeit first, back on the map, where the game is saved through the quit popup.
        BattleValue.Instance.forfeitButton.MouseUp();
        PlayerLoop.Run(120);
        MenuTests.SubQuitPopup().OnSaveClicked();
        PlayerLoop.Run(240);
        ((LevelManager_State_Menu)LevelManager.Instance.CurrentState).Continue();
        PlayerLoop.Run(150);
        Manager<BattleData, BattleManager>.Instance.GoToScene(Wolf);
        PlayerLoop.Run(300);
        // 50 + 10: the passive counts once.
        Assert.Equal(50 + 10, Player.MaxHealth);

        BattleValue.Instance.forfeitButton.MouseUp();
        PlayerLoop.Run(120);
        // Unequipped, the next battle shows 50: no +10 is left from the battle before.
        Assert.Equal(50, BattleWithoutTheSecret().MaxHealth);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    // the boss's life penalty (x1.25) is its health for the whole battle; the boss, who begins, waits
    [Fact]
    public void TheBossKeepsTheHealthOfItsLifePenaltyAfterAHit()
    {
        OnMap();
        Manager<BattleData, BattleManager>.Instance.GoToScene(Boss);
        AIController boss = (AIController)Enemy;
        // Manual before any frame runs, since the boss begins.
        boss.SetManual(true);
        try
        {
            PlayerLoop.Run(300);
            // Its health once the battle has started: 100.
            Assert.Equal(100, Enemy.Health);
            Player.Attack(15, "HP", "MELEE", null);
            PlayerLoop.Run(120);
            // A hit of 15 leaves 85 of the same 100.
            Assert.Equal(100 - 15, Enemy.Health);
            Assert.Empty(PlayerLoop.Exceptions);
        }
        finally
        {
            // Restored whatever the outcome, so the boss plays in a later battle.
            boss.SetManual(false);
        }
    }

    // the popup of a battle node opens the inventory in front of it, and loads the battle's scene over the map, which is not loaded again under it
    [Fact]
    public void TheMapsBattlePopupShowsTheInventoryInFrontAndComesBackWhoseFightStartsTheBattle()
    {
        OnMap();
        // The prefabs of the battle popup and the inventory.
        NexusTests.NewBattlePopupPrefab();
        InventoryTests.Prefabs();
        // The quest is activated and node_road's events are checked as on the node, which opens
        // the battle popup.
        Manager<Quest, QuestManager>.Instance.Get("quest_battle").ActivateQuest();
        Manager<NodeData, NodeManager>.Instance.GetData("node_road").CheckEvents(Event_CheckType.ONNODE);
        PlayerLoop.Run(10);
        Assert.IsType<LevelManager_State_Map>(LevelManager.Instance.CurrentState);
        // The battle's scene objects exist while the map state stays current.
        Assert.NotNull(BattleValue.Instance);
        NewBattlePopup popup = (NewBattlePopup)LevelManager.Instance.CurrentWindow;

        // The inventory opens in front and hides the popup.
        popup.inventoryButton.buttonClicked();
        PlayerLoop.Run(30);
        TradeInventory inventory = Assert.IsType<TradeInventory>(LevelManager.Instance.CurrentWindow);
        Assert.True(inventory.Visible && inventory.gameObject.active && !popup.Visible);
        // Exiting the inventory gives the popup back, visible and active.
        inventory.InvWinInst().ExitButtonHandler();
        PlayerLoop.Run(30);
        Assert.Same(popup, LevelManager.Instance.CurrentWindow);
        Assert.True(popup.Visible && popup.gameObject.active);
        PowerCard(PlayerLoop.CreatePrefab("Powercard")); // the battle's card
        popup.fightButton.buttonClicked();
        PlayerLoop.Run(300);
        Assert.IsType<LevelManager_State_Battle.LevelManager_State_Battle_State_Play>(Battle.CurrentState);
        // The popup's fight starts battle_wolves.
        Assert.Equal("battle_wolves", Manager<BattleData, BattleManager>.Instance.Current.Id);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void AWonBattlePutsTheLootInTheInventoryMarksTheLogWonAndTheResultScreenGoesBackToTheMap()
    {
        LevelManager_State_Battle battle = StartBattle(Wolf);
        // Uses of one card before the battle.
        int uses = Player.mInventory.SearchForNumOfUses("6463d4ac33ddaa1b8e9a17358cc185ad");
        // Low enough for the full house to end the battle.
        Enemy.Health = 5;
        FullHouse();
        PlayerLoop.Run(300);

        Assert.IsType<LevelManager_State_Battle.LevelManager_State_Battle_State_Win>(battle.CurrentState);
        // The loot adds two uses of that card.
        Assert.Equal(uses + 2, Player.mInventory.SearchForNumOfUses("6463d4ac33ddaa1b8e9a17358cc185ad"));
        // The wolf's battle log marks the win.
        Assert.True(Player.BattleLogs.Get(Wolf).HasWin);
        BattleValue.Instance.resultScreen.OnQuit();
        PlayerLoop.Run(120);
        Assert.IsType<LevelManager_State_Map>(LevelManager.Instance.CurrentState);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void ALostBattleOpensTheLosePopupWhoseRetryStartsItAgainAndWhoseFleeGoesBackToTheLastNode()
    {
        // Lost first, in a battle reached through node_camp and node_road.
        LevelManager_State_Battle battle = Lose(StartBattle(Wolf, "node_camp", "node_road"));
        Assert.False(Player.BattleLogs.Get(Wolf).HasWin);
        LosePopUp popup = (LosePopUp)UnityEngine.Object.FindObjectOfType(typeof(LosePopUp));
        // Retry builds a new battle state.
        popup.OnRetryClick();
        PlayerLoop.Run(300);
        Assert.NotSame(battle, Battle);
        Assert.IsType<LevelManager_State_Battle.LevelManager_State_Battle_State_Play>(Battle.CurrentState);
        // The second try, at full health.
        Assert.Equal(2, Player.BattleLogs.Get(Wolf).NbTry);
        Assert.Equal(Player.MaxHealth, Player.Health);

        // Lost again, then fled.
        Lose(Battle);
        ((LosePopUp)UnityEngine.Object.FindObjectOfType(typeof(LosePopUp))).OnFleeClick();
        PlayerLoop.Run(120);
        Assert.IsType<LevelManager_State_Map>(LevelManager.Instance.CurrentState);
        // The player goes back to node_camp, the node before node_road.
        Assert.Equal("node_camp", Player.NewDestination.Id);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void AForfeitSendsThePlayerBackToTheLastNode()
    {
        StartBattle(Wolf, "node_camp", "node_road");
        // A card given during the battle, with its last argument true.
        Player.mInventory.AddUsesCard(Manager<PowerCardBase, PowercardManager>.Instance.Get("pc_fire_bolt").Clone(), 1, true);
        BattleValue.Instance.forfeitButton.MouseUp();
        PlayerLoop.Run(120);

        Assert.IsType<LevelManager_State_Map>(LevelManager.Instance.CurrentState);
        Assert.Equal("node_camp", Player.NewDestination.Id);
        // No temporary card outlives the forfeit.
        Assert.Empty(Player.mInventory.mTemporaryCards);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    // The enemy's blow kills the player; the result screen's button leads to the lose popup
    static LevelManager_State_Battle Lose(LevelManager_State_Battle battle)
    {
        // 99 HP from the enemy kills the player.
        Enemy.Attack(99, "HP", "MELEE", null);
        PlayerLoop.Run(300);
        // A lost battle also passes through the Win substate, where the result screen shows.
        Assert.IsType<LevelManager_State_Battle.LevelManager_State_Battle_State_Win>(battle.CurrentState);
        BattleValue.Instance.resultScreen.OnQuit();
        PlayerLoop.Run(60);
        // Quitting the result screen leads to the Lose substate and its popup.
        Assert.IsType<LevelManager_State_Battle.LevelManager_State_Battle_State_Lose>(battle.CurrentState);
        return battle;
    }

    // A full house made by a move onto the fourth stack, and the attack
    static void FullHouse()
    {
        // Stack 3 gets three 8s and a king, stack 4 another king.
        Set(0, 3, K(6, 0), K(6, 1), K(6, 2), K(11, 0));
        Set(0, 4, K(11, 3));
        // The king of stack 4 moves onto stack 3: 8 8 8 K K, for one action point.
        Click(0, 4);
        Click(0, 3);
        // The attack spends a second point.
        Attack(0, 3);
    }

    // the wolf, who lets the player begin
    const string Wolf = "47131c2a5a6adb4a23b5cdca9a2678bc";
    const string Strike = "f5ecc5ef58459b77caa065c15f29d0c6";
    const string Boss = "5ef8aa715af224e212692d90fe30afa7";

    static LevelManager_State_Battle Battle { get { return (LevelManager_State_Battle)LevelManager.Instance.CurrentState; } }
    static PlayerController Player { get { return LevelManager.Instance.Player; } }
    static Controller Enemy { get { return Player.mEnemy; } }
    static AttackHand Hand(int side, int stack) { return Battle.HalfBoards[side].Stacks[stack].AttackHand; }
    /// <summary>
    /// Rank index first, 0 for a 2 to 12 for an ace, then suit: K(3, 0) is the same five as "5C" in
    /// AITests.
    /// </summary>
    static CardValue K(int value, int color) { return new CardValue(value, color); }

    static List<Card> Cards(params CardValue[] values)
    {
        List<Card> cards = new List<Card>();
        // Each CardValue goes into the List<Card> as a Card.
        foreach (CardValue value in values) cards.Add(value);
        return cards;
    }

    /// <summary>
    /// The one-list overload ranks a finished hand.
    /// </summary>
    static CardCombination Rank(params CardValue[] values) { return AttackHand.GetCombination(Cards(values)); }

    // The cards of an attack hand, as the developer cheat (T) sets them
    static void Set(int side, int stack, params CardValue[] cards)
    {
        // Card 0 is replaced and the rest added; cards the hand already had past index 0 stay. At
        // least one card must be given.
        Hand(side, stack).ReplaceCard(cards[0], 0);
        for (int i = 1; i < cards.Length; i++) Hand(side, stack).AddCard(cards[i], false);
    }

    // A click on the top card of an attack hand, in click-and-click mode
    static void Click(int side, int stack)
    {
        // Click mode: one click selects a card, the next drops it.
        GameManager.Instance.isClick = true;
        Send(Hand(side, stack).Cards[0], "OnMouseUp");
    }

    static void Attack(int side, int stack)
    {
        // FindObjectsOfTypeAll includes inactive buttons; every button bound to that hand gets the
        // message.
        foreach (AttackButton button in UnityEngine.Object.FindObjectsOfTypeAll(typeof(AttackButton)))
            if (button.mAttackHandRef == Hand(side, stack)) Send(button, "OnMouseUp");
    }

    // The mouse message that the engine sends to the script under the cursor
    static void Send(Component script, string message)
    {
        // Public or not, the instance method must take no parameters.
        script.GetType().GetMethod(message, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(script, null);
    }

    static void EndTurn()
    {
        ((EndTurnButton)UnityEngine.Object.FindObjectOfType(typeof(EndTurnButton))).MouseUp();
    }

    // Two clicks on the card's action button, the second on the zoomed card, then its animations
    static PowerCardObject Use(string id)
    {
        PowerCardObject card = Battle.HalfBoards[0].mPowercards.Find(c => c.mPowerCardBaseRef.Id == id);
        // The first click zooms the card; 40 frames for the zoom.
        Send(card.mButtons[0], "OnMouseUp");
        PlayerLoop.Run(40);
        // The second click uses it; 180 frames for its animations and effects.
        Send(card.mButtons[0], "OnMouseUp");
        PlayerLoop.Run(180);
        return card;
    }

    // Secret of Vigor unequipped on the map, then a battle with the wolf
    static PlayerController BattleWithoutTheSecret()
    {
        // The deck entry whose cardId is pc_secret_vigor is taken off the deck.
        Player.mInventory.RemoveCardFromDeck(Player.mInventory.mDecks.Find(i => i != null && i.cardId == "pc_secret_vigor"));
        Manager<BattleData, BattleManager>.Instance.GoToScene(Wolf);
        PlayerLoop.Run(300);
        return Player;
    }

    // the AI calculates on a worker thread: it must be done before the board changes
    static void JoinAI()
    {
        // Both half-boards are checked: in versus neither owner is an AI.
        foreach (Halfboard board in Battle.HalfBoards)
        {
            // AIController's private instance field "t" is read by reflection as a Thread; a
            // non-AI owner or a null field leaves nothing to wait for.
            System.Threading.Thread t = board.Owner is AIController ? (System.Threading.Thread)typeof(AIController).GetField("t", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(board.Owner) : null;
            if (t != null) t.Join();
        }
    }

    // The battle through its manager, from the map
    static LevelManager_State_Battle StartBattle(string id, params string[] cards)
    {
        OnMap(cards);
        Manager<BattleData, BattleManager>.Instance.GoToScene(id);
        // 300 frames reach the play state.
        PlayerLoop.Run(300);
        return Battle;
    }

    // A new game (its deck with the given power cards; the nodes the player walks through; "versus": two players), on the map;
    // the "Battle" level gets the objects its scene holds
    static void OnMap(params string[] cards)
    {
        StartTests.StartGame();
        Prefabs();
        // the achievement popup of the UI camera, woken again with its prefab
        GameObject unlock = PlayerLoop.CreatePrefab("UI/Achievement_HighScoreList/achievementsUnlock");
        Clips(unlock, 0.5f, "achievementUnlock");
        unlock.AddComponent<AchievementUnlock>().title = Child<TextMesh>(unlock, "Title");
        // The popup component is replaced so that it starts again with the prefab now registered.
        UnityEngine.Object.DestroyImmediate(GameManager.Instance.UICamera.GetComponent<AchievementPopup>());
        GameManager.Instance.UICamera.AddComponent<AchievementPopup>();
        GameManager.Instance.firstLoad = false;
        NewGame();
        // Entries not starting with "node" and not "versus" are power card ids, each added with
        // one use in the first empty deck slot.
        foreach (string card in cards)
            if (!card.StartsWith("node") && card != "versus") Player.mInventory.ChangeCard(Player.mInventory.mDecks.IndexOf(null), Player.mInventory.AddingCardImmediate(Manager<PowerCardBase, PowercardManager>.Instance.Get(card).Clone(), 1, false));
        // The current map's id goes into the player's Counter before the frames that reach the
        // map.
        Player.Counter.Add(Manager<MapData, MapManager>.Instance.Current.Id);
        PlayerLoop.Run(150);
        Assert.IsType<LevelManager_State_Map>(LevelManager.Instance.CurrentState);
        // In the order given, so the last node named is the current one.
        foreach (string node in cards)
            if (node.StartsWith("node")) Player.CurrentNode = node;
        // Every call sets it, so a battle without "versus" clears it.
        LevelManager.Instance.HasVersus = Array.IndexOf(cards, "versus") >= 0;
        // Scene runs each time a level named Battle loads.
        PlayerLoop.LevelLoading += level => { if (level == "Battle") Scene(); };
    }

    internal static void NewGame()
    {
        // Stays inactive, so its component gets the popup without waking.
        GameObject link = new GameObject("InterfaceLink");
        link.active = false;
        GameObject go = new GameObject("profile_popup");
        go.active = false;
        NamePopup popup = go.AddComponent<NamePopup>();
        popup.okButton = Child<GUIButton>(go, "Ok");
        popup.cancelButton = Child<GUIButton>(go, "Cancel");
        // Activated once so NamePopup wakes with its buttons set, then hidden with its children.
        go.active = true;
        go.SetActiveRecursively(false);
        link.AddComponent<InterfaceLink>().NameGUI = go;
        ((LevelManager_State_Menu)LevelManager.Instance.CurrentState).ShowNamePopup(NamePopup.Mode.NEW_GAME, "Ann");
        // OkDelegate confirms it as a press of Ok would.
        popup.OkDelegate();
    }

    // The prefabs that the battle loads from Resources
    static void Prefabs()
    {
        GameObject transition = PlayerLoop.CreatePrefab("DefaultTransition");
        transition.AddComponent<MeshRenderer>();
        // The transition's GUIGraphic renders through a camera child.
        transition.AddComponent<GUIGraphic>().renderCamera = Child<Camera>(transition, "Camera");
        transition.AddComponent<DefaultTransition>();
        Clips(transition, 0f, "OnOpenTransition", "OnCloseTransition");

        GameObject card = PlayerLoop.CreatePrefab("Card");
        Child<MeshRenderer>(card, "Mesh").materials = new[] { new Material((Shader)null), new Material((Shader)null) };
        Clips(Child<CardSheen>(card, "Sheen").gameObject, 0.5f, "vfx_pokerBlitzSheen");
        Clips(card, 0.5f, "Flip", "Steal");
        card.AddComponent<Rigidbody>();
        card.AddComponent<Card>().cardSheen = card.transform.Find("Sheen").gameObject;
        foreach (string material in new[] { "Cards_Clubs", "Cards_Diamonds", "Cards_Hearts", "Cards_Spades", "_flagMA Sprite" })
            PlayerLoop.SetResource(material, new Material((Shader)null));

        QuadRenderer quad = PlayerLoop.CreatePrefab("QuadLine").AddComponent<QuadRenderer>();
        quad.texturesList = new Texture2D[4];
        quad.materialList = new[] { new Material((Shader)null), new Material((Shader)null) };

        PowerCard(PlayerLoop.CreatePrefab("Powercard"));
        GameObject slide = PlayerLoop.CreatePrefab("VFX_powerCard_default_Prefab");
        PowerCard(slide);
        slide.AddComponent<PowercardAnimation>();
        Clips(slide, 0.5f, "VFX_slidePowercard_0_5sec_bounce_LEFT", "VFX_slidePowercard_0_5sec_bounce_RIGHT");
        // One prefab per spell effect the tests' cards cast.
        foreach (string spell in new[] { "spellVFX_iron_shield", "spellVFX_heal", "spellVFX_doom_lock", "spellVFX_melee_attack", "spellVFX_poison" })
            PlayerLoop.CreatePrefab(spell).AddComponent<SpellVFX>();
        GameObject selector = PlayerLoop.CreatePrefab("UI/Battle/lockPowerCard_BG");
        Clips(selector, 0.5f, "lockpowercardBG_slideIn", "lockpowercardBG_idle", "lockpowercardBG_slideOut");
        // Both slide clips last 0.5 s, and their events fire at that end, telling the selector the
        // slide is over.
        selector.animation.GetClip("lockpowercardBG_slideIn").AddEvent(new AnimationEvent { functionName = "OnAnimationInComplete", time = 0.5f });
        selector.animation.GetClip("lockpowercardBG_slideOut").AddEvent(new AnimationEvent { functionName = "OnAnimationOutComplete", time = 0.5f });
        selector.AddComponent<SelectorBackground>();

        GameObject lose = PlayerLoop.CreatePrefab("LosePopUp");
        LosePopUp popup = lose.AddComponent<LosePopUp>();
        popup.FleeButton = Child<GUIButton>(lose, "Flee");
        popup.RetryButton = Child<GUIButton>(lose, "Retry");
        foreach (string mesh in new[] { "changeling", "wolf", "skullgrim" })
        {
            GameObject avatar = PlayerLoop.CreatePrefab(mesh);
            Clips(avatar, 0.5f, Character.IDLE, Character.FUMBLE, Character.ATTACK01, Character.HIT, Character.ACTIVATE, Character.CAST);
            foreach (string clip in new[] { Character.FUMBLE, Character.ATTACK01 })
                avatar.animation.GetClip(clip).AddEvent(new AnimationEvent { functionName = "ApplyDmg", time = 0.1f });
            avatar.AddComponent<Character>();
        }
    }

    // A power card with one action button, its glow and its name
    static PowerCardObject PowerCard(GameObject root)
    {
        // The components go on the "Card" child of the prefab's root.
        GameObject go = Child<Transform>(root, "Card").gameObject;
        PowerCardObject card = go.AddComponent<PowerCardObject>();
        card.mButtons = new[] { Child<PowerCardActionButton>(go, "Button") };
        card.mGlow = Child<Transform>(go, "Glow").gameObject;
        Clips(card.mGlow, 0.5f, "VFX_SelectionGlow_idle", "VFX_SelectionGlow");
        card.mAbilityN = Child<TextMesh>(go, "Name");
        card.mAbilityN.gameObject.AddComponent<MeshRenderer>();
        return card;
    }

    // The objects of the "Battle" scene that the code reads
    static void Scene()
    {
        // Built inactive, so BattleValue wakes only once its fields are set.
        GameObject go = new GameObject("BattleValue");
        go.active = false;
        BattleValue bv = go.AddComponent<BattleValue>();
        // Each public UnityPosition field gets a child of the same name.
        foreach (FieldInfo f in typeof(BattleValue).GetFields())
            if (f.FieldType == typeof(UnityPosition)) f.SetValue(bv, Child<UnityPosition>(go, f.Name));
        bv.PokerBlitzCard = Child<MeshRenderer>(go, "Card").gameObject;
        bv.PowercardSize = Child<MeshRenderer>(go, "Size").gameObject;
        bv.Cameras = Child<Transform>(go, "Cameras").gameObject;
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
        // InitText through Make, its main text then rendered.
        bv.InitiativeText = Make<InitText>(go).gameObject;
        bv.InitiativeText.GetComponent<InitText>().mainText.gameObject.AddComponent<MeshRenderer>();
        bv.ActionTextMesh = Child<TextMesh>(go, "ActionText");
        bv.ActionTextMesh.gameObject.AddComponent<MeshRenderer>();
        bv.Player1 = Feedback(go, "Player1");
        bv.Player2 = Feedback(go, "Player2");
        // Make fills the board feedback's text fields from children.
        bv.bordUserFeedback = Make<BoardUserFeedback>(go);
        bv.zoomController = Child<ZoomController>(go, "Zoom");
        bv.battleScreenGo = Child<Transform>(go, "Screen").gameObject;
        Clips(bv.battleScreenGo, 0.5f, "OnBeginConversation");
        bv.treasuresLine1 = new[] { bv.treasuresPosition };
        // Every GameObject field of the result screen gets these six clips.
        bv.resultScreen = Make<ResultScreen>(go, "entrance", "idle", "grab", "resultScreen_SwordDownAnim", "blueSphere01", "blueSphere02");
        bv.resultScreen.button.AddComponent<UnityButton>();
        bv.resultScreen.rewards = new List<GameObject>();
        bv.forfeitButton = Make<ForfeitButton>(go);
        // the player's row of effect icons, one slot
        bv.Player1IconsManager = Child<OverTimeIcons>(go, "Icons");
        IconObject slot = Child<IconObject>(bv.Player1IconsManager.gameObject, "Slot");
        slot.IconContent = Child<MeshRenderer>(slot.gameObject, "Content").gameObject;
        slot.IconArrow = Child<MeshRenderer>(slot.gameObject, "Arrow").gameObject;
        bv.Player1IconsManager.mSlots = new[] { slot };
        // Activation last, once every field is set.
        go.active = true;
    }

    // A scene script whose references are children of its object; the objects play the clips
    internal static T Make<T>(GameObject parent, params string[] clips) where T : Component
    {
        // An inactive child, so T wakes after its fields are filled.
        GameObject go = new GameObject(typeof(T).Name);
        go.active = false;
        go.transform.parent = parent.transform;
        T script = go.AddComponent<T>();
        // Public fields only, by type: GameObject fields get a child with the clips, GUIGraphic a
        // child with a MeshRenderer, the text and button types a child with that component; other
        // types stay unset.
        foreach (FieldInfo f in typeof(T).GetFields())
        {
            if (f.FieldType == typeof(GameObject))
            {
                f.SetValue(script, Child<Transform>(go, f.Name).gameObject);
                Clips((GameObject)f.GetValue(script), 0.5f, clips);
            }
            else if (f.FieldType == typeof(GUIGraphic))
                f.SetValue(script, Child<MeshRenderer>(go, f.Name).gameObject.AddComponent<GUIGraphic>());
            else if (f.FieldType == typeof(TextMesh) || f.FieldType == typeof(UnityButton) || f.FieldType == typeof(GUIButton) || f.FieldType == typeof(TextFieldMesh))
                f.SetValue(script, Child<Transform>(go, f.Name).gameObject.AddComponent(f.FieldType));
        }
        go.active = true;
        return script;
    }

    internal static UserFeedback Feedback(GameObject parent, string name)
    {
        UserFeedback feedback = Child<UserFeedback>(parent, name);
        // The feedback object plays the new-turn and end-turn clips.
        Clips(feedback.gameObject, 0.5f, "OnBeginGameNewTurn", "NewTurn", "OnBeginGameEndTurn", "endTurn");
        feedback.PlayerName = Child<UpdatePlayerName>(feedback.gameObject, "Name");
        feedback.PlayerName.mText = Child<TextMesh>(feedback.gameObject, "NameText");
        feedback.ApGlobe = Child<UpdateAp>(Child<Transform>(feedback.gameObject, "Globe").gameObject, "Ap");
        feedback.lifeBar = Bar(feedback.gameObject, "Life");
        feedback.rageBar = Bar(feedback.gameObject, "Rage");
        feedback.aiPlaying = Child<Transform>(feedback.gameObject, "AI").gameObject;
        Clips(feedback.aiPlaying, 0.5f, "playingTurnEffect");
        return feedback;
    }

    internal static UnityBar Bar(GameObject parent, string name)
    {
        // The bar sits on a GUIGraphic child, with text and shadow children of its own.
        GameObject go = Child<GUIGraphic>(parent, name).gameObject;
        UnityBar bar = go.AddComponent<UnityBar>();
        bar.text = Child<TextMesh>(go, "Text");
        bar.textShadow = Child<TextMesh>(go, "Shadow");
        return bar;
    }

    internal static void Clips(GameObject go, float length, params string[] names)
    {
        // An existing Animation is reused, so a second call adds clips to it.
        Animation animation = go.animation ?? go.AddComponent<Animation>();
        foreach (string name in names)
            animation.AddClip(new AnimationClip { length = length }, name);
    }

    internal static T Child<T>(GameObject parent, string name) where T : Component
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        // Every GameObject already has a Transform and cannot get a second, so for Transform the
        // child's own is returned.
        return typeof(T) == typeof(Transform) ? (T)(Component)child.transform : child.AddComponent<T>();
    }
}
