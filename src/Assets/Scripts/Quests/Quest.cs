/*
 * Models one quest read from an XML element: its text keys, conditions, finishing actions and card
 * loot, and moves it through the statuses DESACTIVATED, ACTIVATED, FINISHED and ARCHIVED.
 * ActivateQuest registers a quest log, activates the conditions and builds map marks.
 * CheckForCompletion then moves the quest to FINISHED once every condition is complete, builds the
 * finisher mark and shows a popup. Closing that popup runs the finishing actions, and when no
 * finisher NPC is set it also archives the quest. Marks are tracked in mLinkedNode so that the
 * quest can later be taken back out of the QuestObjective and QuestFinish lists of nodes and nexus
 * locations.
 */
using System.Collections.Generic;
using System;
using System.Xml;
using System.Collections;
using UnityEngine;
using SmartXLS;

public class Quest
{
	private string mId;
	private string mName;
	private string mDescription;
	private string mSummary;
	private string mNPCGiver;
	private string mNPCFinisher;
	
	/// <summary>
	/// Write it through the QuestStatus property, not directly, so that the player's quest log
	/// stays in step.
	/// </summary>
	private QuestStatusType mQuestStatus;

	[NonSerialized]
	private List<QuestCondition> mConditionList;
	
	[NonSerialized]
	private List<QuestAction> mActionList;

	[NonSerialized]
	private List<Loot> mLootList;
		
	private string mLootString;

	/// <summary>
	/// Maps each condition to the nodes and nexus locations whose QuestObjective list holds this
	/// quest. The shared EmptyQuestCondition key holds the objects whose QuestFinish list holds it
	/// instead.
	/// </summary>
	[NonSerialized]
	private FailSafeDictionary<QuestCondition, ArrayList> mLinkedNode;

	public event EventHandler Confirm;
	
	/// <summary>
	/// Set once CheckForCompletion has run the finishing sequence, so later calls don't finish the
	/// quest again. It is cleared by ActivateQuest and by a reset to DESACTIVATED.
	/// </summary>
	private bool CompleteLock;
	/// <summary>
	/// Makes ActivateFinisherAction run the quest actions at most once, even if both the popup
	/// close and a direct call reach it.
	/// </summary>
	private bool finishEventActivated;
	
	/// <summary>
	/// The Node or NexusLocation that offered the quest; ActivateQuest removes the quest from its
	/// QuestBegin list.
	/// </summary>
	public object startObj;
	
	/// <summary>
	/// Setting DESACTIVATED skips the quest-log call in the setter, so construction doesn't touch
	/// LevelManager. mLootList and mLootString stay null until Load(XmlElement) sets them.
	/// </summary>
	public Quest()
	{
		QuestStatus = QuestStatusType.DESACTIVATED;
		mConditionList = new List<QuestCondition>();
		mActionList = new List<QuestAction>();
		mLinkedNode = new FailSafeDictionary<QuestCondition, ArrayList>();
		CompleteLock = false;
		finishEventActivated = false;
	}
	
	#region GET / SET
	public string Id
	{
		get { return mId; }
	}
	
	public string Name
	{
		get { return mName; }
	}
	
	public string Description
	{
		get { return mDescription; }
	}
	
	public string Summary
	{
		get { return mSummary; }
	}
	
	public string NPCGiver
	{
		get { return mNPCGiver; }
		set { mNPCGiver = value; }
	}
	
	public string NPCFinisher
	{
		get { return mNPCFinisher; }
	}
	
	public QuestStatusType QuestStatus
	{
		get { return mQuestStatus; }
		// Every status except DESACTIVATED is forwarded to the player's quest logs under mId.
		set
		{
			mQuestStatus = value;
			
			if(mQuestStatus != QuestStatusType.DESACTIVATED)
				LevelManager.Instance.Player.QuestLogs.ChangeStatus(mId, mQuestStatus);
		}
	}
	
