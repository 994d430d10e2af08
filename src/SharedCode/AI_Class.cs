/// <summary>
/// Four AI classes, Warrior through Boss, numbered zero to three by default.
/// </summary>
public enum AI_Class
{
    Warrior,
    Rogue,
    Mage,
    Boss
}
