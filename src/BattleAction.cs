/*
 * Loads one battle action from XML, made of an integer id and an ordered list of string params.
 * When activated, it carries out that action through the level, battle and node managers, then
 * deactivates its owning BattleEvent. Conversations are deferred by a coroutine on GameManager
 * until the current battle reports no chest opening; the other types act at once. Load must run
 * before Activate, since Activate reads Type and mParams[0].
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class BattleAction : ActionHolder<BattleAction.BattleAction_Type, BattleEvent>
{
    public enum BattleAction_Type
    {
        STARTCONVERSATION = 0,
        STARTCUTSCENE = 1,
        ENDBATTLE = 2,
        RESTARTBATTLE = 3,
        RETURNTOLASTNEXUS = 4
    }

    public BattleAction(BattleEvent owner)
    {
        mOwner = owner;
    }

    /// <summary>
    /// Any exception while reading the element is shown through GameManager's error message instead
    /// of being rethrown.
    /// </summary>
    public void Load(XmlElement element)
    {
        try
        {
            // The numeric id attribute maps straight onto BattleAction_Type, so id 2 gives
            // ENDBATTLE.
            Type = (BattleAction_Type)XMLHelper.QueryIntAttribute(element, "id");
            XmlNodeList paramNodeList = element.SelectNodes("param");
            mParams = new List<string>();
            // Params keep their document order; Activate reads only index 0.
            for (int i = 0; i < paramNodeList.Count; ++i)
            {
                mParams.Add(XMLHelper.QueryAttribute(paramNodeList[i] as XmlElement, "value"));
            }
        }
        catch
        {
            GameManager.Instance.ShowErrorMsg(new ErrorMessage(GetType().ToString(), "Error during XML Loading"));
        }

    }

    IEnumerator WaitForTimeToStartConversation()
    {
        // Polls once per frame, so the conversation starts on the first frame where no chest is
        // opening.
        while (Manager<BattleData, BattleManager>.Instance.Current.IsChestOpening)
        {
            yield return null; // Wait for beginning of next frame.
        }

        Debug.Log("STARTING CONVERSATION... PARAMS = " + mParams[0]);
        StartConversation(mParams[0]);
        yield return null;
    }

    public void Activate()
    {
        switch (Type)
        {
            case BattleAction_Type.STARTCONVERSATION:
                // Two specific conversation ids get extra setup before the conversation is queued:
                // one plays the enemy's defeat animation with its idle queued after it, the other
                // sets a level flag.
                if (mParams[0] == "2b4ebc3d2ec04e705dc6c99b65c829b8")
                {
                    LevelManager.Instance.Player.mEnemy.mChararacter.blockIdle2 = true;
                    LevelManager.Instance.Player.mEnemy.mChararacter.animation.Play("defeated_mod");
                    LevelManager.Instance.Player.mEnemy.mChararacter.animation.PlayQueued("defeatedidle_mod");
                }
				if (mParams[0] == "be5fe594b82e7c0ce4cfc0edb96ed450")
				{
					LevelManager.Instance.InBerendurException = true;
				}
                // Started on GameManager so the wait goes on after Activate returns; Activate
                // itself does not wait.
                GameManager.Instance.StartCoroutine(WaitForTimeToStartConversation());
                break;
            case BattleAction_Type.STARTCUTSCENE:
                StartCutScene(mParams[0]);
                break;
            case BattleAction_Type.ENDBATTLE:
                // The player is sent back to LastNode only when not standing on a nexus node; on a
                // nexus nothing moves. The 2D map routes through the old icon's destination, the
                // other map through NewDestination.
                if (!Manager<NodeData, NodeManager>.Instance.GetData(LevelManager.Instance.Player.CurrentNode).HasNodeType(NodeAction.NodeAction_Type.NEXUS))
                {

                    if (GameManager.Instance.isMap2D)
                    {
                        LevelManager.Instance.Player.OldIcon.Destination = Manager<NodeData, NodeManager>.Instance.Get(LevelManager.Instance.Player.LastNode);
                    }
                    else
                    {
                        LevelManager.Instance.Player.NewDestination = Manager<NodeData, NodeManager>.Instance.Get(LevelManager.Instance.Player.LastNode);
                    }
                }
                break;
            case BattleAction_Type.RESTARTBATTLE:
                (LevelManager.Instance.CurrentState as LevelManager_State_Battle).Restart();
                break;

            case BattleAction_Type.RETURNTOLASTNEXUS:
                // The current node's OnBattleReturn must be unsubscribed before CurrentNode is
                // reassigned, because afterwards Get(CurrentNode) resolves the nexus node and the
                // old handler would stay attached.
                LevelManager.Instance.EnterState -= Manager<NodeData, NodeManager>.Instance.Get(LevelManager.Instance.Player.CurrentNode).OnBattleReturn;
                LevelManager.Instance.Player.CurrentNode = LevelManager.Instance.Player.LastNexusNodeID;
                (LevelManager.Instance.CurrentState as LevelManager_State_Battle).ReturnToLastNexus();
                break;
        }

        // Reached for every type, including STARTCONVERSATION, whose conversation may still be
        // waiting in the coroutine.
        mOwner.Desactivate();

    }
}