	public List<QuestCondition> ConditionList
	{
		get { return mConditionList; }
	}

	public List<Loot> LootList
	{
		get { return mLootList; }
	}
	
	public string LootString
	{
		get { return mLootString; }
	}
	#endregion
	
	/// <summary>
	/// Restores runtime state after the saved status has been applied. In ACTIVATED, only
	/// conditions whose IsDone returns false are reactivated, and the completion check runs in case
	/// all of them were already met. In FINISHED, only the finisher mark is rebuilt; other statuses
	/// do nothing.
	/// </summary>
	public void Load()
	{
		switch(mQuestStatus)
		{
			case QuestStatusType.ACTIVATED:
				foreach(QuestCondition qc in mConditionList)
				{
					Debug.Log("LOAD QUEST Condition!" + qc.ToString());
					if(!qc.IsDone())
						qc.Activate();
				}
				//Map markers for quest conditions.
				BuildActivateMark();
				CheckForCompletion();
				break;
			case QuestStatusType.FINISHED:
				BuildFinisherMark();
				break;
		}
	}
	
	/// <summary>
	/// XmlElement.GetAttribute returns an empty string for a missing attribute, so absent fields
	/// become empty rather than null. Each condition and action is built with this quest as its
	/// owner. Any exception shows an error message and leaves whatever was loaded up to that point.
	/// </summary>
	public void Load(XmlElement element)
	{
		try
		{
			mId = element.GetAttribute("id");
			mName = element.GetAttribute("Name");
			mNPCFinisher = element.GetAttribute("npc");
			mDescription = element.GetAttribute("description");
			mSummary = element.GetAttribute("summary");
			// Add conditions
			mConditionList = new List<QuestCondition>();
			XmlNodeList conditions = element.SelectNodes("conditions/condition");
			QuestCondition cond = null;
			for(int i = 0; i < conditions.Count; i++)
			{
				cond = new QuestCondition(this);
				cond.Load(conditions[i] as XmlElement);
				mConditionList.Add(cond);
			}
			//Add action
			mActionList = new List<QuestAction>();
			XmlNodeList actions = element.SelectNodes("actions/action");
			QuestAction act = null;
			for(int i = 0; i < actions.Count; i++)
			{
				act = new QuestAction(this);
				act.Load(actions[i] as XmlElement);
				mActionList.Add(act);
			}

			//Add loot
			XmlNodeList loots = element.SelectNodes("loots/object");
			mLootList = new List<Loot>();
			mLootString = "";
			for(int c = 0; c < loots.Count; c++)
			{
				XmlElement node = loots[c] as XmlElement;
				
				string numberString = node.GetAttribute("totalUse");
				int numberCard;
				
				// A missing totalUse gives 0 uses; totalUse="3" gives 3.
				if(numberString == string.Empty || numberString == "")
					numberCard = 0;
				else
					numberCard = Convert.ToInt32(numberString);
				
				mLootList.Add(new Loot(node.GetAttribute("id"), node.GetAttribute("label"), numberCard));
				// Each label is prefixed with a newline, so loots labelled A and B give "\nA\nB".
				mLootString += "\n" + mLootList[c].Label;
			}
		}
		catch
		{
			GameManager.Instance.ShowErrorMsg(new ErrorMessage(this.GetType().ToString(), "Error during XML Loading"));
		}

	}
	
	/// <summary>
	/// Writes one row per text field: the string key, a field caption, and the localized text for
	/// that key.
	/// </summary>
	public void Export(WorkBook sheet)
	{
		ExcelHelper.AddRow(sheet, new string[] { mName, "Quest Name", StringTable.Instance.GetString(mName) });
		ExcelHelper.AddRow(sheet, new string[] { mDescription, "Quest Description", StringTable.Instance.GetString(mDescription) });
		ExcelHelper.AddRow(sheet, new string[] { mSummary, "Quest Summary", StringTable.Instance.GetString(mSummary) });
	}
	
