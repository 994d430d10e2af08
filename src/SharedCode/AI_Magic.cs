/// <summary>
/// Four magic values, White at zero through Darkness at three, using default numbering.
/// </summary>
public enum AI_Magic
{
    White,
    Black,
    Red,
    Darkness
}
