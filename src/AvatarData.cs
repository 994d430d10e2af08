/*
 * Reads one avatar XML element into fields and exposes them through read-only properties;
 * Instantiate wraps this data in a new Avatar. Load keeps the element itself so that
 * Avatar.GetPCOrganizer can read the AI rules from it later. When pbLevel or aiTrait is absent,
 * the field keeps its default. Load only appends to its lists, so calling it twice on the same
 * object duplicates the rewards, deck, inventory and threshold entries.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

// An opponent as the data describe it: <avatar id name mesh portrait picture health rage
// pbType pbLevel aiClass aiType aiTrait> with rewards/object[@id], deck/object[@id,@totalUse], inventory/object[@id,@totalUse] (not equipped),
// ai/config, ai/item (PCOrganizer) and tresholds/treshold (AI priorities by health slice).
public class AvatarData : IData<Avatar>
{
	private string mId = string.Empty;
	private string mLocaleName = string.Empty;
	private string mMeshID = string.Empty;
	private string mPreBattlePortrait = string.Empty;
	private string mPreBattlePicture = string.Empty;
	private int mStartingHealth;
	private int mStartingRage;
	private AI_Pokerblitz_type mPBType;
	/// <summary>
	/// Kept when the element has no pbLevel attribute.
	/// </summary>
	private float mPBLevel = 100f;
	private AI_Class mAIClass;
	private AI_Type mAIType;
	/// <summary>
	/// Kept when the element has no aiTrait attribute.
	/// </summary>
	private AI_Trait mAITrait = AI_Trait.Neutral;
	private List<string> mRewardsId = new List<string>();
	/// <summary>
	/// Pairs of power-card id and totalUse in document order. Avatar.Controller copies at most
	/// Inventory.DECK_SIZE of them into the AI deck.
	/// </summary>
	private List<KeyValuePair<string, int>> mDeck = new List<KeyValuePair<string, int>>();
	private List<KeyValuePair<string, int>> mInventory = new List<KeyValuePair<string, int>>();
	private List<Avatar.TresholdPriority> mTresholdPriority = new List<Avatar.TresholdPriority>();
	/// <summary>
	/// The source element, read again later by Avatar.GetPCOrganizer.
	/// </summary>
	private XmlElement mElement;

	public void Load(XmlElement element)
	{
		mElement = element;
		mId = XMLHelper.QueryAttribute(element, "id");
		mLocaleName = XMLHelper.QueryAttribute(element, "name");
		mMeshID = XMLHelper.QueryAttribute(element, "mesh");
		mPreBattlePortrait = XMLHelper.QueryAttribute(element, "portrait");
		mPreBattlePicture = XMLHelper.QueryAttribute(element, "picture");
		mStartingHealth = XMLHelper.QueryIntAttribute(element, "health");
		mStartingRage = XMLHelper.QueryIntAttribute(element, "rage");
		// Only pbLevel and aiTrait are guarded by HasAttribute. The other enum attributes are
		// queried unguarded, so what a missing one yields depends on QueryEnumAttribute.
		if (element.HasAttribute("pbLevel"))
			mPBLevel = XMLHelper.QueryFloatAttribute(element, "pbLevel");
		XMLHelper.QueryEnumAttribute<AI_Pokerblitz_type>(element, "pbType", out mPBType);
		XMLHelper.QueryEnumAttribute<AI_Class>(element, "aiClass", out mAIClass);
		XMLHelper.QueryEnumAttribute<AI_Type>(element, "aiType", out mAIType);
		if (element.HasAttribute("aiTrait"))
			XMLHelper.QueryEnumAttribute<AI_Trait>(element, "aiTrait", out mAITrait);

		// The SelectNodes paths are relative to this element, so only object elements under its
		// own rewards, deck, inventory and tresholds children are read.
		foreach (XmlElement node in element.SelectNodes("rewards/object"))
			mRewardsId.Add(XMLHelper.QueryAttribute(node, "id"));
		foreach (XmlElement node in element.SelectNodes("deck/object"))
			mDeck.Add(new KeyValuePair<string, int>(XMLHelper.QueryAttribute(node, "id"), XMLHelper.QueryIntAttribute(node, "totalUse")));
		foreach (XmlElement node in element.SelectNodes("inventory/object"))
			mInventory.Add(new KeyValuePair<string, int>(XMLHelper.QueryAttribute(node, "id"), XMLHelper.QueryIntAttribute(node, "totalUse")));
		foreach (XmlElement node in element.SelectNodes("tresholds/treshold"))
			mTresholdPriority.Add(new Avatar.TresholdPriority(node));
	}

	/// <summary>
	/// Each call creates a new Avatar that shares this same data object.
	/// </summary>
	public Avatar Instantiate()
	{
		return new Avatar(this);
	}

	public string Id { get { return mId; } }
	public string LocaleName { get { return mLocaleName; } }
	public string MeshID { get { return mMeshID; } }
	public string PreBattlePortrait { get { return mPreBattlePortrait; } }
	public string PreBattlePicture { get { return mPreBattlePicture; } }
	public int StartingHealth { get { return mStartingHealth; } }
	public int StartingRage { get { return mStartingRage; } }
	public AI_Pokerblitz_type PBType { get { return mPBType; } }
	public float PBLevel { get { return mPBLevel; } }
	public AI_Class AIClass { get { return mAIClass; } }
	public AI_Type AIType { get { return mAIType; } }
	public AI_Trait AITrait { get { return mAITrait; } }
	public List<string> RewardsId { get { return mRewardsId; } }
	public List<KeyValuePair<string, int>> Deck { get { return mDeck; } }
	public List<KeyValuePair<string, int>> Inventory { get { return mInventory; } }
	public List<Avatar.TresholdPriority> TresholdPriority { get { return mTresholdPriority; } }
	public XmlElement Element { get { return mElement; } }
}
