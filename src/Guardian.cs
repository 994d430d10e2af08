/*
 * A map marker tied to one battle: it draws its texture centred on a node and, when activated,
 * opens a NewBattlePopup set to that battle.
 */
using UnityEngine;

public class Guardian
{
    #region Members

    public Texture2D mTexture;
    Rect mRectangle;
    public string mBattleId;

    #endregion //Members

    #region Constructor

    public Guardian(string battleId, Node node, Texture2D texture)
    {
        mBattleId = battleId;
        mTexture = texture;
        // Centres the texture on the node: a 64x32 texture at node position (100, 50) gives the
        // rectangle (68, 34, 64, 32).
        mRectangle = new Rect(node.Position.x - texture.width * 0.5f, node.Position.y - texture.height * 0.5f, texture.width, texture.height);
    }

    #endregion //Constructor

    #region Properties

    public string BattleId
    {
        get
        {
            return mBattleId;
        }
    }

    #endregion //Properties

    #region Methods

    public void Activate()
    {
        NewBattlePopup npop = IPopUp.Create<NewBattlePopup>();
        npop.SetBattle(mBattleId);
    }

    public void Render()
    {
        GUI.DrawTexture(mRectangle, mTexture);
    }
    #endregion //Methods
}
