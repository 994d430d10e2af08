/*
 * Decides whether a path event on the map is available, using a condition type and parameter
 * strings loaded from XML. Load reads the numeric "id" attribute as the type and the "value" of
 * each "param" child, and registers an activation counter for ACTIVATEXTIMES. isComplete then
 * tests the condition against quest, conversation and battle state through base-class helpers.
 * Counters are keyed by GetId, which combines the owner of the owning event with the path action's
 * first parameter.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class PathCondition : LocalCondition<PathEvent>
{

    //----------- VARIABLES ----------------
    private PathConditionType mType;
    private List<string> mParams;

    //----------- CONSTRUCTOR/DESTRUCTOR ---
    public PathCondition(PathEvent owner) : base( owner ) { }

    //----------- EXTERNAL METHODS ---------
    //PROPERTIES
    //METHODS
    public void Load(XmlElement element)
    {

        try
        {
            mType = (PathConditionType)XMLHelper.QueryIntAttribute(element, "id");
            XmlNodeList paramElementList = element.SelectNodes("param");
            mParams = new List<string>();
            for (int i = 0; i < paramElementList.Count; ++i)
            { mParams.Add(XMLHelper.QueryAttribute(paramElementList[i] as XmlElement, "value")); }

            // Registration goes through GetId, so the path action's parameters must already be
            // readable here; if reading them throws, the catch below reports a loading error.
            if (mType == PathConditionType.ACTIVATEXTIMES) //Hardcode, ACTIVATEXTIMES condition should only be use once per Object
            { RegisterXTimes(GetId()); }
        }
        catch
        { GameManager.Instance.ShowErrorMsg(new ErrorMessage(GetType().ToString(), "Error during XML Loading")); }
    }

    /// <summary>
    /// RANDOMLY draws a fresh value on every call instead of storing one, so two checks in a row
    /// can disagree; Range(0, 2) yields 0 or 1, and only 1 counts as met.
    /// </summary>
    public override bool isComplete()
    {
        switch (mType)
        {
            case PathConditionType.ALWAYS:
                return true;
            case PathConditionType.RANDOMLY:
                return UnityEngine.Random.Range(0, 2) == 1;
            case PathConditionType.QUESTISACTIVE:
                return isQuest(mParams[0], QuestStatusType.ACTIVATED);
            case PathConditionType.QUESTISARCHIVED:
                return isQuest(mParams[0], QuestStatusType.ARCHIVED);
            case PathConditionType.QUESTISNOTARCHIVED:
                return !isQuest(mParams[0], QuestStatusType.ARCHIVED);
            case PathConditionType.QUESTISFINISHED:
                return isQuest(mParams[0], QuestStatusType.FINISHED);
            case PathConditionType.QUESTNOTSTARTED:
                return isQuestNotInLog(mParams[0]);
            case PathConditionType.ACTIVATEXTIMES:
                return isXTimes(int.Parse(mParams[0]), GetId());
            case PathConditionType.CONVERSATIONISARCHIVED:
                return isConversation(mParams[0]);
            case PathConditionType.CONVERSATIONISNOTARCHIVED:
                return !isConversation(mParams[0]);
            case PathConditionType.HASWINBATTLE:
                return hasWin(mParams[0]);
            case PathConditionType.HASNOTWINBATTLE:
                return !hasWin(mParams[0]);
            default:
                return false;
        }
    }

    /// <summary>
    /// The key passed to Counter.GetString is built from two parts: the id of the event's owner and
    /// the path action's first parameter.
    /// </summary>
    public string GetId()
    { return Counter.GetString(mOwner.mOwner.Id, mOwner.mPathAction.Params[0]); }
}
