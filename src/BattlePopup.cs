/*
 * Confirmation popup shown before a battle. It displays the opponent's pre-battle portrait and
 * lets the player either open the inventory or go straight into the battle. SetBattle must be
 * called with a battle id before either button is used, because both paths read battleId. Space,
 * Return and the battle button all run the same handler.
 */
using UnityEngine;
using System;

public class BattlePopup : IPopUp
{
    public string battleId;
    public GUIButton inventoryButton;
    public GUIButton battleButton;
    public TextFieldMesh textField;
    public GUIGraphic portrait;

	private const string BattlePopUpText = "Would you like to see your inventory before entering the battle?";
	
    protected override void Awake()
    {
        base.Awake();
        mFlagsContainer = PopUpFlagsContainer.NormalWindowFlags;

    }

    protected override void Start()
	{
		mFlagsContainer = FlagsContainer;
        inventoryButton.SetButtonClickedDelegate(OnInventoryClicked);
        battleButton.SetButtonClickedDelegate(OnBattleClicked);
        textField.SetText(BattlePopUpText);
    }

	public void SetBattle ( string id )
	{
        battleId = id;
        // The battle's AvatarId selects the avatar whose PreBattlePortrait material is shown in
        // the portrait.
        portrait.renderer.material = Manager<AvatarData, AvatarManager>.Instance.Get(Manager<BattleData, BattleManager>.Instance.GetData(battleId).AvatarId).PreBattlePortrait;
	}

    public override void PopUpCheckInput()
    {
        if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return))
        {
            OnBattleClicked();
        }
    }

    #region button delegates

    public void OnInventoryClicked()
    {
        LevelManager.Instance.ChangeSubState(typeof(LevelManager_SubState_Inventory), battleId );
        // Calls the base close directly, so this class's OnRealClose override does not run:
        // neither acceptDelegate nor the battle scene change happens, and the inventory substate
        // receives the battle id instead.
        base.OnRealClose(EventArgs.Empty);
    }

    public void OnBattleClicked()
    {
        OnClosed(EventArgs.Empty);
    }

    #endregion
    public override void OnRealClose(EventArgs ea)
    {
        base.OnRealClose(ea);
		
		// The accept callback runs after the base close and before the battle scene change is
		// requested.
		if(acceptDelegate != null)
		{
			acceptDelegate();
		}
		
		
		
		Manager<BattleData, BattleManager>.Instance.GoToScene(battleId);
    }

}
