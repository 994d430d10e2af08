/*
 * Base of every card effect. LoadEffect reads an action node, picks the subclass from its editor
 * template's type and lets that subclass read its params. Each effect gets its owner through the
 * PowerCardAction it belongs to, tracks whether its effect is applied, and carries a Cooldown
 * registered to it. Subclasses define activation, effect and removal.
 */
using UnityEngine;

using System;
using System.ComponentModel;
using System.Xml;

// One effect of a PowerCardAction; its subclasses are the effect types.
public abstract class BaseAction
{
	public enum ENUM_ACTION
	{
		ATTACK,
		HEAL,
		SHIELD,
		DISPEL,
		BURDEN,
		LOCK,
		MULTIPLIERBONUS,
		ACTIONBONUS,
		ATTRIBUTEBONUS,
		POKERBLITZ,
	}

	protected string mDescription = string.Empty;
	protected Range mRangeValue = new Range();
	protected Cooldown mDuration = new Cooldown();
	protected bool mActivated;
	protected ENUM_ACTION mBaseType;
	private PowerCardAction mAction;

	#region Constructors
	public BaseAction() { }

	public BaseAction(BaseAction action)
	{
		mDescription = action.mDescription;
		mRangeValue = action.mRangeValue;
		mBaseType = action.mBaseType;
		// A fresh Cooldown copied from the source and registered to the copy, not the original.
		mDuration = new Cooldown(action.mDuration);
		mDuration.Register(this);
	}
	#endregion

	#region Properties
	public PowerCardAction Action { get { return mAction; } set { mAction = value; } }
	/// <summary>
	/// Null until both the PowerCardAction and its card are set.
	/// </summary>
	public Controller Owner { get { return (mAction != null && mAction.Card != null) ? mAction.Owner : null; } }
	public Cooldown Duration { get { return mDuration; } }
	public string Description { get { return mDescription; } }
	public ENUM_ACTION BaseType { get { return mBaseType; } }
	public int RangeValue { get { return mRangeValue.Value; } }
	public bool IsActivated { get { return mActivated; } }
	#endregion

	#region Loading
	// <action id="n"> names its template /Editor/PowerCards/actions/action[@id=n] (attributes type, description);
	// its <param name=".." value=".."/> override the template's.
	public static BaseAction LoadEffect(XmlElement node)
	{
		XmlElement template = XMLHelper.GetEditorActionElement("PowerCards", XMLHelper.QueryIntAttribute(node, "id"));
		// Case-insensitive, so "attack" in the template gives ATTACK; an unknown name makes
		// Enum.Parse throw.
		ENUM_ACTION type = (ENUM_ACTION)Enum.Parse(typeof(ENUM_ACTION), XMLHelper.QueryAttribute(template, "type"), true);
		BaseAction action;
		switch (type)
		{
			case ENUM_ACTION.ATTACK: action = new Attack(); break;
			case ENUM_ACTION.HEAL: action = new Heal(); break;
			case ENUM_ACTION.SHIELD: action = new Shield(); break;
			case ENUM_ACTION.DISPEL: action = new Dispel(); break;
			case ENUM_ACTION.BURDEN: action = new Burden(); break;
			case ENUM_ACTION.LOCK: action = new Lock(); break;
			case ENUM_ACTION.MULTIPLIERBONUS: action = new MultiplierBonus(); break;
			case ENUM_ACTION.ACTIONBONUS: action = new ActionBonus(); break;
			case ENUM_ACTION.ATTRIBUTEBONUS: action = new AttributeBonus(); break;
			// POKERBLITZ is the only member left for the default.
			default: action = new PokerblitzAction(); break;
		}
		// Set before Load, because each subclass's Load uses mDescription as the string id it
		// formats.
		action.mBaseType = type;
		action.mDescription = XMLHelper.QueryAttribute(template, "description");
		action.Load(template, node);
		return action;
	}

	public abstract void Load(XmlElement template, XmlElement node);

	protected void LoadCooldown(XmlElement node)
	{
		mDuration = new Cooldown();
		int duration = 0;
		XMLHelper.QueryAttribute(node, "duration", out duration);
		mDuration.Duration = duration;
		// Registers the new Cooldown with this action, as the copy constructor does.
		mDuration.Register(this);
	}

	protected static string GetParamString(XmlElement node, XmlElement template, string name)
	{
		string xpath = string.Format("param[@name='{0}']", name);
		// The node's own param wins and the template's is the fallback; if neither has it, the
		// result is an empty string.
		XmlElement param = (node != null ? node.SelectSingleNode(xpath) : null) as XmlElement;
		if (param == null && template != null)
			param = template.SelectSingleNode(xpath) as XmlElement;
		return (param != null) ? XMLHelper.QueryAttribute(param, "value") : string.Empty;
	}

	protected static T GetParam<T>(XmlElement node, XmlElement template, string name)
	{
		string value = GetParamString(node, template, name);
		// A missing non-string param gives default(T); a string param is converted even when
		// empty.
		if (value == string.Empty && typeof(T) != typeof(string))
			return default(T);
		// Conversion uses the type's TypeDescriptor converter with the invariant culture, so
		// numbers parse the same in any locale.
		return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(value);
	}

	// The template's param names its enum (/Editor/PowerCards/enums/enum[@id]); the value's locale id is translated.
	protected static string GetEnumLocale(XmlElement node, XmlElement template, string name)
	{
		// The enum id comes only from the template's param, while the chosen value comes from the
		// node or the template.
		XmlElement param = template.SelectSingleNode(string.Format("param[@name='{0}']", name)) as XmlElement;
		XmlElement enumElement = XMLHelper.GetEditorEnumElement("PowerCards", XMLHelper.QueryIntAttribute(param, "enum"));
		XmlElement value = enumElement.SelectSingleNode(string.Format("value[@value='{0}']", GetParamString(node, template, name))) as XmlElement;
		return StringTable.Instance.GetString(XMLHelper.QueryAttribute(value, "locale"));
	}
	#endregion

	#region Methods
	public abstract BaseAction Clone();

	public abstract void OnActivate();

	public abstract void ActivateEffects();

	public abstract void OnDeactivate();

	// Each turn an over-time effect is applied again
	public virtual void OnNewTurn(object sender, EventArgs e)
	{
		// Only while the cooldown is still working.
		if (mDuration.IsWorking)
			Owner.Attack(this);
	}

	public virtual bool IsFull()
	{
		// Subclasses such as ActionBonus override this.
		return false;
	}

	public virtual void Reset()
	{
		mActivated = false;
		mDuration.Reset();
	}

	public void Deactivate(object sender, EventArgs e)
	{
		// Matches the EventHandler signature so it can be subscribed to an event; mActivated is
		// cleared even if OnDeactivate did not clear it.
		OnDeactivate();
		mActivated = false;
	}
	#endregion
}
