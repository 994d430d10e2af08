using UnityEngine;

public class Guardian
{
    #region Members

    public Texture2D mTexture;
    Rect mRectangle;
    public string mBattleId;

    #endregion //Members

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
