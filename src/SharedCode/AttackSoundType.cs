/// <summary>
/// Seven values; NONE is last at six, while OLDHITSOUND is the default zero.
/// </summary>
public enum AttackSoundType
{
    OLDHITSOUND,
    EDGED,
    ARROW,
    BLUNT,
    WEAPONLESS,
    MAGICAL,
    NONE
}
