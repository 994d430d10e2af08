/*
 * Holds one battle's settings read from an XML element and builds Battle objects from them. Load
 * fills the ids, initiative, four penalties, chest timers and the three colored treasure slots,
 * then appends loot entries and BattleEvents from child nodes. Instantiate then wraps this data in
 * a new Battle. CanGiveCard searches the loot, the treasures and the enemy avatar's rewards for a
 * card id.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class BattleData : IData<Battle>
{
	public static BattleData Default;
	private string mId = string.Empty;
	private Start_Player mInitiative;
	private List<BattleEvent> mEventList;
	private bool mEnemyDeckAvailable = true;
	private double mPlayerLifePenalty;
	private double mPlayerRagePenalty;
	private double mEnemyLifePenalty;
	private double mEnemyRagePenalty;
	public string mRulesId;
	public string mAvatarId;
	public string mBattleLocation;
	private Pair<int, string> mGreenTreasure;
	private Pair<int, string> mBlueTreasure;
	private Pair<int, string> mPurpleTreasure;
	private int mFrequency;
	private int mFirstTreasure;
	private List<KeyValuePair<string, int> > mLoot;

	/// <summary>
	/// Built with empty lists and no ids; Battle's private constructor uses it.
	/// </summary>
	static BattleData()
	{
		Default = new BattleData();
	}
	
	public BattleData()
	{
		mLoot = new List<KeyValuePair<string, int> >();
		mEventList = new List<BattleEvent>();
	}

	/// <summary>
	/// Any exception stops loading at that point and shows one error message, and the fields
	/// already read keep their values. The lists are never cleared, so a second Load appends
	/// duplicate loot and events.
	/// </summary>
	public void Load(XmlElement element)
	{
		try
		{
			mId = XMLHelper.QueryAttribute(element, "id");
			mBattleLocation = XMLHelper.QueryAttribute(element, "battleLocation");
			mRulesId = XMLHelper.QueryAttribute(element, "rule");

			mAvatarId = XMLHelper.QueryAttribute(element, "enemy");

			mInitiative = (Start_Player)XMLHelper.QueryIntAttribute(element, "initiative");

			// Each penalty is formatted with two decimals and parsed back, which rounds it to two
			// places: 0.456 becomes "0.46" and then 0.46.
			mEnemyLifePenalty = double.Parse(XMLHelper.QueryFloatAttribute(element, "enemyLifePenalty").ToString("#0.00"));
			mEnemyRagePenalty = double.Parse(XMLHelper.QueryFloatAttribute(element, "enemyRagePenalty").ToString("#0.00"));
			mPlayerLifePenalty = double.Parse(XMLHelper.QueryFloatAttribute(element, "playerLifePenalty").ToString("#0.00"));
			mPlayerRagePenalty = double.Parse(XMLHelper.QueryFloatAttribute(element, "playerRagePenalty").ToString("#0.00"));

			XMLHelper.QueryAttribute(element, "deckAvailable", out mEnemyDeckAvailable);

			XMLHelper.QueryAttribute(element, "firstTreasure", out mFirstTreasure);
			XMLHelper.QueryAttribute(element, "frequency", out mFrequency);

			// A slot becomes null when its id attribute is empty, so Battle.Start and CanGiveCard
			// skip it. The timer read into First is later passed to Chest.SetTreasure.
			mGreenTreasure = new Pair<int,string>();
			mGreenTreasure.First = XMLHelper.QueryIntAttribute(element, "greenTimer");
			mGreenTreasure.Second = XMLHelper.QueryAttribute(element, "green");
			if(mGreenTreasure.Second == string.Empty)
			{
				mGreenTreasure = null;
			}

			mBlueTreasure = new Pair<int,string>();
			mBlueTreasure.First = XMLHelper.QueryIntAttribute(element, "blueTimer");
			mBlueTreasure.Second = XMLHelper.QueryAttribute(element, "blue");
			if(mBlueTreasure.Second == string.Empty)
			{
				mBlueTreasure = null;
			}

			mPurpleTreasure = new Pair<int, string>();
			mPurpleTreasure.First = XMLHelper.QueryIntAttribute(element, "purpleTimer");
			mPurpleTreasure.Second = XMLHelper.QueryAttribute(element, "purple");

			if(mPurpleTreasure.Second == string.Empty)
			{
				mPurpleTreasure = null;
			}

			string lootId = string.Empty;
			string totalUsage = string.Empty;
			// Each loots/object gives an (id, totalUse) pair, and a missing or empty totalUse
			// counts as 1: an object with id "x" and no totalUse adds ("x", 1). A non-numeric
			// totalUse throws into the outer handler.
			XmlNodeList list = element.SelectNodes("loots/object");
			for(int i = 0; i < list.Count; i++)
			{
				lootId = (list[i] as XmlElement).GetAttribute("id");
				totalUsage = (list[i] as XmlElement).GetAttribute("totalUse");
				if(totalUsage == null || totalUsage == string.Empty || totalUsage == "")
				{
					totalUsage = "1";
				}
				mLoot.Add(new KeyValuePair<string, int>(lootId, int.Parse(totalUsage)));
			}

			// Each event node becomes a BattleEvent owned by this data and is added even when its
			// own Load reported an error.
			BattleEvent battleEvent = null;
			XmlNodeList eventList = element.SelectNodes("events/event");
			for(int i = 0; i < eventList.Count; i++)
			{
				battleEvent = new BattleEvent(this);
				battleEvent.Load(eventList[i] as XmlElement);
				mEventList.Add(battleEvent);
			}

		} catch {
			GameManager.Instance.ShowErrorMsg(new ErrorMessage(this.GetType().ToString(), "Fail to get Data"));
		}
	}

	public Battle Instantiate()
	{
		return new Battle(this);
	}

	public string Id
	{
		get {
			return mId;
		}
	}

	public Start_Player Initiative
	{
		get {
			return mInitiative;
		}
	}

	public List<BattleEvent> EventList
	{
		get{
			return mEventList;
		}
	}

	public double PlayerLifePenalty
	{
		get {
			return mPlayerLifePenalty;
		}
	}

	public double PlayerRagePenalty
	{
		get {
			return mPlayerRagePenalty;
		}
	}

	public double EnemyLifePenalty
	{
		get {
			return mEnemyLifePenalty;
		}
	}

	public double EnemyRagePenalty
	{
		get {
			return mEnemyRagePenalty;
		}
	}

	public bool EnemyDeckAvailable
	{
		get {
			return mEnemyDeckAvailable;
		}
	}

	public string RulesId
	{
		get {
			return mRulesId;
		}
	}

	public string AvatarId
	{
		get {
			return mAvatarId;
		}
	}

	public string BattleLocation
	{
		get {
			return mBattleLocation;
		}
	}

	public Pair<int, string> GreenTreasure
	{
		get {
			return mGreenTreasure;
		}
	}

	public Pair<int, string> BlueTreasure
	{
		get {
			return mBlueTreasure;
		}
	}

	public Pair<int, string> PurpleTreasure
	{
		get {
			return mPurpleTreasure;
		}
	}

	public int Frequency
	{
		get {
			return mFrequency;
		}
	}

	public int FirstTreasure
	{
		get {
			return mFirstTreasure;
		}
	}

	public List<KeyValuePair<string, int> > Loot
	{
		get {
			return mLoot;
		}
	}

	/// <summary>
	/// Checks the loot first, then the green, blue and purple treasures, then the enemy avatar's
	/// reward ids, and returns true on the first match.
	/// </summary>
	public bool CanGiveCard(string id)
	{
		foreach(KeyValuePair<string, int> kv in Loot)
		{
			if(kv.Key == id)
				return true;
		}

		if(GreenTreasure != null && Manager<Treasure, TreasureManager>.Instance.Get(GreenTreasure.Second).CanGiveCards(id))
			return true;

		if(BlueTreasure != null && Manager<Treasure, TreasureManager>.Instance.Get(BlueTreasure.Second).CanGiveCards(id))
			return true;

		if(PurpleTreasure != null && Manager<Treasure, TreasureManager>.Instance.Get(PurpleTreasure.Second).CanGiveCards(id))
			return true;

		foreach(string lootId in Manager<AvatarData, AvatarManager>.Instance.GetData(mAvatarId).RewardsId)
		{
			if(lootId == id)
				return true;
		}

		return false;
	}
}
