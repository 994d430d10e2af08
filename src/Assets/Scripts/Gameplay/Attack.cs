using UnityEngine;

using System;
using System.Xml;

// Damage of a type (MELEE or a runic type) to the enemy, at once or each turn
public class Attack : BaseAction
{
	protected string mType;

	#region Constructors
	public Attack() { }

	public Attack(Attack attack) : base(attack)
	{
		mType = attack.mType;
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
		return new Attack(this);
	}

	public override void OnActivate()
	{
		if (mDuration.HasCooldown())
		{
			mDuration.Activate();
			Owner.mEnemy.AddActionOverTime(this);
			Owner.mEnemy.UpdateDispel += OnNewTurn;
			Owner.NewTurn += mDuration.OnNewTurn;
		}
		Owner.Attack(this);
	}

	// The damage itself is the PlayerAttack that Controller.Attack queues
	public override void ActivateEffects()
	{
		mActivated = true;
	}

	public override void OnDeactivate()
	{
		if (mDuration.HasCooldown())
		{
			Owner.mEnemy.RemoveActionOverTime(this);
			Owner.mEnemy.UpdateDispel -= OnNewTurn;
			Owner.NewTurn -= mDuration.OnNewTurn;
		}
	}
}
