/*
 * Holds the player's progress: tutorial flags, the position on the map and in nexus, quest and
 * battle logs, end flags and money. The NonSerialized fields are scene and movement objects, which
 * are left out when the controller is serialized.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PlayerController : Controller
{
	#region Battle
	public bool isTutorialBattle;
	public bool isTutorialChest;

	public int GetBattleTotalStats()
	{
		// Sums the tries of every battle log: logs with 3 and 2 tries give 5, and no logs give 0.
		int total = 0;
		foreach (BattleLog log in BattleLogs.mLogs.Values)
		{
			total += log.NbTry;
		}
		return total;
	}
	#endregion

	#region Map
	/// <summary>
	/// The CurrentNode setter writes LastNode only on a real change. Going from A to B leaves
	/// LastNode at A, and setting B again keeps A.
	/// </summary>
	private string mCurrentNode;
	/// Setting it keeps the previous node in LastNode.
	public string CurrentNode { get { return mCurrentNode; } set { if (value != mCurrentNode) LastNode = mCurrentNode; mCurrentNode = value; } }
	public string LastNode;
	public string CurrentMap;
	public string LastNexusID;
	public string LastNexusNodeID;
	public float iconRotation;
	[NonSerialized] public UnityMovingIcon Icon;
	[NonSerialized] public MapMovingObject OldIcon;
	[NonSerialized] public Node NewDestination;
	public bool isTutorialMap;
	public bool isTutorialInventory;
	public bool isTutorialTrade;
	public bool isTutorialIntro;
	#endregion

	#region Quests
	public Counter Counter = new Counter();
	public Logs<BattleLog> BattleLogs = new Logs<BattleLog>();
	public ConversationLogs ConversationLogs = new ConversationLogs();
	public QuestLogs QuestLogs = new QuestLogs();
	public string cQuestGiver;
	public bool mFinishedTheGame;
	/// <summary>
	/// The menu state's Continue refuses to load a demo save when this is set.
	/// </summary>
	public bool mFinishedTheDemo;
	#endregion

	#region Inventory
	public int Money { get; set; }
	#endregion
}
