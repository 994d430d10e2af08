using UnityEngine;

using System;
using System.Xml;

// A passive bonus to the maximum HP, RP or AP, applied while the card is equipped
public class AttributeBonus : BaseAction
{
	protected string mType;

	#region Constructors
	public AttributeBonus() { }

	public AttributeBonus(AttributeBonus bonus) : base(bonus)
	{
		mType = bonus.mType;
	}
	#endregion

	public string Type { get { return mType; } }

	public override void Load(XmlElement template, XmlElement node)
	{
		LoadCooldown(node);
		mRangeValue = GetParam<Range>(node, template, "VALUE");
		mType = GetParam<string>(node, template, "TYPE");
		mDescription = StringTable.Instance.GetString(mDescription, mRangeValue.ToString(), GetEnumLocale(node, template, "TYPE"));
	}

	public override BaseAction Clone()
	{
		return new AttributeBonus(this);
	}

	public override void OnActivate()
	{
		ActivateEffects();
	}

	public override void ActivateEffects()
	{
		// only while its card is on the board: not from a battle's exit once its cards are gone
		if (mActivated || Action.Card.SceneReference == null)
			return;
		mActivated = true;
		Owner.mBonus.SetBonus(PlayerBonus.ENUM_TARGET.PLAYER, PlayerBonus.ATTRIBUTE_STRING, mType, mRangeValue.MinValue);
	}

	public override void OnDeactivate()
	{
		if (mActivated)
			Owner.mBonus.RemoveBonus(PlayerBonus.ENUM_TARGET.PLAYER, PlayerBonus.ATTRIBUTE_STRING, mType, mRangeValue.MinValue);
		mActivated = false;
	}
}
