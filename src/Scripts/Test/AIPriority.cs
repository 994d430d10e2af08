/// <summary>
/// Score weights that GetPointPotential takes the maximum of for each stack; a higher number marks
/// a combination the AI prefers, e.g. a five-card flush (60) outranks a five-card straight (50).
/// </summary>
public static class AIPriority
{
    public static int mNumberApTo = 4;

    public static int mRoyalFlush   = 100;
    public static int m5StraightFlush   = 90;
    public static int mFourOfAKind  = 80;
    public static int mFullHousse   = 70;
    public static int m5Flush       = 60; 
    public static int m4Flush       = 25;
    public static int m3Flush       = 4;
    public static int m2Flush       = 2;
    public static int m5Straight    = 50;
    public static int m4Straight    = 20;
    public static int m3Straight    = 2;
    public static int m2Straight    = 1;
    public static int mThreeOfAKind = 40;
    public static int mtwoPair      = 30;
    public static int mOnePair      = 10;
    
}
