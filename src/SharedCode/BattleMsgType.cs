/// <summary>
/// Nine battle message kinds with mixed prefixes, eReceivedDmg at zero through eModdedRageValue at
/// eight.
/// </summary>
public enum BattleMsgType
{    
    eReceivedDmg,
    eDead,
    eOpenTreasure,
    eDefeated,
    eDamaged,
    newBattleRound,
    battleStart,
    battleEnd,
    eModdedRageValue
}
