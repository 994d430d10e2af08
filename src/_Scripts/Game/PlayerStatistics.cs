/*
 * Tracks what happens during one battle and folds it into a player's long-term record.
 * BattleStatistics subscribes to a PlayerController's damage, poker-blitz and power-card events
 * and adds up counts as the battle runs. The chest flag is set separately through ChestOpened.
 * After the battle, UpdatePlayerStats takes that object, updates the career counters, pushes named
 * stats through GameManager's propulsor, runs VerifyAchievements against the player's achievement
 * entries, and then uploads.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class BattleStatistics
{
	public int totalDamageDone;
	public int totalDamageReceived;
	public int totalDamageShielded;
	/// <summary>
	/// One counter per poker-blitz combination: slot k counts attacks whose combination value is 1
	/// &lt;&lt; k, so the 11 slots cover the flags 1 through 1 &lt;&lt; 10.
	/// </summary>
	public int[] nbPokerblitzAttack = new int[11];
	public int powerCardsUsed;
	public bool treasure;
	public string battleId = string.Empty;

	public BattleStatistics(PlayerController controller, string id)
	{
		// Counting starts as soon as the object is built, so it has to be created before the
		// battle's first event is raised.
		controller.DamageShielded += new System.EventHandler<TEventArgs<int>>(DamageShielded);
		controller.DamageDone += new System.EventHandler<TEventArgs<int>>(DamageDone);
		controller.DamageReceived += new System.EventHandler<TEventArgs<int>>(DamageReceived);
		controller.PokerBlitzAttack += new System.EventHandler<CardCombinationEventArgs>(PokerblitzAttack);
		controller.PowerCardUsed += new System.EventHandler(PowerCardUsed);

		battleId = id;
	}

	public void ChestOpened()
	{
		treasure = true;
	}

	private void PowerCardUsed(object sender, System.EventArgs e)
	{
		this.powerCardsUsed++;
	}

	private void DamageShielded(object sender, TEventArgs<int> e)
	{
		this.totalDamageShielded += e.Info;
	}

	private void DamageDone(object sender, TEventArgs<int> e)
	{
		this.totalDamageDone += e.Info;
	}

	private void DamageReceived(object sender, TEventArgs<int> e)
	{
		this.totalDamageReceived += e.Info;
	}

	public void PokerblitzAttack(object sender, CardCombinationEventArgs e)
	{
		// Maps a single-flag combination to its slot. Sparse returns the position of the highest
		// set bit plus one, so subtracting one gives k for the value 1 << k.
		++nbPokerblitzAttack[Sparse((int)e.combination) - 1];
	}

	//http://stackoverflow.com/questions/10923819/identify-flags-values-from-c-sharp-enum
	private static int Sparse(int n)
	{
		// Counts the right shifts needed to empty n, which is its bit length. Example: n = 4
		// (binary 100) shifts to 2, then 1, then 0, giving 3, which PokerblitzAttack turns into
		// slot 2.
		int numBits = 0;

		while (n != 0)
		{
			numBits++;
			n >>= 1;
		}

		return numBits;
	}

	override public string ToString()
	{
		System.Text.StringBuilder builder = new System.Text.StringBuilder();

		builder.AppendLine(string.Format("Total damage done = {0}", totalDamageDone));
		builder.AppendLine(string.Format("Total damage received = {0}", totalDamageReceived));
		builder.AppendLine(string.Format("Total damage shielded = {0}", totalDamageShielded));

		for (int i = 0; i < nbPokerblitzAttack.Length; ++i)
		{
			string result = string.Empty;

			// Rebuilds the flag from the slot index, the reverse of the Sparse mapping, to pick
			// the label.
			switch ((CardCombination)(1 << i))
			{
				case CardCombination.None:
					result += "Number of Fumble attack done = ";
					break;
				case CardCombination.OnePair:
					result += "Number of Pair attack done = ";
					break;
				case CardCombination.TwoPair:
					result += "Number of Two Pair attack done = ";
					break;
				case CardCombination.ThreeOfAKind:
					result += "Number of Three of a Kind attack done = ";
					break;
				case CardCombination.Straight:
					result += "Number of Straight attack done = ";
					break;
				case CardCombination.Flush:
					result += "Number of Flush attack done = ";
					break;
				case CardCombination.FullHouse:
					result += "Number of Full House attack done = ";
					break;
				case CardCombination.FourOfAKind:
					result += "Number of Four of a Kind attack done = ";
					break;
				case CardCombination.FiveOfAKind:
					result += "Number of Five of a Kind attack done = ";
					break;
				case CardCombination.StraightFlush:
					result += "Number of Straight Flush attack done = ";
					break;
				case CardCombination.RoyalFlush:
					result += "Number of Royal Flush attack done = ";
					break;
			}

			result += nbPokerblitzAttack[i].ToString();

			builder.AppendLine(result);
		}

		return builder.ToString();
	}

	public void Render(Rect rect)
	{
		GUI.Label(rect, this.ToString());
	}

	public CardCombination FavoriteAttack()
	{
		// Scans for the largest count, and because the comparison is >=, ties go to the higher
		// slot. Example: counts 3, 5, 5, then zeros pick slot 2 and return 1 << 2. With every
		// count at zero, the last slot wins and the result is 1 << 10.
		int favorite = 0;

		for (int i = 1; i < nbPokerblitzAttack.Length; ++i)
		{
			if (nbPokerblitzAttack[i] >= nbPokerblitzAttack[favorite])
				favorite = i;
		}

		return (CardCombination)(1 << favorite);
	}

	public int GetCombinations()
	{
		// Counts the distinct combinations used at least once this battle, not the total number of
		// attacks. This value feeds both the Pokerface achievement and STAT_CARD_COMBINATIONS.
		int combinations = 0;

		for (int i = 0; i < nbPokerblitzAttack.Length; ++i)
		{
			if (nbPokerblitzAttack[i] > 0)
			{
				combinations++;
			}
		}

		return combinations;
	}
}

[System.Serializable()]
public class PlayerStatistics
{
	public int highScore;
	public int gamesWon;		//tab. stats
	private int gamesLost;
	/// <summary>
	/// Signed streak: positive values count consecutive wins and negative values count consecutive
	/// losses.
	/// </summary>
	private int winningStreak;
	private int cardActivations;
	private int hackCollected;
	private int dmgDone;
	/// <summary>
	/// Excluded from serialization, so after a reload this counter starts again from the default of
	/// zero; it only grows on wins.
	/// </summary>
	[System.NonSerialized]
	private int consecutiveBattles;
	private int gamesNoCards;
	private int totAchievements;
	private int treasures;
	public int maxMoney;

	public List<Achievement> achievements;
	public bool finished;

	public PlayerStatistics()
	{
		gamesWon = 0;
		gamesLost = 0;
		winningStreak = 0;
		cardActivations = 0;
		hackCollected = 0;
		dmgDone = 0;
		consecutiveBattles = 0;
		gamesNoCards = 0;
		totAchievements = 0;
		highScore = 0;
		maxMoney = 0;
		finished = false;
		
		achievements = new List<Achievement>();

		// Requires the AchievementManager to be loaded before a PlayerStatistics is created; later
		// progress updates go to the entries added here.
		foreach(Achievement achie in Manager<Achievement, AchievementManager>.Instance.sortedList)
		{
			achievements.Add(achie.Clone());
		}
	}

	public void UpdatePlayerStats(BattleStatistics stats, bool lost)
	{
		maxMoney = Math.Max(maxMoney, LevelManager.Instance.Player.Money);

		if(lost)
		{
			gamesLost++;
			// A loss resets a positive streak before counting down. Example: streak 3, then a loss
			// gives 0, then -1; a second loss gives -2.
			if (winningStreak > 0)
				winningStreak = 0;
			winningStreak--;
		}
		else
		{
			gamesWon++;

			// The mirror case: streak -2 followed by a win becomes 0, then 1.
			if (winningStreak < 0)
				winningStreak = 0;

			winningStreak++;
			consecutiveBattles++;
			if(stats.treasure)
				treasures++;
		}

		// Damage adds up whether the battle was won or lost, but treasures and consecutive battles
		// count only on a win.
		dmgDone += stats.totalDamageDone;

		// Power-card counts and every stat push except achievements happen only after a win, so a
		// lost battle leaves those platform stats at their previous values.
		if (!lost)
		{
			if(stats.powerCardsUsed == 0)
			{
				gamesNoCards++;
			}

			cardActivations += stats.powerCardsUsed;

			GameManager.Instance.propulsor.UpdateStats("STAT_STREAK", winningStreak);
			GameManager.Instance.propulsor.UpdateStats("STAT_DAMAGE", dmgDone);
			GameManager.Instance.propulsor.UpdateStats("STAT_NO_CARDS", gamesNoCards);
			GameManager.Instance.propulsor.UpdateStats("STAT_POWERCARDS", cardActivations);
			GameManager.Instance.propulsor.UpdateStats("STAT_QUESTS", LevelManager.Instance.Player.QuestLogs.GetFoundQuestCount());
			GameManager.Instance.propulsor.UpdateStats("STAT_LOOT", maxMoney);
			GameManager.Instance.propulsor.UpdateStats("STAT_CONTINUOUS_BATTLES", consecutiveBattles);
			GameManager.Instance.propulsor.UpdateStats("STAT_CARD_COMBINATIONS", stats.GetCombinations());
			GameManager.Instance.propulsor.UpdateStats("STAT_TREASURES", treasures);
			GameManager.Instance.propulsor.UpdateStats("STAT_ALLIES", LevelManager.Instance.Player.mInventory.mCurrentItems[PowerCardType.Ally].Count);
			GameManager.Instance.propulsor.UpdateStats("STAT_TOTAL_BATTLES", LevelManager.Instance.Player.GetBattleTotalStats());
			int numCards = 0;
			// Sums the inventory count over every PowerCardType value; unlike the Powercards
			// achievement, no type is left out.
			foreach(PowerCardType type in System.Enum.GetValues(typeof(PowerCardType)))
			{
				numCards += LevelManager.Instance.Player.mInventory.mCurrentItems[type].Count;
			}
			GameManager.Instance.propulsor.UpdateStats("STAT_POWERCARDS_ALL", numCards);
		}

		// Achievements are checked after the counters above are updated so they see this battle's
		// results. STAT_ACHIEVEMENTS is sent after that so it includes anything just unlocked, and
		// UploadStats comes last.
		VerifyAchievements(stats, lost);
		GameManager.Instance.propulsor.UpdateStats("STAT_ACHIEVEMENTS", totAchievements);
		GameManager.Instance.propulsor.UploadStats();


	}

	public void UpdateAchievementValues()
	{
		// Entries whose id the manager no longer returns are dropped, and the rest take the
		// current target and icon. Removal waits for a second list because removing from
		// achievements inside the foreach would break the enumerator.
		List<Achievement> ToRemove = new List<Achievement>();
		foreach (Achievement achie in achievements)
		{
			Achievement data = Manager<Achievement, AchievementManager>.Instance.Get(achie.mId);
			if (data == null)
				ToRemove.Add(achie);
			else
			{
				if (data.value != achie.value)
				{
					achie.value = data.value;
					// Targets are strings parsed as integers, and progress is clamped to a lowered
					// target. Example: a target changed from 50 to 30 with curValue 42 leaves
					// curValue at 30.
					if (achie.curValue > int.Parse(achie.value))
						achie.curValue = int.Parse(achie.value);
				}
				achie.icon = data.icon;
				// Sends every unlocked achievement to the platform again when the platform is in
				// use.
				if (achie.unlocked && GameManager.Instance.usePropulsorSteam)
				{
					GameManager.Instance.propulsor.UnlockAchievement(achie.mId);
				}
			}
		}

		for (int i = 0; i < ToRemove.Count; i++)
			achievements.Remove(ToRemove[i]);
	}

	public void VerifyAchievements(BattleStatistics stats, bool lost)
	{
		// Unlocked entries are sent again and skipped. Counter types raise curValue to the tracked
		// total only when it is larger, mostly only on a win, and each true result from
		// UnlockAchievement adds to totAchievements. Treasures, PlayAllBattles, Allies and
		// Powercards update progress even after a loss.
		foreach (Achievement achie in achievements)
		{
			if (achie.unlocked)
			{
				GameManager.Instance.propulsor.UnlockAchievement(achie.mId);
				continue;
			}

			switch (achie.mType)
			{
				case AchievementType.Cardmaster:
					if (gamesNoCards > achie.curValue && !lost)
						achie.curValue = gamesNoCards;
					if (achie.UnlockAchievement(false))
						totAchievements++;
					break;
				case AchievementType.Collector:
					// Reads totAchievements as it stands at this point in the loop, so unlocks
					// from later entries in the list are not counted until the next call.
					if (totAchievements > achie.curValue && !lost)
						achie.curValue = totAchievements;
					if (achie.UnlockAchievement(false))
						totAchievements++;
					break;
				case AchievementType.Damage:
					if (dmgDone > achie.curValue && !lost)
						achie.curValue = dmgDone;
					if (achie.UnlockAchievement(false))
						totAchievements++;
					break;
				case AchievementType.DieHard:
					if(consecutiveBattles > achie.curValue && !lost)
						achie.curValue = consecutiveBattles;
					if (achie.UnlockAchievement(false))
						totAchievements++;
					break;
				case AchievementType.Discovery:
					int foundQuests = LevelManager.Instance.Player.QuestLogs.GetFoundQuestCount();
					if (foundQuests > achie.curValue && !lost)
						achie.curValue = foundQuests;
					if (achie.UnlockAchievement(false))
						totAchievements++;
					break;
				case AchievementType.Loot:
					if (maxMoney > achie.curValue && !lost)
						achie.curValue = maxMoney;
					if (achie.UnlockAchievement(false))
						totAchievements++;
					break;
				case AchievementType.Pokerface:
					if (stats.GetCombinations() > achie.curValue && !lost)
						achie.curValue = stats.GetCombinations();
					if (achie.UnlockAchievement(false))
						totAchievements++;
					break;
				case AchievementType.Power:
					if (cardActivations > achie.curValue && !lost)
						achie.curValue = cardActivations;
					if(achie.UnlockAchievement(false))
						totAchievements++;
					break;
				case AchievementType.Streak:
					if (winningStreak > achie.curValue && !lost)
						achie.curValue = winningStreak;
					if (achie.UnlockAchievement(false))
						totAchievements++;
					break;
				case AchievementType.Defeat:
					// Looks up the battle by the id given to BattleStatistics, then that battle's
					// avatar. achie.value holds an avatar id, and the achievement unlocks on a win
					// against that avatar.
					AvatarData avatar = Manager<AvatarData, AvatarManager>.Instance.GetData(Manager<BattleData, BattleManager>.Instance.GetData(stats.battleId).AvatarId);
					if (avatar.Id == achie.value && !lost)
					{
						if (achie.UnlockAchievement(true))
							totAchievements++;
					}
					break;
				case AchievementType.Treasures:
					if(treasures > achie.curValue)
						achie.curValue = treasures;
					if (achie.UnlockAchievement(false))
						totAchievements++;
					break;
				case AchievementType.HpLeft:
					// Unlocks on a win that ends with the player's health at or below the target.
					// Example: with a target of 10, having 7 health left unlocks it and having 11
					// does not.
					if(LevelManager.Instance.Player.GetHealth() <= int.Parse(achie.value) && !lost)
					{
						if (achie.UnlockAchievement(true))
							totAchievements++;
					}
					break;
				case AchievementType.PlayAllBattles:
					

					Debug.Log("LOGS COUNT = " + LevelManager.Instance.Player.BattleLogs.mLogs.Count);
					if (LevelManager.Instance.Player.BattleLogs.mLogs.Count > achie.curValue)
						achie.curValue = LevelManager.Instance.Player.BattleLogs.mLogs.Count;

					// Requires the number of battle logs to equal the target exactly and every
					// logged battle to be won, except one specific battle key that is exempt from
					// the win check.
					if (LevelManager.Instance.Player.BattleLogs.mLogs.Count == int.Parse(achie.value))
					{
						//Check if all battles won.
						bool wonAll = true;
						foreach (KeyValuePair<string, BattleLog> logKeyValuePair in LevelManager.Instance.Player.BattleLogs.mLogs)
						{
							Debug.Log("key = " + logKeyValuePair.Key);
							if ((!logKeyValuePair.Value.HasWin) && (logKeyValuePair.Key != "47131c2a5a6adb4a23b5cdca9a2678bc"))
							{
								Debug.Log("Lost battle! key = " + logKeyValuePair.Key);
								Debug.Log("Lost battle! id = " + logKeyValuePair.Value.Id);
								Debug.Log("Lost battle! tries = " + logKeyValuePair.Value.NbTry);
								wonAll = false;
								break;
							}
						}

						if (wonAll)
						{
							if (achie.UnlockAchievement(true))
								totAchievements++;
						}
					}
					break;
				case AchievementType.Allies:
					var allies = LevelManager.Instance.Player.mInventory.mCurrentItems[PowerCardType.Ally];
					if (allies.Count > achie.curValue)
						achie.curValue = allies.Count;
					if (achie.UnlockAchievement(false))
						totAchievements++;
					break;
				case AchievementType.Powercards:
					int tempValue = 0;
					foreach(PowerCardType type in System.Enum.GetValues(typeof(PowerCardType)))
					{
						if(type == PowerCardType.Quest 
							|| type == PowerCardType.Trophy 
							|| type == PowerCardType.HackSilver)
						{
							//ignore
						}
						else
						{
							tempValue += LevelManager.Instance.Player.mInventory.mCurrentItems[type].Count;

							if (type == PowerCardType.Runic)
							{
								PowerCardBase cardRunicCopy = Manager<PowerCardBase, PowercardManager>.Instance.Get(@"f5ecc5ef58459b77caa065c15f29d0c6");
								var stackedCopy = LevelManager.Instance.Player.mInventory.mCurrentItems[PowerCardType.Runic];
								// Sorts the Runic list in place with the inventory as comparer,
								// because BinarySearch only gives valid results on a list sorted
								// by the same comparer. Each of the two specific runic cards found
								// there is subtracted from the count.
								stackedCopy.Sort(LevelManager.Instance.Player.mInventory);
								int foundResult = stackedCopy.BinarySearch(cardRunicCopy, LevelManager.Instance.Player.mInventory);
								if (foundResult >= 0)
									tempValue--;

								cardRunicCopy = Manager<PowerCardBase, PowercardManager>.Instance.Get(@"a4fd8a8f55825adb03621b3964ff85b3");
								foundResult = stackedCopy.BinarySearch(cardRunicCopy, LevelManager.Instance.Player.mInventory);
								if (foundResult >= 0)
									tempValue--;
							}
						}
					}
					if (tempValue > achie.curValue)
						achie.curValue = tempValue;
					if (achie.UnlockAchievement(false))
						totAchievements++;
					break;
				case AchievementType.Finished:
					Debug.Log("AchievementType.Finished!!!");
					if(LevelManager.Instance.Player.mFinishedTheGame)
					{
						if (achie.UnlockAchievement(true))
							totAchievements++;
					}
					break;
				case AchievementType.None:
				default:
					// None or any unhandled type throws, which also stops UpdatePlayerStats before
					// its STAT_ACHIEVEMENTS push and its upload.
					throw new Exception("Verify Achievement. achievement type not in case.");
			}
		}
	}

	public void EndGameAchievement()
	{
		// The Finished check runs first, so an unlock here is already in totAchievements when the
		// Collector pass below compares against it.
		foreach (Achievement achie in achievements)
		{
			if (achie.mType == AchievementType.Finished)
			{
				if(achie.unlocked)
					continue;

				if (finished)
				{
					if (achie.UnlockAchievement(true))
						totAchievements++;
				}
			}
		}

		foreach (Achievement achie in achievements)
		{
			if (achie.mType == AchievementType.Collector)
			{
				if (achie.unlocked)
					continue;
				if (totAchievements > achie.curValue)
					achie.curValue = totAchievements;
				if (achie.UnlockAchievement(false))
					totAchievements++;
				// Stops after the first locked Collector entry; unlocked Collector entries are
				// skipped and do not end the loop.
				break;
			}
		}
	}
}
