/*
 * Shows the end-of-battle result screen. It works out a score from the battle statistics and the
 * player's state, adds that score to the current profile's highScore and uploads the new total,
 * then animates the panel, portrait, sword and reward cards onto the screen. OnBattleEnd is the
 * entry point: it fills the text rows, starts spawning reward cards and runs the
 * onBeginConversation actions. When those actions finish, OnFinishActions starts OnEntrance and
 * the DisplayText count-up. A click can skip the count-up through FinishText. OnQuit picks the
 * next scene from the outcome and loseType.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ResultScreen : MonoBehaviour
{
	
	/// <summary>
	/// Set only by the versus overload of OnBattleEnd; SetText reads its Health when LevelManager
	/// reports a versus match.
	/// </summary>
	PlayerController winner;
	PlayerController loser;
	
	/// <summary>
	/// Steers OnFinishActions: only OnBegin starts the entrance, and OnEntrance moves it on to
	/// OnScreenEntrance so later calls do nothing.
	/// </summary>
	ResultScreenAction state;
	
	Battle currentBattle;
	
	public GameObject allText;
	
	public TextMesh DamageDone, DamageDoneSign, DamageDoneMult, DamageDoneText;
	/// <summary>
	/// Each int after a row of TextMesh fields is the final value SlotMachine counts up to and
	/// FinishText writes directly.
	/// </summary>
	public int ddtext;
	public TextMesh HpLeft, HpLeftSign, HpLeftMult, HpLeftText;
	public int hpltext;
	public TextMesh NbRounds, NbRoundsSign, NbRoundsMult, NbRoundsText;
	public int nbrtext;
	public TextMesh CardCombs, CardCombinationsSign, CardCombinationsMult, CardCombinations;
	public int cctext;
	public TextMesh Rage, RageSign, RageMult, RageLeft;
	public int ragetext;
	public TextMesh BattleScore, BattleScoreText, BattleScoreLost;
	public int bstext;
	public TextMesh HighScore, HighScoreText;
	public int hstext;
	
	public List<BattleConversationActionList> onBeginConversation;

	public GameObject sword;
	public GameObject swordLame;
	public GameObject swordPommeau;
	public GameObject pannel;
	public GameObject button;
	public GameObject portraitframe;
	public GameObject powercardframe;
	public GameObject topFrame;
	public GameObject bottomFrame;

	public GameObject defeatText;
	public GameObject victoryText;

	public GUIGraphic portrait;

	public List<GameObject> rewards;
	
	public float cardSpeed;
	public float delayCard;
	
	public bool isLose = false;
	public LoseType loseType;

	/// <summary>
	/// The profile's highScore before SetText added this battle's score, so OnQuit can undo the
	/// addition before recomputing.
	/// </summary>
	int prevHS;

	/// <summary>
	/// True once DisplayText has been started, either from OnFinishActions or OnQuit; OnQuit only
	/// leaves the screen after this is set.
	/// </summary>
	bool displayedScore;
	/// <summary>
	/// Set when the count-up ends or is skipped; after that, clicks in CheckInput no longer force
	/// the final values.
	/// </summary>
	bool displayedScoreFinished;

	#region Event Handling
	
	void Awake()
	{
		// Cached because OnBattleEnd needs the avatar and OnQuit needs the battle Id after the
		// battle state has moved on.
		currentBattle = Manager<BattleData, BattleManager>.Instance.Current;


		// Turning everything off and then turning only the root back on hides every child while
		// this component keeps receiving Awake, coroutines and calls.
		gameObject.SetActiveRecursively(false);
		gameObject.active = true;

		// For this one battle Id the current music fades out instead of the victory track playing;
		// OnQuit checks the same Id to choose a fixed nexus scene.
		if (Manager<BattleData, BattleManager>.Instance.Current.Id == "5ef8aa715af224e212692d90fe30afa7")
		{
			SoundManager.Instance.StopCurrentMusic(1.0f);
		}
		else
		{
			SoundManager.Instance.PlayMusic(MusicTrack.VICTORY, 1.0f);
		}
	}
	
	#endregion
	
	#region CoreComponents
	public void OnBattleEnd(BattleStatistics battleStats, int nbRounds, List<KeyValuePair<PowerCardBase,int>> treasures, bool lose, LoseType losetype)
	{
		gameObject.SetActiveRecursively(true);
		isLose = lose;
		loseType = losetype;
		state = ResultScreenAction.OnBegin;
		
		// SET AVATAR ON BATTLESCREEN EXIT !
		portrait.renderer.material = currentBattle.Avatar.PreBattlePortrait;
		// Alpha starts at zero so that OnEntrance can fade the portrait in with iTween.fadeTo on a
		// win.
		Color c = portrait.renderer.sharedMaterial.color;
		c.a = 0;
		portrait.renderer.material.color = c;
		
		// Kept so that OnQuit can call SetText again with the same inputs.
		stats = battleStats;
		nbr = nbRounds;
		
		cardLines = 0;
		displayedScore = false;
		displayedScoreFinished = false;

		// Cards are spawned while the conversation runs, one per frame, so they already exist when
		// OnEntrance checks rewards.
		if (treasures != null && treasures.Count > 0)
		{
			StartCoroutine(CreateCards(treasures));
		}

		SetText(battleStats, nbRounds);
		StartCoroutine(DoActions(onBeginConversation));
	}
	
	// A versus battle: the winner's side of the screen, the score of player 1's battle
	public void OnBattleEnd(PlayerController win, PlayerController lose, int nbRounds)
	{
		// Must be set before the main overload runs, because SetText reads winner.Health.
		winner = win;
		OnBattleEnd((LevelManager.Instance.CurrentState as LevelManager_State_Battle).playerStats, nbRounds, null, false, LoseType.Normal);
	}

	BattleStatistics stats;
	int nbr;
	int cardLines;

	/// <summary>
	/// Score = (damage done + health left + rage) × card combinations, and 0 on a loss. For
	/// example, 120 damage, 30 health and 10 rage give a subtotal of 160, shown in the NbRounds row
	/// after "=". With 3 combinations the battle score is 480. Zero combinations give a score of 0.
	/// Every row is hidden here and revealed later by DisplayText or FinishText.
	/// </summary>
	public void SetText(BattleStatistics battleStats, int nbRounds)
	{
		int totalScore = 0;
		
		DamageDone.gameObject.SetActiveRecursively(false);
		DamageDoneSign.text = "";
		DamageDone.text = StringTable.Instance.GetString("4d349db20d7cbc5ba75fbe2c43d4d8d5");
		DamageDoneMult.text = "";
		ddtext = battleStats.totalDamageDone;
		totalScore += battleStats.totalDamageDone;
		
		HpLeft.gameObject.SetActiveRecursively(false);
		HpLeftSign.text = "";
		HpLeft.text = StringTable.Instance.GetString("ddcdeb017f227a4366b2e1d61905066e");
		HpLeftMult.text = "+";
		if (LevelManager.Instance.HasVersus)
		{
			hpltext = winner.Health;
			totalScore += winner.Health; 
		}
		else
		{
			hpltext = LevelManager.Instance.Player.Health;
			totalScore += LevelManager.Instance.Player.Health; 

		}


		Rage.gameObject.SetActiveRecursively(false);
		RageSign.text = "";
		Rage.text = StringTable.Instance.GetString("3ae2650e5ea5ba1fcbc2cdcb7a8095c4");
		RageMult.text = "+";      
		ragetext = LevelManager.Instance.Player.Rage;
		totalScore += LevelManager.Instance.Player.Rage; 
		
		NbRounds.gameObject.SetActiveRecursively(false);
		NbRoundsSign.text = "";   
		NbRounds.text = StringTable.Instance.GetString("75dce171619502fcc1b92685cbbb2e91");
		NbRoundsMult.text = "=";  
		// The NbRounds row shows the subtotal before the multiplication, not a round count.
		nbrtext = totalScore;
		
		int combinations = battleStats.GetCombinations();
		
		CardCombs.gameObject.SetActiveRecursively(false);
		CardCombinationsSign.text = "";       
		CardCombs.text = StringTable.Instance.GetString("b5dce7168e13b31e30c920e797b8b939");
		CardCombinationsMult.text = "X"; 
		cctext = combinations; 
		totalScore *= combinations;

		BattleScore.gameObject.SetActiveRecursively(false);
		BattleScore.text = StringTable.Instance.GetString("55dcbf78d553c5c802b93664da8270a0");    
		BattleScoreLost.text = "";

		if(isLose)
		{
			BattleScoreLost.text = StringTable.Instance.GetString("c6d0ff13dbb6395396006a1c155503dc");   
			// The row values for a loss stay filled in; only the battle score drops to zero.
			totalScore = 0;
		}
		
		bstext = totalScore;
		prevHS = GameManager.Instance.Profiles.Current.mPlayerStats.highScore;
		
		HighScore.gameObject.SetActiveRecursively(false);
		// highScore works as a running sum of battle scores. Each call to SetText adds to it,
		// which is why OnQuit restores prevHS before calling SetText again.
		GameManager.Instance.Profiles.Current.mPlayerStats.highScore += totalScore;   
		HighScore.text = StringTable.Instance.GetString("9d970b68e0ced7d9fb65e09f665351ab");
		hstext = GameManager.Instance.Profiles.Current.mPlayerStats.highScore;

		// Upload score to back office
		GameManager.Instance.propulsor.UploadScore(GameManager.Instance.Profiles.Current.mPlayerStats.highScore);

	}
	
	/// <summary>
	/// Reveals one row every half second and starts its count-up, then marks the display as
	/// finished 2.5 s after the last row, which is how long a count-up lasts. It is started by name
	/// so that CheckInput and OnQuit can stop it by name.
	/// </summary>
	public IEnumerator DisplayText()
	{
		yield return new WaitForSeconds(1);

		DamageDone.gameObject.SetActiveRecursively(true);
		StartCoroutine("SlotMachine", 0);
		yield return new WaitForSeconds(0.5f);

		HpLeft.gameObject.SetActiveRecursively(true);
		StartCoroutine("SlotMachine", 1);
		yield return new WaitForSeconds(0.5f);

		Rage.gameObject.SetActiveRecursively(true);
		StartCoroutine("SlotMachine", 2);
		yield return new WaitForSeconds(0.5f);

		NbRounds.gameObject.SetActiveRecursively(true);
		StartCoroutine("SlotMachine", 3);
		yield return new WaitForSeconds(0.5f);

		CardCombs.gameObject.SetActiveRecursively(true);
		StartCoroutine("SlotMachine", 4);
		yield return new WaitForSeconds(0.5f);

		BattleScore.gameObject.SetActiveRecursively(true);
		StartCoroutine("SlotMachine", 5);
		yield return new WaitForSeconds(0.5f);

		HighScore.gameObject.SetActiveRecursively(true);
		StartCoroutine("SlotMachine", 6);
		yield return new WaitForSeconds(2.5f);
		displayedScoreFinished = true;
	}
	
	/// <summary>
	/// The index 0 to 6 picks both the target TextMesh and its final value, in the same order
	/// DisplayText reveals the rows. An index outside that range leaves nbMax at 0.
	/// </summary>
	IEnumerator SlotMachine(int text)
	{
		TextMesh t = new TextMesh();

		switch (text)
		{
		case 0:
			t = DamageDoneText;
			break;
		case 1:
			t = HpLeftText;
			break;
		case 2:
			t = RageLeft;
			break;
		case 3:
			t = NbRoundsText;
			break;
		case 4:
			t = CardCombinations;
			break;
		case 5:
			t = BattleScoreText;
			break;
		case 6:
			t = HighScoreText;
			break;
		}
	
		int start = 0;
		int nbMax = 0;

		switch (text)
		{
		case 0:
			nbMax = ddtext;
			break;
		case 1:
			nbMax = hpltext;
			break;
		case 2:
			nbMax = ragetext;
			break;
		case 3:
			nbMax = nbrtext;
			break;
		case 4:
			nbMax = cctext;
			break;
		case 5:
			nbMax = bstext;
			break;
		case 6:
			nbMax = hstext;
			break;
		}
		
		float dur = 2.5f;
		float ndur = 0.015f;
		float rate = 0.005f;

		float nb = start;
		float time = 0;

		// The step is nbMax / (2.5 / 0.015), about nbMax / 166.7, so 500 goes up by 3 per pass.
		// Each wait resumes no earlier than the next frame, so the count may stop at the 2.5 s
		// limit short of the target.
		while ((time += Time.deltaTime) < dur && !(nb > nbMax))
		{
			if (t != null)
				t.text = ((int)nb).ToString();
			nb += (nbMax - start) / (dur / ndur);
			// Clamping keeps the last shown value from passing the target; the line after the loop
			// then writes the exact final value.
			if (nb > nbMax)
				nb = nbMax;
			yield return new WaitForSeconds(rate);
		}

		if (t != null)
			t.text = nbMax.ToString();
	}

	/// <summary>
	/// Shows every row at once with its final value, for a click that skips the count-up.
	/// </summary>
	void FinishText()
	{
		DamageDone.gameObject.SetActiveRecursively(true);
		DamageDoneText.text = ddtext.ToString();
		
		HpLeft.gameObject.SetActiveRecursively(true);
		HpLeftText.text = hpltext.ToString();

		Rage.gameObject.SetActiveRecursively(true);
		RageLeft.text = ragetext.ToString();
		
		NbRounds.gameObject.SetActiveRecursively(true);
		NbRoundsText.text = nbrtext.ToString();
		
		CardCombs.gameObject.SetActiveRecursively(true);
		CardCombinations.text = cctext.ToString();
		
		BattleScore.gameObject.SetActiveRecursively(true);
		BattleScoreText.text = bstext.ToString();
		
		HighScore.gameObject.SetActiveRecursively(true);
		HighScoreText.text = hstext.ToString();

		displayedScoreFinished = true;
	}
	#endregion
	
	void Update()
	{
	}
	
	/// <summary>
	/// Creates one card object per unit of each treasure's count, so a pair (card, 2) gives two
	/// objects, one per frame. The list replaces rewards, which OnEntrance and PlaceCards then
	/// read.
	/// </summary>
	IEnumerator CreateCards(List<KeyValuePair<PowerCardBase, int>> treasures)
	{
		if (treasures != null)
		{
			rewards = new List<GameObject>();

			foreach (KeyValuePair<PowerCardBase, int> i in treasures)
			{
				for (var k = 0; k < i.Value; k++)
				{
					GameObject powercard = Instantiate(BattleValue.Instance.PowercardCard, BattleValue.Instance.treasuresDistributionPosition.Position, Quaternion.identity) as GameObject;
					
					PowerCardObject powercardObject = powercard.GetComponentInChildren<PowerCardObject>();
					
					// The PowerCardObject is configured and then destroyed, so only the card's
					// visuals remain, without its own behaviour.
					powercardObject.mUsesCount = 1;
					powercardObject.SetPowerCard(i.Key, true, true);
					powercardObject.mButtons[0].gameObject.active = false;
					
					powercardObject.transform.parent.localScale = new Vector3(0.73f, 0.73f, 1);
					Object.Destroy(powercardObject);
					
					rewards.Add(powercard);
					
					yield return null;
				}
			}
		}
	}
	
	/// <summary>
	/// After 4 s, each reward card slides over cardSpeed seconds from the distribution point to the
	/// first slot of treasuresLine1, one card after another.
	/// </summary>
	IEnumerator PlaceCards()
	{
		yield return new WaitForSeconds(4);
		
		float timer = 0;
		
		Vector3 currentPos = BattleValue.Instance.treasuresDistributionPosition.Position;
		
		foreach (var card in rewards)
		{
			timer = 0;
			while(timer < cardSpeed )
			{
				float ratio = timer / cardSpeed;
				card.transform.position = Vector3.Lerp(currentPos, BattleValue.Instance.treasuresLine1[0].Position, ratio);
				
				timer += Time.deltaTime;
				yield return null;
			}
			
			// Snaps the card to its slot, because the lerp ratio stops just short of 1.
			card.transform.position = BattleValue.Instance.treasuresLine1[0].Position;
			
			yield return new WaitForSeconds(1);

			// cardLines is reset to 0 in OnBattleEnd and raised only by SetCardResults, so these
			// loops run only after that method has filled card rows.
			for (int i = 0; i < cardLines; i++)
			{
				DamageDone.gameObject.SetActiveRecursively(true);
				yield return new WaitForSeconds(1);
			}

			for (int i = 0; i < cardLines; i++)
			{
				HpLeft.gameObject.SetActiveRecursively(true);
				yield return new WaitForSeconds(1);
			}

			for (int i = 0; i < cardLines; i++)
			{
				NbRounds.gameObject.SetActiveRecursively(true);
				yield return new WaitForSeconds(1);
			}

			for (int i = 0; i < cardLines; i++)
			{
				CardCombs.gameObject.SetActiveRecursively(true);
				yield return new WaitForSeconds(1);
			}

			for (int i = 0; i < cardLines; i++)
			{
				Rage.gameObject.SetActiveRecursively(true);
				yield return new WaitForSeconds(1);
			}
		}
	}
	
	/// <summary>
	/// Reuses up to five score rows to list treasures: the card's name pair goes in the label and
	/// its count in the Mult column. cardLines ends as the number of rows filled.
	/// </summary>
	void SetCardResults(List<KeyValuePair<PowerCardBase, int>> treasures)
	{
		if (treasures != null)
		{
			for (int i = 0; i < treasures.Count && i < 5; i++)
			{	
				PowerCardBase tmp = treasures[i].Key;

				switch (i)
				{
				case 0:
					DamageDoneSign.text = "";
					DamageDoneMult.text = treasures[i].Value.ToString();
					DamageDoneText.text = "";
					DamageDone.text = tmp.Name + " " + tmp.Name2;
					cardLines = 1;
					break;
				case 1:
					HpLeftSign.text = "";
					HpLeftMult.text = treasures[i].Value.ToString();
					HpLeftText.text = "";
					HpLeft.text = tmp.Name + " " + tmp.Name2;
					cardLines = 2;
					break;
				case 2:
					NbRoundsSign.text = "";
					NbRoundsMult.text = treasures[i].Value.ToString();
					NbRoundsText.text = "";
					NbRounds.text = tmp.Name + " " + tmp.Name2;
					cardLines = 3;
					break;
				case 3:
					CardCombinationsSign.text = "";
					CardCombinationsMult.text = treasures[i].Value.ToString();
					CardCombinations.text = "";
					CardCombs.text = tmp.Name + " " + tmp.Name2;
					cardLines = 4;
					break;
				case 4:
					RageSign.text = "";
					RageMult.text = treasures[i].Value.ToString();
					RageLeft.text = "";
					Rage.text = tmp.Name + " " + tmp.Name2;
					cardLines = 5;
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Uses the same reveal sequence as the loops in PlaceCards, without moving any card.
	/// </summary>
	public IEnumerator DisplayCardResults()
	{
		yield return new WaitForSeconds(4f);

		for (int i = 0; i < cardLines; i++)
		{
			DamageDone.gameObject.SetActiveRecursively(true);

			yield return new WaitForSeconds(1);
		}

		for (int i = 0; i < cardLines; i++)
		{
			HpLeft.gameObject.SetActiveRecursively(true);
			
			yield return new WaitForSeconds(1);
		}

		for (int i = 0; i < cardLines; i++)
		{
			NbRounds.gameObject.SetActiveRecursively(true);
			
			yield return new WaitForSeconds(1);
		}

		for (int i = 0; i < cardLines; i++)
		{
			CardCombs.gameObject.SetActiveRecursively(true);
			
			yield return new WaitForSeconds(1);
		}

		for (int i = 0; i < cardLines; i++)
		{
			Rage.gameObject.SetActiveRecursively(true);
			
			yield return new WaitForSeconds(1);
		}
		
	}

	public Coroutine PlaceReceivedCards()
	{
		// Started by name so that OnQuit can stop it with StopCoroutine("PlaceCards"); returning
		// the Coroutine lets OnEntrance wait for it to finish.
		return StartCoroutine("PlaceCards");
	}
	
	public IEnumerator OnEntrance()
	{
		state = ResultScreenAction.OnScreenEntrance;
		
		pannel.SetActiveRecursively(true);

		// Only the outcome's own heading stays visible, because the panel was just activated with
		// all its children.
		if (isLose)
		{
			victoryText.SetActiveRecursively(false);
		}
		else
		{
			defeatText.SetActiveRecursively(false);
		}

		pannel.animation.Play("entrance");
		pannel.animation.CrossFadeQueued("idle", 0.5f);

		yield return new WaitForSeconds(1);
		button.SetActiveRecursively(true);
		
		topFrame.gameObject.active = true;
		iTween.fadeFrom(topFrame, 0.5f, null, null);
		
		bottomFrame.gameObject.active = true;
		iTween.fadeFrom(bottomFrame, 0.5f, null, null);

		
		yield return new WaitForSeconds(0.5f);

		if (!isLose)
		{
			// The portrait frame and the portrait fade in only on a win; the grab animation below
			// still plays either way.
			iTween.fadeFrom(portraitframe, 0.5f, 0, null);
			yield return null;
			
			portraitframe.SetActiveRecursively(true);
			
			yield return new WaitForSeconds(0.5f);
			
			iTween.fadeTo(portrait.gameObject, 0.5f, 0, 1);
		}
		
		portraitframe.animation.Play("grab");

		SoundManager.Instance.DelayPlaySound("ResultScreen/Pokerblitz_Card_Mouseclick", false, 0.1f);
		
		// Waits until the grab animation has finished before the sword drops.
		while(portraitframe.animation.isPlaying)
		{
			yield return null;
		}
		
		sword.gameObject.active = true;
		sword.animation.Play("resultScreen_SwordDownAnim");
		SoundManager.Instance.DelayPlaySound("ResultScreen/Battle_Transition_Sequence_Swords", false, 0.1f);
		yield return new WaitForSeconds(sword.animation["resultScreen_SwordDownAnim"].length);
		
		swordLame.SetActiveRecursively(true);
		swordLame.animation.Play("blueSphere01");
		
		swordPommeau.SetActiveRecursively(true);
		swordPommeau.animation.Play("blueSphere02");
		
		// Waits for the longer of the two sphere animations so that both have finished before the
		// card frame fades.
		yield return new WaitForSeconds(Mathf.Max(swordLame.animation["blueSphere01"].length, swordPommeau.animation["blueSphere02"].length));
		
		iTween.fadeTo(powercardframe, 0.5f, null, 1);
		yield return null;
		
		// Reward cards are placed only on a win. OnEntrance ends only when every card has been
		// moved.
		if (rewards.Count > 0 && !isLose)
		{
			powercardframe.SetActiveRecursively(true);
			SoundManager.Instance.DelayPlaySound("ResultScreen/Pokerblitz_Card_Mouseclick", false, 0.1f);
			yield return PlaceReceivedCards();
		}
	}
	
	/// <summary>
	/// Runs each action list in turn and waits for its isFinish flag, checked every fixed update,
	/// before starting the next. A null list goes straight to OnFinishActions.
	/// </summary>
	public IEnumerator DoActions(List<BattleConversationActionList> actions)
	{
		if (!BattleValue.Instance.battleScreenGo.animation.IsPlaying("OnBeginConversation"))
		{
			BattleValue.Instance.battleScreenGo.animation.Play("OnBeginConversation");
		}
		
		if (actions != null)
		{
			foreach (BattleConversationActionList action in actions)
			{
				StartCoroutine(action.Activate());
				
				while (!action.isFinish)
				{
					yield return new WaitForFixedUpdate();
				}
			}
		}
		
		OnFinishActions();
	}
	
	
	/// <summary>
	/// Only the OnBegin state does anything. It starts the panel entrance and the score count-up
	/// side by side.
	/// </summary>
	public void OnFinishActions()
	{
		switch (state)
		{
		case ResultScreenAction.OnBegin:
			StartCoroutine(OnEntrance());
			StartCoroutine("DisplayText");
			displayedScore = true;
			break;
		case ResultScreenAction.OnScreenEntrance:
			break;
		case ResultScreenAction.OnEnd:
			break;
		}
	}
	
	
	#region GUIManagement
	
	/// <summary>
	/// Escape quits at any time. A click while the count-up is running stops it and jumps to the
	/// final numbers.
	/// </summary>
	public void CheckInput()
	{
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			OnQuit();
		}
		
		if (Input.GetMouseButtonDown(0) && !displayedScoreFinished)
		{			
			StopCoroutine("DisplayText");
			// Stopping by name ends every SlotMachine count-up that DisplayText started by name.
			StopCoroutine("SlotMachine");
			
			FinishText();
			displayedScoreFinished = true;
			
			return;
		}
	}
	
	public void OnQuit()
	{
		// The first quit before the score is shown redoes the scoring and shows it instead of
		// leaving; only a later call leaves the screen.
		if (!displayedScore)
		{			
			// SetText already added this battle's score in OnBattleEnd
			GameManager.Instance.Profiles.Current.mPlayerStats.highScore = prevHS;
			SetText(stats, nbr);
			
			StopCoroutine("PlaceCards");
			StartCoroutine("DisplayText");
			displayedScore = true;
			
			return;
		}
		// Clearing the button's delegate keeps further clicks from starting another scene change.
		button.GetComponent<UnityButton>().SetButtonClickedDelegate(null);
		
		if (isLose)
		{
			switch(loseType)
			{
			case LoseType.Normal:
				(LevelManager.Instance.CurrentState as LevelManager_State_Battle).OnLose();
				break;
			case LoseType.Restart:
				// The level named "null" is loaded first, and then the same battle's scene is
				// requested again by its Id.
				Application.LoadLevel("null");
				Manager<BattleData, BattleManager>.Instance.GoToScene(Manager<BattleData, BattleManager>.Instance.Current.Id);
				break;
			case LoseType.ReturnToNexus:
				Manager<NexusData, NexusManager>.Instance.GoToScene(LevelManager.Instance.Player.LastNexusID, false);
				break;
			}
		}
		else
		{
			if (currentBattle.Id == "5ef8aa715af224e212692d90fe30afa7")
			{
				Debug.Log("ENTER!");

				Manager<NexusData, NexusManager>.Instance.GoToScene("cf10cb1760e7c8e7491b3ff06399ca69", false);
			}
			else
			{
				LevelManager.Instance.GoToLastScene();
			}
		}
		
		
	}
	#endregion
}
