/// <summary>
/// Ten tracks with NONE last at nine; BATTLE is the default zero.
/// </summary>
public enum MusicTrack
{
    BATTLE,
    DEEPWALKERCAMP,
    WORLDMAP,
    MAINMENU,
    SCARREDGATE,
    VICTORY,
    BOSS,
    DEEPWALKSIEGE,
    WIND,
    NONE
}
