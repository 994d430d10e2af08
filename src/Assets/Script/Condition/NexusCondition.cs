using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
/// <summary>
/// A class that hold all preset condition of any nexus
/// </summary>
public class NexusCondition : LocalCondition<NexusLocationData>, ICondition
{
    /// <summary>
    /// Nexus condition Type enum
    /// </summary>
    public NexusConditionType mType;
    /// <summary>
    /// condition parameter
    /// </summary>
    List<string> mParams;

    public NexusCondition(NexusLocationData owner)
        :
        base(owner)
    {
    }
    /// <summary>
    /// A get property of this condition
    /// </summary>
    public List<string> Params
    {
        get { return mParams; }
    }
    /// <summary>
    /// Load this specific condition.
    /// </summary>
    /// <param name="element">Condition xml element.</param>
    public void Load(XmlElement element)
    {
        try
        {
            mType = (NexusConditionType)XMLHelper.QueryIntAttribute(element, "id");

            XmlNodeList nodeList = element.SelectNodes("param");
            mParams = new List<string>();
            for (int i = 0; i < nodeList.Count; i++)
                mParams.Add(XMLHelper.QueryAttribute(nodeList[i] as XmlElement, "value"));

            //Set a counter for X times type...

            if (mType == NexusConditionType.ACTIVATEXTIMES)
            {
                // Registers the counter at load time so that later isXTimes reads find this id.
                RegisterXTimes(GetId());
            }
        }
        catch
        {
            // Error box is here to detect error at xml reading (DEBUG ONLY)
            GameManager.Instance.ShowErrorMsg(new ErrorMessage(GetType().ToString(), "Error during XML Loading"));
        }
    }

    public override bool isComplete()
    {
        switch (mType)
        {
            // ALWAYS is the only type that completes without reading parameters.
            case NexusConditionType.ALWAYS:
                return true;

            case NexusConditionType.QUESTISACTIVE:
                return isQuest(mParams[0], QuestStatusType.ACTIVATED);

            case NexusConditionType.QUESTISARCHIVED:
                return isQuest(mParams[0], QuestStatusType.ARCHIVED);

            case NexusConditionType.QUESTISNOTARCHIVED:
                return !isQuest(mParams[0], QuestStatusType.ARCHIVED);

            case NexusConditionType.QUESTISFINISHED:
                return isQuest(mParams[0], QuestStatusType.FINISHED);

            case NexusConditionType.QUESTNOTSTARTED:
                return isQuestNotInLog(mParams[0]);

            case NexusConditionType.CONVERSATIONISARCHIVED:
                // Here the conversation ids come from the first parameter, not from the owner.
                return isConversation(mParams[0]);

            case NexusConditionType.CONVERSATIONISNOTARCHIVED:
                return !isConversation(mParams[0]);
            case NexusConditionType.ACTIVATEXTIMES:
                // The first parameter is the maximum count: "2" completes while the counter is 0
                // or 1.
                return isXTimes(int.Parse(mParams[0]), GetId());
            case NexusConditionType.HASWINBATTLE:
                return hasWin(mParams[0]);
            case NexusConditionType.HASNOTWINBATTLE:
                return !hasWin(mParams[0]);
            default:
                return false;
        }
    }
    public string GetId()
    {
        // The id uses only the location's OwnerId and Id, so all ACTIVATEXTIMES conditions on the
        // same location share one counter.
        return Counter.GetString(mOwner.OwnerId, mOwner.Id.ToString());
    }
}
