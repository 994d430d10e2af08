/*
 * Gives its owner a shield of a loaded type and value. OnActivate registers the action with the
 * owner's shield update and turn events and hands it to Owner.Attack. ActivateEffects adds the
 * shield to the owner, and OnDeactivate unregisters the action and removes the shield.
 */
using UnityEngine;

using System;

using System.Xml;
using System.Xml.Serialization;


public class Shield : BaseAction
{
	// public's attributes
	public string mType;

	#region Constructors
	public Shield() { }

	public Shield(Shield shield) : base(shield)
	{
   		mType = shield.mType;
	}
	#endregion

    // Properties
    public string Type { get { return mType; } }

	#region Methods
	public override void Load(XmlElement template, XmlElement node)
    {
		LoadCooldown (node);
        mRangeValue = GetParam <Range> (node, template, "VALUE");
        mType = GetParam<string>(node, template, "TYPE");
		string type;
		// FEAR takes its display name from a fixed string table entry instead of the enum locale.
		if (mType == "FEAR")
		{
            type = StringTable.Instance.GetString("af85239fd44691f83384bac9f0a54a5f"); 
		}
		else
		{
			type = GetEnumLocale (node, template, "TYPE");
		}
        mDescription = StringTable.Instance.GetString(mDescription, mRangeValue.ToString(), type);
    }

	public override void OnActivate ()
	{
		// A shield with no owner is given to the level's player.
		if (Owner == null)
		{
			Action.Owner = LevelManager.Instance.Player;
		}

		// Without a duration, the shield is neither registered nor passed to Attack.
		if (mDuration.HasCooldown ())
		{
			Owner.AddActionOverTime (this);
			mDuration.Activate ();
			Owner.UpdateShield += OnNewTurn;
			Owner.NewTurn += mDuration.OnNewTurn;
			Owner.Attack (this);
		}
	}

	public override void ActivateEffects ()
	{
		Owner.AddShield (this);
	}

	public override void OnDeactivate ()
	{
		mActivated = false;
		
		// Cleanup runs without the duration check used in OnActivate.
		Owner.UpdateShield -= OnNewTurn;
		Owner.NewTurn -= mDuration.OnNewTurn;
		Owner.RemoveShield (this);
		Owner.RemoveActionOverTime (this); 
	}

	public override BaseAction Clone()
    {
        return new Shield(this);
    }

	/// <summary>
	/// Shield update ticks do nothing here; expiry comes from mDuration.OnNewTurn on NewTurn.
	/// </summary>
	public override void OnNewTurn (object sender, EventArgs e)
	{
		// Do Nothing
	}

	public AI_AttackType GetAttackType()
	{
		// Type is parsed case-insensitively, and a name with no matching AI_AttackType member
		// throws.
		return (AI_AttackType)System.Enum.Parse(typeof(AI_AttackType), Type, true);
	}
	#endregion
}
