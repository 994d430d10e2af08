/*
 * Raises the owner's HP, RP or AP, chosen by TYPE, by the loaded value plus the owner's heal bonus
 * for that type. With a cooldown duration, OnActivate registers the heal as an over-time action
 * and hooks it to the owner's UpdateBonus and NewTurn events. OnDeactivate removes exactly those
 * hooks.
 */
using UnityEngine;

using System;
using System.Xml;

// Gives HP, RP or AP to its owner, at once or each turn
public class Heal : BaseAction
{
	protected string mType;

	#region Constructors
	public Heal() { }

	public Heal(Heal heal) : base(heal)
	{
		mType = heal.mType;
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
		return new Heal(this);
	}

	public override bool IsFull()
	{
		switch (mType)
		{
			case "HP": return Owner.Health >= Owner.MaxHealth;
			case "RP": return Owner.Rage >= Owner.MaxRage;
			case "AP": return Owner.ActionPoint >= Owner.mMaxAP;
		}
		// Any TYPE other than HP, RP or AP is never full.
		return false;
	}

	public override void OnActivate()
	{
		if (mDuration.HasCooldown())
		{
			mDuration.Activate();
			Owner.AddActionOverTime(this);
			Owner.UpdateBonus += OnNewTurn;
			Owner.NewTurn += mDuration.OnNewTurn;
		}
		Owner.Attack(this);
	}

	public override void ActivateEffects()
	{
		mActivated = true;
		Owner.AddToAttribute(mType, RangeValue + Owner.mBonus.GetBonus(PlayerBonus.ENUM_TARGET.PLAYER, PlayerBonus.HEAL_STRING, mType));
	}

	public override void OnDeactivate()
	{
		// Mirrors the subscriptions made in OnActivate. Without removing them, the handlers would
		// keep firing every turn.
		if (mDuration.HasCooldown())
		{
			Owner.RemoveActionOverTime(this);
			Owner.UpdateBonus -= OnNewTurn;
			Owner.NewTurn -= mDuration.OnNewTurn;
		}
	}
}
