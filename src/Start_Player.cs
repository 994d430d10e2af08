/// <summary>
/// Names three start options; an unset Start_Player defaults to RANDOM, the zero value.
/// </summary>
public enum Start_Player { RANDOM, PLAYER, ENEMY }
