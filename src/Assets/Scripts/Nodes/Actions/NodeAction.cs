/*
 * Interprets one node event action loaded from XML: an integer id picks the action type, and the
 * param children supply string arguments in order. Activate runs the action for a check pass,
 * ONNODE when the player is on the node and ALWAYS otherwise. It opens battles, nexus scenes,
 * cutscenes or conversations, adds guardians, hides the node or sends the player back. isActivated
 * then reports whether the action has taken effect, using the map icon, the level sub-state or the
 * node's state. RESPAWNMONSTER keeps a countdown and the last node it saw between calls.
 */
using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NodeAction : ActionHolder<NodeAction.NodeAction_Type, NodeEvent>
{
	public enum NodeAction_Type
	{
		STARTBATTLE,
		MONSTER,
		NEXUS,
		STARTCUTSCENE,
		STARTCONVERSATION,
		BLOCKNODE,
		GUARDIANMONSTER,
		SETHIDDEN,
		GOTONODE,
		ONECONVERSATION,
		RESPAWNMONSTER,
		ONECONVERSATIONWTQUESTMARK
	}

	/// <summary>
	/// Player node seen at the previous RESPAWNMONSTER check; later checks roll for a spawn only
	/// when the player's current node differs from it, so repeated checks on the same node roll at
	/// most once.
	/// </summary>
	private Node mSMonsterLastNodeTested;
	/// <summary>
	/// Qualifying checks left before a spawn roll; Load sets it from the third param (or 1),
	/// CreateSpawnMonster decrements it and resets it after a spawn.
	/// </summary>
	private int mRespawnNodCountDown;

	public NodeAction(NodeEvent owner)
	{
        mOwner = owner;
	}

	/// <summary>
	/// Returns false only when BLOCKNODE fires on the ONNODE pass and true in every other case;
	/// types that read mParams[0] need at least one param.
	/// </summary>
	public bool Activate(Event_CheckType checkType)
	{
		if (checkType == Event_CheckType.ONNODE)
		{
			Debug.Log("ACTIVIATING NODEACTION + " + Type);
			Debug.Log("Params = " + string.Join(", ", mParams.ToArray()));
		}

		switch (Type)
		{
			case NodeAction_Type.STARTBATTLE:
				
				if (checkType == Event_CheckType.ONNODE)
				{
                    // Unlike the other branches, the counter is updated only when the popup
                    // closes, through BattlePopupClosed.
                    NewBattlePopup popup = IPopUp.Create<NewBattlePopup>();
                    popup.SetBattle(mParams[0]);
					popup.Closed += BattlePopupClosed;
				}
				break;
			
			case NodeAction_Type.MONSTER:
				break;
			
			case NodeAction_Type.NEXUS:
				if (checkType == Event_CheckType.ONNODE)
				{
					LevelManager.Instance.Player.Counter.AddToCount (this.mOwner.GetId());
                    LevelManager.Instance.Player.LastNexusID = mParams[0];
                    // mOwner.mOwner is the node the event belongs to; its id is stored next to the
                    // nexus id taken from the first param.
                    LevelManager.Instance.Player.LastNexusNodeID = mOwner.mOwner.Id;

                    Manager<NexusData, NexusManager>.Instance.GoToScene (mParams [0], false);
				}
				break;

            case NodeAction_Type.STARTCUTSCENE:
 
                if (checkType == Event_CheckType.ONNODE)
				{
					LevelManager.Instance.Player.Counter.AddToCount (this.mOwner.GetId());
                    StartCutScene(mParams[0]);
				}
                break;
			
			case NodeAction_Type.STARTCONVERSATION:
				
				if (checkType == Event_CheckType.ONNODE)
				{
					LevelManager.Instance.Player.Counter.AddToCount (this.mOwner.GetId());
					Manager<ConversationData, ConversationManager>.Instance.GoToScene(mParams[0]);
				}
                else
                {
                    string questId;
                    // On the ALWAYS pass, a conversation containing an ACCEPTQUEST action links
                    // its quest to this node as the start point; the Contains check stops repeated
                    // passes from adding it twice.
                    if (checkType == Event_CheckType.ALWAYS && Manager<ConversationData, ConversationManager>.Instance.GetData(mParams[0]).HasActionType(DialogAction.DialogAction_Type.ACCEPTQUEST, out questId))
                    {
                        Node owner = Manager<NodeData, NodeManager>.Instance.Get(mOwner.mOwner.Id);
                        Quest quest = Manager<Quest, QuestManager>.Instance.Get(questId);
                        
                        if (!owner.QuestBegin.Contains(quest))
                        {
                            owner.QuestBegin.Add(quest);
                            quest.startObj = owner;
                        }

                    }
                }


                break;
			
			
			case NodeAction_Type.BLOCKNODE:
				if (checkType == Event_CheckType.ONNODE)
				{
					// Sending the player back is deferred to a coroutine run on GameManager, and
					// this is the only branch where Activate returns false.
					GameManager.Instance.StartCoroutine(BlockNode());
					return false;
				}

				break;
			
			case NodeAction_Type.GUARDIANMONSTER:
				if (checkType == Event_CheckType.ALWAYS)
				{
					LevelManager.Instance.Player.Counter.AddToCount (this.mOwner.GetId());
                    // Runs on every ALWAYS pass, so each pass increments the counter and calls
                    // AddGuardian again with the first param.
                    Manager<NodeData, NodeManager>.Instance.Get(mOwner.mOwner.Id).AddGuardian(mParams[0], (Texture2D)Resources.Load("IconGuardian"));
                }
				break;
			
			case NodeAction_Type.RESPAWNMONSTER:
				if (checkType == Event_CheckType.ALWAYS)
				{
					// Any exception while reading the node or player icon is caught and ignored,
					// so that pass simply does nothing.
					try
					{
						// A spawn is considered only while the node has no guardian and the player
						// icon has a current node.
						if (Manager<NodeData, NodeManager>.Instance.Get(mOwner.mOwner.Id).mGuardian == null &&
							this.mOwner.mOwner != null && 
							LevelManager.Instance.Player.Icon.CurrentNode != null &&
							LevelManager.Instance.Player.Icon.CurrentNode.Node != null)
						{
							// The first check, with nothing remembered yet, goes straight to the
							// spawn test; later checks go there only after the player has moved to
							// another node.
							if (mSMonsterLastNodeTested != null)
							{
								if (mSMonsterLastNodeTested != LevelManager.Instance.Player.Icon.CurrentNode.Node)
								{
									mSMonsterLastNodeTested = LevelManager.Instance.Player.Icon.CurrentNode.Node;
									// No spawn while the player stands on this node or is heading
									// to it.
									if (LevelManager.Instance.Player.Icon.CurrentNode.Node.Id != mOwner.mOwner.Id &&
										LevelManager.Instance.Player.Icon.NextNode.Node.Id != mOwner.mOwner.Id)
									{
										CreateSpawnMonster();
									}
								}
							}
							else
							{
								mSMonsterLastNodeTested = LevelManager.Instance.Player.Icon.CurrentNode.Node;
								if (LevelManager.Instance.Player.Icon.CurrentNode.Node.Id != mOwner.mOwner.Id &&
									LevelManager.Instance.Player.Icon.NextNode.Node.Id != mOwner.mOwner.Id)
								{
									CreateSpawnMonster();
								}
							}
						}
					}
					catch (Exception)
					{
						
					}
				}
				break;
		
			
			case NodeAction_Type.SETHIDDEN:
				// This only sets the hidden flag; WaitToRevealPath is what clears it.
				if (checkType == Event_CheckType.ALWAYS && 
				    !Manager<NodeData, NodeManager>.Instance.Get(mOwner.mOwner.Id).IsHidden)
				{
					Manager<NodeData, NodeManager>.Instance.Get(mOwner.mOwner.Id).IsHidden = true;
				}
				
				break;


            case NodeAction_Type.ONECONVERSATIONWTQUESTMARK:
            case NodeAction_Type.ONECONVERSATION:
                // Both one-time conversation types do nothing once the player's conversation log
                // holds the first param; until then they behave like STARTCONVERSATION.
                if (!LevelManager.Instance.Player.ConversationLogs.HasConversation(mParams[0]))
                {
                    if (checkType == Event_CheckType.ONNODE)
                    {
                        LevelManager.Instance.Player.Counter.AddToCount(mOwner.GetId());
                        Manager<ConversationData, ConversationManager>.Instance.GoToScene(mParams[0]);
                    }
                    else
                    {
                        string questId;
                        if (checkType == Event_CheckType.ALWAYS && Manager<ConversationData, ConversationManager>.Instance.GetData(mParams[0]).HasActionType(DialogAction.DialogAction_Type.ACCEPTQUEST, out questId))
                        {
                            Node owner = Manager<NodeData, NodeManager>.Instance.Get(mOwner.mOwner.Id);
                            Quest quest = Manager<Quest, QuestManager>.Instance.Get(questId);

                            if (!owner.QuestBegin.Contains(quest))
                            {
                                owner.QuestBegin.Add(quest);
                                quest.startObj = owner;
                            }

                        }
                    }
                }

                break;

			case NodeAction_Type.GOTONODE:
				break;
		}

		return true;
	}

	/// <summary>
	/// Types without a case here, MONSTER and GOTONODE, always report false.
	/// </summary>
	public bool isActivated ()
	{
		Debug.Log ("Test Type " + Type.ToString ());
		switch (Type)
		{
			case NodeAction_Type.STARTBATTLE:
				NodeCondition cond = mOwner.mNodeCondition;
				
				// For a battle gated on a quest condition, it counts as activated while the battle
				// named by the first param is missing from the battle log or not won; for any
				// other condition, it counts once the map icon has moved.
				if (cond.Type == NodeConditionType.QUESTISACTIVE ||
				    cond.Type == NodeConditionType.QUESTISARCHIVED ||
				    cond.Type == NodeConditionType.QUESTISNOTARCHIVED ||
				    cond.Type == NodeConditionType.QUESTISFINISHED ||
				    cond.Type == NodeConditionType.QUESTNOTSTARTED)
				{
					BattleLog battle = LevelManager.Instance.Player.BattleLogs.Get(Params[0]);
					if (battle == null || (battle != null && !battle.HasWin))
						return true;
				}
				else
				{
					if (UnityMap.Instance.icon.moved)
						return true;
				}
				return false;
			case NodeAction_Type.NEXUS:
				Debug.Log ("Moved = " + UnityMap.Instance.icon.moved);
				if (UnityMap.Instance.icon.moved)
				return true;
				return false;
			case NodeAction_Type.STARTCUTSCENE:
                // Compares exact runtime types, so only the cutscene sub-state itself matches, not
                // a subclass.
                return LevelManager.Instance.CurrentSubState.GetType() == typeof(LevelManager_SubState_CutScene); 
            case NodeAction_Type.STARTCONVERSATION:
            case NodeAction_Type.ONECONVERSATION:
            case NodeAction_Type.ONECONVERSATIONWTQUESTMARK:
                return LevelManager.Instance.CurrentSubState.GetType() == typeof(LevelManager_SubState_Dialog);
			case NodeAction_Type.BLOCKNODE:
			
				return false;

			case NodeAction_Type.GUARDIANMONSTER:
			case NodeAction_Type.RESPAWNMONSTER:
				// Both monster types count as activated once the node holds a guardian.
				return Manager<NodeData, NodeManager>.Instance.Get(mOwner.mOwner.Id).mGuardian != null;
		
			case NodeAction_Type.SETHIDDEN:
            return Manager<NodeData, NodeManager>.Instance.Get(mOwner.mOwner.Id).IsHidden;

		default:
			return false;
		}
	}
   
	/// <summary>
	/// Decrements the countdown on every call and rolls only once it is zero or below. Example with
	/// params [m, 30, 3]: a roll not above 30 adds guardian m and resets the countdown to 3, so the
	/// next roll comes on the third qualifying check. A failed roll leaves the countdown at zero or
	/// below, so the next call rolls again. Without a third param the countdown is never reset.
	/// </summary>
	private void CreateSpawnMonster()
	{
		Debug.Log ("CreateSpawnMonster");
		int number;
		if ((--mRespawnNodCountDown) <= 0)
		{
			number  = Utils.RandomNumber(0, 100);
			Debug.Log ("random number = " + number);
			if (number <= Convert.ToInt32 (mParams[1]))
			{
				LevelManager.Instance.Player.Counter.AddToCount (this.mOwner.GetId());
                Manager<NodeData, NodeManager>.Instance.Get(mOwner.mOwner.Id).AddGuardian(mParams[0], (Texture2D)Resources.Load("IconSpawnMonster"));
				if (mParams.Count >= 3)
				{
					mRespawnNodCountDown = Convert.ToInt32 (mParams[2]);
				}
			}
		}
	}

	private void BattlePopupClosed(object sender, EventArgs e)
	{
		LevelManager.Instance.Player.Counter.AddToCount (this.mOwner.GetId());
	}
	
	/// <summary>
	/// After the end of the frame, the player's icon destination is set to the player's last node.
	/// The 2D map uses OldIcon and the node object; the other map uses Icon and the UnityMap entry
	/// for that node.
	/// </summary>
	private IEnumerator BlockNode()
	{
		yield return new WaitForEndOfFrame();
		
		if (GameManager.Instance.isMap2D)
		{
			LevelManager.Instance.Player.OldIcon.Destination = 
				Manager<NodeData, NodeManager>.Instance.Get (LevelManager.Instance.Player.LastNode);			
		}
		else
		{
			LevelManager.Instance.Player.Icon.Destination = 
				UnityMap.Instance.nodes[Manager<NodeData, NodeManager>.Instance.Get (LevelManager.Instance.Player.LastNode)];
		}
	}

	
	/// <summary>
	/// The id attribute is cast straight to NodeAction_Type, so XML values must follow the enum
	/// order. Any failure shows an error message instead of throwing.
	/// </summary>
	public void Load(XmlElement element)
	{
		try
		{
			Type = (NodeAction_Type) XMLHelper.QueryIntAttribute(element, "id");

			XmlNodeList paramElementList = element.SelectNodes("param");
			mParams = new List<string>();
			for (int i = 0; i < paramElementList.Count; i++)
				mParams.Add(XMLHelper.QueryAttribute (paramElementList[i] as XmlElement, "value"));

			if (Type == NodeAction_Type.ONECONVERSATION || Type == NodeAction_Type.ONECONVERSATIONWTQUESTMARK)
			{
				// One-time conversation types register the owning event's id with LocalCondition
				// at load time.
				LocalCondition<NodeAction>.RegisterXTimes(this.mOwner.GetId());
			}
			if (Type == NodeAction_Type.RESPAWNMONSTER)
			{
				// Without a third param the countdown starts at 1, so the first qualifying check
				// rolls.
				if (mParams.Count < 3)
				{
					mRespawnNodCountDown = 1;
				}
				else
				{
					mRespawnNodCountDown = Convert.ToInt32 (mParams[2]);
				}
			}

		}
		catch (Exception)
		{
			GameManager.Instance.ShowErrorMsg(new ErrorMessage(GetType().ToString(), "Error during XML Loading"));
		}
	}
	
	/// <summary>
	/// Coroutine that waits at least one fixed update, then polls until the owning event's
	/// condition is complete. It then unhides the owning node, and unhides and flags for reveal
	/// every path attached to it.
	/// </summary>
	public IEnumerator WaitToRevealPath()
	{
		yield return new WaitForFixedUpdate();
		
		while (!mOwner.mNodeCondition.isComplete())
			yield return new WaitForFixedUpdate();

		Node node = Manager<NodeData, NodeManager>.Instance.Get(mOwner.mOwner.Id);
		node.IsHidden = false;
		
		foreach (Path path in node.Paths.Values)
		{
			path.RevealIt = true;
			path.IsHidden = false;
		}
	}
}
