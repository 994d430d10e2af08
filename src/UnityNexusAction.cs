/*
 * Button widget for one NPC action at a nexus location. UnityNexusLocation fills in its button and
 * label and calls SetAction for each visible action. A click runs the action only when no
 * conversation, popup or other substate is active.
 */
using UnityEngine;

public class UnityNexusAction : MonoBehaviour {
    public NexusAction currentAction;
    public GUIButton actionButton;
    public TextMesh actionName;

    public bool blockButton = false;

    private void Awake()
    {
        currentAction = null;
    }

    public void SetAction(NexusAction action)
    {
        currentAction = action;
        actionButton.gameObject.SetActiveRecursively( true );
        // When the button is blocked, an auto conversation is pending or a save-and-quit is
        // running, the click delegate is cleared, so the button shows but does nothing.
        if (!blockButton && !UnityNexus.Instance.HasAutoConversation && !LevelManager.Instance.IsSavingAndQuitting)
        {
            actionButton.SetButtonClickedDelegate(CallNexusAction);
        }
        else
        {
            actionButton.SetButtonClickedDelegate(null);
        }
        actionName.text = action.ToString();
    }

    public void CallNexusAction ()
    {
        // These states are checked again at click time because they can change after SetAction.
        // The action also requires no conversation, no popup and the idle substate.
        if (!UnityNexus.Instance.HasAutoConversation && !LevelManager.Instance.IsSavingAndQuitting
            && !LevelManager.Instance.HasConversation && !LevelManager.Instance.HasPopUp && LevelManager.Instance.CurrentSubState.GetType() == typeof(LevelManager_SubState_Idle))
        {
            currentAction.Activate();
        }
    }
}
