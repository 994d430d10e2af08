/// <summary>
/// Four suit values in alphabetical order, Clubs at zero through Spades at three.
/// </summary>
public enum CardColor
{
    Clubs,
    Diamonds,
    Hearts,
    Spades
}
