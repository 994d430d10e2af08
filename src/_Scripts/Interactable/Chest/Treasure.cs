/*
 * Defines a chest's contents and its locks. Treasure reads its name, flags, reward list and lock
 * combinations from an XML element, then hands out power cards through GetReward. TreasureLock
 * ties one required CardCombination to a lock mesh and opens when that exact combination is tried.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

public class Treasure
{
	#region Fields

	private string mName;
	private string mId;
	private bool mIsRandom;
	public bool mCheck4Duplicate;

	private List<KeyValuePair<string, int>> mRewards = null;
	private List<CardCombination> mLocks = null;

	#endregion

	#region Constructors

	public Treasure(string id)
	{
		mId = id;
		mRewards = new List<KeyValuePair<string, int>>();
		mLocks = new List<CardCombination>();
	}

	#endregion

	#region Properties

	public List<CardCombination> Locks
	{
		get { return mLocks; }
	}

	#endregion

	#region Public Methods

	public void Load(XmlElement element)
	{
		try
		{
			XMLHelper.QueryAttribute(element, "Name", out mName);
			XMLHelper.QueryAttribute(element, "random", out mIsRandom);
			XMLHelper.QueryAttribute(element, "duplicate", out mCheck4Duplicate);

			XmlNodeList allObjects = element.SelectNodes("object");
			string id = string.Empty;
			for (int i = 0; i < allObjects.Count; ++i)
			{
				id = (allObjects[i] as XmlElement).GetAttribute("id");

				string tmp = (allObjects[i] as XmlElement).GetAttribute("totalUse");
				int amount;
				// A missing totalUse attribute comes back as an empty string, which sets the
				// amount to 1.
				if (tmp == string.Empty || tmp == "" || tmp == null)
					amount = 1;
				else
					amount = Convert.ToInt32(tmp);

				mRewards.Add(new KeyValuePair<string, int>(id, amount));
			}

			allObjects = element.SelectNodes("locks/lock");
			// Lock ids in the XML are resolved to a CardCombination value through the editor enum
			// element.
			XmlElement enumLocks = XMLHelper.GetEditorEnumElement("Treasures", 1);
			for (int i = 0; i < allObjects.Count; ++i)
			{
				CardCombination value;
				XMLHelper.QueryEnumAttribute<CardCombination>(enumLocks.SelectSingleNode(string.Format("value[@id='{0}']", XMLHelper.QueryAttribute(allObjects[i] as XmlElement, "lock"))), "value", out value);
				mLocks.Add(value);
			}

			// A treasure with no locks listed still gets a single OnePair lock.
			if (mLocks.Count == 0)
				mLocks.Add(CardCombination.OnePair);
		}
		catch
		{
			// A failure while loading only shows an error message; the fields and lists keep
			// whatever was read before the failure.
			GameManager.Instance.ShowErrorMsg(new ErrorMessage(this.GetType().ToString(), "Error during XML Loading"));
		}
	}

	public bool CanGiveCards(string id)
	{
		foreach (KeyValuePair<string, int> pairs in mRewards)
		{
			if (pairs.Key == id)
				return true;
		}
		return false;
	}

	public List<KeyValuePair<PowerCardBase, int>> GetReward()
	{
		List<KeyValuePair<PowerCardBase, int>> rewards = new List<KeyValuePair<PowerCardBase, int>>();
		if (mIsRandom)
		{
			// A random treasure gives one reward, chosen by the integer Random.Range with an
			// exclusive upper bound, and its amount is 1 whatever totalUse says.
			rewards.Add(new KeyValuePair<PowerCardBase, int>(Manager<PowerCardBase, PowercardManager>.Instance.Get(mRewards[UnityEngine.Random.Range(0, mRewards.Count)].Key).Clone(), 1));
		}
		else
		{
			foreach (KeyValuePair<string, int> pairs in mRewards)
			{
				PowerCardBase card = Manager<PowerCardBase, PowercardManager>.Instance.Get(pairs.Key).Clone();
				// When the duplicate flag is set, a card already in the inventory is replaced by a
				// HacksilverCard worth the card's SellingWorth, keeping the configured amount.
				if (LevelManager.Instance.Player.mInventory.isCardInventory(card) && mCheck4Duplicate)
				{
					HacksilverCard hacksilverCard = new HacksilverCard(card.SellingWorth);
					rewards.Add(new KeyValuePair<PowerCardBase, int>(hacksilverCard, pairs.Value));
				}
				else
					rewards.Add(new KeyValuePair<PowerCardBase, int>(card, pairs.Value));
			}
		}

		return rewards;
	}

	#endregion

}

public class TreasureLock
{
	#region Fields

	public bool mLocked = false;
	private CardCombination mCombinationToUnlock;
	private GameObject mLockMesh;
	private Chest mOwner;

	#endregion

	#region Constructors

	public TreasureLock(CardCombination toUnlock, GameObject lockMesh)
	{
		mCombinationToUnlock = toUnlock;
		mLockMesh = lockMesh;
		// Expects the lock mesh to be a child of the chest object, because the owning Chest
		// component is taken from its parent.
		mOwner = mLockMesh.gameObject.transform.parent.gameObject.GetComponent<Chest>();
		mLocked = true;
	}

	#endregion

	#region Public Methods

	override public string ToString()
	{
		if (mLocked)
			return mCombinationToUnlock.ToString();

		return "Open";
	}

	public bool TryOpen(CardCombination combination)
	{
		// Uses plain equality, so only the exact combination value opens the lock. A successful
		// open plays the lock animation, and the lock then stays open.
		if (mCombinationToUnlock == combination)
		{
			mLocked = false;
			mLockMesh.animation.Play("activateP_mod");
			return true;
		}
		return false;
	}

	#endregion
}
