/*
 * Pages through a conversation's dialogs one at a time. Set copies the dialogs into mDialogs and
 * shows the first, and OnContinueClicked drops it and shows the next. On the last dialog the
 * button switches to OnCloseClicked, which destroys the popup and returns the level from a dialog
 * sub-state to idle. LevelManager.HasUserMessagePopup is true from Set until close.
 */
using System.Collections.Generic;
using UnityEngine;

public class UserMessagePopup : MonoBehaviour
{
    public GUIButton okButton;
    public TextMesh okButtonText;
    public TextFieldMesh textfield;
    public TextMesh labelText;

    protected List<Dialog> mDialogs;
    protected string mConversationID;

    protected bool activated;

    private bool endingEntered;

    void Start()
    {
        activated = false;
    }

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Space) || Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.Escape))
        {
            // With zero or one dialog left, the keys close the popup.
            if (mDialogs.Count > 1)
            {
                OnContinueClicked();
            }
            else
            {
                OnCloseClicked();
            }
        }
    }

    public virtual void Set(Conversation conversation)
    {
        mConversationID = conversation.Id;
        mDialogs = new List<Dialog>();

        // Dialogs are kept in the dictionary's enumeration order.
        foreach (KeyValuePair<string, Dialog> dialog in conversation.Dialogs)
        {
            mDialogs.Add (dialog.Value);
            Debug.Log("text key " + dialog.Value.Texts);
        }

        ProcessDialogs();
        LevelManager.Instance.HasUserMessagePopup = true;
    }

    /// <summary>
    /// Shows mDialogs[0] and binds the button by how many dialogs remain. With three dialogs, the
    /// first two calls bind Continue and the third binds Close; an empty list changes nothing.
    /// </summary>
    protected virtual void ProcessDialogs()
    {
        // of there is still one message left
        if (mDialogs.Count != 0)
        {
            // if it is not the last message
            if (mDialogs.Count > 1)
            {
                AddText();
                // set text of button
                okButtonText.text = StringTable.Instance.GetString("a2a42dc7bb3cef9d67f94d0788a7b026");
                okButton.SetButtonClickedDelegate(OnContinueClicked);
            }
            else // end of dialog
            {
                AddText();
                okButtonText.text = StringTable.Instance.GetString("3db4fbb9512c0d2aae03995d8eea2e36");
                okButton.SetButtonClickedDelegate(OnCloseClicked);
            }
        }
    }

    protected void AddText()
    {
        if (textfield != null)
        {
            Dialog dialog = mDialogs[0];
            textfield.SetText(dialog.Texts);
        }
    }

    public void OnCloseClicked()
    {
        if (!activated)
        {
            activated = true;
            // Destroy takes effect at the end of the frame, so the rest of this method still runs.
            Destroy(gameObject);
            LevelManager.Instance.HasUserMessagePopup = false;
            if(LevelManager.Instance.CurrentSubState.GetType() == typeof(LevelManager_SubState_Dialog))
            {
                LevelManager.Instance.HasConversation = false;
                LevelManager.Instance.ChangeSubState(typeof(LevelManager_SubState_Idle));
            }
            // One specific conversation ID also starts part three of the ending through
            // EndingByPass.
            if (mConversationID == "132adfdcf1ac5d3641a543aae1b4d343")
            {
                EndingHack();
            }
        }
    }

    public void OnContinueClicked()
    {
        if (!activated)
        {
            activated = true;
            // activated blocks re-entry while the list shrinks and is reset afterwards, unlike in
            // OnCloseClicked.
            mDialogs.RemoveAt(0);

            ProcessDialogs();
            activated = false;
        }
    }

    private void EndingHack()
    {
        // The guard makes part three start only once per popup.
        if (!endingEntered)
        {
            endingEntered = true;
            GameObject endingStuff = GameObject.FindGameObjectWithTag("EndingStuff");
            EndingByPass endingByPass = endingStuff.GetComponentInChildren<EndingByPass>();
            endingByPass.StartPart3();
        }
    }
}
