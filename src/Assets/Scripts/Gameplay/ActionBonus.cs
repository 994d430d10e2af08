/*
 * A bonus effect that writes BonusType and Type into its owner's PlayerBonus for the player target
 * while active. With a duration, it is held as an over-time action and counted down each turn;
 * OnDeactivate removes the bonus only if it was set.
 */
using UnityEngine;

using System;
using System.Xml;

// A bonus of its owner: BonusType (ATTACK, HEAL, SHIELD...) for Type (MELEE, a runic type, HP...)
public class ActionBonus : BaseAction
{
	protected string mType;
	protected string mBonusType;

	#region Constructors
	public ActionBonus() { }

	public ActionBonus(ActionBonus bonus) : base(bonus)
	{
		mType = bonus.mType;
		mBonusType = bonus.mBonusType;
	}
	#endregion

	public string Type { get { return mType; } }
	public string BonusType { get { return mBonusType; } }

	public override void Load(XmlElement template, XmlElement node)
	{
		LoadCooldown(node);
		mRangeValue = GetParam<Range>(node, template, "VALUE");
		mType = GetParam<string>(node, template, "TYPE");
		mBonusType = GetParam<string>(node, template, "BONUSTYPE");
		// mDescription holds the template's string id here and becomes the formatted text: the
		// value, then the bonus type's locale name, then the type's.
		mDescription = StringTable.Instance.GetString(mDescription, mRangeValue.ToString(), GetEnumLocale(node, template, "BONUSTYPE"), GetEnumLocale(node, template, "TYPE"));
	}

	public override BaseAction Clone()
	{
		return new ActionBonus(this);
	}

	public override bool IsFull()
	{
		// True only for an active bonus with no duration.
		return mActivated && !mDuration.HasCooldown();
	}

	public override void OnActivate()
	{
		if (mDuration.HasCooldown())
		{
			mDuration.Activate();
			Owner.AddActionOverTime(this);
			// Its OnNewTurn does nothing, so the bonus is not applied again each turn; only the
			// duration counts down on NewTurn.
			Owner.UpdateBonus += OnNewTurn;
			Owner.NewTurn += mDuration.OnNewTurn;
		}
		Owner.Attack(this);
	}

	public override void OnNewTurn(object sender, EventArgs e)
	{
		// The bonus stays until the end of its duration
	}

	public override void ActivateEffects()
	{
		if (mActivated)
			return;
		mActivated = true;
		Owner.mBonus.SetBonus(PlayerBonus.ENUM_TARGET.PLAYER, mBonusType, mType, RangeValue);
	}

	public override void OnDeactivate()
	{
		if (mDuration.HasCooldown())
		{
			Owner.RemoveActionOverTime(this);
			Owner.UpdateBonus -= OnNewTurn;
			Owner.NewTurn -= mDuration.OnNewTurn;
		}
		if (mActivated)
			Owner.mBonus.RemoveBonus(PlayerBonus.ENUM_TARGET.PLAYER, mBonusType, mType, mRangeValue.MinValue);
		mActivated = false;
	}
}
