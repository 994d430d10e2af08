using UnityEngine;
using System.Collections.Generic;
using System;

public class AchievementHighScore: MonoBehaviour
{
	const float ACHIEVEMENT_Y_OFFSET = -116.0f;
	const float HIGHSCORE_Y_OFFSET = -50.0f;
	const int MAX_HIGHSCORE = 15;
	const int ACHIEVEMENTS_PER_PAGE = 7;
	float hsStartY;
	public GameObject AchievementGui;
	public GameObject HighScoreGui;
	
	public Texture2D AchievementTexture;
	public Texture2D HighScoreTexture;
	
	public GUIButton closeButton;
	
	public GUIRadioButtonGroup buttonGroup;
	public GUIRadioButton achievementButton;
	public GUIRadioButton leaderboardButton;

	/// <summary>
	/// The bool key is the unlocked flag captured when the row was built.
	/// </summary>
	List<KeyValuePair<bool, GameObject>> achievements;
	List<GameObject> highscores;
	string[] defNames;

	public GUIButton prevButton;
	public GUIButton nextButton;
	
	int page;
	
	int nextScreen;
	
	bool active;   //switch to prevent bug where going back and forth between screens makes that screen pop forever, even if you 
					//click on the other screen
	bool hidden;
	
	bool sorted;   //boolean indicating whether or not we should sort this time
	
	// Use this for initialization
	void Awake() 
	{
		AchievementGui.SetActiveRecursively (false);
		HighScoreGui.SetActiveRecursively (false);

		closeButton.SetButtonClickedDelegate (CloseDelegate);
		
		achievementButton.SetButtonClickedDelegate(AchievementDelegate);
		leaderboardButton.SetButtonClickedDelegate(LeaderboardDelegate);
		
		achievements = new List<KeyValuePair<bool, GameObject>>();
		highscores = new List<GameObject>();
		defNames = new string[]{"Nova", "Quill", "Marlo", "Brisk", "Tavi", "Oren", "Kestrel", "Dusk", "Rook", "Copper", "Vale", "Ember", "Sable", "Jinx", "Zephyr"};
		hsStartY = 0.0f;
		
		prevButton.SetButtonClickedDelegate(prevPageAchievements);
		nextButton.SetButtonClickedDelegate(nextPageAchievements);
		
		page = 0;
		active = false;
		nextScreen = -1;
		
		hidden = true;
		sorted = false;
	}
	
	void Start()
	{
		Debug.Log("START");
		active = true;
		//if player requested to open while already in animation, time it that it appears when animation finishes
		if (nextScreen == 0)
			ShowAchievements();
		else if (nextScreen == 1)
			ShowHighScore();
	}

	/// <summary>
	/// Requests that arrive before Start, or while the dialog is hidden, are stored in nextScreen.
	/// They are replayed from Start or from EnterAnimFinished.
	/// </summary>
	public void ShowAchievements() {
		Debug.Log ("ShowAchievements");
		
		//if achievementscreen isn't finished initializing, return to wait for the start
		if (!active)
		{
			nextScreen = 0;
			return;
		}
		
		//if account screen isn't opened yet, play anim now that it's ready then set nextScreen
		if (hidden)
		{
			PlayActiveAnim();
			nextScreen = 0;
			return;
		}

		foreach (KeyValuePair<bool, GameObject> achievement in achievements) {
			GameObject.Destroy (achievement.Value);		//get rid of old ones always in case you earned a new achievement in the meantime
		}
		achievements.Clear ();


		HighScoreGui.SetActiveRecursively (false);
		AchievementGui.SetActiveRecursively (true);

		buttonGroup.ToggleSelection(0);

		gameObject.renderer.material.mainTexture = AchievementTexture;
			
		//which ones do i show?
		int minIndex = page*ACHIEVEMENTS_PER_PAGE;
		// maxIndex is exclusive, e.g. page 2 covers indices 14 to 20.
		int maxIndex = (page+1)*ACHIEVEMENTS_PER_PAGE;
		
		if (achievements.Count == 0)
		{
			//if no player, show all locked
			if (GameManager.Instance.Profiles.Current==null)
			{
				int i = 0;
				foreach (Achievement ach in Manager<Achievement, AchievementManager>.Instance.sortedList)
				{
					if (i>=minIndex)
						LoadAchievement(ach, i);
					i++;
					if ((i >= Manager<Achievement, AchievementManager>.Instance.sortedList.Count) ||
						(i >= maxIndex))
						break;
				}
			}
			else
			{
				
				List<Achievement> achList = GameManager.Instance.Profiles.Current.mPlayerStats.achievements;
				//sort here
				if (!sorted)
				{
					sorted = true;
					// This sorts the profile's own achievement list in place. It runs once per
					// opening, because CloseDelegate clears sorted, so paging keeps the same
					// order.
					achList.Sort(AchievementSort);
				}
				for (int i=minIndex; (i<achList.Count)&&(i<maxIndex); i++)
				{
					LoadAchievement(achList[i], i);
				}
			}
		}
	}
	

