/*
 * Public references to the icon, text objects and progress bar graphics of one achievement entry;
 * it has no logic of its own.
 */
using UnityEngine;

public class AchievementInfo : MonoBehaviour {
	public GUIGraphic icon;
	public GameObject title;
	public GameObject desc;
	public GameObject unlocked;
	public GameObject unlockDate;
	public GUIGraphic progressBar;
	public GUIGraphic progressBarBG;
	public GameObject progressText;
}