	#region Functions
	/// <summary>
	/// Stops the firing of all events from any conditions in this quest
	/// </summary>
	public void UnlinkAllQuestConditions()
	{
		foreach(QuestCondition condition in mConditionList)
			condition.UnsetEventLink();
	}
	
	/// <summary>
	/// For FINISHED, a quest with any TALKTO condition runs its finisher actions at once with no
	/// popup. Otherwise the popup shows the localized quest name and a message that includes the
	/// finisher NPC's localized name only when mNPCFinisher is set.
	/// </summary>
	public void OnPopup(QuestStatusType status)
	{
		switch(status)
		{
			case QuestStatusType.ACTIVATED:
				IPopUp.Create<NewQuestPopUp>().SetQuest(this);
				break;
			case QuestStatusType.FINISHED:
				// Pop up that you've finished the quest
				if(HasTypeOfQuestCondition(QuestConditionType.TALKTO))
				{
					//Auto activate finisher action
					ActivateFinisherAction(null, null);
				}
				else
				{
					FinishQuestPopUp p = IPopUp.Create<FinishQuestPopUp>();
					p.Set(StringTable.Instance.GetString(mName), StringTable.Instance.GetString("8f8e7f0632b905c9789e7d3376fa6c9c",
				                                                                                 (!string.IsNullOrEmpty(mNPCFinisher) ? 
				                                                                                 StringTable.Instance.GetString("7deb7bdc04fad2da490b4b57dfd5ac87", StringTable.Instance.GetString(Manager<NPCData,NPCManager>.Instance.GetData(mNPCFinisher).LocaleName)) : 
				                                                                                 string.Empty)));
					// Closing the popup runs the quest actions; finishEventActivated keeps them
					// from running twice.
					p.Closed += new EventHandler(ActivateFinisherAction);
				}
				break;
			case QuestStatusType.ARCHIVED:
				// Pop up you've completed the quest
				CompleteQuestPopUp popup = IPopUp.Create<CompleteQuestPopUp>();
				popup.SetQuest(this);
				break;
		}
	}
	
	/// <summary>
	/// Acts only when the status changes, but DESACTIVATED is always processed so that it can serve
	/// as a full reset. The ACTIVATED and ARCHIVED branches only show popups and clear marks; they
	/// don't assign QuestStatus, and FINISHED has no branch here.
	/// </summary>
	public void ChangeQuestStatus(QuestStatusType newStatus)
	{
		if(newStatus != mQuestStatus || newStatus == QuestStatusType.DESACTIVATED)
		{
			switch(newStatus)
			{
				case QuestStatusType.DESACTIVATED:
					QuestStatus = newStatus;
					// a new or loaded game: no mark, lock or met condition of the former one stays
					if(mLinkedNode != null)
						foreach(QuestCondition qc in new List<QuestCondition>(mLinkedNode.Keys))
							RemoveLink(qc);
					mLinkedNode = new FailSafeDictionary<QuestCondition, ArrayList>();
					CompleteLock = false;
					finishEventActivated = false;
					foreach(QuestCondition qc in mConditionList)
					{
						qc.Desactivate();
						qc.IsDone();
					}
					return; //return and no popup
				case QuestStatusType.ACTIVATED:
					OnPopup(QuestStatusType.ACTIVATED);
					break;
				case QuestStatusType.ARCHIVED:
					OnPopup(newStatus);
					// Removes the finisher marks, which are stored under EmptyQuestCondition.
					// After this, mLinkedNode is null until a DESACTIVATED reset creates a new
					// one.
					RemoveLink(QuestCondition.EmptyQuestCondition);
					mLinkedNode = null;
					break;
			}
		}
	}
	