	/// <summary>
	/// Unlocked achievements come first, most recent unlock first. Locked ones compare equal, so
	/// their relative order is not fixed by this sort.
	/// </summary>
	int AchievementSort(Achievement ach1, Achievement ach2)
	{
		
		if (ach1.unlocked && ach2.unlocked)
		{
			int comp = DateTime.Compare(ach1.unlockTime, ach2.unlockTime);
			if (comp<0)					//ach1 comes before ach2 chronologically so ach2 comes first
				return 1;
			else if (comp>0)
				return -1;
			else
				return 0;
		}
		if (ach1.unlocked)
			return -1;
		if (ach2.unlocked)
			return 1;
					  
		return 0;
	}
	void LoadAchievement(Achievement ach, int i)
	{
		GameObject achievementPrefab = Instantiate(Resources.Load ("UI/Achievement_HighScoreList/Achievement_InfoGroup")) as GameObject;
		achievementPrefab.SetActiveRecursively(true);

		achievementPrefab.transform.position = new Vector3(achievementPrefab.transform.position.x, 
			achievementPrefab.transform.position.y + (i-page*ACHIEVEMENTS_PER_PAGE)*ACHIEVEMENT_Y_OFFSET,  //y offset amount times position 
			achievementPrefab.transform.position.z);
		
		
		AchievementInfo acci = achievementPrefab.GetComponent<AchievementInfo>();
		//set title
		foreach (TextMesh title in acci.title.GetComponentsInChildren<TextMesh>())
		{
			title.text = StringTable.Instance.GetString(ach.mName);
		}
		//set desc
		foreach (TextMesh desc in acci.desc.GetComponentsInChildren<TextMesh>())
		{
			string productString = ach.value;
			if (ach.mType == AchievementType.Defeat)	//replace with avatar name
			{
				// For Defeat achievements, value holds an avatar key, so its localized name is
				// used in the description.
				AvatarData ad = Manager<AvatarData, AvatarManager>.Instance.GetData(productString);
				productString = ad.LocaleName;
				Debug.Log ("avatar name = "+productString);
			}
			desc.text = string.Format(StringTable.Instance.GetString(ach.mDesc),StringTable.Instance.GetString(productString));
		}
		
		//hide progress bar if no bar acheivement
		if (!ach.bar)
		{
			acci.progressBar.active = false;
			acci.progressBarBG.active = false;
			foreach (TextMesh progText in acci.progressText.GetComponentsInChildren<TextMesh>())
			{
				progText.active = false;
			}
		}
		//set icon / unlock / unlockdate
		if (ach.unlocked)
		{
			Debug.Log (ach.icon);
			Texture icon = Resources.Load (ach.icon) as Texture;
			acci.icon.renderer.material.mainTexture  = icon;		
			
			foreach (TextMesh unlocked in acci.unlocked.GetComponentsInChildren<TextMesh>())
			{
				unlocked.text = StringTable.Instance.GetString("ba060292187d5f8b73b985ea0eac4ee5");
			}
			
			foreach (TextMesh unlockTime in acci.unlockDate.GetComponentsInChildren<TextMesh>())
			{
				unlockTime.text = ach.unlockTime.ToString("MMM d, yyyy h:mm tt");
			}
			
		}
		else
		{
			acci.icon.renderer.material.mainTexture  = Resources.Load ("ACH_LOCKED_ALL") as Texture2D;		
			
			if (ach.bar)
			{
				acci.progressBar.active = true;
				acci.progressBarBG.active = true;
				//set progress bar filled amount
				acci.progressBar.transform.localScale = new Vector3(
						ach.curValue/float.Parse(ach.value), acci.progressBar.transform.localScale.y, acci.progressBar.transform.localScale.z);
				
				string progresString = ach.curValue+"/"+ach.value;
				//set progress bar text
				foreach (TextMesh progresText in acci.progressText.GetComponentsInChildren<TextMesh>())//"153/200";
				{
					progresText.text = progresString;
					progresText.active = true;
				}
			}
		}
		
		// This runs after the progress setup so that unlocked entries also hide the progress
		// objects they contain.
		ArrangeVisibility(acci, ach.unlocked);
		achievements.Add(new KeyValuePair<bool, GameObject>(ach.unlocked, achievementPrefab));
	}
	
