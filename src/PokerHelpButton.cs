/*
 * Toggle button for a poker help overlay during battles. Awake creates one hidden instance of the
 * help screen and routes both this button and the screen's own button to OnMouseUp. Update closes
 * the screen on any left click and decides each frame whether the button itself is shown. While
 * help is open, both this button and the battle's forfeit button are force-hidden.
 */
using UnityEngine;

public class PokerHelpButton : MonoBehaviour {

    public GameObject pokerHelpScreen;
    public GameObject pokerHelpScreenInstance;
    public TextMesh textMesh;
    public UnityButton button;
    public bool forceVisible;
    public bool forceHide;
    public delegate void ClickDelegate();
    public ClickDelegate clickDelegate;

    /// <summary>
    /// Set through Disable. It blocks toggling but does not affect the visibility chosen in Update.
    /// </summary>
    bool mDisabled = false;
    private void Awake()
    {
        button.SetButtonClickedDelegate(OnMouseUp);
        pokerHelpScreenInstance = (GameObject)GameObject.Instantiate(pokerHelpScreen);
        GUIButton ghb = pokerHelpScreenInstance.GetComponentInChildren<GUIButton>();
        ghb.SetButtonClickedDelegate(OnMouseUp);
        pokerHelpScreenInstance.SetActiveRecursively(false);
    }

    private void OnMouseUp()
    {
        if (mDisabled)
            return;

        // Toggling works only when CurrentTurn is 0. The current state is cast to the battle
        // state, so this expects a battle to be running.
        if ((LevelManager.Instance.CurrentState as LevelManager_State_Battle).CurrentTurn == 0)
        {
            pokerHelpScreenInstance.active = !pokerHelpScreenInstance.active;
            pokerHelpScreenInstance.SetActiveRecursively(pokerHelpScreenInstance.active);
            textMesh.text = (pokerHelpScreenInstance.active) ? "Close Help" : "Poker Help";
            if (clickDelegate != null)
            {
                clickDelegate();
            }
            if (pokerHelpScreenInstance.active)
            {
                BattleValue.Instance.forfeitButton.forceHide = true;
                forceHide = true;
            }
            else
            {
                BattleValue.Instance.forfeitButton.forceHide = false;
                forceHide = false;
            }
        }
    }

    private void Update()
    {
        if (Manager<BattleData, BattleManager>.Instance.Current != null)
        {
            // Any left press closes an open help screen and clears both force-hide flags,
            // mirroring the close branch of OnMouseUp.
            if (pokerHelpScreenInstance.active && Input.GetMouseButtonDown(0))
            {
                pokerHelpScreenInstance.active = false;
                pokerHelpScreenInstance.SetActiveRecursively(false);
                if (clickDelegate != null)
                {
                    clickDelegate();
                }
                textMesh.text = "Poker Help";
                BattleValue.Instance.forfeitButton.forceHide = false;
                forceHide = false;
            }
            // Checked in order. forceVisible beats forceHide. After that, the button is hidden if
            // the battle has ended, a selection is in progress, a conversation is open or cards
            // are not yet distributed; otherwise it is shown.
            if (forceVisible)
            {
                Enable(true);
            }
            else if (forceHide)
            {
                Enable(false);
            }
            else if (Manager<BattleData, BattleManager>.Instance.Current.BattleEnded)
            {
                Enable(false);
            }
            else if (Manager<BattleData, BattleManager>.Instance.Current.IsSelecting)
            {
                Enable(false);
            }
            else if (LevelManager.Instance.HasConversation)
            {
                Enable(false);
            }
            else if (!LevelManager.Instance.HasDistributed)
            {
                Enable(false);
            }
            else
            {
                Enable(true);
            }
        }
    }


    public void Disable(bool onOff)
    {
        mDisabled = onOff;
    }

    


    private void Enable ( bool onOff )
    {
        // Only the label and button objects are toggled, so this component's Update keeps running.
        textMesh.gameObject.active = onOff;
        button.gameObject.active = onOff;
    }

}
