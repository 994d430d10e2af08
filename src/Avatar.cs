/*
 * Turns a loaded AvatarData into a playable opponent. Its read-only properties pass the data's
 * values straight through. Two objects are built only when first asked for and then reused: the
 * AIController, given the localized name and a deck of cloned power cards, and the PCOrganizer,
 * which loads its rules from the avatar's XML element. Building them this way means an avatar that
 * is never fought never loads its cards or rules.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

// An opponent: its data, its AI settings and the AIController that plays it
public class Avatar
{
	// The power-card priorities of the AI while its health is in a slice (percent)
	public class TresholdPriority
	{
		/// <summary>
		/// Each field is read as an int from the attribute of the same name without its m_ prefix.
		/// </summary>
		public int m_slice;
		public short m_healPrio, m_shieldPrio, m_attPrio, m_dispelPrio, m_buffPrio, m_debuffPrio;
		public short m_healChance, m_shieldChance, m_attChance, m_dispelChance, m_buffChance, m_debuffChance;

		public TresholdPriority(XmlElement node)
		{
			m_slice = XMLHelper.QueryIntAttribute(node, "slice");
			// The int is narrowed with an unchecked cast, so a value above 32767 wraps; 40000, for
			// example, becomes -25536.
			m_healPrio = (short)XMLHelper.QueryIntAttribute(node, "healPrio");
			m_shieldPrio = (short)XMLHelper.QueryIntAttribute(node, "shieldPrio");
			m_attPrio = (short)XMLHelper.QueryIntAttribute(node, "attPrio");
			m_dispelPrio = (short)XMLHelper.QueryIntAttribute(node, "dispelPrio");
			m_buffPrio = (short)XMLHelper.QueryIntAttribute(node, "buffPrio");
			m_debuffPrio = (short)XMLHelper.QueryIntAttribute(node, "debuffPrio");
			m_healChance = (short)XMLHelper.QueryIntAttribute(node, "healChance");
			m_shieldChance = (short)XMLHelper.QueryIntAttribute(node, "shieldChance");
			m_attChance = (short)XMLHelper.QueryIntAttribute(node, "attChance");
			m_dispelChance = (short)XMLHelper.QueryIntAttribute(node, "dispelChance");
			m_buffChance = (short)XMLHelper.QueryIntAttribute(node, "buffChance");
			m_debuffChance = (short)XMLHelper.QueryIntAttribute(node, "debuffChance");
		}
	}

	private AvatarData mData;
	private AIController mController;
	private PCOrganizer mPCOrganizer;

	public Avatar(AvatarData data)
	{
		mData = data;
	}

	public AvatarData Data { get { return mData; } }
	public string Id { get { return mData.Id; } }
	public string Name { get { return mData.LocaleName; } }
	public string MeshID { get { return mData.MeshID; } }
	/// <summary>
	/// Loads from Resources on every read instead of caching. The result is null when the path
	/// names no asset or an asset that is not a Material.
	/// </summary>
	public Material PreBattlePortrait { get { return Resources.Load(mData.PreBattlePortrait, typeof(Material)) as Material; } }
	public AI_Pokerblitz_type PBType { get { return mData.PBType; } }
	public float PBLevel { get { return mData.PBLevel; } }
	public AI_Class AIClass { get { return mData.AIClass; } }
	public AI_Type AIType { get { return mData.AIType; } }
	public AI_Trait AITrait { get { return mData.AITrait; } }
	public int StartingHealth { get { return mData.StartingHealth; } }
	public int StartingRage { get { return mData.StartingRage; } }
	public List<TresholdPriority> AiTresholdPriority { get { return mData.TresholdPriority; } }

	// The AI of this avatar, with the avatar's deck
	public AIController Controller
	{
		get
		{
			// Built on the first read and reused afterwards. The name is looked up in the
			// StringTable with LocaleName as the key.
			if (mController == null)
			{
				mController = new AIController(this);
				mController.mName = StringTable.Instance.GetString(Name);
				mController.mInventory = new Inventory();
				// Fills deck slots in data order and stops at Inventory.DECK_SIZE, so entries past
				// that are dropped. With 3 entries, only slots 0 to 2 are set.
				for (int i = 0; i < mData.Deck.Count && i < Inventory.DECK_SIZE; i++)
				{
					// The card is fetched by its id and cloned. Its mUses is then set to the
					// entry's totalUse value.
					InventoryItems item = Manager<PowerCardBase, PowercardManager>.Instance.Get(mData.Deck[i].Key).Clone();
					item.mUses = mData.Deck[i].Value;
					mController.mInventory.mDecks[i] = item;
				}
			}
			return mController;
		}
	}

	public PCOrganizer GetPCOrganizer()
	{
		// Built once and reused. Its rules are read from the avatar's XML element using the "ai"
		// and "item" names.
		if (mPCOrganizer == null)
		{
			mPCOrganizer = new PCOrganizer();
			mPCOrganizer.LoadActionRules(mData.Element, "ai", "item");
		}
		return mPCOrganizer;
	}
}