	public void ActivateQuest()
	{
		CompleteLock = false;
		finishEventActivated = false;
		// The log entry is added before QuestStatus is set, since the setter forwards the new
		// status to that log under mId.
		LevelManager.Instance.Player.QuestLogs.Add(mId, new QuestLog(this));
		LevelManager.Instance.Player.QuestLogs.Get(mId).QuestGiver = LevelManager.Instance.Player.cQuestGiver;
		QuestStatus = QuestStatusType.ACTIVATED;
		// HACK: Nasty hack to remove the quest from the node and make sure it 
		// doesn't pop up again.
		NexusLocation loc = startObj as NexusLocation;
		if(loc != null)
		{
			if(loc.QuestBegin.Contains(this))
				loc.QuestBegin.Remove(this);
		}
		else
		{
			Node node = startObj as Node;
			if (node != null && node.QuestBegin.Contains(this))
			{
			    node.QuestBegin.Remove(this);
			}
		}
		
		// Unlike Load(), every condition is activated here, whether or not it is already done.
		foreach (QuestCondition condition in mConditionList)
		{
			Debug.Log("QuestCondition Type = " + condition.Type);
			condition.Activate();
		}
		BuildActivateMark();
	}
	
	/// <summary>
	/// Has an effect only while ACTIVATED. Marks of conditions that are already complete are
	/// removed on every call, even when others are still open.
	/// </summary>
	public void CheckForCompletion()
	{
		if(mQuestStatus == QuestStatusType.ACTIVATED)
		{
			bool finished = true;
		
			foreach (QuestCondition qc in mConditionList)
			{
				if(!qc.isComplete())
				{
					Debug.Log("!qc.isComplete()");
					finished = false;
				}
				else
				{
					Debug.Log("Check for completion");
					RemoveLink(qc);
				}
			}
		
			// Don't finish quests
			if(!finished)
				return;
			
			// With every condition complete, a second call would repeat the popup and the status
			// change; the lock stops it.
			if(CompleteLock)
				return;
			
			CompleteLock = true;
			
			QuestStatus = QuestStatusType.FINISHED;		
			foreach (QuestCondition qc in mConditionList)
				qc.Desactivate();
			
			// All conditions are complete by now, so RemoveLink has already cleared their entries.
			// BuildFinisherMark then refills the map under EmptyQuestCondition only.
			mLinkedNode.Clear();
			if(mNPCFinisher != "")
			{
				BuildFinisherMark();
			}
			OnPopup(mQuestStatus);
		}
	}
	
	#region Marker
	/// <summary>
	/// Does nothing for a condition with no marks. The key picks which list the quest leaves:
	/// QuestFinish for EmptyQuestCondition, QuestObjective for any other condition.
	/// </summary>
	private void RemoveLink(QuestCondition qc)
	{
		if(mLinkedNode.ContainsKey(qc))
		{
			foreach(object obj in mLinkedNode[qc])
			{
				NexusLocation loc = obj as NexusLocation;
				if(loc != null)
				{
					if(qc == QuestCondition.EmptyQuestCondition)
					{
						loc.QuestFinish.Remove(this);
					}
					else
						loc.QuestObjective.Remove(this);
				}
				else
				{
					Node node = obj as Node;
					if(node != null)
					{
						if(qc == QuestCondition.EmptyQuestCondition)
						{
							node.QuestFinish.Remove(this);
						}
						else
							node.QuestObjective.Remove(this);
					}
				}
				mLinkedNode.Remove(qc);
			}
		}
	}
	
	/// <summary>
	/// Creates the list on first use. The same object can be added twice, for example when a node
	/// matches on repeated builds.
	/// </summary>
	private void AddToLink(QuestCondition qc, object obj)
	{
		if(!mLinkedNode.ContainsKey(qc))
		{
			mLinkedNode.Add(qc, new ArrayList());
			mLinkedNode[qc].Add(obj);
		}
		else
			mLinkedNode[qc].Add(obj);
	}
	
