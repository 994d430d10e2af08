/*
 * Runs one battle built from a BattleData. It exposes the data's penalties and initiative, holds
 * whichever selectors are in use, and drives the treasure chests that appear between rounds. Start
 * must run before rounds are counted, since it builds the pool of possible chests and the reward
 * list that later calls use. Each OnNewRound counts a timer down while no chest is present. At
 * zero, AddTreasure spawns one chest picked at random and removes it from the pool. When that
 * chest is opened or its timer ends, ResetChest unhooks it, rearms the timer with the data's
 * frequency and destroys the chest object a frame later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Battle proxy.
/// </summary>
/// 
///	Battle is the value object of BattleData.
///	Represent an instance of a battle during a LevelManager_State_Battle.
///	Data allow you to duplicate this object.
/// 
public class Battle
{
	public bool BattleEnded;
	public delegate void ExternalMsgHandler(object sender, System.EventArgs e);
	public event ExternalMsgHandler emHandler;
	
	public static Battle Default;
	private BattleData mData;
	private Rules mRules;
	private Avatar mAvatar;
	private bool mHasTreasure;
	private List<Pair<int, string>> mTreasurePossibility;
	
	private GameObject mCurrentChestObject;
	private Chest mCurrentChest;
	private int mNextTreasureTimer;
	public event System.EventHandler OnNewTreasure;
	
	private List<KeyValuePair<PowerCardBase, int> > mTreasureReward;

	private PowercardsSelector mPowercardsSelector;
	private ActionsSelector mActionsSelector;
	private AttackHandSelector mPokerblitzSelector;

	private int mCurrentRound;

	public bool IsChestOpening;
	public event System.EventHandler Win;

	/// <summary>
	/// Default is built through the private constructor, which reads BattleData.Default and
	/// Rules.Default, so both must be usable when Battle is first touched; a failure is rethrown
	/// wrapped with the same message.
	/// </summary>
	static Battle()
	{
		try {
			Default = new Battle();
		} catch(System.Exception e) {
			throw new System.Exception(e.Message, e);
		}
	}

	/// <summary>
	/// Leaves mAvatar and the three selectors unset; the treasure pool stays null until Start is
	/// called.
	/// </summary>
	private Battle()
	{
		mData = BattleData.Default;
		mNextTreasureTimer = 0;
		mRules = Rules.Default;
		mTreasurePossibility = null;
		mTreasureReward = null;
		mHasTreasure = false;
		
		mCurrentRound = 0;
        BattleEnded = false;
	}

	/// <summary>
	/// Resolves the rules and the avatar from the ids held in the data, so those managers must
	/// already know these ids.
	/// </summary>
	public Battle(BattleData data)
	{
		mData = data;
		mRules = Manager<Rules, RuleManager>.Instance.Get(mData.RulesId);
        mAvatar = Manager<AvatarData, AvatarManager>.Instance.Get(mData.AvatarId);
        BattleEnded = false;
	}

	public BattleData Data
	{
		get {
			return mData;
		}
	}

	public string Id
	{
		get {
			return mData.Id;
		}
	}

	public double PlayerLifePenalty
	{
		get {
			return mData.PlayerLifePenalty;
		}
	}

	public double PlayerRagePenalty
	{
		get {
			return mData.PlayerRagePenalty;
		}
	}

	public Start_Player Initiative
	{
		get {
			return mData.Initiative;
		}
	}

	public double EnemyLifePenalty
	{
		get {
			return mData.EnemyLifePenalty;
		}
	}

	public double EnemyRagePenalty
	{
		get {
			return mData.EnemyRagePenalty;
		}
	}

	public bool EnemyDeckAvailable
	{
		get {
			return mData.EnemyDeckAvailable;
		}
	}
	
	public Chest CurrentChest
	{
		set { 
			if(mCurrentChest == value)
				return;
			
			mCurrentChest = value;
		}
		
		get {
			return mCurrentChest;
		}
	}
	
	public PowercardsSelector PowercardsSelector
	{
		set { 
			if(mPowercardsSelector == value)
				return;
			
			mPowercardsSelector = value;
		}
		
		get {
			return mPowercardsSelector;
		}
	}
	
	public ActionsSelector ActionsSelector
	{
		set { 
			if(mActionsSelector == value)
				return;
			
			mActionsSelector = value;
		}
		
		get {
			return mActionsSelector;
		}
	}

	public AttackHandSelector PokerblitzSelector
	{
		set { 
			if(mPokerblitzSelector == value)
				return;
			
			mPokerblitzSelector = value;
		}
		
		get {
			return mPokerblitzSelector;
		}
	}
	
	public int NbRounds
	{
		
		get {
			return mCurrentRound;
		}
	}

	public Avatar Avatar
	{
		get {
			return mAvatar;
		}
		set {
			mAvatar = value;
		}
	}

	public Rules Rules
	{
		get {
			return mRules;
		}
	}

	/// <summary>
	/// True while any of the three selectors is set; their setters ignore an assignment of the
	/// value already held.
	/// </summary>
	public bool IsSelecting
	{
		get {
			return mPowercardsSelector != null || mActionsSelector != null || mPokerblitzSelector != null;
		}
	}

	public bool HasLoot()
	{
		return mData.Loot.Count > 0;
	}

	public bool HasTreasure()
	{
		return mHasTreasure;
	}

	/// <summary>
	/// Setting Win to null drops every subscriber to Win each time the battle starts, so handlers
	/// must be attached after Start.
	/// </summary>
	public void Start()
	{
		mCurrentChest = null;
		Win = null;
		mCurrentRound = 0;

		// With FirstTreasure 3, three CheckTreasure calls take the timer 3, 2, 1, 0, so the first
		// chest appears on the third new round; a value of 0 or less gives a chest on the first
		// new round.
		mNextTreasureTimer = mData.FirstTreasure;
		// a battle is fought again with all its chests
		mTreasurePossibility = new List<Pair<int, string>>();
		// Only colored slots with a non-empty id join the pool, in the order green, blue, purple;
		// with green and purple set the pool holds 2 and mHasTreasure is true.
		if(mData.GreenTreasure != null && mData.GreenTreasure.Second.Length > 0)
		{
			mTreasurePossibility.Add(mData.GreenTreasure);
		}
		if(mData.BlueTreasure != null && mData.BlueTreasure.Second.Length > 0)
		{
			mTreasurePossibility.Add(mData.BlueTreasure);
		}
		if(mData.PurpleTreasure != null && mData.PurpleTreasure.Second.Length > 0)
		{
			mTreasurePossibility.Add(mData.PurpleTreasure);
		}

		mHasTreasure = mTreasurePossibility.Count > 0;

		mTreasureReward = new List<KeyValuePair<PowerCardBase, int> >();
		BattleEnded = false;
	}
	
	public void Update()
	{
	}

	public void CheckInput()
	{
	}

	public void Render()
	{
	}

	/// <summary>
	/// Returns the data's own list, so changes to it change the BattleData; with no loot it gives
	/// null, not an empty list.
	/// </summary>
	public List<KeyValuePair<string, int> > GetLoot()
	{
		if(HasLoot())
		{
			return mData.Loot;
		}
		
		return null;
	}
	
	public List<KeyValuePair<PowerCardBase, int> > GetReward()
	{
		return mTreasureReward;
	}
	
	public void OnNewRound()
	{
		mCurrentRound++;
		CheckTreasure();
	}
	
	/// <summary>
	/// While a chest is on screen the countdown pauses, and the chest receives the round instead.
	/// </summary>
	public void CheckTreasure()
	{
		if(mCurrentChest == null)
		{
			if(mHasTreasure)
			{
				mNextTreasureTimer--;
				if(mNextTreasureTimer <= 0)
				{
					AddTreasure();
				}
			}
		}
		else
		{
			mCurrentChest.OnNewRound();
		}
	}

	public void AddTreasure()
	{
		if(mHasTreasure)
		{
			// Random.Range on ints excludes the upper bound, so index runs from 0 to Count-1. Each
			// color can appear at most once between two Start calls.
			int index = Random.Range(0, mTreasurePossibility.Count);
			NewTreasure(mTreasurePossibility[index]);
			mTreasurePossibility.RemoveAt(index);
			if(mTreasurePossibility.Count == 0)
				mHasTreasure = false;
		}
	}

	/// <summary>
	/// Raises the new treasure event.
	/// </summary>
	public void NewTreasure(Pair<int, string> treasure)
	{
		// If the treasure id is unknown, no chest is made, yet AddTreasure still removes the pair;
		// the timer stays at zero or below, so the next round tries the next pair.
		Treasure t = Manager<Treasure, TreasureManager>.Instance.Get(treasure.Second);
		if(t != null)
		{
			mCurrentChestObject = MonoBehaviour.Instantiate(BattleValue.Instance.Treasure.gameObject) as GameObject;
			mCurrentChest = mCurrentChestObject.GetComponent<Chest>();
			mCurrentChest.SetTreasure(t, treasure.First);
			// The color is found by comparing references against the data's pairs; anything that
			// is neither blue nor purple counts as green.
			mCurrentChest.Type = treasure == mData.BlueTreasure ? Chest.CHEST_TYPE.Blue : (treasure == mData.PurpleTreasure ? Chest.CHEST_TYPE.Purple : Chest.CHEST_TYPE.Green);
			mCurrentChest.Opened += new System.EventHandler(OnChestOpened);
			mCurrentChest.TimerFinished += new System.EventHandler(OnChestTimerFinished);
			if(OnNewTreasure != null)
				OnNewTreasure(this, System.EventArgs.Empty);
			
			// rotate the chest
			mCurrentChestObject.transform.Rotate(0.0f, -25.0f, 0.0f);
		}
	}

	/// <summary>
	/// Raises the chest opened event.
	/// </summary>
	public void OnChestOpened(object sender, System.EventArgs e)
	{
		// The sender must be a Chest; its reward adds to the running list that GetReward returns.
		mTreasureReward.AddRange((sender as Chest).Reward);
		BroadcastBattleEvent(sender, new BattleArgs(BattleMsgType.eOpenTreasure));
		(LevelManager.Instance.CurrentState as LevelManager_State_Battle).playerStats.ChestOpened();
		ResetChest();
	}

	/// <summary>
	/// Raises the chest timer finished event.
	/// </summary>
	public void OnChestTimerFinished(object sender, System.EventArgs e)
	{
		ResetChest();
	}
	
	/// <summary>
	/// Unhooking first stops this chest from calling back again. The timer restarts at Frequency,
	/// so the next chest comes that many rounds later. The object itself is destroyed on the next
	/// frame, through a coroutine run on GameManager.
	/// </summary>
	private void ResetChest()
	{
		mCurrentChest.Opened -= OnChestOpened;
		mCurrentChest.TimerFinished -= OnChestTimerFinished;
		// remove chest mesh ref.
		(LevelManager.Instance.CurrentState as LevelManager_State_Battle).OnRemoveTreasure();
		
		mNextTreasureTimer = mData.Frequency;
		mCurrentChest = null;
		GameManager.Instance.StartCoroutine(DestroyChest(mCurrentChestObject));
		mCurrentChestObject = null;
	}

	/// <summary>
	/// Only schedules destruction of the object; mCurrentChest and its handlers stay as they are.
	/// </summary>
	public void DestroyTheChest()
	{
		if(mCurrentChest != null)
		{
			GameManager.Instance.StartCoroutine(DestroyChest(mCurrentChestObject));
		}
	}
	
	private IEnumerator DestroyChest(GameObject obj)
	{
		yield return null;
		Object.Destroy(obj.gameObject);
	}
	
	public void ActivateBattleEvents()
	{
		foreach(BattleEvent be in mData.EventList)
		{
			be.Activate();
		}
	}
	
	public void DesactivateBattleEvents()
	{
		foreach(BattleEvent be in mData.EventList)
		{
			be.Desactivate();
		}
	}

	/// <summary>
	/// Passes the sender on unchanged, so listeners see the object that raised the event, such as
	/// the chest.
	/// </summary>
	public void BroadcastBattleEvent(object sender, System.EventArgs args)
	{
		if(emHandler != null)
		{
			emHandler(sender, args);
		}
	}
	
	public virtual void OnWin()
	{
		if(Win != null)
			Win(this, System.EventArgs.Empty);
	}
}
