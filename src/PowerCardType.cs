/// <summary>
/// Eight card categories numbered in declaration order, so None comes last at seven.
/// </summary>
public enum PowerCardType
{
    Blessing,
    Secret,
    Ally,
    Runic,
    Trophy,
    Quest,
    HackSilver,
    None
}