	/// <summary>
	/// Looks up the live NexusLocation through its owning nexus id and its location id, then
	/// registers the quest on it as for nodes.
	/// </summary>
	private void AddLocationToLink(QuestCondition qc, NexusLocationData location)
	{
		NexusLocation loc = Manager<NexusData,NexusManager>.Instance.Get(location.OwnerId).Locations[location.Id];
		AddToLink(qc, loc);
		if(qc == QuestCondition.EmptyQuestCondition)
			loc.QuestFinish.Add(this);
		else
			loc.QuestObjective.Add(this);
	}
	
	private void AddNodeToLink(QuestCondition qc, string id)
	{
		Node node = Manager<NodeData,NodeManager>.Instance.Get(id);
		
		AddToLink(qc, node);
		if(qc == QuestCondition.EmptyQuestCondition)
			node.QuestFinish.Add(this);
		else
			node.QuestObjective.Add(this);
	}
	
	/// <summary>
	/// For GATHERPC conditions, Params[1] is the power card id; BuildActivateMark uses it the same
	/// way.
	/// </summary>
	public bool IsNeeded(PowerCardBase pwc)
	{
		foreach (QuestCondition qc in mConditionList)
		{
			if(qc.Type == QuestConditionType.GATHERPC && qc.Params[1] == pwc.Id)
				return true;
		}
		return false;
	}
	
	private bool HasTypeOfQuestCondition(QuestConditionType qcType)
	{
		foreach (QuestCondition qc in mConditionList)
		{
			if(qc.Type == qcType)
				return true;
		}
		return false;
	}
	
