/*
 * A quit menu offering save-and-quit, quit without saving, and cancel; QuitType picks whether
 * quitting returns to the menu or exits the application. QuitType has to be set before Start,
 * which picks the button texts from it. Quit without saving goes through a separate confirmation
 * popup whose accept and cancel delegates point back here. Save and quit saves, waits two seconds,
 * then quits.
 */
using System.Collections;
using UnityEngine; 

public class SubQuitPopup : IPopUp
{
    public enum QuitGameType
    {
        MENU, GAME
    }
    public GameObject ConfirmationPopup;
    private ConfirmPopUp confirmPopup;

    public GUIButton saveButton;
    public GUIButton quitButton;
    public GUIButton cancelButton;

    public TextMesh SaveText;
    public TextMesh QuitText;
    public TextMesh CancelText;

    protected QuitGameType quitType;
    public QuitGameType QuitType
    {
        get { return quitType; }
        set { quitType = value; }
    }

    protected override void Start()
    {
        mFlagsContainer = PopUpFlagsContainer.OnAllFlags;
        saveButton.SetButtonClickedDelegate(OnSaveClicked);
        quitButton.SetButtonClickedDelegate(CallConfirmation);
        cancelButton.SetButtonClickedDelegate(OnCancel);
        switch (quitType)
        {
            case QuitGameType.MENU:
                SaveText.text = StringTable.Instance.GetString("2f153005bdb41c2b4fd27b7936545ae6");
                QuitText.text = StringTable.Instance.GetString("94c4eb93fab29179d600a117b03c59a2");
                break;
            case QuitGameType.GAME:
                SaveText.text = StringTable.Instance.GetString("3e2f81cb18bad6c52773f053df027578");
                QuitText.text = StringTable.Instance.GetString("8c58d13d87221355effedc97d6ae3b79");
                
                break;
        }
    }

    public void OnCancel()
    {
        OnClosed(System.EventArgs.Empty);
    }

    public void OnSaveClicked()
    {
        // The coroutine runs on GameManager rather than on this popup, so it does not stop if this
        // popup is disabled or destroyed after OnClosed below.
        GameManager.Instance.StartCoroutine(SaveAndQuit());
        OnClosed(System.EventArgs.Empty);
    }

    IEnumerator SaveAndQuit()
    {
        // Setting this flag first stops PopUpCheckInput from opening the confirmation during the
        // two-second wait.
        LevelManager.Instance.IsSavingAndQuitting = true;
        GameManager.Instance.Save(true);
        yield return new WaitForSeconds(2.0f);
        Quit();
    }

    public void OnQuitClicked()
    {
        Destroy(confirmPopup.gameObject);
        confirmPopup = null;
        // Reloads via GameManager.Load before leaving, in place of saving.
        GameManager.Instance.Load();
        Quit();


    }

    void Quit()
    {
        OnClosed(System.EventArgs.Empty);
        switch (quitType)
        {
            case QuitGameType.MENU:
                LevelManager.Instance.IsSavingAndQuitting = true;
                // For MENU the flag is also set here, because OnQuitClicked reaches Quit without
                // SaveAndQuit having set it.
                LevelManager.Instance.ChangeState(typeof(LevelManager_State_Menu));
                break;
            case QuitGameType.GAME:
                Application.Quit();
                break;
        }
    }
    public override void PopUpCheckInput()
    {
        // Escape opens the quit confirmation rather than cancelling.
        if (Input.GetKeyUp(KeyCode.Escape) && !LevelManager.Instance.IsSavingAndQuitting)
        {
            CallConfirmation();
        }
    }

    public void CallConfirmation()
    {
        // Only one confirmation exists at a time; the reference is cleared when the confirmation
        // is destroyed on accept or cancel.
        if (confirmPopup == null)
        {
            GameObject go = Instantiate(ConfirmationPopup) as GameObject;
            go.SetActiveRecursively(true);
            confirmPopup = go.GetComponentInChildren<ConfirmPopUp>();
            confirmPopup.textfield.SetText(StringTable.Instance.GetString("e319af99709e9be3afc7e1291370cf82"));
            confirmPopup.acceptDelegate = OnQuitClicked;
            confirmPopup.cancelDelegate = NoButtonHandler;
        }
    }

    void NoButtonHandler()
    {
        Destroy(confirmPopup.gameObject);
        confirmPopup = null;
    }
}
