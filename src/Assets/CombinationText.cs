/*
 * Maps a CardCombination to its display text by looking up a fixed key in StringTable for each
 * named combination.
 */
using UnityEngine;

public class CombinationText
{
	public static string GetText(CardCombination comb)
	{
		switch (comb)
		{
			case CardCombination.OnePair:
				return StringTable.Instance.GetString("619d96753974d4f9385ae5cd45ae5fea");
			case CardCombination.TwoPair:
				return StringTable.Instance.GetString("1c6e3d97e38ca9bd747b43fc31bd7a1e");
			case CardCombination.ThreeOfAKind:
				return StringTable.Instance.GetString("5f801a7da6d19a4f48a1fc6ff14b11e2");
			case CardCombination.Straight:
				return StringTable.Instance.GetString("0ea2a7707cd3cf5b3fcf03edcc423954");
			case CardCombination.Flush:
				return StringTable.Instance.GetString("817db624eea98423c3d74f9d740586b9");
			case CardCombination.FullHouse:
				return StringTable.Instance.GetString("5b458c97f043370a7c7bc781efbb32a9");
			case CardCombination.FourOfAKind:
				return StringTable.Instance.GetString("671755e2e2bd4b385f53c4d607180744");
			case CardCombination.FiveOfAKind:
				return StringTable.Instance.GetString("cb164161b3014a3a3d09dccfa18e8520");
			case CardCombination.StraightFlush:
				return StringTable.Instance.GetString("6c3d20108c15b7cce886935ed1dc04e4");
			case CardCombination.RoyalFlush:
				return StringTable.Instance.GetString("36ca23334b6eaa8ae9acbbb118ec7276");
			// None, which CanDrag uses to mean no combination, and any other unlisted value get an
			// empty string, so callers receive no text rather than an error.
			default:
				return "";
		}
	}
}