	public void ArrangeVisibility(AchievementInfo ai, bool unlocked)
	{
		//if unlocked hide progress, show unlocked
		if (unlocked)
		{
			ai.progressBar.gameObject.SetActiveRecursively(false);
			ai.progressBarBG.gameObject.SetActiveRecursively(false);
			ai.progressText.SetActiveRecursively(false);
		}
		else
		{
			ai.unlocked.SetActiveRecursively(false);
			ai.unlockDate.SetActiveRecursively(false);
		}
	}
	
	public void ShowHighScore() {
		
		//if account screen isn't finished initializing, return to wait for the start
		if (!active)
		{
			nextScreen = 1;
			return;
		}
		
		//if account screen isn't opened yet, play anim now that it's ready then set nextScreen
		if (hidden)
		{
			PlayActiveAnim();
			nextScreen = 1;
			return;
		}

		AchievementGui.SetActiveRecursively (false);
		HighScoreGui.SetActiveRecursively (true);
		
		//grab 15 players
		//grab player if there
		//show them
		buttonGroup.ToggleSelection(1);


		gameObject.renderer.material.mainTexture = HighScoreTexture;

		foreach (GameObject score in highscores) {
			GameObject.Destroy (score);		//get rid of old ones always in case the profile or its scores changed in the meantime
		}
		highscores.Clear ();

		if (highscores.Count == 0)
		{
			for (int i = 0; i<MAX_HIGHSCORE; i++)
			{
				GameObject scorePrefab = Instantiate(Resources.Load ("UI/Achievement_HighScoreList/Highscore_PlayerInfoGroup")) as GameObject;
				if (i==0)
					hsStartY = scorePrefab.gameObject.transform.position.y;
				HighScoreInfo hsi = scorePrefab.GetComponent<HighScoreInfo>();
				foreach (TextMesh text in hsi.battlesWon.GetComponentsInChildren<TextMesh>())
				{
					if (i==0)
						text.text = ""+1;
					else
						text.text = ""+((i+1)*2+(i/2-2));
				}
				foreach (TextMesh text in hsi.name.GetComponentsInChildren<TextMesh>())
				{
					text.text = defNames[i];
				}
				foreach (TextMesh text in hsi.score.GetComponentsInChildren<TextMesh>())
				{
					// Sample scores grow with the row index, e.g. i=0 gives 1273-2 = 1271, i=1
					// gives 2546-201-2 = 2343, i=2 gives 3819+293-402-2 = 3708, and i=14 gives
					// 19095+14357-2814-2 = 30636.
					text.text = ""+((i+1)*1273+(i/2*(i/2)*293)-i*201-2);
				}
				
				highscores.Add (scorePrefab);
			}
			//add the new highscore in there if you have highscore
			if (GameManager.Instance.Profiles.Current != null)
			{
				GameObject scorePrefab = Instantiate(Resources.Load ("UI/Achievement_HighScoreList/Highscore_PlayerInfoGroup")) as GameObject;
				HighScoreInfo hsi = scorePrefab.GetComponent<HighScoreInfo>();
				foreach (TextMesh text in hsi.battlesWon.GetComponentsInChildren<TextMesh>())
				{
					text.text = ""+GameManager.Instance.Profiles.Current.mPlayerStats.gamesWon;
				}
				foreach (TextMesh text in hsi.name.GetComponentsInChildren<TextMesh>())
				{
					text.text = GameManager.Instance.Profiles.Current.Name;
				}
				foreach (TextMesh text in hsi.score.GetComponentsInChildren<TextMesh>())
				{
					text.text = ""+GameManager.Instance.Profiles.Current.mPlayerStats.highScore;
				}
				highscores.Add (scorePrefab);
			}
		}
		
		// Sorting runs before ranks and positions are assigned, so with a profile there are 16
		// rows and the lowest score drops to the hidden tail.
		highscores.Sort(ScoreSort);
		
		int i2;
		// There are always at least MAX_HIGHSCORE rows because the sample rows are added first.
		// defNames must hold at least that many names.
		for (i2 = 0; i2<MAX_HIGHSCORE; i2++)
		{
			highscores[i2].SetActiveRecursively (true);
			HighScoreInfo hsi = highscores[i2].GetComponent<HighScoreInfo>();
			foreach (TextMesh text in hsi.rank.GetComponentsInChildren<TextMesh>())
			{
				text.text = ""+(i2+1);
			}
			highscores[i2].transform.position = new Vector3(highscores[i2].transform.position.x, 
				hsStartY + i2*HIGHSCORE_Y_OFFSET,  //y offset amount times position 
				highscores[i2].transform.position.z);
		}
		
		for (; i2<highscores.Count; i2++)
			highscores[i2].SetActiveRecursively (false);
		
	}
	
