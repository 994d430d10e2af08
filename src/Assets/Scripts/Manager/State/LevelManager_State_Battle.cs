/*
 * Runs one card battle as a state of the LevelManager's machine, with its own inner state machine
 * that moves through Loading, Play and Win, plus Lose, Restart, End and ChoosePlayer states. enter
 * picks the battle, decides who starts, links player and enemy to each other, builds two
 * Halfboards and starts Loading. Turns flow through NextStage, which walks the stage list parsed
 * from the battle rules. When the list runs out, OnNewTurn swaps the active side, counts rounds
 * and applies the turn limit. A battleEnd message on the battle's emHandler starts the OnBattleEnd
 * coroutine, which waits for chests, pop-ups, board cleanup and dialogs before it picks the winner
 * and enters Win. exit undoes the passive-action change made in enter and removes the HP0, chest,
 * battle-end and inventory handlers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Side index convention used throughout: 0 is the player and 1 is the enemy, for mCurrentTurn,
/// mStartedController and mHalfBoards alike.
/// </summary>
public class LevelManager_State_Battle : IState<LevelManager>{

    /// <summary>
    /// Kinds of stage inside one turn. Their order and repetition come from the rules' other_Phase
    /// string, which LoadStages parses into mGameStages.
    /// </summary>
    public enum ENUM_GAMEBOARD_STAGE
    {
	    FLIP,
	    ACTION,
	    DRAW
    }
    
    /// <summary>
    /// Only endState sets this flag, and isFinished reads it. This class does not otherwise change
    /// it.
    /// </summary>
    protected bool m_isFinished;
    protected Battle mBattle;
    protected bool mIsLoaded;
    /// <summary>
    /// Side that moves first, 0 or 1, chosen by SetStartPlayer from the battle's initiative.
    /// </summary>
    protected int mStartedController;
    /// <summary>
    /// Side whose turn it is (0 player, 1 enemy). It indexes mHalfBoards and picks the controller
    /// and UI panel in many ternaries below.
    /// </summary>
    protected int mCurrentTurn;
    /// <summary>
    /// Count of completed turns, incremented once per OnNewTurn. Rounds and the turn limit are both
    /// derived from it by halving.
    /// </summary>
    protected int mNbTurns;
    /// <summary>
    /// Starts at 1 in enter and is then recomputed as mNbTurns / 2 + 1, so one round spans two
    /// turns.
    /// </summary>
    protected int mNbRounds;
    /// <summary>
    /// Cleared to 0 at the start of every turn in OnNewTurn. Outside code reads and writes it
    /// through NbSteals.
    /// </summary>
    protected int mNbSteals;
    /// <summary>
    /// Index into mGameStages. It is -1 until the first NextStage call, and the Play state updates
    /// the active controller only once it is 0 or more.
    /// </summary>
    protected int mCurrentStage;
    protected List<ENUM_GAMEBOARD_STAGE> mGameStages;
    protected Halfboard[] mHalfBoards;
    protected Controller mEnemy;
    protected PlayerController mPlayer;
    protected bool mShowHelper;
    /// <summary>
    /// Winning controller, set either by the turn limit in OnNewTurn or by OnBattleEnd. Win treats
    /// any value other than mPlayer, including null, as a loss, and End shows null as a tie.
    /// </summary>
    protected Controller mWinner;
    /// <summary>
    /// Inner machine created in enter with this object as owner. execute, render2D and checkInput
    /// forward to it.
    /// </summary>
    protected StateMachine<LevelManager_State_Battle> mStateMachine;
    /// <summary>
    /// Set true on enter and false once the player answers the inventory prompt.
    /// </summary>
    protected bool mSeeInventoryWindow;
    /// <summary>
    /// Created in enter for the player and this battle id, and passed to the profile stats and
    /// result screen in Win.
    /// </summary>
    public BattleStatistics playerStats;

    /// <summary>
    /// Raised by the Yes/No buttons in DrawInventoryWindow with the window id as payload. enter
    /// subscribes the handlers and exit removes them.
    /// </summary>
    public event System.EventHandler<TEventArgs<int>> InventoryAccepted;
    public event System.EventHandler<TEventArgs<int>> InventoryDeclined;

    public int CurrentTurn
    {
	    get
	    {
		    return mCurrentTurn;
	    }
    }

    public int NbRounds
    {
	    get
	    {
		    return mNbRounds;
	    }
    }

    public int NbSteals
    {
	    get
	    {
		    return mNbSteals;
	    }
	    set
	    {
		    mNbSteals = value;
	    }
    }

    public Halfboard[] HalfBoards
    {
	    get
	    {
		    return mHalfBoards;
	    }
    }

    /// <summary>
    /// The equality guard makes a repeated set a no-op. The Play state's render2D reads this to
    /// decide whether to draw the help texture.
    /// </summary>
    public bool ShowHelper
    {
	    get
	    {
		    return mShowHelper;
	    }
	    set
	    {
		    if (mShowHelper == value) return ;
		    mShowHelper = value;
	    }
    }

    public StateMachine<LevelManager_State_Battle> StateMachine
    {
	    get
	    {
		    return mStateMachine;
	    }
    }

    /// <summary>
    /// Current inner state; only usable after enter has created mStateMachine.
    /// </summary>
    public IState<LevelManager_State_Battle> CurrentState
    {
	    get
	    {
		    return mStateMachine.getCurrentState();
	    }
    }
    
    /// <summary>
    /// Order matters here. SetBattle must run before SetStartPlayer, which reads
    /// mBattle.Initiative, and before InitializePlayers, whose enemy comes from mBattle.Avatar. The
    /// Halfboards need both controllers to exist.
    /// </summary>
    public void enter(IStateMachine<LevelManager> stateMachine, LevelManager objectInstance, object message)
    {
        // Clears level-wide flags so the new battle does not start in fleeing, doom-selection or
        // InBerendurException mode.
        LevelManager.Instance.IsFleeing = false;
        LevelManager.Instance.InDoomSelection = false;
        LevelManager.Instance.InBerendurException = false;

        // If the battle has no enemy deck available, the passive actions of each Secret card, and
        // of each card whose type value is 0, are switched off for the length of the battle. exit
        // switches the same set back on. Null deck slots are skipped.
        if (!Manager<BattleData, BattleManager>.Instance.Current.EnemyDeckAvailable)
        {
	        foreach (InventoryItems i in LevelManager.Instance.Player.mInventory.mDecks)
	        {
		        if (null != i)
		        {
			        if (i.card.Type == PowerCardType.Secret || (int)i.card.Type == 0)
			        {
				        PowerCard agentCard = i.card as PowerCard;
				        foreach (PowerCardAction pca in agentCard.PassiveActions)
				        {
					        pca.DeActivateActions();
				        }
			        }
		        }
	        }
        }
        SetBattle();

        mSeeInventoryWindow = true;
        // -1 means no stage has run yet. The first NextStage call, made after loading and card
        // distribution, moves it to stage 0.
        mCurrentStage = -1;

        SetStartPlayer();
        // The starting side takes the first turn. The Play state's WaitForTutorial may still force
        // it to 0 for tutorials.
        mCurrentTurn = mStartedController;

        mNbRounds = 1;

        // These handlers react to the inventory prompt drawn by DrawInventoryWindow. exit removes
        // them, so enter and exit must stay paired to avoid double subscriptions.
        InventoryAccepted += OnInventoryAccept;
        InventoryDeclined += OnInventoryDeclined;
		InitializePlayers();

        // Needs mPlayer, so it has to come after InitializePlayers.
        playerStats = new BattleStatistics(mPlayer, mBattle.Id);

        // Board 0 belongs to the player and board 1 to the enemy. Each controller also keeps a
        // reference to its own board, which OnBattleEnd and the debug keys use.
        mHalfBoards = new Halfboard[2];
        for(int i =0; i < 2 ; ++i)
        {
            mHalfBoards[i] = new Halfboard(i);
        }
        mHalfBoards[0].Owner = mPlayer;
        mHalfBoards[1].Owner = mEnemy;
        mPlayer.mHalfboard = mHalfBoards[0];
        mEnemy.mHalfboard = mHalfBoards[1];
        
        mStateMachine = new StateMachine<LevelManager_State_Battle>(this,
			typeof(LevelManager_State_Battle.LevelManager_State_Battle_State_Loading)
			);

        // Versus battles skip this. In other battles a log entry for this battle id gets its try
        // count raised, and the player's temporary cards start from an empty list. Win removes
        // those cards on a loss and reads the log's HasWin.
        if(!(this is LevelManager_State_BattleVersus))
        {
            LevelManager.Instance.Player.BattleLogs.Add(mBattle.Id, new BattleLog(mBattle.Data));
            LevelManager.Instance.Player.BattleLogs.Get(mBattle.Id).NbTry++;
            mPlayer.mInventory.mTemporaryCards = new List<InventoryItems>();
        }

        // Loading's enter starts the scene transition and parses the stage list.
        GoToLoading();

		// Subscribed last. BattleEnd ignores every message type except battleEnd.
		Manager<BattleData, BattleManager>.Instance.Current.emHandler += BattleEnd;
    }



    /// <summary>
    /// Virtual so a derived battle type can supply a different enemy. By default the enemy is the
    /// controller of the battle's avatar.
    /// </summary>
    public virtual void InitializeEnemy()
    {
        mEnemy = mBattle.Avatar.Controller;
    }

    public virtual void InitializePlayer()
    {
        mPlayer = LevelManager.Instance.Player;
    }

    /// <summary>
    /// True only while both controllers exist and both have health above zero. A health of 0 or
    /// below on either side makes it false.
    /// </summary>
    public bool IsInGame()
    {
        return mEnemy != null && mPlayer != null && mEnemy.Health > 0 && mPlayer.Health > 0;
    }

    public void GoToLoading()
    {
        mStateMachine.changeState(typeof(LevelManager_State_Battle_State_Loading));
    }

    /// <summary>
    /// Enters Lose with no message, so Lose falls back to LoseType.Normal.
    /// </summary>
    public void OnLose()
    {
        mStateMachine.changeState(typeof(LevelManager_State_Battle_State_Lose));
    }

    /// <summary>
    /// Removes the HP0 handlers, then enters Win with LoseType.Restart. Win records that type only
    /// when mWinner is not the player, which also holds while mWinner is still null.
    /// </summary>
    public void Restart()
    {
        mPlayer.HP0 -= Player_HP0;
        mEnemy.HP0 -= Player_HP0;
        mStateMachine.changeState(typeof(LevelManager_State_Battle_State_Win), LoseType.Restart);
    }

    /// <summary>
    /// Same path as Restart, but it carries LoseType.ReturnToNexus to Win's result screen.
    /// </summary>
    public void ReturnToLastNexus()
    {
        mPlayer.HP0 -= Player_HP0;
        mEnemy.HP0 -= Player_HP0;
        mStateMachine.changeState(typeof(LevelManager_State_Battle_State_Win), LoseType.ReturnToNexus);
    }

    /// <summary>
    /// Player first, then enemy. Each side is set as the other's mEnemy, and both HP0 events go to
    /// Player_HP0. Restart, ReturnToLastNexus and exit remove those handlers.
    /// </summary>
    public virtual void InitializePlayers()
    {
        InitializePlayer();
        InitializeEnemy();

        mPlayer.mEnemy = mEnemy;
        mEnemy.mEnemy = mPlayer;

        mPlayer.HP0 += Player_HP0;
        mEnemy.HP0 += Player_HP0;
    }

    /// <summary>
    /// Random.Range with integer bounds excludes the upper bound, so RANDOM yields 0 or 1. An
    /// initiative value that matches no case leaves mStartedController unchanged.
    /// </summary>
    public void SetStartPlayer()
    {
        switch (mBattle.Initiative)
        {
            case Start_Player.RANDOM:
                mStartedController = Random.Range(0, 2);
                break;
            case Start_Player.PLAYER:
                mStartedController = 0;
                break;
            case Start_Player.ENEMY:
                mStartedController = 1;
                break;
        }
    }

    /// <summary>
    /// Asks the battle manager to load the scene for this same battle id.
    /// </summary>
    public void Reload()
    {
	    Manager<BattleData, BattleManager>.Instance.GoToScene(mBattle.Id);
    }

    /// <summary>
    /// Takes the battle the manager has as current and hooks OnNewTreasure, so each new chest's
    /// handler gets attached to the player.
    /// </summary>
    public virtual void SetBattle()
    {
        mBattle = Manager<BattleData, BattleManager>.Instance.Current;
        mBattle.OnNewTreasure += OnNewTreasure;
    }

    /// <summary>
    /// Ends the outgoing side's turn (UI panel, board, controller), hands the turn to the other
    /// side, resets the stage to 0 and counts the turn. If the round number changed, it applies the
    /// turn limit and announces the round. It then starts the incoming side's turn. Example:
    /// mNbTurns going 1→2 gives mNbRounds 2 / 2 + 1 = 2, so round 2 is announced; going 2→3 gives 2
    /// again, so nothing is announced.
    /// </summary>
    public virtual void OnNewTurn()
    {
	    (mCurrentTurn != 0 ? BattleValue.Instance.Player2 : BattleValue.Instance.Player1).OnEndTurn(false);
	    mHalfBoards[mCurrentTurn].OnEndTurn();
	    if (mCurrentTurn == 0)
	    {
		    mPlayer.OnEndTurn();
	    }
	    else
	    {
		    mEnemy.OnEndTurn();
	    }

	    // Toggles between 0 and 1. Both stage indexing and board indexing rely on this staying in
	    // that range.
	    mCurrentTurn = (mCurrentTurn == 0) ? 1 : 0;
	    // Set to 0 rather than -1 because NextStage calls this when it has run past the list and
	    // then runs stage 0 of the new turn directly.
	    mCurrentStage = 0;

	    ++mNbTurns;
	    int previousRounds = mNbRounds;
	    mNbRounds = (mNbTurns / 2) + 1;
	    if (previousRounds != mNbRounds)
	    {
		    // A limit of -1 means no limit; the round banner is then always white.
		    if (mBattle.Rules.other_TurnLimit != -1)
		    {
			    // Getting remaining nb of rounds
			    int remainingRounds = mBattle.Rules.other_TurnLimit - (mNbTurns / 2);
			    // If remaining rounds <= 3 show text in red, otherwise in white

			    if (remainingRounds <= 3)
			    {
				    // Example with limit 5: at mNbTurns 4 the remaining count is 5 - 2 = 3, so the
				    // banner is red. At mNbTurns 10 it is 0, which ends the battle on health.
				    if (remainingRounds <= 0)
				    {
					    // The higher health wins. On equal health mWinner keeps its current value,
					    // which End shows as a tie when that value is null.
					    if (mPlayer.Health != mEnemy.Health)
					    {
						    if (mPlayer.Health > mEnemy.Health)
						    {
							    mWinner = mPlayer;
						    }
						    else
						    {
							    mWinner = mEnemy;
						    }
					    }
					    {
						    // This block runs whether or not the healths differ. The method does
						    // not return after it, so the round broadcast and the incoming turn
						    // start below still run.
						    mStateMachine.changeState(typeof(LevelManager_State_Battle_State_Win));
					    }
				    }
				    else
				    {
					    // The round text comes from the string table, with mNbRounds passed as its
					    // argument. It is red because three or fewer rounds remain.
					    BattleValue.Instance.StartRoundText(StringTable.Instance.GetString("c4539c4ac49e06c992789d8d0746f93f", "" + mNbRounds), Color.red);
				    }
			    }
			    else
			    {
				    BattleValue.Instance.StartRoundText(StringTable.Instance.GetString("c4539c4ac49e06c992789d8d0746f93f", "" + mNbRounds), Color.white);
			    }
		    }
		    else
		    {
			    BattleValue.Instance.StartRoundText(StringTable.Instance.GetString("c4539c4ac49e06c992789d8d0746f93f", "" + mNbRounds), Color.white);
			}
		    // The battle's round hook and the newBattleRound broadcast fire only when the round
		    // number has just changed, so once every two turns.
		    mBattle.OnNewRound();
		    mBattle.BroadcastBattleEvent(this, new BattleArgs(BattleMsgType.newBattleRound, mNbRounds));
	    }

	    // Steals are counted per turn, not per round.
	    mNbSteals = 0;
	    // Start-of-turn calls for the incoming side: board first, then its UI panel with false,
	    // then its controller.
	    mHalfBoards[mCurrentTurn].OnNewTurn();
	    (mCurrentTurn != 0 ? BattleValue.Instance.Player2 : BattleValue.Instance.Player1).OnNewTurn(false);
	    if (mCurrentTurn == 0)
	    {
		    mPlayer.OnNewTurn();
	    }
	    else
	    {
		    mEnemy.OnNewTurn();
	    }
    }

    /// <summary>
    /// Advances to the next stage. If that runs past the list, OnNewTurn resets the index to 0 and
    /// stage 0 of the new turn runs in this same call. Flip and draw handlers call back into
    /// NextStage at once, so stages chain until an action stage, which waits for a later NextStage
    /// call. Example "f,a,d": flip chains into action and stops; the next call runs draw, which
    /// chains into a new turn's flip and then its action.
    /// </summary>
    public void NextStage()
    {
        ++mCurrentStage;

        if (mCurrentStage >= mGameStages.Count)
        {
            OnNewTurn();
        }
        // Needed for an empty stage list. There OnNewTurn leaves the index at 0, which is not a
        // valid position, so nothing is run.
        if(mCurrentStage < mGameStages.Count)
        switch(mGameStages[mCurrentStage])
        {
            case ENUM_GAMEBOARD_STAGE.FLIP:
                OnFlipStage();
                break;
            case ENUM_GAMEBOARD_STAGE.ACTION:
                OnActionStage();
                break;
            case ENUM_GAMEBOARD_STAGE.DRAW:
                OnDrawStage();
                break;
        }
    }

    /// <summary>
    /// Unlike flip and draw, this does not advance the stage. The turn stays in the action stage
    /// until something else calls NextStage.
    /// </summary>
    public void OnActionStage()
    {
        mHalfBoards[mCurrentTurn].OnActionStage();

        (mCurrentTurn != 0 ? mEnemy : mPlayer).OnActionStage();
    }

    /// <summary>
    /// The active side's board draws, then the turn moves straight on.
    /// </summary>
    public void OnDrawStage()
    {
	    mHalfBoards[mCurrentTurn].OnDrawStage();
	    NextStage();
    }

    /// <summary>
    /// The active side's board flips, then the turn moves straight on.
    /// </summary>
    public void OnFlipStage()
    {
        mHalfBoards[mCurrentTurn].OnFlipStage();
        NextStage();
    }

    /// <summary>
    /// The sender is expected to be the Battle. Its current chest's OnPokerBlitzAttack is added to
    /// the player's PokerBlitzAttack event. OnRemoveTreasure, and exit for the current chest,
    /// remove it again.
    /// </summary>
    public virtual void OnNewTreasure(object sender, System.EventArgs e)
    {
        mPlayer.PokerBlitzAttack += (sender as Battle).CurrentChest.OnPokerBlitzAttack;
    }

    public void OnRemoveTreasure()
    {
        mPlayer.PokerBlitzAttack -= mBattle.CurrentChest.OnPokerBlitzAttack;
    }

    /// <summary>
    /// Empty by default. InitializePlayers subscribes it to both controllers' HP0 events, so a
    /// derived battle can react when a side reaches zero health.
    /// </summary>
    public virtual void Player_HP0(object sender, System.EventArgs e)
    {
    }

    /// <summary>
    /// The event args are read as BattleArgs. Only battleEnd starts the end sequence. The coroutine
    /// runs on GameManager because this state class is not a MonoBehaviour and cannot start one
    /// itself.
    /// </summary>
    public void BattleEnd(object sender, System.EventArgs e)
    {
	    if ((e as BattleArgs).cType == BattleMsgType.battleEnd)
	    {
		    GameManager.Instance.StartCoroutine(OnBattleEnd(sender));
	    }
    }

    /// <summary>
    /// The sender is the controller that lost. Each wait loop yields one frame at a time, so the
    /// battle end is spread over many frames: chest and pop-ups first, then board cleanup, then
    /// dialogs, and only then the winner and the Win state.
    /// </summary>
    protected IEnumerator OnBattleEnd(object sender)
    {
	    while (Manager<BattleData, BattleManager>.Instance.Current.IsChestOpening || LevelManager.Instance.HasPopUp)
	    {
		    yield return null;
	    }

	    Manager<BattleData, BattleManager>.Instance.Current.DestroyTheChest();

	    // Only when the enemy lost: each power card left on the player's board copies its use
	    // count back into the inventory item holding the same card reference. Cards with no
	    // matching item are skipped.
	    if ((sender as Controller) == mEnemy)
	    {
		    for (int i = 0; i < mPlayer.mHalfboard.mPowercards.Count; ++i)
		    {
			    PowerCardObject pco = mPlayer.mHalfboard.mPowercards[i];
			    InventoryItems item = mPlayer.mInventory.mDecks.Find(d => d != null && pco != null && d.card == pco.mPowerCardBaseRef);
			    if (item != null)
			    {
				    item.mUses = pco.mUsesCount;
			    }
		    }
	    }

	    // Both boards are told the game ended. The loop below yields at least once and then waits
	    // until both boards report their pokerblitz and power cards as distributed.
	    mHalfBoards[0].OnEndGame();
	    mHalfBoards[1].OnEndGame();
		
	    bool cardsRemoved = false;
	    while (!cardsRemoved)
	    {
		    yield return null;
		    cardsRemoved = mHalfBoards[0].isPokerblitzDistributed && mHalfBoards[1].isPokerblitzDistributed &&
		                mHalfBoards[0].isPowerCardDistributed && mHalfBoards[1].isPowerCardDistributed;
	    }

	    (sender as Controller).SendDeadEvent();
	    // Gives the dead event one frame before waiting for any dialog sub-state or pop-up it may
	    // have opened.
	    yield return null;

	    while (LevelManager.Instance.CurrentSubState.GetType() == typeof(LevelManager_SubState_Dialog) || LevelManager.Instance.HasPopUp)
	    {
		    yield return null;
	    }


	    (sender as Controller).SendDeathRock();
	    // The winner is whichever side did not send the event. With the player as sender the enemy
	    // wins, and in every other case the player wins.
	    mWinner = (sender as Controller) != mPlayer ? mPlayer : mEnemy;
	    mStateMachine.changeState(typeof(LevelManager_State_Battle_State_Win));
    }

	/// <summary>
	/// The inner machine only advances while the level manager is in its idle sub-state, so
	/// dialogs, inventory and other sub-states pause the battle's inner states.
	/// </summary>
	public void execute(IStateMachine < LevelManager > stateMachine, LevelManager objectInstance)
	{
		if (LevelManager.Instance.CurrentSubState.GetType() == typeof(LevelManager_SubState_Idle))
		{
			mStateMachine.update();
		}
    }

    /// <summary>
    /// Mirrors enter. It turns the same Secret and type-0 passive actions back on, then removes the
    /// handlers added in enter and InitializePlayers. The inner machine is moved to no state last.
    /// </summary>
    public void exit(IStateMachine<LevelManager> stateMachine, LevelManager objectInstance)
    {
        if (!Manager<BattleData, BattleManager>.Instance.Current.EnemyDeckAvailable)
        {
	        foreach (InventoryItems i in LevelManager.Instance.Player.mInventory.mDecks)
	        {
		        if (null != i)
		        {
			        if (i.card.Type == PowerCardType.Secret || (int)i.card.Type == 0)
			        {
				        PowerCard agentCard = i.card as PowerCard;
				        foreach (PowerCardAction pca in agentCard.PassiveActions)
				        {
					        pca.ActivateActions();
				        }
			        }
		        }
	        }
        }

        mPlayer.HP0 -= Player_HP0;
		mEnemy.HP0 -= Player_HP0;
        // Only the current chest's handler can be removed here, and there may be no chest at all.
        if (mBattle.CurrentChest != null)
            mPlayer.PokerBlitzAttack -= mBattle.CurrentChest.OnPokerBlitzAttack;
        mBattle.emHandler -= BattleEnd;
	    InventoryAccepted -= OnInventoryAccept;
	    InventoryDeclined -= OnInventoryDeclined;
	    // The versus flag is cleared on leaving, so the next battle's Loading, Play and Win states
	    // do not take the versus branches.
	    if (LevelManager.Instance.HasVersus)
	    {
		    LevelManager.Instance.HasVersus = false;
	    }
	    mStateMachine.changeState(null);
    }

    public virtual void render2D(IStateMachine<LevelManager> statemachine, LevelManager ObjectInstance)
    {
	    mStateMachine.Render2D();
    }

    /// <summary>
    /// Immediate-mode GUI window body. A click raises the matching event with the window id, and
    /// the null checks mean the buttons still draw when no one is subscribed.
    /// </summary>
    public void DrawInventoryWindow(int id)
    {
	    GUILayout.Label("Do you want to see your inventory?", new GUILayoutOption[0]);
	    GUILayout.BeginHorizontal(new GUILayoutOption[0]);
	    if (GUILayout.Button("Yes", new GUILayoutOption[0]) &&
	        this.InventoryAccepted != null)
	    {
		    this.InventoryAccepted(this, new TEventArgs<int>(id));
	    }

	    if (GUILayout.Button("No", new GUILayoutOption[0]) &&
	        this.InventoryDeclined != null)
	    {
		    this.InventoryDeclined(this, new TEventArgs<int>(id));
	    }

	    GUILayout.EndHorizontal();
    }

    /// <summary>
    /// Opens the inventory sub-state on the player's inventory and waits for it to close through
    /// OnInventoryQuit before loading resumes.
    /// </summary>
    public virtual void OnInventoryAccept(object sender, TEventArgs<int> e)
    {
	    mSeeInventoryWindow = false;
	    LevelManager.Instance.ChangeSubState(typeof(LevelManager_SubState_Inventory), mPlayer.mInventory);
	    LevelManager.Instance.ExitSubState += OnInventoryQuit;
    }

    public virtual void OnInventoryDeclined(object sender, TEventArgs<int> e)
    {
	    mSeeInventoryWindow = false;
	    GoToLoading();
    }

    /// <summary>
    /// ExitSubState fires for any sub-state, so only the inventory exit is handled. The handler
    /// unsubscribes itself, so it runs once per accept.
    /// </summary>
    public virtual void OnInventoryQuit(object sender, TEventArgs<System.Type> e)
    {
	    if (e.Info == typeof(LevelManager_SubState_Inventory))
	    {
		    LevelManager.Instance.ExitSubState -= OnInventoryQuit;
		    GoToLoading();
	    }
    }
    
	public virtual void checkInput(IStateMachine<LevelManager> statemachine, LevelManager ObjectInstance)
    {
        if (GameManager.Instance.useDEVCheats)
        {
			if (Input.GetKeyDown(KeyCode.H))
			{
				(mCurrentTurn != 0 ? mEnemy : mPlayer).AddToAttribute("HP", 10);
			}

			if (Input.GetKeyDown(KeyCode.R))
			{
				(mCurrentTurn != 0 ? mEnemy : mPlayer).AddToAttribute("RP", 5);
			}

			if (Input.GetKeyDown(KeyCode.A))
			{
				(mCurrentTurn != 0 ? mEnemy : mPlayer).AddToAttribute("AP", 1);
			}

			if (Input.GetKeyDown(KeyCode.K))
			{
				(mCurrentTurn != 0 ? mEnemy : mPlayer).Attack(99, "HP", "MELEE", null);
			}

			if (Input.GetKeyDown(KeyCode.L))
			{
				(mCurrentTurn != 0 ? mEnemy : mPlayer).Attack(999999, "HP", "MELEE", null);
			}

			if (Input.GetKeyDown(KeyCode.I))
			{
				if (mEnemy is AIController)
				{
					((AIController)mEnemy).SwitchStepByStep();
				}
			}
		}

        mStateMachine.CheckInput();
		if (GameManager.Instance.useDEVCheats && Input.GetKeyDown(KeyCode.T))
        {
        	// Rewrites the attack hand of stacks 0 to 6 on both boards with fixed CardValue pairs,
        	// so each board needs at least seven stacks. Slot 0 is replaced, and each added card
        	// is flipped by index right after it is added.
        	mPlayer.mHalfboard.GetCardStack()[0].GetAttackHand().ReplaceCard(new CardValue(0, 1), 0);
        	mPlayer.mHalfboard.GetCardStack()[0].GetAttackHand().AddCard(new CardValue(0, 3), false);
        	mPlayer.mHalfboard.GetCardStack()[0].GetAttackHand().Cards[1].Flip();
        	mPlayer.mHalfboard.GetCardStack()[0].GetAttackHand().AddCard(new CardValue(0, 2), false);
        	mPlayer.mHalfboard.GetCardStack()[0].GetAttackHand().Cards[2].Flip();

        	mPlayer.mHalfboard.GetCardStack()[1].GetAttackHand().ReplaceCard(new CardValue(2, 2), 0);
        	mPlayer.mHalfboard.GetCardStack()[1].GetAttackHand().AddCard(new CardValue(2, 0), false);
        	mPlayer.mHalfboard.GetCardStack()[1].GetAttackHand().Cards[1].Flip();
        	mPlayer.mHalfboard.GetCardStack()[1].GetAttackHand().AddCard(new CardValue(2, 2), false);
        	mPlayer.mHalfboard.GetCardStack()[1].GetAttackHand().Cards[2].Flip();

        	mPlayer.mHalfboard.GetCardStack()[2].GetAttackHand().ReplaceCard(new CardValue(7, 1), 0);

        	mPlayer.mHalfboard.GetCardStack()[3].GetAttackHand().ReplaceCard(new CardValue(1, 1), 0);
        	mPlayer.mHalfboard.GetCardStack()[3].GetAttackHand().AddCard(new CardValue(1, 3), false);
        	mPlayer.mHalfboard.GetCardStack()[3].GetAttackHand().Cards[1].Flip();

        	mPlayer.mHalfboard.GetCardStack()[4].GetAttackHand().ReplaceCard(new CardValue(11, 1), 0);
        	mPlayer.mHalfboard.GetCardStack()[4].GetAttackHand().AddCard(new CardValue(11, 2), false);
        	mPlayer.mHalfboard.GetCardStack()[4].GetAttackHand().Cards[1].Flip();
        	mPlayer.mHalfboard.GetCardStack()[4].GetAttackHand().AddCard(new CardValue(9, 2), false);
        	mPlayer.mHalfboard.GetCardStack()[4].GetAttackHand().Cards[2].Flip();
        	mPlayer.mHalfboard.GetCardStack()[4].GetAttackHand().AddCard(new CardValue(9, 3), false);
        	mPlayer.mHalfboard.GetCardStack()[4].GetAttackHand().Cards[3].Flip();

        	mPlayer.mHalfboard.GetCardStack()[5].GetAttackHand().ReplaceCard(new CardValue(4, 3), 0);

        	mPlayer.mHalfboard.GetCardStack()[6].GetAttackHand().ReplaceCard(new CardValue(5, 0), 0);
        	mPlayer.mHalfboard.GetCardStack()[6].GetAttackHand().AddCard(new CardValue(5, 3), false);
        	mPlayer.mHalfboard.GetCardStack()[6].GetAttackHand().Cards[1].Flip();
        	mPlayer.mHalfboard.GetCardStack()[6].GetAttackHand().AddCard(new CardValue(5, 0), false);
        	mPlayer.mHalfboard.GetCardStack()[6].GetAttackHand().Cards[2].Flip();
        	mPlayer.mHalfboard.GetCardStack()[6].GetAttackHand().AddCard(new CardValue(5, 3), false);
        	mPlayer.mHalfboard.GetCardStack()[6].GetAttackHand().Cards[3].Flip();
        	mPlayer.mHalfboard.GetCardStack()[6].GetAttackHand().AddCard(new CardValue(5, 0), false);
        	mPlayer.mHalfboard.GetCardStack()[6].GetAttackHand().Cards[4].Flip();

        	mEnemy.mHalfboard.GetCardStack()[0].GetAttackHand().ReplaceCard(new CardValue(6, 0), 0);
        	mEnemy.mHalfboard.GetCardStack()[0].GetAttackHand().AddCard(new CardValue(6, 1), false);
        	mEnemy.mHalfboard.GetCardStack()[0].GetAttackHand().Cards[1].Flip();

        	mEnemy.mHalfboard.GetCardStack()[1].GetAttackHand().ReplaceCard(new CardValue(12, 1), 0);
        	mEnemy.mHalfboard.GetCardStack()[1].GetAttackHand().AddCard(new CardValue(10, 3), false);
        	mEnemy.mHalfboard.GetCardStack()[1].GetAttackHand().Cards[1].Flip();
        	mEnemy.mHalfboard.GetCardStack()[1].GetAttackHand().AddCard(new CardValue(12, 2), false);
        	mEnemy.mHalfboard.GetCardStack()[1].GetAttackHand().Cards[2].Flip();
        	mEnemy.mHalfboard.GetCardStack()[1].GetAttackHand().AddCard(new CardValue(3, 1), false);
        	mEnemy.mHalfboard.GetCardStack()[1].GetAttackHand().Cards[3].Flip();

        	mEnemy.mHalfboard.GetCardStack()[2].GetAttackHand().ReplaceCard(new CardValue(10, 0), 0);
        	mEnemy.mHalfboard.GetCardStack()[2].GetAttackHand().AddCard(new CardValue(10, 3), false);
        	mEnemy.mHalfboard.GetCardStack()[2].GetAttackHand().Cards[1].Flip();
        	mEnemy.mHalfboard.GetCardStack()[2].GetAttackHand().AddCard(new CardValue(10, 2), false);
        	mEnemy.mHalfboard.GetCardStack()[2].GetAttackHand().Cards[2].Flip();
        	mEnemy.mHalfboard.GetCardStack()[2].GetAttackHand().AddCard(new CardValue(10, 2), false);
        	mEnemy.mHalfboard.GetCardStack()[2].GetAttackHand().Cards[3].Flip();

        	mEnemy.mHalfboard.GetCardStack()[3].GetAttackHand().ReplaceCard(new CardValue(12, 3), 0);
        	mEnemy.mHalfboard.GetCardStack()[3].GetAttackHand().AddCard(new CardValue(10, 3), false);
        	mEnemy.mHalfboard.GetCardStack()[3].GetAttackHand().Cards[1].Flip();
        	mEnemy.mHalfboard.GetCardStack()[3].GetAttackHand().AddCard(new CardValue(12, 2), false);
        	mEnemy.mHalfboard.GetCardStack()[3].GetAttackHand().Cards[2].Flip();
        	mEnemy.mHalfboard.GetCardStack()[3].GetAttackHand().AddCard(new CardValue(3, 1), false);
        	mEnemy.mHalfboard.GetCardStack()[3].GetAttackHand().Cards[3].Flip();

        	mEnemy.mHalfboard.GetCardStack()[4].GetAttackHand().ReplaceCard(new CardValue(4, 1), 0);
        	mEnemy.mHalfboard.GetCardStack()[4].GetAttackHand().AddCard(new CardValue(10, 3), false);
        	mEnemy.mHalfboard.GetCardStack()[4].GetAttackHand().Cards[1].Flip();
        	mEnemy.mHalfboard.GetCardStack()[4].GetAttackHand().AddCard(new CardValue(12, 2), false);
        	mEnemy.mHalfboard.GetCardStack()[4].GetAttackHand().Cards[2].Flip();
        	mEnemy.mHalfboard.GetCardStack()[4].GetAttackHand().AddCard(new CardValue(3, 1), false);
        	mEnemy.mHalfboard.GetCardStack()[4].GetAttackHand().Cards[3].Flip();

        	mEnemy.mHalfboard.GetCardStack()[5].GetAttackHand().ReplaceCard(new CardValue(6, 1), 0);
        	mEnemy.mHalfboard.GetCardStack()[5].GetAttackHand().AddCard(new CardValue(10, 3), false);
        	mEnemy.mHalfboard.GetCardStack()[5].GetAttackHand().Cards[1].Flip();
        	mEnemy.mHalfboard.GetCardStack()[5].GetAttackHand().AddCard(new CardValue(12, 2), false);
        	mEnemy.mHalfboard.GetCardStack()[5].GetAttackHand().Cards[2].Flip();
        	mEnemy.mHalfboard.GetCardStack()[5].GetAttackHand().AddCard(new CardValue(3, 1), false);
        	mEnemy.mHalfboard.GetCardStack()[5].GetAttackHand().Cards[3].Flip();

        	mEnemy.mHalfboard.GetCardStack()[6].GetAttackHand().ReplaceCard(new CardValue(8, 0), 0);
        	mEnemy.mHalfboard.GetCardStack()[6].GetAttackHand().AddCard(new CardValue(10, 3), false);
        	mEnemy.mHalfboard.GetCardStack()[6].GetAttackHand().Cards[1].Flip();
        	mEnemy.mHalfboard.GetCardStack()[6].GetAttackHand().AddCard(new CardValue(12, 2), false);
        	mEnemy.mHalfboard.GetCardStack()[6].GetAttackHand().Cards[2].Flip();
        	mEnemy.mHalfboard.GetCardStack()[6].GetAttackHand().AddCard(new CardValue(3, 1), false);
        	mEnemy.mHalfboard.GetCardStack()[6].GetAttackHand().Cards[3].Flip();
        }
    }

	/// <summary>
	/// Looks up the power card by id, passes it through CheckAvatar and activates its first active
	/// action. The card must exist and have at least one active action.
	/// </summary>
	private void LaunchAction(string index)
	{
		CheckAvatar((Manager<PowerCardBase, PowercardManager>.Instance.Get(index) as PowerCard)).ActiveActions[0].ActivateActions();
	}

	/// <summary>
	/// Returns a clone of the card. While F7 to F12 are held, the clone becomes an Ally with the
	/// AllyAvatarId of a fixed card. The checks run in order, so if several keys are held the last
	/// matching one, up to F12, decides the avatar.
	/// </summary>
	private PowerCard CheckAvatar(PowerCard card)
    {
    	PowerCard tempCard = card.Clone() as PowerCard;
        if (Input.GetKey(KeyCode.F7))
        {
        	tempCard.Type = PowerCardType.Ally;
        	tempCard.AllyAvatarId = (Manager<PowerCardBase, PowercardManager>.Instance.Get("0cb13adeb0cd729fa6c950207e62b3b0") as PowerCard).AllyAvatarId; 
        }
        if (Input.GetKey(KeyCode.F8))
        {
        	tempCard.Type = PowerCardType.Ally;
        	tempCard.AllyAvatarId = (Manager<PowerCardBase, PowercardManager>.Instance.Get("a9818b6779a9573c7d2187030f602925") as PowerCard).AllyAvatarId; 
        }
        if (Input.GetKey(KeyCode.F9))
        {
        	tempCard.Type = PowerCardType.Ally;
        	tempCard.AllyAvatarId = (Manager<PowerCardBase, PowercardManager>.Instance.Get("797b93a9e3127f8e0403052d9fe39a8a") as PowerCard).AllyAvatarId; 
        }
        if (Input.GetKey(KeyCode.F10))
        {
        	tempCard.Type = PowerCardType.Ally;
        	tempCard.AllyAvatarId = (Manager<PowerCardBase, PowercardManager>.Instance.Get("6171e9377528ff00cad36daade0b4597") as PowerCard).AllyAvatarId; 
        }
        if (Input.GetKey(KeyCode.F11))
        {
        	tempCard.Type = PowerCardType.Ally;
        	tempCard.AllyAvatarId = (Manager<PowerCardBase, PowercardManager>.Instance.Get("dc79491f3f25ba73a137b50301bceac8") as PowerCard).AllyAvatarId; 
        }
        if (Input.GetKey(KeyCode.F12))
        {
        	tempCard.Type = PowerCardType.Ally;
        	tempCard.AllyAvatarId = (Manager<PowerCardBase, PowercardManager>.Instance.Get("0932a823913cd03c0c806d02c04f6519") as PowerCard).AllyAvatarId; 
        }

        return tempCard;
    }

	public bool isFinished()
	{
		return m_isFinished;
	}

	public void endState()
	{
		m_isFinished = true;
	}

    /// <summary>
    /// First inner state. It parses the stage list, loads the Battle scene through a transition,
    /// sets up both sides while the scene loads, and moves to Play once the transition is done.
    /// </summary>
    private class LevelManager_State_Battle_State_Loading : IState<LevelManager_State_Battle>
    {
        private LevelManager_State_Battle mOuter;
        protected bool m_isFinished;
        
        private bool mLoaded;
        
        public void enter(IStateMachine<LevelManager_State_Battle> stateMachine, LevelManager_State_Battle objectInstance, object message)
        {
	        // HasDistributed stays false until the Play state has finished placing both boards'
	        // cards.
	        LevelManager.Instance.HasDistributed = false;
	        mOuter = objectInstance;
            mLoaded = false;
            mOuter = objectInstance;
            mOuter.mIsLoaded = false;
            LoadStages();

            BattleTransition transition = null;
            // If a pop-up is showing, its BattleTransition component drives the load. Otherwise a
            // DefaultTransition prefab is instantiated from Resources. Either way OnLoad and OnEnd
            // are handed over as callbacks.
            if (LevelManager.Instance.HasPopUp)
            {
                transition = LevelManager.Instance.CurrentWindow.gameObject.GetComponent<BattleTransition>();
            }
            if (transition != null)
            {
                transition.onLoading = OnLoad;
                transition.onEndLoading = OnEnd;
                TransitionManager.Instance.LoadLevel(transition, "Battle");
            }
            else
            {
                DefaultTransition def = (Object.Instantiate(Resources.Load("DefaultTransition")) as GameObject).GetComponent<DefaultTransition>();
                def.onLoading = OnLoad;
                def.onEndLoading = OnEnd;
                TransitionManager.Instance.LoadLevel(def, "Battle");
            }
        }

        /// <summary>
        /// Turns the battle cameras on once the transition ends.
        /// </summary>
        public IEnumerator OnEnd()
        {
            BattleValue.Instance.Cameras.SetActiveRecursively(true);
            yield return null;
        }
        /// <summary>
        /// Waits until BattleValue.Instance exists in the loaded scene, then starts the battle and
        /// boards. It applies rule and bonus limits, scales health and rage by the battle
        /// penalties, and starts both UI panels.
        /// </summary>
        public IEnumerator OnLoad()
        {
            while (BattleValue.Instance == null)
            {
                yield return null;
            }
            mOuter.mBattle.Start();
            // Outside versus and only in tutorial mode: if the battle tutorial is not yet done it
            // sets the starting cards; otherwise, if the chest tutorial is not done, that tutorial
            // does. At most one of them runs.
            if (LevelManager.Instance.HasVersus == false && LevelManager.Instance.Player.isTutorialBattle == false && GameManager.Instance.isTutorial)
				((BattleTutorial)BattleValue.Instance.battleTutorial).SetStartingCards(mOuter.mHalfBoards);
            else if (LevelManager.Instance.HasVersus == false && LevelManager.Instance.Player.isTutorialChest == false && GameManager.Instance.isTutorial)
	            ((ChestTutorial)BattleValue.Instance.chestTutorial).SetStartingCards(mOuter.mHalfBoards);
            for (int i = 0; i < 2; ++i)
            {
               mOuter.mHalfBoards[i].Start();
            }
            // If the location named in the battle data cannot be instantiated, for example because
            // Resources.Load returned nothing, Location01 is used instead.
            try
            {
                Object.Instantiate(Resources.Load(Manager<BattleData, BattleManager>.Instance.Current.Data.BattleLocation), Vector3.zero, Quaternion.identity);
            }
            catch (System.Exception)
            {
                Object.Instantiate(Resources.Load("Location01"), Vector3.zero, Quaternion.identity);
            }

            Rules rule = Manager<BattleData, BattleManager>.Instance.Current.Rules;
            
	        // Limits are the rule's base values plus the player's bonuses on HP and RP.
	        mOuter.mPlayer.MaxHealth = rule.rage_BaseHealth + mOuter.mPlayer.mBonus.GetBonus(PlayerBonus.ENUM_TARGET.PLAYER, PlayerBonus.ATTRIBUTE_STRING, "HP");
	        mOuter.mPlayer.MaxRage = rule.rage_BaseRage + mOuter.mPlayer.mBonus.GetBonus(PlayerBonus.ENUM_TARGET.PLAYER, PlayerBonus.ATTRIBUTE_STRING, "RP");
            
	        mOuter.mPlayer.StartBattle();
	        mOuter.mEnemy.StartBattle();
	        BattleValue.Instance.PowercardCard = Resources.Load("Powercard") as GameObject;
	        mOuter.mEnemy.OnNewGame();
	        // A penalty at or below float.Epsilon counts as 1. Example: EnemyLifePenalty 0.5 with
	        // 200 health after OnNewGame sets both current and max health to 100. The int cast
	        // truncates, so 0.75 × 33 = 24.75 becomes 24.
	        mOuter.mEnemy.mCurrentHealth = mOuter.mEnemy.mMaxHealth = (int)((mOuter.mBattle.EnemyLifePenalty > float.Epsilon ? mOuter.mBattle.EnemyLifePenalty : 1) * mOuter.mEnemy.mCurrentHealth);
	        mOuter.mEnemy.Rage = (int)((mOuter.mBattle.EnemyRagePenalty > float.Epsilon ? mOuter.mBattle.EnemyRagePenalty : 1) * mOuter.mEnemy.Rage);

	        mOuter.mPlayer.OnNewGame();
	        // The player's penalty scales current health only; MaxHealth keeps the value set
	        // above.
	        mOuter.mPlayer.mCurrentHealth = (int)((mOuter.mBattle.PlayerLifePenalty > float.Epsilon ? mOuter.mBattle.PlayerLifePenalty : 1) * mOuter.mPlayer.mCurrentHealth);
	        mOuter.mPlayer.Rage = (int)((mOuter.mBattle.PlayerRagePenalty > float.Epsilon ? mOuter.mBattle.PlayerRagePenalty : 1) * mOuter.mPlayer.Rage);

	        BattleValue.Instance.Player2.StartBattle();
	        BattleValue.Instance.Player1.StartBattle();
	        yield return null;
        }

        /// <summary>
        /// Each update waits for the transition to finish. Outside versus, the battle's events are
        /// activated unless the log shows this battle already won, and a missing log counts as not
        /// won.
        /// </summary>
        public void execute(IStateMachine<LevelManager_State_Battle> stateMachine, LevelManager_State_Battle objectInstance)
        {
	        if (TransitionManager.Instance.isDone)
	        {
		        if (!LevelManager.Instance.HasVersus)
		        {
			        if (!(LevelManager.Instance.Player.BattleLogs.Get(mOuter.mBattle.Id) != null &&
			             LevelManager.Instance.Player.BattleLogs.Get(mOuter.mBattle.Id).HasWin))
			        {
				        Manager<BattleData, BattleManager>.Instance.Current.ActivateBattleEvents();
			        }
		        }
		        stateMachine.changeState(typeof (LevelManager_State_Battle_State_Play));
	        }
        }

        /// <summary>
        /// Play is entered after this, so listeners receive battleStart once loading is complete.
        /// </summary>
        public void exit(IStateMachine<LevelManager_State_Battle> stateMachine, LevelManager_State_Battle objectInstance)
        {
            Manager<BattleData, BattleManager>.Instance.Current.BroadcastBattleEvent(this, new BattleArgs(BattleMsgType.battleStart));
        }

        public void render2D(IStateMachine<LevelManager_State_Battle> stateMachine, LevelManager_State_Battle objectInstance)
        {
        }

        public void checkInput(IStateMachine<LevelManager_State_Battle> stateMachine, LevelManager_State_Battle objectInstance)
        {
        }

        public bool isFinished()
        {
            return m_isFinished;
        }

        public void endState()
        {
            m_isFinished = true;
        }

        /// <summary>
        /// Splits other_Phase on ", " or "," and drops empty pieces. Unknown tokens are ignored.
        /// Example: "f, a,d" gives FLIP, ACTION, DRAW, while "f ,a" gives "f " and "a", so only
        /// ACTION is kept.
        /// </summary>
        private void LoadStages()
        {
            mOuter.mGameStages = new List<ENUM_GAMEBOARD_STAGE>();
            string[] split = mOuter.mBattle.Rules.other_Phase.Split(new string[] { ", ", ","}, System.StringSplitOptions.RemoveEmptyEntries);

            foreach (string s in split)
            {
                switch (s)
                {
                    case "d":
                        mOuter.mGameStages.Add(ENUM_GAMEBOARD_STAGE.DRAW);
                        break;
                    case "f":
                        mOuter.mGameStages.Add(ENUM_GAMEBOARD_STAGE.FLIP);
                        break;
                    case "a":
                        mOuter.mGameStages.Add(ENUM_GAMEBOARD_STAGE.ACTION);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Main inner state. It places cards on both boards first, then starts the first turn, and
    /// afterwards updates the battle and the active controller each frame.
    /// </summary>
    public class LevelManager_State_Battle_State_Play : IState<LevelManager_State_Battle>
    {
        protected bool m_isFinished;
        private LevelManager_State_Battle mOuter;
        /// <summary>
        /// Loaded in the field initializer, so the material must exist in Resources when the state
        /// is constructed.
        /// </summary>
        private Texture mPokerHelpTexture = (Resources.Load("_flagMA Sprite") as Material).mainTexture;
        private bool distributeFinish = false;
        private bool isDistribute = false;
        public void enter(IStateMachine<LevelManager_State_Battle> stateMachine, LevelManager_State_Battle objectInstance, object message)
        {
	        // isDistribute is not reset here, so card placement is started at most once for this
	        // state object.
	        distributeFinish = false;
            LevelManager.Instance.HasDistributed = false;
            mOuter = objectInstance;
        }

        public void execute(IStateMachine<LevelManager_State_Battle> stateMachine, LevelManager_State_Battle objectInstance)
        {
            // Everything pauses while a pop-up or dialog sub-state is open.
            if (!LevelManager.Instance.HasPopUp && LevelManager.Instance.CurrentSubState.GetType() != typeof(LevelManager_SubState_Dialog))
             {
				if (distributeFinish)
				{
					mOuter.mBattle.Update();
                    // The active controller is updated only after the first stage has started,
                    // which happens at the end of WaitForTutorial.
                    if (mOuter.mCurrentStage >= 0)
                        (mOuter.mCurrentTurn != 0 ? mOuter.mEnemy : mOuter.mPlayer).Update(mOuter.mStateMachine.getDeltaTime());
				}
				else
				{
					// Starts the four placement coroutines once, then polls their flags each
					// frame. When all four are set, both boards flip and the first turn begins.
					if (!isDistribute)
					{
						isDistribute = true;
	                    GameManager.Instance.StartCoroutine(mOuter.mHalfBoards[0].PlacePokerblitzCards());
	                    GameManager.Instance.StartCoroutine(mOuter.mHalfBoards[1].PlacePokerblitzCards());
	                    GameManager.Instance.StartCoroutine(mOuter.mHalfBoards[0].PlacePowerCards());
	                    GameManager.Instance.StartCoroutine(mOuter.mHalfBoards[1].PlacePowerCards());
					}

					distributeFinish = mOuter.mHalfBoards[0].isPokerblitzDistributed && mOuter.mHalfBoards[0].isPowerCardDistributed && mOuter.mHalfBoards[1].isPokerblitzDistributed && mOuter.mHalfBoards[1].isPowerCardDistributed;
                    if (distributeFinish)
					{
                        LevelManager.Instance.HasDistributed = true;
                        mOuter.mHalfBoards[0].OnFlipStage();
                        mOuter.mHalfBoards[1].OnFlipStage();
                        WaitForTutorial();
					}
					
				}
             }

        }
        /// <summary>
        /// In tutorial mode outside versus, the battle tutorial or else the chest tutorial takes
        /// over with the player forced to act first. The chest tutorial also requires the battle to
        /// have treasure and adds it first. Otherwise the starting side's panel, controller and
        /// board get their new-turn calls, the other side's get end-turn calls, the initiative text
        /// is shown, and NextStage runs stage 0.
        /// </summary>
        public void WaitForTutorial()
        {
	        if (LevelManager.Instance.HasVersus == false && LevelManager.Instance.Player.isTutorialBattle == false && GameManager.Instance.isTutorial)
	        {
		        LevelManager.Instance.Player.isTutorialBattle = true;
				mOuter.mCurrentTurn = 0;
				((BattleTutorial)BattleValue.Instance.battleTutorial).StartTutorial(mOuter);
            }
	        else if (LevelManager.Instance.HasVersus == false && LevelManager.Instance.Player.isTutorialChest == false && GameManager.Instance.isTutorial && mOuter.mBattle.HasTreasure() == true)
	        {
		        LevelManager.Instance.Player.isTutorialChest = true;
		        mOuter.mCurrentTurn = 0;
		        mOuter.mBattle.AddTreasure();
		        ((ChestTutorial)BattleValue.Instance.chestTutorial).StartTutorial(mOuter);
	        }
	        else
	        {
		        (mOuter.mCurrentTurn != 0 ? BattleValue.Instance.Player2 : BattleValue.Instance.Player1).OnNewTurn(true);
		        (mOuter.mCurrentTurn != 1 ? BattleValue.Instance.Player2 : BattleValue.Instance.Player1).OnEndTurn(true);
		        if (mOuter.mCurrentTurn == 0)
		        {
			        mOuter.mPlayer.OnNewTurn();
			        mOuter.mEnemy.OnEndTurn();
			        mOuter.mHalfBoards[0].OnNewTurn();
			        mOuter.mHalfBoards[1].OnEndTurn();
		        }
		        else
		        {
			        mOuter.mEnemy.OnNewTurn();
			        mOuter.mPlayer.OnEndTurn();
			        mOuter.mHalfBoards[1].OnNewTurn();
			        mOuter.mHalfBoards[0].OnEndTurn();
		        }

		        // Versus shows the starting side as 1 or 2. Other battles include the turn limit
		        // in a formatted text when one is set.
		        if (mOuter.GetType() == typeof (LevelManager_State_BattleVersus))
		        {
			        BattleValue.Instance.StartInitiativeText(
				        StringTable.Instance.GetString("5929f1778fa007c69d76fd6f18603e23"),
				        StringTable.Instance.GetString("6f18dc28ecacb64cb584676fcccc54c3") + (mOuter.mCurrentTurn != 0 ? " 2" : " 1"));
		        }
		        else
		        {
			        if (mOuter.mBattle.Rules.other_TurnLimit != -1)
			        {
				        BattleValue.Instance.StartInitiativeText(
					        string.Format(
						        StringTable.Instance.GetString("dec286a690967d4399aa425fc91cb1ad"),
						        (mOuter.mCurrentTurn != 0 ? StringTable.Instance.GetString("7fa3281c9de92f02f61f217f348ea34d") : StringTable.Instance.GetString("e84254eb1e80fc3c1beceeac3bee0d27")),
						        mOuter.mBattle.Rules.other_TurnLimit),
					        mOuter.mCurrentTurn != 0 ? StringTable.Instance.GetString("4c7282b672f8dc4c0ef0c0fe43bd5627") : StringTable.Instance.GetString("4a468f511ee2835d6c27b9a1492a0cf8"));
			        }
			        else
			        {
				        BattleValue.Instance.StartInitiativeText(
					        mOuter.mCurrentTurn != 0 ? StringTable.Instance.GetString("7fa3281c9de92f02f61f217f348ea34d") : StringTable.Instance.GetString("e84254eb1e80fc3c1beceeac3bee0d27"),
					        mOuter.mCurrentTurn != 0 ? StringTable.Instance.GetString("4c7282b672f8dc4c0ef0c0fe43bd5627") : StringTable.Instance.GetString("4a468f511ee2835d6c27b9a1492a0cf8"));
			        }
		        }
		        mOuter.NextStage();
	        }
        }

        /// <summary>
        /// Battle events stop and both controllers are told the game ended whenever Play is left.
        /// </summary>
        public void exit(IStateMachine<LevelManager_State_Battle> stateMachine, LevelManager_State_Battle objectInstance)
        {
            Manager<BattleData, BattleManager>.Instance.Current.DesactivateBattleEvents();
            mOuter.mPlayer.OnEndGame();
            mOuter.mEnemy.OnEndGame();
        }

        public void render2D(IStateMachine<LevelManager_State_Battle> stateMachine, LevelManager_State_Battle objectInstance)
        {
            mOuter.mBattle.Render();

	        if (mOuter.mBattle.Rules.other_TurnLimit != -1)
	        {
		        if ((mOuter.mBattle.Rules.other_TurnLimit - (mOuter.mNbTurns / 2)) <= 3)
		        {
			        GUI.color = Color.red;
		        }

		        GUI.color = Color.white;
	        }

            bool pokerblitzOpen = Manager<BattleData, BattleManager>.Instance.Current.IsSelecting;
            if (!pokerblitzOpen && !LevelManager.Instance.HasPopUp &&
                LevelManager.Instance.CurrentSubState.GetType() == typeof(LevelManager_SubState_Idle))
            {
                GUIStyle btnStyle = new GUIStyle();
                Texture2D btnTex = Resources.Load("PokerButton") as Texture2D;
                btnStyle.normal.background = btnTex;
                btnStyle.alignment = TextAnchor.MiddleCenter;
	        }



            if (mOuter.ShowHelper)
            {
                // Bottom-right corner, 30 pixels above the bottom edge. Example: a 64×64 texture
                // on a 1280×720 screen gives a rect at (1216, 626).
                Rect texRect = new Rect(Screen.width - mPokerHelpTexture.width, Screen.height - 30 - mPokerHelpTexture.height, mPokerHelpTexture.width, mPokerHelpTexture.height);
                GUI.DrawTexture(texRect, mPokerHelpTexture);
            }
        }

        public void checkInput(IStateMachine<LevelManager_State_Battle> stateMachine, LevelManager_State_Battle objectInstance)
        {
        }

        public bool isFinished()
        {
            return m_isFinished;
        }

        public void endState()
        {
            m_isFinished = true;
        }
    }

    /// <summary>
    /// Loads the Null scene and, once loading is done, shows a LosePopUp for this battle id.
    /// </summary>
    public class LevelManager_State_Battle_State_Lose : IState<LevelManager_State_Battle>
    {
        protected bool m_isFinished;
        private LevelManager_State_Battle mOuter;
        private LoseType mType;

        private bool loaded = false;
        public void enter(IStateMachine<LevelManager_State_Battle> stateMachine, LevelManager_State_Battle objectInstance, object message)
        {
            loaded = false;
            mOuter = objectInstance;
            Application.LoadLevel("Null");

            // The message is either a LoseType or anything else, which counts as Normal.
            if (message is LoseType)
            {
                mType = (LoseType)message;
            }
            else
            {
                mType = LoseType.Normal;
            }
        }

        public void execute(IStateMachine<LevelManager_State_Battle> stateMachine, LevelManager_State_Battle objectInstance)
        {
            // The loaded flag makes sure the pop-up is created once, on the first update after the
            // scene finishes loading.
            if (!Application.isLoadingLevel && !loaded)
            {
                loaded = true;

                GameObject go = Object.Instantiate(Resources.Load("LosePopUp") as GameObject) as GameObject;
                LosePopUp pop = go.GetComponent<LosePopUp>();
                pop.battleID = mOuter.mBattle.Id;
            }
        }

        public void exit(IStateMachine<LevelManager_State_Battle> stateMachine, LevelManager_State_Battle objectInstance)
        {
        }

        public void render2D(IStateMachine<LevelManager_State_Battle> stateMachine, LevelManager_State_Battle objectInstance)
        {
        }

        public void checkInput(IStateMachine<LevelManager_State_Battle> stateMachine, LevelManager_State_Battle objectInstance)
        {
        }

        public bool isFinished()
        {
            return m_isFinished;
        }

        public void endState()
        {
            m_isFinished = true;
        }
    }

    /// <summary>
    /// Loads the Null scene and draws a defeat label with a Restart button that reloads the battle
    /// scene by id.
    /// </summary>
    public class LevelManager_State_Battle_State_Restart : IState<LevelManager_State_Battle>
    {
        protected bool m_isFinished;
        private LevelManager_State_Battle mOuter;

        public void enter(IStateMachine<LevelManager_State_Battle> stateMachine, LevelManager_State_Battle objectInstance, object message)
        {
            mOuter = objectInstance;
            Application.LoadLevel("Null");
        }

        public void execute(IStateMachine<LevelManager_State_Battle> stateMachine, LevelManager_State_Battle objectInstance)
        {
        }

        public void exit(IStateMachine<LevelManager_State_Battle> stateMachine, LevelManager_State_Battle objectInstance)
        {
        }

        public void render2D(IStateMachine<LevelManager_State_Battle> stateMachine, LevelManager_State_Battle objectInstance)
        {
            Rect loseLabelRect = new Rect(Screen.width / 2 - 200, 100, 400f, 300f);
            GUI.Label(loseLabelRect, "You have been defeated, you must restart the battle");

            Rect restartBtn = new Rect(Screen.width / 2, Screen.height / 2, 200, 30);
            if (GUI.Button(restartBtn, "Restart"))
            {
	            Manager<BattleData, BattleManager>.Instance.GoToScene(objectInstance.mBattle.Id);
            }
        }

        public void checkInput(IStateMachine<LevelManager_State_Battle> stateMachine, LevelManager_State_Battle objectInstance)
        {
        }

        public bool isFinished()
        {
            return m_isFinished;
        }

        public void endState()
        {
            m_isFinished = true;
        }
    }

    /// <summary>
    /// Applies the battle result once on entry and hands it to the result screen. Outside versus, a
    /// winner other than the player, null included, is a loss. A win grants treasure and loot, and
    /// a loss removes temporary cards.
    /// </summary>
    public class LevelManager_State_Battle_State_Win : IState<LevelManager_State_Battle>
    {
        private LevelManager_State_Battle mOuter;
        protected bool m_isFinished;
        private List<KeyValuePair<string, int>> mBattleLoot;
        private string mBattleLootName;
        private PowerCardBase mReward;
        private List<KeyValuePair<PowerCardBase, int>> mTreasureReward;
        private bool isLose = false;
        private LoseType mType;

        public void enter(IStateMachine<LevelManager_State_Battle> stateMachine, LevelManager_State_Battle objectInstance, object message)
        {
            mOuter = objectInstance;


            if (!LevelManager.Instance.HasVersus)
            {
                var rewardForTemp = new List<KeyValuePair<PowerCardBase, int>>();

                if (mOuter.mWinner != mOuter.mPlayer)
                {
                    isLose = true;
                    LevelManager.Instance.Player.mInventory.RemoveTemporaryCards();


                    // The LoseType comes from Restart or ReturnToLastNexus, or from none, which
                    // gives Normal. On a win mType keeps its default value.
                    if (message is LoseType)
                    {
                        mType = (LoseType)message;
                    }
                    else
                    {
                        mType = LoseType.Normal;
                    }
                }
                else
                {
                    mOuter.mBattle.OnWin();

                    mTreasureReward = mOuter.mBattle.GetReward();
                    // Each treasure card is added to the inventory with its use count through
                    // AddUsesCard, and also collected for the result screen.
                    if (mTreasureReward.Count > 0)
                    {
                        foreach (var i in mTreasureReward)
                        {
                            objectInstance.mPlayer.mInventory.AddUsesCard(i.Key, i.Value, false);
                        }
                        rewardForTemp.AddRange(mTreasureReward);
                    }

                    mBattleLoot = objectInstance.mBattle.GetLoot();
                    if (mBattleLoot != null)
                    {
                        var lootForTemp = new List<KeyValuePair<PowerCardBase, int>>();
                        PowerCardBase card;
                        mBattleLootName = "Battle Loot: ";
                        // Each loot id is looked up in the power card manager and cloned before it
                        // is added, and its name is appended to mBattleLootName on a new line.
                        foreach (var s in mBattleLoot)
                        {
                            objectInstance.mPlayer.mInventory.AddUsesCard(card = Manager<PowerCardBase, PowercardManager>.Instance.Get(s.Key).Clone(), s.Value, false);
                            lootForTemp.Add(new KeyValuePair<PowerCardBase, int>(card, s.Value));
                            mBattleLootName += "\n " + card.Name;
                        }
                        rewardForTemp.AddRange(lootForTemp);
                    }

                    // The entry exists because the outer enter added it for non-versus battles.
                    LevelManager.Instance.Player.BattleLogs.Get(mOuter.mBattle.Id).HasWin = true;
                }
                GameManager.Instance.Profiles.Current.mPlayerStats.UpdatePlayerStats(mOuter.playerStats, isLose);
                BattleValue.Instance.resultScreen.OnBattleEnd(mOuter.playerStats, mOuter.NbRounds, rewardForTemp, isLose, mType);
            }
            else
            {
                // Versus shows the winner and the loser. A controller that is not a
                // PlayerController becomes null through the as cast.
                BattleValue.Instance.resultScreen.OnBattleEnd(mOuter.mWinner as PlayerController, (mOuter.mWinner != mOuter.mPlayer ? mOuter.mPlayer : mOuter.mEnemy) as PlayerController, mOuter.NbRounds);
            }

            Debug.Log("is lose " + isLose);
        }

        public void execute(IStateMachine<LevelManager_State_Battle> stateMachine, LevelManager_State_Battle objectInstance)
        {
        }


        public void exit(IStateMachine<LevelManager_State_Battle> stateMachine, LevelManager_State_Battle objectInstance)
        {
        }

        public void render2D(IStateMachine<LevelManager_State_Battle> stateMachine, LevelManager_State_Battle objectInstance)
        {
        }

        public void checkInput(IStateMachine<LevelManager_State_Battle> stateMachine, LevelManager_State_Battle objectInstance)
        {
	        // Forwards input to the result screen only while the battle scene's BattleValue
	        // exists.
	        if (BattleValue.Instance != null)
	        {
		        BattleValue.Instance.resultScreen.CheckInput();
	        }
        }

        public bool isFinished()
        {
            return m_isFinished;
        }

        public void endState()
        {
            m_isFinished = true;
        }
    }

    /// <summary>
    /// Versus end screen. After the Null scene loads, it shows the winner by side or a tie with the
    /// turn count, and offers a button that returns to the last scene.
    /// </summary>
    public class LevelManager_State_Battle_State_End : IState<LevelManager_State_Battle>
    {
        private bool m_isFinished;
        private LevelManager_State_BattleVersus mOuter;

        public void enter(IStateMachine<LevelManager_State_Battle> stateMachine, LevelManager_State_Battle objectInstance, object message)
        {
            // The cast yields null when the outer state is not a versus battle.
            mOuter = objectInstance as LevelManager_State_BattleVersus;
            Application.LoadLevel("Null");
        }

        public void execute(IStateMachine<LevelManager_State_Battle> stateMachine, LevelManager_State_Battle objectInstance)
        {
        }

        public void exit(IStateMachine<LevelManager_State_Battle> stateMachine, LevelManager_State_Battle objectInstance)
        {
        }

        public void render2D(IStateMachine<LevelManager_State_Battle> stateMachine, LevelManager_State_Battle objectInstance)
        {
            if (!Application.isLoadingLevel)
            {
                Rect winnerLabelRect;
                Rect tieLabelRect;

                if (mOuter.mWinner != null)
                {
                    winnerLabelRect = new Rect(Screen.width / 2, 10, 400f, 300f);
                    // The label names Player 1 when the winner is mPlayer and Player 2 otherwise.
                    GUI.Label(winnerLabelRect, string.Format("{0} wins!  Congratulation!\n\n\nNumber of Turns: {1}", objectInstance.mWinner != objectInstance.mPlayer ? "Player 2" : "Player 1", objectInstance.mNbTurns));
                }
                else
                {
                    tieLabelRect = new Rect(Screen.width / 2, 10, 400f, 300f);
                    GUI.Label(tieLabelRect, string.Format("It's a tie!\n\n\nNumber of Turns: {0}", objectInstance.mNbTurns));
                }

                Rect backBtn = new Rect(Screen.width / 2 - 50, Screen.height - 30, 100, 30);

                if (GUI.Button(backBtn, "End Game"))
                {
                    LevelManager.Instance.GoToLastScene();
                }
            }
        }

        public void checkInput(IStateMachine<LevelManager_State_Battle> stateMachine, LevelManager_State_Battle objectInstance)
        {
        }

        public bool isFinished()
        {
            return m_isFinished;
        }

        public void endState()
        {
            m_isFinished = true;
        }
    }

    /// <summary>
    /// Holds a reference to the outer battle state and does nothing else in any callback.
    /// </summary>
    public class LevelManager_State_Battle_State_ChoosePlayer : IState<LevelManager_State_Battle>
    {
        private bool m_isFinished;
        private LevelManager_State_Battle mOuter;

        public void enter(IStateMachine<LevelManager_State_Battle> stateMachine, LevelManager_State_Battle objectInstance, object message)
        {
            mOuter = objectInstance;
        }

        public void execute(IStateMachine<LevelManager_State_Battle> stateMachine, LevelManager_State_Battle objectInstance)
        {
        }

        public void exit(IStateMachine<LevelManager_State_Battle> stateMachine, LevelManager_State_Battle objectInstance)
        {
        }

        public void render2D(IStateMachine<LevelManager_State_Battle> stateMachine, LevelManager_State_Battle objectInstance)
        {
        }

        public void checkInput(IStateMachine<LevelManager_State_Battle> stateMachine, LevelManager_State_Battle objectInstance)
        {
        }

        public bool isFinished()
        {
            return m_isFinished;
        }

        public void endState()
        {
            m_isFinished = true;
        }
    }
}
