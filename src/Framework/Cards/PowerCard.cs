/*
 * Represents a card whose effects are split into passive and active PowerCardAction lists, read
 * from XML on top of the fields PowerCardBase loads. Equipping and unequipping switch the passive
 * effects on and off, while the active actions are deactivated or reset here. A static constructor
 * fills the shared list of runic type names before IsRunicType reads it. Cloning rebuilds every
 * action so that each one points back at the new card.
 */
using System.Collections.Generic;

using System.Xml;

using UnityEngine;

public class PowerCard : PowerCardBase
{
    public List<PowerCardAction> ActiveActions
    {
        get
        {
            return mActiveActions;
        }
    }

    public List<PowerCardAction> PassiveActions
    {
        get
        {
            return mPassiveActions;
        }
    }

    /// <summary>
    /// Maps the alias "RP" to "FEAR" before the lookup, then returns true when any loaded runic
    /// name matches exactly and case-sensitively; an unknown or empty type returns false.
    /// </summary>
    public static bool IsRunicType(string type)
    {
        if (type == "RP")
        {
            type = "FEAR";
        }
        return RunicTypes.Exists(
            delegate(string runicType)
            {
                return string.Compare(runicType, type) == 0;
            }
        );
    }

    private List<PowerCardAction> mPassiveActions;
    private bool mLocked;
    private static List<string> RunicTypes;
    private PowerCardObject mSceneReference;
    private List<PowerCardAction> mActiveActions;

    public PowerCard() { }

    /// <summary>
    /// Only sets the id. Both action lists stay null until Load runs, which is why the equip,
    /// deactivate and end-game methods check for null.
    /// </summary>
    public PowerCard(string id)
        :
        base()
    {
        mId = id;
    }

    /// <summary>
    /// Copies each action and repoints its Card at this new card, so the copied actions resolve
    /// Owner and SceneReference through the copy.
    /// </summary>
    public PowerCard(PowerCard toCopy)
        :
        base(toCopy)
    {
        mPassiveActions = new List<PowerCardAction>();
        toCopy.PassiveActions.ForEach(
            delegate(PowerCardAction action)
            {
                mPassiveActions.Add(new PowerCardAction(action));
                mPassiveActions[mPassiveActions.Count - 1].Card = this;
            }
        );
        mActiveActions = new List<PowerCardAction>();
        toCopy.ActiveActions.ForEach(
            delegate(PowerCardAction action)
            {
                mActiveActions.Add(new PowerCardAction(action));
                mActiveActions[mActiveActions.Count - 1].Card = this;
            }
        );
    }

    static PowerCard()
    {
        RunicTypes = new List<string>();

        XmlNodeList types = XMLHelper.GetEditorElement(@"PowerCards/RunicTypes").SelectNodes("type");
        for (int i = 0; i < types.Count; ++i)
        {
            RunicTypes.Add(XMLHelper.QueryAttribute(types[i] as XmlElement, "name"));
        }
    }

    public PowerCardObject SceneReference
    {
        get
        {
            return mSceneReference;
        }
        set
        {
            if (mSceneReference == value)
                return;
            mSceneReference = value;
        }
    }

    public bool IsLocked
    {
        get
        {
            return mLocked;
        }
    }

    /// <summary>
    /// Rebuilds both lists from the actions elements under passives and actives. Summary is then
    /// set to the action descriptions joined by newlines, passives first, so descriptions "A" then
    /// "B" give "A" and "B" on two lines. A missing passives or actives node leaves that list empty
    /// rather than null.
    /// </summary>
    public override void Load(XmlElement pwcNode)
    {
        base.Load(pwcNode);
        mSummary = string.Empty;

        mPassiveActions = new List<PowerCardAction>();
        mActiveActions = new List<PowerCardAction>();
        if (pwcNode.SelectSingleNode(@"passives") is XmlElement)
        {
            XmlElement passiveNode = pwcNode.SelectSingleNode(@"passives") as XmlElement;

            foreach (XmlNode node in passiveNode.SelectNodes("actions"))
            {
                PowerCardAction action = new PowerCardAction();
                action.Load(node);
                mPassiveActions.Add(action);

                mSummary += string.Concat((mSummary != string.Empty) ? "\n" : "", action.Description);
            }
        }

        if (pwcNode.SelectSingleNode(@"actives") is XmlElement)
        {
            XmlElement activeNode = pwcNode.SelectSingleNode(@"actives") as XmlElement;

            foreach (XmlNode node in activeNode.SelectNodes("actions"))
            {
                PowerCardAction action = new PowerCardAction();
                action.Load(node);
                mActiveActions.Add(action);

                mSummary += string.Concat((mSummary != string.Empty) ? "\n" : "", action.Description);
            }
        }
    }

    public override void Export(SmartXLS.WorkBook sheet)
    {
        base.Export(sheet);
        foreach (PowerCardAction act in mPassiveActions)
        {
            act.Export(sheet);
        }
        foreach (PowerCardAction act in mActiveActions)
        {
            act.Export(sheet);
        }
    }

    /// <summary>
    /// Switches on the effects of every passive action; OnUnequip switches them off again.
    /// </summary>
    public void OnEquip()
    {
        if (mPassiveActions != null)
        {
            mPassiveActions.ForEach(delegate(PowerCardAction action) { action.ActivateActions(); });
        }
    }

    public void OnUnequip()
    {
        if (mPassiveActions != null)
        {
            mPassiveActions.ForEach(delegate(PowerCardAction action) { action.DeActivateActions(); });
        }
    }

    public void DeActivate()
    {
        if (mActiveActions != null)
        {
            mActiveActions.ForEach(delegate(PowerCardAction action) { action.DeActivateActions(); });
        }
    }

    /// <summary>
    /// Sets the locked flag and shows floating text at the owner's character, so Owner must be set
    /// before calling. UnLock only clears the flag.
    /// </summary>
    public void Lock()
    {
        mLocked = true;
        ScrollingText.Create(mOwner.mChararacter.transform.position, Color.white, StringTable.Instance.GetString("a8fdb162fd12b6e8df760b6e3e236e88"));
    }

    /// <summary>
    /// Resets every active action, which deactivates its effects, resets its cooldown, clears its
    /// activation flag and resets each effect.
    /// </summary>
    public void OnEndGame()
    {
        if (mActiveActions != null)
        {
            foreach (PowerCardAction action in mActiveActions)
            {
                action.Reset();
            }
        }
    }

    public void UnLock()
    {
        mLocked = false;
    }
    public override PowerCardBase Clone()
    {
        return new PowerCard(this);
    }
}
