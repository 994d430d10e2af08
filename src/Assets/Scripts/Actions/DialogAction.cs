/*
 * Runs the effect of one dialog choice. Load reads the action type from the integer "id" attribute
 * and each "param" child's "value" attribute into mParams. Activate switches on that type and
 * passes mParams[0] to quest, trade, power card, cutscene, battle or movement calls. Accepting a
 * quest and trading both need mOwner, which the ChoiceData constructor sets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

public class DialogAction : ActionHolder<DialogAction.DialogAction_Type, ChoiceData>
{
    public enum DialogAction_Type
    {
        ACCEPTQUEST,
        TRADE,
        GAINPOWERCARD,
        CUTSCENE,
        REMOVEPOWERCARD,
        BATTLE,
        FINISHQUEST,
        RETURNTOLASTNODE
    };

    public DialogAction()
    {
    }

    public DialogAction(ChoiceData owner)
    {
        mOwner = owner;
    }

    public void Load(XmlElement element)
    {
        try
        {
            // Casting an int to the enum does not check its range, so an id such as 9 gives an
            // unnamed value that Activate skips through its default case.
            Type = (DialogAction_Type)XMLHelper.QueryIntAttribute(element, "id");
            XmlNodeList nodes = element.SelectNodes("param");
            // A new list is made on each load, so reloading replaces the parameters instead of
            // adding to them; if reading id throws, the old list is kept.
            mParams = new List<string>();
            for (int i = 0; i < nodes.Count; i++)
            {
                mParams.Add(XMLHelper.QueryAttribute(nodes[i] as XmlElement, "value"));
            }
        }
        catch
        {
            GameManager.Instance.ShowErrorMsg(new ErrorMessage(GetType().ToString(), "Error during XML Loading"));
        }
    }

    public void Activate()
    {
        switch (Type)
        {
            case DialogAction_Type.ACCEPTQUEST:
                // The quest id is mParams[0]; the NPC is the primary NPC of the conversation that
                // owns this choice, found through mOwner.Owner.OwnerId.
                StartQuest(mParams[0], Manager<ConversationData, ConversationManager>.Instance.GetData(mOwner.Owner.OwnerId).PrimaryNpc);
                break;          
            case DialogAction_Type.TRADE:
                GameManager.Instance.StartCoroutine(Trade());
                break;
            case DialogAction_Type.GAINPOWERCARD:
                // mParams[0] holds card ids separated by '|', so "a|b" adds a, then b, each with
                // 1; one particular id is added with 2 instead.
                string[] props = mParams[0].Split('|');
                foreach (string val in props)
                {
                    if (val == "6463d4ac33ddaa1b8e9a17358cc185ad")
                    {
                        AddPowerCard(val, 2);
                    }
                    else
                    {
                        AddPowerCard(val, 1);
                    }
                }                
                break;
            case DialogAction_Type.CUTSCENE:
                GameManager.Instance.StartCoroutine(CutScene());
                break;
            case DialogAction_Type.REMOVEPOWERCARD:
                props = mParams[0].Split('|');
                foreach (string val in props)
                {
                    // Each id is removed with the amount that SearchForNumOfUses reports for it in
                    // the player's inventory.
                    RemovePowerCard(val, LevelManager.Instance.Player.mInventory.SearchForNumOfUses(val));
                }
                break;
            case DialogAction_Type.BATTLE:
                LevelManager.Instance.ChangeSubState(typeof(LevelManager_SubState_Idle));                               
                Manager<BattleData, BattleManager>.Instance.GoToScene(mParams[0]);
                break;
            case DialogAction_Type.FINISHQUEST:
                // Only a quest in the FINISHED state is archived; any other state leaves the quest
                // as it is.
                if (Manager<Quest, QuestManager>.Instance.Get(mParams[0]).QuestStatus == QuestStatusType.FINISHED)
                {
                    Manager<Quest, QuestManager>.Instance.Get(mParams[0]).ChangeQuestStatus(QuestStatusType.ARCHIVED);
                }
                break;
            case DialogAction_Type.RETURNTOLASTNODE:
                // On the 2D map the player's old icon gets the destination, otherwise the player
                // does; both are set to the LastNode node.
                if (GameManager.Instance.isMap2D)
                {
                    LevelManager.Instance.Player.OldIcon.Destination = Manager<NodeData, NodeManager>.Instance.Get(LevelManager.Instance.Player.LastNode);
                }
                else
                {
                    LevelManager.Instance.Player.NewDestination = Manager<NodeData, NodeManager>.Instance.Get(LevelManager.Instance.Player.LastNode);
                }
                break;
            default:
                break;
        }
    }

    // after the conversation's end has gone back to Idle, as Trade
    IEnumerator CutScene()
    {
        yield return new WaitForEndOfFrame();
        StartCutScene(mParams[0]);
    }

    IEnumerator Trade()
    {
        yield return new WaitForEndOfFrame();
        StartTrade(Manager<NPCData, NPCManager>.Instance.Get(Manager<ConversationData, ConversationManager>.Instance.GetData(mOwner.Owner.OwnerId).PrimaryNpc));
    }
}
