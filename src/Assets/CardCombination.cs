using System;

// The poker combinations in rank order, one bit each; VOID is the start value of a search and the
// Begin* values are unfinished hands that can still become a straight or a flush.
[Flags]
public enum CardCombination : uint
{
	VOID = 0,
	None = 1,
	OnePair = 2,
	TwoPair = 4,
	ThreeOfAKind = 8,
	Straight = 16,
	Flush = 32,
	FullHouse = 64,
	FourOfAKind = 128,
	FiveOfAKind = 256,
	StraightFlush = 512,
	RoyalFlush = 1024,
	BeginStraight = 2048,
	BeginFlush = 4096,
	BeginStraightFlush = 8192,
	BeginRoyalFlush = 16384,
}
