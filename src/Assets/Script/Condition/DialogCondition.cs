/*
 * Gates a dialog choice on game state. Load reads a numeric condition type and ordered string
 * parameters from XML. isComplete maps that type onto Condition's static quest, conversation and
 * battle checks, or onto an inventory count. There are no event hooks, so the result is recomputed
 * on each call.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
/// <summary>
/// DialogCondition , Hold onto CondtionType and check meet condition
/// for activte action of DialogChoiceData
/// </summary>
public class DialogCondition : LocalCondition<ChoiceData>, ICondition
{
    /// <summary>
    /// condition type
    /// </summary>
    DialogConditionType mType;
    /// <summary>
    /// flag parameter
    /// </summary>
    List<string> mParams;

    /// <summary>
    /// Inital instance
    /// </summary>
    /// <param name="owner"></param>
    public DialogCondition(ChoiceData owner)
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
        // Any exception while reading is reported through the game's error box and not rethrown to
        // the caller.
        try
        {
            mType = (DialogConditionType)XMLHelper.QueryIntAttribute(element, "id");

            XmlNodeList nodeList = element.SelectNodes("param");
            mParams = new List<string>();
            for (int i = 0; i < nodeList.Count; i++)
                mParams.Add(XMLHelper.QueryAttribute(nodeList[i] as XmlElement, "value"));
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
            case DialogConditionType.CONVERSATIONISARCHIVED:
                // Conversation cases look up the conversation that owns this choice, reached
                // through the choice's Owner and its OwnerId.
                return isConversation(mOwner.Owner.OwnerId);

            case DialogConditionType.CONVERSATIONISNOTARCHIVED:
                return !isConversation(mOwner.Owner.OwnerId);

            case DialogConditionType.QUESTISACTIVE:
                return isQuest(mParams[0], QuestStatusType.ACTIVATED);

            case DialogConditionType.QUESTISFINISHED:
                return isQuest(mParams[0], QuestStatusType.FINISHED);

            case DialogConditionType.QUESTNOTSTARTED:
                // True only when none of the '|'-separated quests appears in the player's quest
                // log, whatever their status.
                return isQuestNotInLog(mParams[0]);

            case DialogConditionType.QUESTISARCHIVED:
                return isQuest(mParams[0], QuestStatusType.ARCHIVED);

            case DialogConditionType.QUESTISNOTARCHIVED:
                // A quest that is absent from the log also makes this true, not only one in
                // another status.
                return !isQuest(mParams[0], QuestStatusType.ARCHIVED);

            case DialogConditionType.PLAYERHAVEPC:
                string[] PCs = mParams[0].Split('|');

                foreach (string pc in PCs)
                {
                    if (LevelManager.Instance.Player.mInventory.GetNumOfPCType(pc) <= 0)
                        return false;
                }

                return true;
            // Each '|'-separated battle id needs a log entry marked as won. A missing entry counts
            // as not won, so HASNOTWINBATTLE is then true.
            case DialogConditionType.HASWINBATTLE:
                return hasWin(mParams[0]);
            case DialogConditionType.HASNOTWINBATTLE:
                return !hasWin(mParams[0]);
            default:
                return false;
        }
    }
}
