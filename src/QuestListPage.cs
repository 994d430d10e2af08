/*
 * Holds a fixed set of QuestListElement rows, filled in order, and forwards their clicks to the
 * QuestLogPopup.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuestListPage : MonoBehaviour {

	public List<QuestListElement> mQuestElements;
	public QuestLogPopup mOwner;
	private int mCount;
	
	public void Init(QuestLogPopup owner) 
	{
		mOwner = owner;
		foreach (QuestListElement element in mQuestElements)
		{
			element.Reset();
		}
		mCount = 0;
	}
	
	public void AddQuest(Quest quest)
	{
		// Callers check isFull first, because an index past the list throws
		// ArgumentOutOfRangeException.
		mQuestElements[mCount].SetQuest(quest, this);
		++mCount;
	}
	
	public void OnElementClick(QuestListElement caller)
	{
		mOwner.OnQuestElementButtonClicked(caller);
	}
	
	public bool isEmpty()
	{
		return (mCount == 0);
	}
	
	public bool isFull()
	{
		return (mCount == mQuestElements.Count);
	}
}
