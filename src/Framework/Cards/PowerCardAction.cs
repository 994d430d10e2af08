/*
 * Holds one named ability of a power card: its cost, its cooldown and a list of BaseAction
 * effects, read from an actions XML node. OnActivate checks any Dispel and Lock effects, charges
 * the cost to the card's owner, hooks the cooldown to the owner's NewTurn event and switches the
 * effects on. OnDeactivate, OnCooldownEnd and Reset each undo parts of that. Owner is read through
 * Card, so Card must be set before any of these run. GetActionType classifies the action for AI
 * use from its effects.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.CompilerServices;

public class PowerCardAction
{
    public event EventHandler Activated;
    public event EventHandler Deactivated;

    public string Name
    {
        get { return mName; }
    }

    public bool IsActivated
    {
        get { return mActivated; }
        set { mActivated = value; }
    }

    public PowerCard Card
    {
        get { return mCard; }
        set { mCard = value; }
    }

	public int Rank
	{
		get { return mRank; }
		set { mRank = value; }
	}

	public int AIRank
	{
		get { return mAIRank; }
		set { mAIRank = value; }
	}

	public float AICost
	{
		get { return mAICost; }
		set { mAICost = value; }
	}

    public List<BaseAction> Effects
    {
        get { return mEffects; }
        set
        {
            if (mEffects == value)
                return;
            mEffects = value;
        }
    }

    public Controller Owner
    {
        get { return Card.Owner; }
        set { Card.Owner = value; }
    }
	
	public Cost Cost
	{
		get { return mCost; }
	}

	public Cooldown Cooldown
	{
		get { return mCooldown; }
	}
	
	public string Description
	{
		get { return mDescription; }
	}

    /// <summary>
    /// Drops the references to the strings, cost, cooldown and card, and removes every event
    /// subscriber; the effect list is left in place.
    /// </summary>
    public void DestroyScript()
    {
        mName = null;
        mDescription = null;
        mCooldown = null;
        mCost = null;
        mCard = null;
        mNameId = null;
        Activated = null;
        Deactivated = null;
    }

    /// <summary>
    /// Checks every effect and returns true if any of them reports IsFull; an empty list gives
    /// false.
    /// </summary>
    public bool IsFull()
    {
        bool result = false;
        foreach (BaseAction act in mEffects)
        {
            if (act.IsFull())
                result = true;
        }
        return result;
    }
	
	/// <summary>
	/// Cost takes HP, rage and AP in that order. Each action child becomes an effect whose Action
	/// points back here. Its description is appended after a newline separator, with none before
	/// the first because mDescription starts empty.
	/// </summary>
	public void Load(XmlNode actionNode)
	{
		XMLHelper.QueryAttribute(actionNode, "name", out mNameId);
		mName = StringTable.Instance.GetString(mNameId);
		int cooldown = 0;
		XMLHelper.QueryAttribute(actionNode, "cooldown", out cooldown);
		mCooldown = new Cooldown();
		mCooldown.Duration = cooldown;
		int rage = 0;
		XMLHelper.QueryAttribute(actionNode, "costRage", out rage);
		int ap = 0;
		XMLHelper.QueryAttribute(actionNode, "costAP", out ap);
		int hp = 0;
		XMLHelper.QueryAttribute(actionNode, "costHP", out hp);
		mCost = new Cost(hp, rage, ap);

        mEffects = new List<BaseAction>();

        if (actionNode != null)
        {
            foreach (XmlElement action in actionNode.SelectNodes("action"))
            {
                mEffects.Add(BaseAction.LoadEffect(action));
                mEffects[mEffects.Count - 1].Action = this;
                mDescription += string.Concat((mDescription != string.Empty) ? "\n" : "", mEffects[mEffects.Count - 1].Description);
            }
        }
	}
	
	public virtual void Export(SmartXLS.WorkBook sheet)
	{
        ExcelHelper.AddRow(sheet, new string[] { mNameId, "Action Name", StringTable.Instance.GetString(mNameId)});
	}

	/// <summary>
	/// Does nothing without an owner. If any Dispel or Lock effect fails CanActivate, a failure
	/// sound plays (unless sounds are cut), and the method returns before anything is charged or
	/// changed.
	/// </summary>
	public void OnActivate()
	{
        if (Owner != null)
        {
            bool isRP = false;

            foreach (BaseAction ba in mEffects)
            {
                if (ba.GetType() == typeof(Dispel))
                {
                    if (!(ba as Dispel).CanActivate())
                    {
                        if (!SoundManager.Instance.CUTSOUNDS)
                        AudioSource.PlayClipAtPoint(Resources.Load("Pokerblitz_Fumble_Activation", typeof(AudioClip)) as AudioClip, Vector3.zero);
                        return;
                    }
                    else
                    {
                        isRP = true;
                    }
                }
                else if (ba.GetType() == typeof(Lock))
                {
                    if (!(ba as Lock).CanActivate())
                    {
                        if (!SoundManager.Instance.CUTSOUNDS)
                        AudioSource.PlayClipAtPoint(Resources.Load("Pokerblitz_Fumble_Activation", typeof(AudioClip)) as AudioClip, Vector3.zero);
                        return;
                    }
                    else
                    {
                        isRP = true;
                    }
                }
            }

            if (!SoundManager.Instance.CUTSOUNDS)
            BattleValue.Instance.audioSourceAll.PlayOneShot(Resources.Load("Powercard/Power_Card_Activation", typeof(AudioClip)) as AudioClip);
            BattleValue.Instance.ShowActionText(mName);
            // isRP becomes true once a Dispel or Lock effect passes its check, and then the cost
            // is skipped. Otherwise the result of subtracting the Cost from the Controller
            // replaces the card's owner.
            if (!isRP)
            {
                Owner -= mCost;
            }
            // Subscribes before Activate so that the cooldown receives the owner's turn events.
            // OnDeactivate and OnCooldownEnd remove this handler.
            Owner.NewTurn += mCooldown.OnNewTurn;
            if (mCard.Usable)
                mCard.SceneReference.RemoveUse();

            mActivated = true;
            ActivateActions();
            mCooldown.Activate();
        }
	}

    public void ActivateActions()
    {
        mEffects.ForEach(delegate(BaseAction action) { action.OnActivate(); });
    }

    public void DeActivateActions()
    {
        mEffects.ForEach(delegate(BaseAction action) { action.OnDeactivate(); });
    }
	
	/// <summary>
	/// Unhooks the cooldown and switches the effects off, but leaves IsActivated unchanged; Reset
	/// clears it.
	/// </summary>
	public void OnDeactivate()
	{
        if (Owner != null)
        {
            
                Owner.NewTurn -= mCooldown.OnNewTurn;
                DeActivateActions();
        }
	}
	
	/// <summary>
	/// Clears the activation flag and unhooks the cooldown from the owner's turns; does nothing
	/// when the owner is null.
	/// </summary>
	public void OnCooldownEnd(object sender, EventArgs e)
	{
        if (Owner != null)
        {
            mActivated = false;
            Owner.NewTurn -= mCooldown.OnNewTurn;
        }
	}
	
	public void Lock()
	{
	}

    /// <summary>
    /// Returns the AI_PowerCard_State of the first effect whose exact runtime type is recognised,
    /// skipping the others. A Heal counts as Heal only for Type "HP" with a non-positive duration,
    /// and as Buff otherwise. An Attack whose duration has a cooldown is Debuff, while a plain
    /// Attack is Attack. No recognised effect gives -1.
    /// </summary>
    public int GetActionType()
    {
        foreach (BaseAction ba in Effects)
        {
            if (ba.GetType() == typeof(Heal))
            {
                if ((ba as Heal).Type == "HP" && (ba as Heal).Duration.Duration <= 0)
                {
                    return (int)AI_PowerCard_State.Heal;
                }
                return (int)AI_PowerCard_State.Buff;
            }
            else if (ba.GetType() == typeof(Dispel))
            {
                return (int)AI_PowerCard_State.Dispel;
            }
            else if (ba.GetType() == typeof(Shield))
            {
                return (int)AI_PowerCard_State.Shield;
            }
            else if (ba.GetType() == typeof(ActionBonus) || ba.GetType() == typeof(AttributeBonus) || ba.GetType() == typeof(MultiplierBonus))
            {
                return (int)AI_PowerCard_State.Buff;
            }
            else if ((ba.GetType() == typeof(Burden) || (ba.GetType() == typeof(Attack) && ba.Duration.HasCooldown()) || ba.GetType() == typeof(Lock)))
            {
                return (int)AI_PowerCard_State.Debuff;
            }
            else if ((ba.GetType() == typeof(Burden) || (ba.GetType() == typeof(Attack) && ba.Duration.HasCooldown()) ))
            {
                return (int)AI_PowerCard_State.Counter;
            }

            else if (ba.GetType() == typeof(Attack))
            {
                return (int)AI_PowerCard_State.Attack;
            }
        }
        return -1;
    }

	/// <summary>
	/// Unhooks and deactivates first, then resets the cooldown, the activation flag and every
	/// effect.
	/// </summary>
	public void Reset()
	{
        OnDeactivate();
        mCooldown.Reset();
        mActivated = false;
        mEffects.ForEach(delegate(BaseAction effect) { effect.Reset(); });
	}

	/// <summary>
	/// Orders actions by rage cost alone, so equal rage makes both &gt; and &lt; false.
	/// </summary>
	public static bool operator >(PowerCardAction v1, PowerCardAction v2)
	{
		return v1.Cost.Rage > v2.Cost.Rage;
	}

	public static bool operator <(PowerCardAction v1, PowerCardAction v2)
	{
		return v1.Cost.Rage < v2.Cost.Rage;
	}

    public PowerCardAction() : base() { }

    /// <summary>
    /// Clones each effect and repoints it here, and copies the cooldown through its own
    /// constructor. Card is not set here, so callers such as PowerCard's copy constructor must
    /// assign it. Only this constructor calls mCooldown.Register.
    /// </summary>
    public PowerCardAction(PowerCardAction toCopy):base()
    {
        mDescription = "";

        mName = toCopy.mName;
        mDescription = toCopy.mDescription;
        mCooldown = new Cooldown(toCopy.Cooldown);
        mCost = toCopy.mCost;
        mEffects = new List<BaseAction>();
        toCopy.mEffects.ForEach(delegate(BaseAction act)
        {
            mEffects.Add(act.Clone());
            mEffects[mEffects.Count - 1].Action = this;
        }
        );

        mCooldown.Register(this);
    }

    private bool mActivated;
    private string mName;
    private string mDescription = "";
    private Cooldown mCooldown;
    private Cost mCost;
    private PowerCard mCard;
    private List<BaseAction> mEffects;
    private string mNameId;
	private int mRank;
	private int mAIRank;
	private float mAICost;
}
