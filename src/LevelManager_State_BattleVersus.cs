/// <summary>
/// Battle state variant that builds the enemy as a full player from the battle's avatar data and
/// the player from a fixed avatar record, and also hooks each new treasure chest's poker blitz
/// handler to the enemy's attack.
/// </summary>
public class LevelManager_State_BattleVersus : LevelManager_State_Battle
{
    
    public LevelManager_State_BattleVersus()
        : base()
    {
    
    }
    public override void InitializeEnemy()
    {
        PlayerController enemy;
        GameManager.CreatePlayer(out enemy, mBattle.Avatar.Data);
        mEnemy = enemy;
    }
    public override void InitializePlayer()
    {
        GameManager.CreatePlayer(out mPlayer, Manager<AvatarData, AvatarManager>.Instance.GetData("7aa3d4fa61fd96aaaf0bb1463a4c4a70"));
    }
    public override void OnNewTreasure(object sender, System.EventArgs e)
    {
        base.OnNewTreasure(sender, e);
        mEnemy.PokerBlitzAttack += (sender as Battle).CurrentChest.OnPokerBlitzAttack;
    }

}
