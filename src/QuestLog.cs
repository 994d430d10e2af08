/*
 * Saved state of one quest: its id, a pending status and the quest giver. SetQuestStatus writes
 * the pending status onto the live quest taken from QuestManager, and ReloadQuest reloads that
 * quest.
 */
using UnityEngine;
using System;

[Serializable]
public class QuestLog
{
	#region Member
	
	/// <summary>
	/// Changed by QuestLogs.ChangeStatus; the live quest only sees it when SetQuestStatus runs.
	/// </summary>
	public QuestStatusType tempStatus;
	
	public string mQuestId;
	
	public string QuestGiver;
	#endregion //Member
	
	
	#region Constructor
	
	public QuestLog(Quest quest)
	{
		mQuestId = quest.Id;
	}
	
	#endregion //Constructor


	public void SetQuestStatus() {
		Debug.Log("SetQuestStatus " + StringTable.Instance.GetString(Manager<Quest, QuestManager>.Instance.Get(mQuestId).Name));
		Debug.Log("Status " + tempStatus);
		Manager<Quest, QuestManager>.Instance.Get(mQuestId).QuestStatus =  tempStatus;
	}

	public void ReloadQuest() {
		Manager<Quest, QuestManager>.Instance.Get(mQuestId).Load();
	}
}