	/// <summary>
	/// Scans every NodeData for each open condition. For GATHERPC, TRAVELTONEXUS and WINBATTLE, the
	/// break stops at the first matching node, so only one node is marked. For TALKTO, every
	/// matching node is marked, and the break only ends the location loop.
	/// </summary>
	private void BuildActivateMark()
	{
		foreach (QuestCondition qc in mConditionList)
		{
			// If it's already done, then ignore.
			if(qc.isComplete())
			{
				continue;
			}
			NodeEvent eve; // Variable so we don't need to redeclare in while loop.
			// Build mark depends on quest condition type.
			switch (qc.Type)
			{
				case QuestConditionType.GATHERPC: // Nodes with battles that gives powercards needed.
					foreach (NodeData dat in Manager<NodeData,NodeManager>.Instance.DataDictionary.Values)
					{
						// The checks form an else-if chain, so a node is tested only under the
						// first of these node types it has.
						if(dat.HasNodeType(NodeAction.NodeAction_Type.GUARDIANMONSTER, out eve))
						{
							if(Manager<BattleData,BattleManager>.Instance.GetData(eve.mNodeAction.Params[0]).CanGiveCard(qc.Params[1]))
							{
								AddNodeToLink(qc, dat.Id);
								break;
							}
						}
						else if(dat.HasNodeType(NodeAction.NodeAction_Type.STARTBATTLE, out eve))
						{
							if(Manager<BattleData,BattleManager>.Instance.GetData(eve.mNodeAction.Params[0]).CanGiveCard(qc.Params[1]))
							{
								AddNodeToLink(qc, dat.Id);
								break;
							}
						}
						else if(dat.HasNodeType(NodeAction.NodeAction_Type.STARTCONVERSATION, out eve))
						{
							if(Manager<ConversationData,ConversationManager>.Instance.GetData(eve.mNodeAction.Params[0]).HasActionType(DialogAction.DialogAction_Type.GAINPOWERCARD, new string[] { qc.Params[1] }))
							{
								AddNodeToLink(qc, dat.Id);
								break;
							}
						}
						else if (dat.HasNodeType(NodeAction.NodeAction_Type.ONECONVERSATION, out eve))
						{
							if (Manager<ConversationData,ConversationManager>.Instance.GetData(eve.mNodeAction.Params[0]).HasActionType(DialogAction.DialogAction_Type.GAINPOWERCARD, new string[] { qc.Params[1] }))
							{
								AddNodeToLink(qc, dat.Id);
								break;
							}
						}
					}
					break;
				case QuestConditionType.TALKTO:
					//Nodes with NPC to speak to.
					foreach (NodeData dat in Manager<NodeData,NodeManager>.Instance.DataDictionary.Values)
					{
						// For a nexus node, both the node and the first location whose NpcId
						// equals Params[0] (the NPC id) are marked.
						if(dat.HasNodeType(NodeAction.NodeAction_Type.NEXUS, out eve))
						{
							NexusLocationData[] locations = Manager<NexusData,NexusManager>.Instance.GetData(eve.mNodeAction.Params[0]).Locations;
							for(int i = 0; i < locations.Length; i++)
							{
								NexusLocationData loc = locations[i];
								if(loc != null && loc.NpcId == qc.Params[0])
								{
									AddNodeToLink(qc, dat.Id);
									AddLocationToLink(qc, loc);
									break;
								}
							}
						}
						else if (dat.HasNodeType(NodeAction.NodeAction_Type.STARTCONVERSATION, out eve))
						{
							if (Manager<ConversationData,ConversationManager>.Instance.GetData(eve.mNodeAction.Params[0]).PrimaryNpc == qc.Params[0])
							{
								AddNodeToLink(qc, dat.Id);
							}
						}
						else if(dat.HasNodeType(NodeAction.NodeAction_Type.ONECONVERSATION, out eve))
						{
							if(Manager<ConversationData,ConversationManager>.Instance.GetData(eve.mNodeAction.Params[0]).PrimaryNpc == qc.Params[0])
							{
								AddNodeToLink(qc, dat.Id);
							}
						}
					}
					break;
				case QuestConditionType.TRAVELTONEXUS:
					//Nodes with nexus to travel to.
					foreach (NodeData dat in Manager<NodeData,NodeManager>.Instance.DataDictionary.Values)
					{
						if(dat.HasNodeType(NodeAction.NodeAction_Type.NEXUS, out eve) && eve.mNodeAction.Params[0] == qc.Params[0])
						{
							AddNodeToLink(qc, dat.Id);
							break;
						}
					}
					break;
				case QuestConditionType.WINBATTLE:
					//Nodes with battles to battle 
					foreach (NodeData dat in Manager<NodeData,NodeManager>.Instance.DataDictionary.Values)
					{
						// If the GUARDIANMONSTER test fails, the STARTBATTLE call assigns eve
						// again before Params[0] is compared with the battle id.
						if(dat.HasNodeType(NodeAction.NodeAction_Type.GUARDIANMONSTER, out eve)
						   || dat.HasNodeType(NodeAction.NodeAction_Type.STARTBATTLE, out eve))
						{
							if(eve.mNodeAction.Params[0] == qc.Params[0])
							{
								AddNodeToLink(qc, dat.Id);
								break;
							}
						}
					}
					break;
			}
		}
	}
	
