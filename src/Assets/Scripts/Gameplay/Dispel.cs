/*
 * Ends one over-time effect that the enemy owns, taken either from the enemy's own list or from
 * the owner's list depending on TARGET. ActivateEffects, not OnActivate, does the ending. It uses
 * TargetAction if a caller set one, else the first candidate found.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.Xml;

// Ends one running effect of the enemy: a buff on the enemy (TARGET ENEMY) or a debuff on its owner
public class Dispel : BaseAction
{
	protected string mTarget;
	private BaseAction mTargetAction;

	#region Constructors
	public Dispel() { }

	public Dispel(Dispel dispel) : base(dispel)
	{
		mTarget = dispel.mTarget;
	}
	#endregion

	public string Target { get { return mTarget; } }
	public BaseAction TargetAction { get { return mTargetAction; } set { mTargetAction = value; } }

	// The enemy's effects that this dispel can end
	public List<UpdateIcon> ActionsToDispel
	{
		get
		{
			// Only the exact TARGET value "ENEMY" reads the enemy's list. Any other value, null
			// included, reads the owner's list.
			Controller holder = (mTarget == "ENEMY") ? Owner.mEnemy : Owner;
			List<UpdateIcon> actions = new List<UpdateIcon>();
			foreach (BaseAction action in holder.ActionsOvertime.Actions)
			{
				// Only effects whose owner is the enemy count. On the owner's own list, those are
				// the effects the enemy placed on it.
				if (action.Owner == Owner.mEnemy)
					actions.Add(holder.ActionsOvertime.GetIcon(action));
			}
			return actions;
		}
	}

	public override void Load(XmlElement template, XmlElement node)
	{
		LoadCooldown(node);
		mTarget = GetParam<string>(node, template, "TARGET");
		mDescription = StringTable.Instance.GetString(mDescription, GetEnumLocale(node, template, "TARGET"));
	}

	public override BaseAction Clone()
	{
		return new Dispel(this);
	}

	public bool CanActivate()
	{
		return ActionsToDispel.Count > 0;
	}

	public override void OnActivate()
	{
		Owner.Attack(this);
	}

	public override void ActivateEffects()
	{
		List<UpdateIcon> actions = ActionsToDispel;
		// When no target was chosen, it falls back to the first candidate. When nothing is chosen
		// and the list is empty, nothing ends.
		if (mTargetAction == null && actions.Count > 0)
			mTargetAction = actions[0].mAction;
		if (mTargetAction != null)
			mTargetAction.Duration.Deactivate();
		// Cleared so the next activation chooses afresh.
		mTargetAction = null;
	}

	public override void OnDeactivate()
	{
	}
}
