/*
 * Tallies one player's combat statistics and formats them as text. The constructor that takes a
 * PlayerController subscribes handlers to its events. Each damage event adds its amount to a
 * running total, and each poker-blitz attack increments a counter chosen by the combination's bit
 * position. ToString turns the counters into labelled lines, Render draws that text, and
 * FavoriteAttack picks the most-used combination.
 */
using UnityEngine;
using System;

[System.Serializable()]
public class Statistics
{
	public int totalDamageDone;
	public int totalDamageReceived;
	public int nbWins;
	public int nbLoses;
	public int totalDamageShielded;
	/// <summary>
	/// One counter per combination: slot i counts the combination whose value is 1 &lt;&lt; i, and
	/// the 11 slots match the eleven labels in ToString.
	/// </summary>
	public int[] nbPokerblitzAttack = new int[11];

	public Statistics()
	{
	}

	/// <summary>
	/// The parameterless constructor subscribes nothing, so totals on such an instance change only
	/// through the public fields or a direct PokerblitzAttack call.
	/// </summary>
	public Statistics(PlayerController controller)
	{
		controller.DamageShielded += new System.EventHandler<TEventArgs<int>>(DamageShielded);
		controller.DamageDone += new System.EventHandler<TEventArgs<int>>(DamageDone);
		controller.DamageReceived += new System.EventHandler<TEventArgs<int>>(DamageReceived);
		controller.PokerBlitzAttack += new System.EventHandler<CardCombinationEventArgs>(PokerblitzAttack);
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
		// Sparse turns a single-bit combination value into its 1-based bit position, and
		// subtracting one gives the slot; for example, value 8 yields 4, which is slot 3.
		++nbPokerblitzAttack[Sparse((int)e.combination) - 1];
	}

	//http://stackoverflow.com/questions/10923819/identify-flags-values-from-c-sharp-enum
	private static int Sparse(int n)
	{
		// Counts right shifts until n reaches zero, which is the position of the highest set bit:
		// 8 (binary 1000) takes four shifts and returns 4, and 0 returns 0.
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

			// Each slot index is shifted back into a flag value to choose its label, which
			// reverses the lookup done in PokerblitzAttack.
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
		// The whole string is rebuilt on every call, and Unity's GUI functions are meant to be
		// called from OnGUI.
		GUI.Label(rect, this.ToString());
	}

	public CardCombination FavoriteAttack()
	{
		int favorite = 0;

		// Because the test uses >=, ties go to the higher slot, and when every counter is zero the
		// last slot wins, so the result is 1 << 10.
		for (int i = 1; i < nbPokerblitzAttack.Length; ++i)
		{
			if (nbPokerblitzAttack[i] >= nbPokerblitzAttack[favorite])
				favorite = i;
		}

		return (CardCombination)(1 << favorite);
	}
}
