/// <summary>
/// Specializes the generic Manager base for Achievement, adding no members of its own.
/// </summary>
public class AchievementManager : Manager<Achievement, AchievementManager>
{
}
