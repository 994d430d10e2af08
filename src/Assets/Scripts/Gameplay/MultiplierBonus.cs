/*
 * Grants its owner a multiplier bonus. Load reads the value, bonus type, reach and condition from
 * XML. OnActivate registers duration tracking when a duration exists and hands the action to
 * Owner.Attack. ActivateEffects adds the multiplier and OnDeactivate removes it.
 */
using UnityEngine;

using System;  

using System.Xml;
using System.Xml.Serialization;

public class MultiplierBonus : BaseAction
{
	public int mReach;
	protected string mBonusType;
	public Multipliers.ENUM_CONDITION mCondition;

	#region Constructors
	public MultiplierBonus ()
	{ 
	}

	public MultiplierBonus (MultiplierBonus bonus) : base (bonus)
	{
		mReach = bonus.mReach;
		mCondition = bonus.mCondition;
		mBonusType = bonus.mBonusType;
	}
	#endregion

	// Properties
	public string BonusType { get { return mBonusType; } }
	public Multipliers.ENUM_CONDITION Condition { get { return mCondition; } }
	public int Reach { get { return mReach; } }

	// Methods
	public override void Load (XmlElement template, XmlElement node)
	{
		LoadCooldown (node);
		mRangeValue = GetParam <Range> (node, template, "VALUE");
		mBonusType = GetParam <string> (node, template, "BONUSTYPE");
		mReach = GetParam <int> (node, template, "REACH");
        // Enum.Parse is case-sensitive here and throws for an unknown CONDITION name.
        mCondition = (Multipliers.ENUM_CONDITION)Enum.Parse(typeof(Multipliers.ENUM_CONDITION), GetParam<string>(node, template, "CONDITION"));
		mDescription = StringTable.Instance.GetString (mDescription, mRangeValue.ToString (), GetEnumLocale(node, template, "BONUSTYPE"), mReach.ToString (), GetEnumLocale(node, template, "CONDITION"));
	}

	public override BaseAction Clone ()
	{
		return new MultiplierBonus (this);
	}

	public int CalculateMultiplier (int value)
	{
		// Integer division counts whole reaches first: a value of 7, reach 3 and RangeValue 2 give
		// (7 / 3) * 2 = 4. A reach of zero throws DivideByZeroException.
		return (value / mReach) * RangeValue;
	}

	public override void OnActivate ()
	{
		if (mDuration.HasCooldown ())
		{
			Owner.AddActionOverTime (this);
			mDuration.Activate ();
			Owner.UpdateBonus += OnNewTurn;
			Owner.NewTurn += mDuration.OnNewTurn;
		}

		Owner.Attack (this);
	}

	public override void ActivateEffects ()
	{
		Owner.AddMultiplier (this);
	}

	public override void OnDeactivate()
	{
		if (mDuration.HasCooldown ())
		{
            Owner.UpdateBonus -= OnNewTurn;
			Owner.NewTurn -= mDuration.OnNewTurn;
			Owner.RemoveActionOverTime (this);
		}

		// The multiplier is removed whether or not a duration was registered.
		Owner.RemoveMultiplier (this);
	}
	
}
