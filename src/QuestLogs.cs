/*
 * Keyed collection of QuestLog entries for a save. ChangeStatus edits only a log's pending status,
 * and OnGame pushes all logs onto the live quests.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class QuestLogs
{
	#region Member
	
	public SerializableDictionary<String, QuestLog> mLogs;
	#endregion //Member	
	
	#region Constructor
	
	public QuestLogs()
	{

		mLogs = new SerializableDictionary<string, QuestLog>();
	}
	
	#endregion //Constructor
	
	public QuestLog Get(String index)
	{
		QuestLog log = null;
		
		mLogs.TryGetValue(index, out log);
		
		return log;
	}
	
	public void Clear() {
		mLogs = new SerializableDictionary<string, QuestLog>();
	}
	
	public void Add(String index, QuestLog log)
	{
		// An existing id keeps its first log.
		if (!mLogs.ContainsKey(index))
		{
			mLogs.Add(index, log);
		}
	}

	public bool HasQuest(String index)
	{
		return mLogs.ContainsKey(index);
	}

	public void OnGame() {
		// every quest starts again from this log
		foreach (Quest quest in Manager<Quest, QuestManager>.Instance.sortedList) {
			// All quests are deactivated first, then logged statuses applied, then logged quests
			// reloaded, so every status is in place before any quest's Load runs.
			quest.ChangeQuestStatus(QuestStatusType.DESACTIVATED);
		}

		foreach (QuestLog qLog in mLogs.Values) {
			qLog.SetQuestStatus ();
		}

		foreach (QuestLog qLog in mLogs.Values) {
			qLog.ReloadQuest ();
		}
	}

    public void ChangeStatus(String index, QuestStatusType status) {
		QuestLog qLog = Get(index);
		// Unknown ids are ignored.
		if (qLog != null) {
			qLog.tempStatus = status;
		}
	}

	public int GetFoundQuestCount() {
		int nb =0;
		foreach(KeyValuePair<string, QuestLog> qLog in mLogs) {
			// Counts logs whose pending status has an enum value above zero: pending statuses with
			// values 0, 2 and 3 give a count of 2.
			if(qLog.Value.tempStatus > 0) {
				nb++;
			}
		}
		return nb ;
	}


}