	/// <summary>
	/// Marks, under EmptyQuestCondition, every node and nexus location where a conversation
	/// carrying FINISHQUEST for mId can be reached. Unlike BuildActivateMark, all matches are
	/// marked, not only the first.
	/// </summary>
	private void BuildFinisherMark()
	{
		// Add exclamation point to nodes
		foreach(NodeData dat in Manager<NodeData, NodeManager>.Instance.DataDictionary.Values)
		{
			NodeEvent eve;
			if(dat.HasNodeType(NodeAction.NodeAction_Type.NEXUS, out eve))
			{
				NexusLocationData[] locations = Manager<NexusData,NexusManager>.Instance.GetData(eve.mNodeAction.Params[0]).Locations;
				for(int i = 0; i < locations.Length; i++)
				{
					NexusLocationData location = locations[i];
					if(location != null && location.NpcId == mNPCFinisher)
					{
						string condID;
						// Only the first of CONVERSATION, AUTOCONVERSATION and ONECONVERSATION
						// that the location has is checked for the FINISHQUEST action.
						if(Action.HasActionType(NexusAction.NexusAction_Type.CONVERSATION, location.Conditions, location.Actions, null, out condID))
						{
							ConversationData conv = Manager<ConversationData,ConversationManager>.Instance.GetData(condID);
							if(conv.HasActionType(DialogAction.DialogAction_Type.FINISHQUEST, new string[] { mId }))
							{
								AddLocationToLink(QuestCondition.EmptyQuestCondition, location);
								AddNodeToLink(QuestCondition.EmptyQuestCondition, dat.Id);
							}
						}
						else if(Action.HasActionType(NexusAction.NexusAction_Type.AUTOCONVERSATION, location.Conditions, location.Actions, null, out condID))
						{
							ConversationData conv = Manager<ConversationData,ConversationManager>.Instance.GetData(condID);
							if(conv.HasActionType(DialogAction.DialogAction_Type.FINISHQUEST, new string[] { mId }))
							{
								AddLocationToLink(QuestCondition.EmptyQuestCondition, location);
								AddNodeToLink(QuestCondition.EmptyQuestCondition, dat.Id);
							}
						}
						else if (Action.HasActionType(NexusAction.NexusAction_Type.ONECONVERSATION, location.Conditions, location.Actions, null, out condID))
						{
							ConversationData conv = Manager<ConversationData,ConversationManager>.Instance.GetData(condID);
							if (conv.HasActionType(DialogAction.DialogAction_Type.FINISHQUEST, new string[] { mId }))
							{
								AddLocationToLink(QuestCondition.EmptyQuestCondition, location);
								AddNodeToLink(QuestCondition.EmptyQuestCondition, dat.Id);
							}
						}
					}
				}
			}
			else if(dat.HasNodeType(NodeAction.NodeAction_Type.STARTCONVERSATION, out eve))
			{
				if(Manager<ConversationData,ConversationManager>.Instance.GetData(eve.mNodeAction.Params[0]).HasActionType(DialogAction.DialogAction_Type.FINISHQUEST, new string[] { mId }))
				{
					AddNodeToLink(QuestCondition.EmptyQuestCondition, dat.Id);
				}
			}
			else if (dat.HasNodeType(NodeAction.NodeAction_Type.ONECONVERSATION, out eve))
			{
				if (Manager<ConversationData,ConversationManager>.Instance.GetData(eve.mNodeAction.Params[0]).HasActionType(DialogAction.DialogAction_Type.FINISHQUEST, new string[] { mId }))
				{
					AddNodeToLink(QuestCondition.EmptyQuestCondition, dat.Id);
				}
			}
		}
	}
	#endregion
	
	/// <summary>
	/// Each loot grants its card with its Uses count, which is 0 when totalUse was missing in the
	/// XML.
	/// </summary>
	public void GiveLoot()
	{
		foreach (Loot loot in mLootList)
		{
			ActionHolder<QuestAction.QuestAction_Type, Quest>.AddPowerCard(loot.ID, loot.Uses);
		}
	}
	

	/// <summary>
	/// Has the EventHandler signature so it can be attached to the popup's Closed event; when
	/// OnPopup calls it directly, both arguments are null.
	/// </summary>
	public void ActivateFinisherAction(object sender, EventArgs ea)
	{
		if(finishEventActivated)
			return;
		
		finishEventActivated = true;
		foreach(QuestAction qa in mActionList)
			qa.Activate();
		
		// If one of the quest action link together is a conversation, then don't do this!
		if(NPCFinisher == "")
			ChangeQuestStatus(QuestStatusType.ARCHIVED);
	}
	#endregion
	
	public List<Loot> GetQuestLoot()
	{
		return mLootList;
	}
}
