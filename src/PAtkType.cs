/// <summary>
/// Four named values, each a separate power-of-two bit; no value is zero or one.
/// </summary>
public enum PAtkType
{   
    isImmune = 2,
    isResist = 4,
    isWeak = 8,
    isFumble = 16
}