	int ScoreSort(GameObject go1, GameObject go2)
	{
		//sort by: highscore
		HighScoreInfo hsi1 = go1.GetComponent<HighScoreInfo>();
		HighScoreInfo hsi2 = go2.GetComponent<HighScoreInfo>();
		
		// Scores are read back from the displayed text, so every score text, including the
		// profile's highScore, must parse as an int. The order is descending.
		int comp = (int.Parse(hsi1.score.GetComponent<TextMesh>().text).CompareTo(int.Parse(hsi2.score.GetComponent<TextMesh>().text)));
		
		if (comp>0)
			return -1;
		else if (comp<0)
			return 1;
		else
			return 0;
	}
	
	public void PlayActiveAnim()
	{
		gameObject.animation["settings_enter"].time = 0.0f;
		gameObject.animation.Play("settings_enter");
		
		// hidden is cleared before the animation finishes so that the replayed request in
		// EnterAnimFinished gets past the hidden check.
		hidden = false;
	}
	
	public void CloseDelegate() {
		//let anim run while hiding
		gameObject.animation.Play ("settings_leave");
		
		//buttons are active again
		InterfaceLink.instance.SetButtonsActive(true);
		//hide achievements too
		foreach (KeyValuePair<bool, GameObject> pairs in achievements)
		{
			pairs.Value.SetActiveRecursively(false);
		}
		
		for (int i = 0; i<highscores.Count; i++)
			highscores[i].SetActiveRecursively (false);
		//dialog is hidden again
		hidden = true;
		
		// Clearing sorted makes the next opening re-sort, so achievements earned while the dialog
		// was closed are picked up. page is kept.
		sorted = false;
			
	}	

	//This is the callback that gets called when the fade-in animation is finished.
	public void EnterAnimFinished() 
	{
		gameObject.transform.position = new Vector3(0.0f, 0.0f, 0.0f);
		// nextScreen is never reset, so each finished enter animation reopens the screen that was
		// last requested.
		if (nextScreen==0)
			ShowAchievements();
		else if (nextScreen==1)
			ShowHighScore();
	}
	
	public void AchievementDelegate()
	{
		for (int i = 0; i<highscores.Count; i++)
			highscores[i].SetActiveRecursively (false);
		Debug.Log ("AchievementDelegate");
		ShowAchievements();
	}
	
	public void LeaderboardDelegate()
	{
		foreach (KeyValuePair<bool, GameObject> pairs in achievements)
		{
			pairs.Value.SetActiveRecursively(false);
		}
		Debug.Log ("LeaderboardDelegate");
		ShowHighScore();
	}
	
	public void nextPageAchievements()
	{
		int numAchievements = 0;
		if (GameManager.Instance.Profiles.Current == null)
		{ 
			numAchievements = Manager<Achievement, AchievementManager>.Instance.DataDictionary.Count;
		}
		else
		{
			numAchievements = GameManager.Instance.Profiles.Current.mPlayerStats.achievements.Count;
		}
		
		// Paging forward stops when nothing lies past the current page, e.g. with 14 achievements,
		// page 1 is the last.
		if ((page+1)*ACHIEVEMENTS_PER_PAGE >= numAchievements)
		{
			return;
		}

		page++;
		ShowAchievements();
	}
	public void prevPageAchievements()
	{
		if (page<=0)
		{
			page = 0;
			return;
		}
		
		page--;
		ShowAchievements();
	}

	void OnGUI() 
	{ 
		// Escape closes the dialog only while it is shown.
		if (!hidden && Input.GetKeyUp(KeyCode.Escape)) {
			CloseDelegate();
		}
	}
}
