/*
 * Shows a quit menu whose four buttons are bound in Start. Every choice closes this popup through
 * OnClosed: save writes the game first, while menu and quit open a SubQuitPopup with type MENU or
 * GAME. Releasing Escape acts as cancel.
 */
using UnityEngine;

public class QuitPopup : IPopUp
{
	public GUIButton saveButton;
    public GUIButton menuButton;
	public GUIButton quitButton;
	public GUIButton cancelButton;
	
	protected override void Awake()
    {
        base.Awake();
    }
	
	protected override void Start()
    {
        // Sets the flags before the button delegates are bound.
        mFlagsContainer = PopUpFlagsContainer.OnAllFlags;
        saveButton.SetButtonClickedDelegate(OnSaveClicked);
        quitButton.SetButtonClickedDelegate(OnQuitClicked);
        cancelButton.SetButtonClickedDelegate(OnCancelClicked);
        menuButton.SetButtonClickedDelegate(OnMenuClicked);
	}
	
    public void OnMenuClicked()
    {
        // This popup closes before the sub-popup is created. QuitType is set on the new popup
        // right after Create returns.
        OnClosed(System.EventArgs.Empty);
        var popup = IPopUp.Create<SubQuitPopup>();
        popup.QuitType = SubQuitPopup.QuitGameType.MENU;
    }
	
	public override void PopUpCheckInput()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            OnCancelClicked();
        }
	}
	
	public void OnSaveClicked()
    {
        GameManager.Instance.Save(true);
		OnClosed( System.EventArgs.Empty);
	}
	
	public void OnCancelClicked()
    {
		OnClosed( System.EventArgs.Empty);
	}
	
	public void OnQuitClicked()
    {
        OnClosed( System.EventArgs.Empty);
        var popup = IPopUp.Create<SubQuitPopup>();
        popup.QuitType = SubQuitPopup.QuitGameType.GAME;
	}
}
