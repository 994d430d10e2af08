/*
 * Holds one battle side's health, rage and action points, plus its inventory and bonuses. Incoming
 * damage passes through weakness, shield bonus, shields and multipliers before it changes those
 * values. StartBattle rebuilds the per-battle containers, OnNewGame sets the limits and fills
 * health, and OnNewTurn refills action points and raises the turn events. Attack only queues a
 * PlayerAttack on mChararacter. OnDoDamage and ApplyDamage handle a hit's effects for the
 * attacking and the hit side. Every attribute change made through AddToAttribute goes through the
 * clamping setters.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

// A side of a battle: its attributes, its board and the damage rules. Saved with the player, so the
// battle-only parts are not serialized.
[Serializable]
public class Controller
{
	#region Fields
	public string mName = string.Empty;
	public Inventory mInventory;
	public PlayerBonus mBonus = new PlayerBonus();
	public int mMaxHealth;
	public int mMaxRage;
	public int mMaxAP;
	public int mCurrentHealth;
	public int mCurrentAP;
	/// <summary>
	/// Unlike health and AP, rage is protected. Outside code therefore changes it only through Rage
	/// or AddToAttribute, which both clamp it.
	/// </summary>
	protected int mCurrentRage;

	/// <summary>
	/// Links and effect containers used only during a battle; they are left out when this object is
	/// serialized.
	/// </summary>
	[NonSerialized] public Halfboard mHalfboard;
	[NonSerialized] public Controller mEnemy;
	[NonSerialized] public Character mChararacter;
	[NonSerialized] public Shields mShields = new Shields();
	[NonSerialized] public Multipliers mMultipliers = new Multipliers();
	[NonSerialized] public Weakness mWeakness = new Weakness();
	[NonSerialized] protected ActionsOvertime mActionsOvertime = new ActionsOvertime();
	[NonSerialized] private bool mIsDead;
	#endregion

	#region Events
	/// <summary>
	/// The field: target puts NonSerialized on each event's backing delegate, so subscribers are
	/// not saved with the side.
	/// </summary>
	[field: NonSerialized] public event EventHandler HP0;
	[field: NonSerialized] public event EventHandler NewTurn;
	[field: NonSerialized] public event EventHandler UpdateShield;
	[field: NonSerialized] public event EventHandler UpdateBonus;
	[field: NonSerialized] public event EventHandler UpdateDispel;
	[field: NonSerialized] public event EventHandler PowerCardUsed;
	[field: NonSerialized] public event EventHandler<CardCombinationEventArgs> PokerBlitzAttack;
	[field: NonSerialized] public event EventHandler<TEventArgs<int>> DamageDone;
	[field: NonSerialized] public event EventHandler<TEventArgs<int>> DamageReceived;
	[field: NonSerialized] public event EventHandler<TEventArgs<int>> DamageShielded;
	#endregion

	#region Properties
	/// <summary>
	/// The setters clamp their values. With mMaxHealth at 50, setting 70 stores 50 and setting -5
	/// stores 0. Writing the m fields directly skips this clamp.
	/// </summary>
	public int Health { get { return mCurrentHealth; } set { mCurrentHealth = Mathf.Clamp(value, 0, mMaxHealth); } }
	public int MaxHealth { get { return mMaxHealth; } set { mMaxHealth = value; } }
	public int Rage { get { return mCurrentRage; } set { mCurrentRage = Mathf.Clamp(value, 0, mMaxRage); } }
	public int MaxRage { get { return mMaxRage; } set { mMaxRage = value; } }
	public int ActionPoint { get { return mCurrentAP; } set { mCurrentAP = Mathf.Clamp(value, 0, mMaxAP); } }
	public ActionsOvertime ActionsOvertime { get { return mActionsOvertime; } }
	public bool isCurrentTurn
	{
		// Works only while the current level state is a LevelManager_State_Battle; in any other
		// state the as cast yields null.
		get { return mHalfboard != null && (LevelManager.Instance.CurrentState as LevelManager_State_Battle).CurrentTurn == mHalfboard.Id; }
	}
	protected static Battle CurrentBattle { get { return Manager<BattleData, BattleManager>.Instance.Current; } }
	#endregion

	#region Battle flow
	public virtual void Update(float dt) { }

	public virtual void OnActionStage() { }

	// Called once the board is dealt, before OnNewGame: clears what a former battle left.
	public void StartBattle()
	{
		// New containers drop the shields, multipliers, weaknesses and over-time actions left from
		// earlier use.
		mShields = new Shields();
		mMultipliers = new Multipliers();
		mWeakness = new Weakness();
		mActionsOvertime = new ActionsOvertime();
		mIsDead = false;
		// Only these four events are cleared. HP0, PowerCardUsed, PokerBlitzAttack and the three
		// damage events keep their subscribers.
		NewTurn = null;
		UpdateShield = null;
		UpdateBonus = null;
		UpdateDispel = null;
	}

	public virtual void OnNewGame()
	{
		Rules rules = CurrentBattle.Rules;
		// Max AP is the rules' action limit plus any AP attribute bonus; a limit of 3 with a bonus
		// of 1 gives 4.
		mMaxAP = rules.other_ActionLimit + mBonus.GetBonus(PlayerBonus.ENUM_TARGET.PLAYER, PlayerBonus.ATTRIBUTE_STRING, "AP");
		mCurrentHealth = mMaxHealth;
		// AP starts empty and is filled at the start of each turn by OnNewTurn.
		mCurrentAP = 0;
		// Goes through the Rage setter, so the starting rage is clamped to mMaxRage.
		Rage = rules.rage_StartingRage;
	}

	public virtual void OnNewTurn()
	{
		// AP is refilled before any handler runs, so the subscribers see the full amount.
		mCurrentAP = mMaxAP;
		// The events fire in a fixed order: shield, bonus and dispel updates first, then NewTurn.
		if (UpdateShield != null) UpdateShield(this, EventArgs.Empty);
		if (UpdateBonus != null) UpdateBonus(this, EventArgs.Empty);
		if (UpdateDispel != null) UpdateDispel(this, EventArgs.Empty);
		if (NewTurn != null) NewTurn(this, EventArgs.Empty);
	}

	public virtual void OnEndTurn() { }

	public virtual void OnEndGame()
	{
		foreach (InventoryItems item in mInventory.mDecks)
		{
			// Empty deck slots and cards that are not power cards are skipped.
			if (item != null && item.card is PowerCard)
				(item.card as PowerCard).OnEndGame();
		}
	}

	// A move or an attack spends one action point
	public void OnCardAction()
	{
		// Goes through the AP setter, so at 0 AP the value stays 0.
		AddToAttribute("AP", -1);
	}

	public void OnPowerCardUsed()
	{
		if (PowerCardUsed != null)
			PowerCardUsed(this, EventArgs.Empty);
	}

	public void OnPokerBlitzAttack(CardCombination combination)
	{
		if (PokerBlitzAttack != null)
			PokerBlitzAttack(this, new CardCombinationEventArgs(combination));
	}
	#endregion

	#region Attributes
	public void AddToAttribute(string attribute, int value)
	{
		// An unknown attribute name matches no case and changes nothing.
		switch (attribute)
		{
			case "HP":
				Health += value;
				break;
			case "RP":
			// FEAR changes rage exactly as RP does. Each such change is broadcast with the rage
			// value after clamping.
			case "FEAR":
				Rage += value;
				CurrentBattle.BroadcastBattleEvent(this, new BattleArgs(BattleMsgType.eModdedRageValue, Rage));
				break;
			case "AP":
				ActionPoint += value;
				break;
		}
	}

	public int GetHealth() { return mCurrentHealth; }
	public int GetRage() { return mCurrentRage; }
	public int GetActionPoint() { return mCurrentAP; }
	/// <summary>
	/// An integer percent, truncated: 37 of 120 gives 30, and a maximum of zero gives 0 instead of
	/// dividing by zero.
	/// </summary>
	public int GetHealthRatio() { return (mMaxHealth == 0) ? 0 : mCurrentHealth * 100 / mMaxHealth; }
	public int GetActionPointRatio() { return (mMaxAP == 0) ? 0 : mCurrentAP * 100 / mMaxAP; }
	#endregion

	#region Attacks
	public void Attack(int damage, string attribute, string type, BaseAction effect)
	{
		// Only positive HP damage gets the attack bonus. All pokerblitz types share the
		// ATTACK_POKERBLITZ bonus key; any other type uses its own name as the key.
		if (damage > 0 && attribute == "HP")
			damage += mBonus.GetBonus(PlayerBonus.ENUM_TARGET.PLAYER, PlayerBonus.ATTACK_STRING, CardValue.IsPokerblitzType(type) ? PlayerBonus.ATTACK_POKERBLITZ : type);
		PlayerAttack attack = new PlayerAttack(damage, attribute);
		attack.type = type;
		attack.effect = effect;
		mChararacter.EnqueueAttack(attack);
	}

	// Queues the animation of a power-card effect; the effect is applied when it hits.
	public void Attack(BaseAction effect)
	{
		// Defaults for an effect that is neither a Burden nor an Attack: zero HP damage of the
		// card's runic type.
		int damage = 0;
		string attribute = "HP";
		string type = effect.Action.Card.RunicType;
		if (effect is Burden)
		{
			damage = effect.RangeValue;
			attribute = (effect as Burden).Type;
		}
		else if (effect is Attack)
		{
			damage = effect.RangeValue;
			type = (effect as Attack).Type;
		}
		Attack(damage, attribute, type, effect);
	}

	// After a hit of this side landed: statistics, rage and the ONDOINGDAMAGE multiplier
	public void OnDoDamage(PlayerAttack pa)
	{
		int damage = pa.Damage;
		// Zero damage and fumbles stop here, so they raise no event, give no rage and trigger no
		// multiplier.
		if (damage <= 0 || pa.isOn(PAtkType.isFumble))
			return;
		if (DamageDone != null)
			DamageDone(this, new TEventArgs<int>(damage));
		Rules rules = CurrentBattle.Rules;
		// Rage is gained only when it is enabled for the user and the hit reaches the threshold.
		// The product is truncated, so 15 damage at a gain of 0.5 adds 7 RP.
		if (rules.rage_Enabled && rules.rageOnDmgUser && damage >= rules.rage_ThresholdOnDamageDone)
			AddToAttribute("RP", (int)(damage * rules.rage_GainOnDamageDone));
		ApplyMultiplier(Multipliers.ENUM_CONDITION.ONDOINGDAMAGE, damage);
	}

	public void OnReceiveDamage(PlayerAttack pa)
	{
		// Shields and modifiers are both used, and with the fumble flag off, rage gain and the
		// receiving multipliers follow.
		ApplyDamage(pa, true, true, false);
	}

	// Applies a hit to this side; its damage becomes what was really taken. A fumble hits its own side
	// and skips shields and modifiers.
	public void ApplyDamage(PlayerAttack pa, bool useShield, bool useModifiers, bool isFumble)
	{
		// Kept as a float so the weakness factor and shield subtraction keep their fractions.
		float damage = pa.damage;
		if (damage <= 0)
			return;
		// An empty attribute means HP. A null type becomes empty so the weakness and bonus lookups
		// receive a string.
		string attribute = string.IsNullOrEmpty(pa.attribute) ? "HP" : pa.attribute;
		if (pa.type == null)
			pa.type = string.Empty;

		if (useModifiers)
		{
			float weakness = mWeakness.GetWeakness(pa.type);
			if (weakness > 1f) pa.SetOn(PAtkType.isWeak);
			// Weakness multiplies first, then the shield bonus is subtracted: 10 damage with
			// weakness 1.5 and a bonus of 3 gives 12.
			damage = damage * weakness - mBonus.GetBonus(PlayerBonus.ENUM_TARGET.PLAYER, PlayerBonus.SHIELD_STRING, pa.type);
		}

		int shielded = 0;
		// The shield is looked up only when useShield is set, and it is used only while damage is
		// still positive.
		Shield shield = useShield ? mShields.GetShield(pa) : null;
		if (shield != null && damage > 0)
		{
			// The shield absorbs up to its RangeValue, measured against the damage rounded up.
			// 12.4 damage on a 5 shield absorbs 5 and leaves 7.4, marked isResist. On a 20 shield
			// it absorbs 13, leaving -0.6, marked isImmune.
			shielded = Mathf.Min(shield.RangeValue, Mathf.CeilToInt(damage));
			damage -= shielded;
			pa.SetOn(damage > 0 ? PAtkType.isResist : PAtkType.isImmune);
			if (DamageShielded != null)
				DamageShielded(this, new TEventArgs<int>(shielded));
			ApplyMultiplier(Multipliers.ENUM_CONDITION.ONDAMAGEBLOCKED, shielded);
		}

		// Clamped at 0 because the shield step can push the float below zero, as in the immune
		// case above.
		pa.damage = Mathf.Max(damage, 0f);
		int taken = pa.Damage;
		// A fully blocked hit stops here, with no attribute change, event or broadcast.
		if (taken <= 0)
			return;
		AddToAttribute(attribute, -taken);
		if (DamageReceived != null)
			DamageReceived(this, new TEventArgs<int>(taken));
		CurrentBattle.BroadcastBattleEvent(this, new BattleArgs(BattleMsgType.eDamaged, taken));

		// A fumble skips the rage gain and the two receiving multipliers.
		if (!isFumble)
		{
			Rules rules = CurrentBattle.Rules;
			if (rules.rage_Enabled && rules.rageOnDmgReceiver && taken >= rules.rage_ThresholdOnDamageReceived)
				AddToAttribute("RP", (int)(taken * rules.rage_GainOnDamageReceived));
			ApplyMultiplier(Multipliers.ENUM_CONDITION.ONRECEIVINGDAMAGE, taken);
			ApplyMultiplier(Multipliers.ENUM_CONDITION.ONRECEIVINGRAGEONRECEIVINGDAMAGE, taken);
		}
	}

	// A running MultiplierBonus of that condition gives its bonus type for the value
	private void ApplyMultiplier(Multipliers.ENUM_CONDITION condition, int value)
	{
		MultiplierBonus bonus = mMultipliers.GetBonus(condition);
		if (bonus != null)
			AddToAttribute(condition == Multipliers.ENUM_CONDITION.ONRECEIVINGRAGEONRECEIVINGDAMAGE ? "RP" : bonus.BonusType, bonus.CalculateMultiplier(value));
	}

	public void CheckIfDeath()
	{
		// mIsDead makes HP0 and the battleEnd broadcast fire only once until StartBattle clears
		// it.
		if (mCurrentHealth <= 0 && !mIsDead)
		{
			mIsDead = true;
			if (HP0 != null)
				HP0(this, EventArgs.Empty);
			CurrentBattle.BroadcastBattleEvent(this, new BattleArgs(BattleMsgType.battleEnd));
		}
	}

	public void SendDeadEvent()
	{
		CurrentBattle.BroadcastBattleEvent(this, new BattleArgs(BattleMsgType.eDead));
	}

	public void SendDeathRock()
	{
		CurrentBattle.BroadcastBattleEvent(this, new BattleArgs(BattleMsgType.eDefeated));
	}

	public IEnumerator DelayPlaySound(AudioClip clip)
	{
		// Waits 0.1 seconds and then plays the clip unless CUTSOUNDS is set. As an iterator, it
		// runs only when started as a coroutine.
		yield return new WaitForSeconds(0.1f);
		if (!SoundManager.Instance.CUTSOUNDS)
			BattleValue.Instance.audioSourceAll.PlayOneShot(clip);
	}
	#endregion

	#region Effects
	public void AddShield(Shield shield) { mShields.AddShield(shield); }
	public void RemoveShield(Shield shield) { mShields.RemoveShield(shield); }
	public void AddMultiplier(MultiplierBonus bonus) { mMultipliers.SetBonus(bonus); }
	public void RemoveMultiplier(MultiplierBonus bonus) { mMultipliers.RemoveBonus(bonus.Condition); }
	public void AddActionOverTime(BaseAction action) { mActionsOvertime.Add(action); }
	public void RemoveActionOverTime(BaseAction action) { mActionsOvertime.Remove(action); }
	#endregion

	#region Power cards
	// The active actions of the cards on the board that still can be used
	public List<PowerCardAction> GetActions()
	{
		List<PowerCardAction> actions = new List<PowerCardAction>();
		// With no board or no power-card list, the result is an empty list rather than null.
		if (mHalfboard == null || mHalfboard.mPowercards == null)
			return actions;
		foreach (PowerCardObject card in mHalfboard.mPowercards)
		{
			if (card.CanBeUsed() && card.mPowerCardRef.ActiveActions != null)
				actions.AddRange(card.mPowerCardRef.ActiveActions);
		}
		return actions;
	}

	public bool CardCanBeUsed(PowerCard card)
	{
		return card.SceneReference != null && card.SceneReference.CanBeUsed();
	}

	// How many of this side's running effects are of that kind and attack type
	public int GetNbAppliedPower(AI_PowerCard_State state, AI_AttackType type)
	{
		int count = 0;
		foreach (BaseAction action in mActionsOvertime.Actions)
		{
			// Counts only Shield effects whose action type equals the state value and whose attack
			// type matches.
			if (action.Action.GetActionType() == (int)state && action is Shield && (action as Shield).GetAttackType() == type)
				count++;
		}
		return count;
	}

	// How many of the enemy's usable attacks a shield of that type would block
	public int HasCardOfSameType(AI_AttackType type)
	{
		// A temporary Shields holding one shield, named with the type's upper-case name, tests
		// each enemy attack using the same GetShield matching that real hits go through.
		Shields shields = new Shields();
		shields.AddShield(new Shield { mType = type.ToString().ToUpper() });
		int count = 0;
		foreach (PowerCardAction action in mEnemy.GetActions())
		{
			foreach (BaseAction effect in action.Effects)
			{
				Attack attack = effect as Attack;
				// Each matching Attack effect counts once, so an action with two matching attacks
				// adds 2.
				if (attack != null && shields.GetShield(new PlayerAttack { type = attack.Type, effect = attack }) != null)
					count++;
			}
		}
		return count;
	}
	#endregion
}
