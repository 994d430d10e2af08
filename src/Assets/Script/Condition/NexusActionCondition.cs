/*
 * Decides whether a nexus action is offered, and runs auto actions itself. Load reads a numeric
 * type and string parameters from XML, and for the X-times type registers a counter under the key
 * from GetId. CheckCondition maps the type onto Condition's static checks, and isComplete adds
 * per-type rules that read the same counter. Because isComplete may call the owner's Activate,
 * evaluating it has side effects.
 */
using System;
using System.Collections.Generic;
using System.Xml;
/// <summary>
/// A class that hold all preset condition for any Nexus Action
/// </summary>
public class NexusActionCondition : LocalCondition<NexusAction>, ICondition
{
    /// <summary>
    /// NexusActionConditionType type enum
    /// </summary>
    NexusActionConditionType mType;

    /// <summary>
    /// action parameter
    /// </summary>
    List<string> mParams;

    public NexusActionCondition(NexusAction owner)
        :
        base(owner)
    {
    }

    /// <summary>
    /// Load this specific condition.
    /// </summary>
    /// <param name="element">Condition xml element.</param>
    public void Load(XmlElement element)
    {
        try
        {
            mType = (NexusActionConditionType)XMLHelper.QueryIntAttribute(element, "id");

            XmlNodeList nodeList = element.SelectNodes("param");
            mParams = new List<string>();
            for (int i = 0; i < nodeList.Count; i++)
                mParams.Add(XMLHelper.QueryAttribute(nodeList[i] as XmlElement, "value"));

            //Set a counter for X times type...

            if (mType == NexusActionConditionType.ACTIVATEXTIMES)
            {
                // GetId reads the owner's Params[0] and its owner's ids, so the NexusAction must
                // already hold them when this loads. The counter starts at 0 and is registered
                // only while the application is playing.
                RegisterXTimes(GetId());
            }
        }
        catch
        {
            // Error box is here to detect error at xml reading (DEBUG ONLY)
            GameManager.Instance.ShowErrorMsg(new ErrorMessage(GetType().ToString(), "Error during XML Loading"));
        }
    }

    public bool CheckCondition()
    {
        switch (mType)
        {
            //@ADDACTIONWITHOUTCONDITION
            case NexusActionConditionType.ALWAYS:
                return true;
            //@ADDACTIONWITHQUESTACTIVE
            case NexusActionConditionType.QUESTISACTIVE:
                return isQuest(mParams[0], QuestStatusType.ACTIVATED);
            //@ADDACTIONWITHQUESTARCHIVED
            case NexusActionConditionType.QUESTISARCHIVED:
                return isQuest(mParams[0], QuestStatusType.ARCHIVED);
            //@ADDACTIONWITHQUESTNOTARCHIVED
            case NexusActionConditionType.QUESTISNOTARCHIVED:
                return !isQuest(mParams[0], QuestStatusType.ARCHIVED);
            //@ADDACTIONWITHQUESTFINISHED
            case NexusActionConditionType.QUESTISFINISHED:
                return isQuest(mParams[0], QuestStatusType.FINISHED);
            //@ADDACTIONWITHQUESTNOTINPLAYERLOG
            case NexusActionConditionType.QUESTNOTSTARTED:
                return isQuestNotInLog(mParams[0]);
            //@ADDACTIONWITHCONVERSATIONISARCHIVED
            case NexusActionConditionType.CONVERSATIONISARCHIVED:
                return isConversation(mParams[0]);
            //@ADDACTIONWITHCONVERSATIONISNOTARCHIVED
            case NexusActionConditionType.CONVERSATIONISNOTARCHIVED:
                return !isConversation(mParams[0]);
            //@ADDACTIONWITHXTIMES
            case NexusActionConditionType.ACTIVATEXTIMES:
                // The counter must stay below the limit: with a parameter of 3, counts 0 to 2 pass
                // and 3 fails.
                return isXTimes(int.Parse(mParams[0]), GetId());
            //@ADDACTIONWITHWINBATTLE1
            case NexusActionConditionType.HASWINBATTLE:
                return hasWin(mParams[0]);
            //@ADDACTIONWITHWINBATTLE1NOT
            case NexusActionConditionType.HASNOTWINBATTLE:
                return !hasWin(mParams[0]);
            default:
                return false;
        }
    }

    /// <summary>
    /// Auto types return false even when the check passes, so they never count as complete.
    /// Instead, while their counter is still 0, this call activates the owner.
    /// Action.HasConditionComplete calls isComplete, so a lookup there can start an auto action.
    /// </summary>
    public override bool isComplete()
    {
        if (CheckCondition())
        {
            //@PROPERTIES_END_POINT_AUTOCONVERSATION_AUTONEXUS_SWITCH
            if (mOwner.Type == NexusAction.NexusAction_Type.AUTOCONVERSATION || mOwner.Type == NexusAction.NexusAction_Type.AUTONEXUSSWITCH)
            {
                if (isXTimes(1, GetId()))
                {
                    mOwner.Activate();
                }
                return false;
            }
            else
            {
                // ONECONVERSATION is complete only while its counter is 0; any other type is
                // complete whenever the check passes.
                return (mOwner.Type != NexusAction.NexusAction_Type.ONECONVERSATION) || (isXTimes(1, GetId()));
            }
        }
        else
            return false;
    }

    public string GetId()
    {
        // Registration and lookup share one key, built from the owning location's OwnerId and Id
        // plus the action's first parameter. Two actions with the same first parameter on one
        // location therefore share a counter.
        return Counter.GetString(mOwner.Owner.OwnerId, mOwner.Owner.Id.ToString(), mOwner.Params[0]);
    }
}
