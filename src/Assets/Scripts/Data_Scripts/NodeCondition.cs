/*
 * Decides whether a map node's event may fire, from a condition type and parameter strings read
 * from XML. Load reads the numeric "id" attribute as the type and the "value" of each "param"
 * child. Depending on the type, Load also registers an activation counter or stores a coin flip.
 * CheckCondition tests the bare condition against quest, conversation, battle and inventory state
 * through base-class helpers. isComplete then narrows that result by the kind of action the owning
 * event performs, and NewRandom rerolls the stored flip. Load must run first, because mParams is
 * created there.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class NodeCondition : LocalCondition<NodeEvent>
{
    //----------- VARIABLES ----------------
    private NodeConditionType mType;
    /// <summary>
    /// Parameter strings in document order; nearly every condition type reads only the first.
    /// </summary>
    private List<string> mParams;

    //----------- CONSTRUCTOR/DESTRUCTOR ---
    public NodeCondition(NodeEvent owner) : base( owner ) { }

    //----------- EXTERNAL METHODS ---------
    //PROPERTIES
    public NodeConditionType Type
    { get { return mType; } }

    //METHODS
    public void Load(XmlElement element)
    {

        // Any exception while reading is reported as an error message instead of propagating,
        // leaving the fields only as far as they had been set.
        try
        {
            // The integer is cast straight to the enum, so a number with no matching member still
            // loads and later falls to the default branch of CheckCondition, giving false.
            mType = (NodeConditionType)XMLHelper.QueryIntAttribute(element, "id");
            XmlNodeList paramElementList = element.SelectNodes("param");
            mParams = new List<string>();
            for (int i = 0; i < paramElementList.Count; ++i)
            { mParams.Add(XMLHelper.QueryAttribute(paramElementList[i] as XmlElement, "value")); }

            // The counter is registered under the owner's id, the same key isXTimes reads in
            // CheckCondition and isComplete. Unity's integer Random.Range excludes its upper
            // bound, so the stored flip is "0" or "1".
            if (mType == NodeConditionType.ACTIVATEXTIMES) //Hardcode, ACTIVATEXTIMES condition should only be use once per Object
            { RegisterXTimes(mOwner.GetId()); }
            else if (mType == NodeConditionType.RANDOMLY)
            { mParams.Add(Random.Range(0, 2).ToString()); }
        }
        catch
        { GameManager.Instance.ShowErrorMsg(new ErrorMessage(GetType().ToString(), "Error during XML Loading")); }
    }

    /// <summary>
    /// Returns the condition alone, ignoring the owner's action; every case except ALWAYS and the
    /// default reads mParams[0], so an empty parameter list throws here.
    /// </summary>
    public bool CheckCondition()
    {
        switch (mType)
        {
            case NodeConditionType.ALWAYS:
                return true;
            case NodeConditionType.RANDOMLY:
                return mParams[0] == "1";
            case NodeConditionType.QUESTISACTIVE:
                return isQuest(mParams[0], QuestStatusType.ACTIVATED);
            case NodeConditionType.QUESTISARCHIVED:
                return isQuest(mParams[0], QuestStatusType.ARCHIVED);
            case NodeConditionType.QUESTISNOTARCHIVED:
                return !isQuest(mParams[0], QuestStatusType.ARCHIVED);
            case NodeConditionType.QUESTISFINISHED:
                return isQuest(mParams[0], QuestStatusType.FINISHED);
            case NodeConditionType.QUESTNOTSTARTED:
                return isQuestNotInLog(mParams[0]);
            case NodeConditionType.ACTIVATEXTIMES:
                return isXTimes(int.Parse(mParams[0]), mOwner.GetId());
            case NodeConditionType.CONVERSATIONISARCHIVED:
                return isConversation(mParams[0]);
            case NodeConditionType.CONVERSATIONISNOTARCHIVED:
                return !isConversation(mParams[0]);
            case NodeConditionType.HASWINBATTLE:
                return hasWin(mParams[0]);
            case NodeConditionType.HASNOTWINBATTLE:
                return !hasWin(mParams[0]);
            case NodeConditionType.PLAYERHAVEPC:
                // The first parameter lists card type ids separated by '|', for example "a|b". The
                // condition holds only if the inventory has at least one card of each listed type,
                // and the first missing type returns false.
                string[] cardsIds = mParams[0].Split('|');
                foreach (string pcId in cardsIds)
                {
                    if (LevelManager.Instance.Player.mInventory.GetNumOfPCType(pcId) <= 0)
                    { return false; }
                }
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// A false CheckCondition always gives false. Otherwise the owner's action type picks a further
    /// rule, and action types not listed below give true.
    /// </summary>
    public override bool isComplete()
    {
        if (CheckCondition())
        {
            // For a guardian-monster action, the result is true only when the node has no guardian
            // and the battle named by the action's first parameter is unwon; having no log counts
            // as unwon. Any other outcome reaches the final false.
            if (mOwner.mNodeAction.Type == NodeAction.NodeAction_Type.GUARDIANMONSTER)
            {
                BattleLog battleLog = LevelManager.Instance.Player.BattleLogs.Get(mOwner.mNodeAction.Params[0]);

                // hardcoded, hidden monster should be activate only by a kill guardian monster
                Node curNode = Manager<NodeData, NodeManager>.Instance.Get(mOwner.mOwner.Id);
                if (curNode.Guardian == null)
                {
                    if (battleLog == null || (battleLog != null && !battleLog.HasWin))
                    { return true; }
                }
            }
            else if (mOwner.mNodeAction.Type == NodeAction.NodeAction_Type.RESPAWNMONSTER)
            { return true; }
            else if (mOwner.mNodeAction.Type == NodeAction.NodeAction_Type.STARTBATTLE)
            {
                // For a battle-start action, quest-type conditions also need the battle named by
                // the action's first parameter to be unwon; every other condition type returns
                // true.
                switch (Type)
                {
                    case NodeConditionType.QUESTISACTIVE:
                    case NodeConditionType.QUESTISARCHIVED:
                    case NodeConditionType.QUESTISNOTARCHIVED:
                    case NodeConditionType.QUESTISFINISHED:
                    case NodeConditionType.QUESTNOTSTARTED:
                        BattleLog battleLog = LevelManager.Instance.Player.BattleLogs.Get(mOwner.mNodeAction.Params[0]);
                        if (battleLog == null || (battleLog != null && !battleLog.HasWin))
                        { return true; }
                        return false;
                }
                return true;
            }
            else if (mOwner.mNodeAction.Type == NodeAction.NodeAction_Type.ONECONVERSATION)
            {
                // If the base counter no longer allows one activation for this owner id, control
                // reaches the final false.
                if (isXTimes(1, mOwner.GetId()))
                { return true; }
            }
            else if (mOwner.mNodeAction.Type == NodeAction.NodeAction_Type.ONECONVERSATIONWTQUESTMARK)
            {
                // True until the conversation named by the action's first parameter appears in the
                // player's conversation log.
                if (!LevelManager.Instance.Player.ConversationLogs.HasConversation(mOwner.mNodeAction.Params[0]))
                { return true; }
                else
                { return false; }
            }

            else
            { return true; }
        }
        return false;
    }

    public void NewRandom()
    {
        // Only a RANDOMLY condition is rerolled, overwriting index 0, so the next CheckCondition
        // may give a different answer; other types are left untouched.
        if (mType == NodeConditionType.RANDOMLY)
        { mParams[0] = Random.Range(0, 2).ToString(); }
    }
}
