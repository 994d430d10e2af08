/*
 * Evaluates one XML-defined gate on a conversation root. Load reads a numeric type, a goto target
 * and string parameters. isComplete then answers from the player's conversation log, quest log,
 * inventory and battle log through the shared static checks of Condition.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class ConversationRootCondition : LocalCondition<ConversationData> , ICondition
{
    ConversationRConditionType mType;
    List<string> mParams;

    /// <summary>
    /// Read from the goto attribute and exposed through GoTo; the tests in this class never use it.
    /// </summary>
    string mGotoId;

    public ConversationRootCondition(ConversationData owner)
        :
        base(owner)
    {
    }

    public string GoTo
    {
        get { return mGotoId; }
    }

    public void Load(XmlElement element)
    {
        try
        {
            mType = (ConversationRConditionType)XMLHelper.QueryIntAttribute(element, "id");
            mGotoId = XMLHelper.QueryAttribute(element, "goto");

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
            case ConversationRConditionType.CONVERSATIONISARCHIVED:
                // The archive cases test this conversation's own Id against the player's
                // conversation log, not a parameter.
                return isConversation(mOwner.Id);

            case ConversationRConditionType.CONVERSATIONISNOTARCHIVED:
                return !isConversation(mOwner.Id);

            case ConversationRConditionType.QUESTISACTIVE:
                return isQuest(mParams[0], QuestStatusType.ACTIVATED);

            case ConversationRConditionType.QUESTISFINISHED:
                return isQuest(mParams[0], QuestStatusType.FINISHED);

            case ConversationRConditionType.QUESTNOTSTARTED:
                return isQuestNotInLog(mParams[0]);

            case ConversationRConditionType.QUESTISARCHIVED:
                return isQuest(mParams[0], QuestStatusType.ARCHIVED);

            case ConversationRConditionType.QUESTISNOTARCHIVED:
                // Negated form: true as soon as any '|'-separated quest is missing from the log or
                // has another status.
                return !isQuest(mParams[0], QuestStatusType.ARCHIVED);

            case ConversationRConditionType.PLAYERHAVEPC:
                // Each card type in the '|' list must be held at least once. With "A|B" and no B
                // cards, this returns false.
                string[] PCs = mParams[0].Split('|');

                foreach (string pc in PCs)
                {
                    if (LevelManager.Instance.Player.mInventory.GetNumOfPCType(pc) <= 0)
                        return false;
                }

                return true;
            case ConversationRConditionType.HASWINBATTLE:
                return hasWin(mParams[0]);
            case ConversationRConditionType.HASNOTWINBATTLE:
                return !hasWin(mParams[0]);
            // Types with no case never pass.
            default:
                return false;
        }
    }
}
