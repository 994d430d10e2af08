/// <summary>
/// Five values with Normal at zero, the value unassigned fields of this type hold.
/// </summary>
public enum AI_Pokerblitz_type
{
    Normal,
    Defence,
    Smart,
    Easy,
    Offensif

}
