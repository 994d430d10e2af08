using System;

// The poker combinations in rank order, one bit each; VOID is the start value of a search and the
// Begin* values are unfinished hands that can still become a straight or a flush. OnPair and OnTrip are the AI's names
// for OnePair and ThreeOfAKind, each declared before it so that ToString (a lock's text, an attack's type) gives the latter.
[Flags]
public enum CardCombination : uint
{
	VOID = 0,
	None = 1,
	OnPair = OnePair,
	OnePair = 2,
	TwoPair = 4,
	OnTrip = ThreeOfAKind,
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
