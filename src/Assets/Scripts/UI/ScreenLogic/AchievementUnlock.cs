/*
 * Asks the AchievementPopup on the UI camera to show the next queued achievement.
 */
using UnityEngine;

public class AchievementUnlock: MonoBehaviour
{
	public TextMesh title;
	
	public void AnimFinished()
	{
		Debug.Log ("Anim Finished 2");
		GameManager.Instance.UICamera.GetComponent<AchievementPopup>().ShowNextAchievement();
	}
}
