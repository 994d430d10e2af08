/// <summary>
/// Four suits, CLUB to SPADE, in the same order and with the same numbers as CardColor.
/// </summary>
public enum PBColorValue
{
    CLUB,
    DIAMOND,
    HEART,
    SPADE
}
