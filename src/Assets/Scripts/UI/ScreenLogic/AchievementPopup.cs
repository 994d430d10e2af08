/*
 * Queues achievement name keys and shows them one at a time in a popup loaded from Resources. Each
 * key is looked up in StringTable, and the result is written to the popup's title text meshes
 * before the popup animation restarts. AchievementUnlock.AnimFinished calls ShowNextAchievement
 * back to move through the queue.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class AchievementPopup: MonoBehaviour
{
	GameObject achievementPopup;
	AchievementUnlock achievementUnlock;
	Queue <string> queue;
	/// <summary>
	/// Set while a popup is showing, so new requests only queue up; it is cleared only when
	/// ShowNextAchievement finds the queue empty.
	/// </summary>
	bool animated;

	void Awake()
	{
		queue = new Queue<string>();
		achievementPopup = Instantiate(Resources.Load ("UI/Achievement_HighScoreList/achievementsUnlock")) as GameObject;
		achievementUnlock = achievementPopup.GetComponent<AchievementUnlock>();
		achievementPopup.transform.parent = this.gameObject.transform;
		animated = false;
	}

	public void ShowAchievementPopup(string name)
	{
		queue.Enqueue(name);
		if (!animated)
			ShowNextAchievement();

	}

	public void ShowNextAchievement()
	{
		if (queue.Count==0)
		{
			animated = false;
			return;
		}
		Debug.Log ("queue size = "+queue.Count);
		animated = true;
		string s = queue.Dequeue();

		foreach (TextMesh text in achievementUnlock.title.GetComponentsInChildren<TextMesh>(true))
		{
			text.text = StringTable.Instance.GetString(s);
		}
		
		// Rewinding to zero makes each popup replay the animation from its start.
		achievementPopup.animation["achievementUnlock"].time = 0.0f;
		achievementPopup.animation.Play ("achievementUnlock");
	}
}
