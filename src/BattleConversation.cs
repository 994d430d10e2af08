/*
 * Drives a battle-time dialog box on top of UnityConversation. Each phase (begin, new dialog, show
 * choice, end) sets currentState, then DoActions runs that phase's lists of
 * BattleConversationActionList one after another as coroutines and calls OnFinishActions, which
 * branches on the state to move to the next phase. Update reveals the current dialog's text only
 * in the ShowDialog state, which WaitToShowDialog enters after timeToWait. The continue button
 * pages through text, follows a lone silent choice or shows the choices, while mScriptBusy and
 * cTimer drop clicks that come too soon after the last one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleConversation : UnityConversation
{
    public List<BattleConversationActionList> onBeginConversation;
    public List<BattleConversationActionList> onEndConversation;
    /// <summary>
    /// Run instead of onEndConversation when a pop-up is open; DoActions holds its second list
    /// until that window has closed.
    /// </summary>
    public List<BattleConversationActionList> onEndConversation2;
    /// <summary>
    /// Only one element runs per dialog: element 0 when the primary NPC speaks, element 1 when a
    /// secondary NPC speaks, so a secondary NPC needs at least two entries here.
    /// </summary>
    public List<BattleConversationActionList> onNewDialog;

    public List<BattleConversationActionList> onChoiceDone;
    public List<BattleConversationActionList> onShowChoice;

    /// <summary>
    /// Seconds between handing the dialog texts to npcText and entering ShowDialog, the state in
    /// which Update starts revealing characters.
    /// </summary>
    public float timeToWait = 0.5f;

    /// <summary>
    /// Both half boards are told before the conversation objects are switched on;
    /// onBeginConversation then runs while the battle screen plays its begin animation, and
    /// OnFinishActions in the BeginConversation state loads the first dialog.
    /// </summary>
    protected override void OnNewConversation()
    {
        currentState = BattleConversationState.BeginConversation;
        npcText.Clear();

        (LevelManager.Instance.CurrentState as LevelManager_State_Battle).HalfBoards[0].OnBeginConversation();
        (LevelManager.Instance.CurrentState as LevelManager_State_Battle).HalfBoards[1].OnBeginConversation();
        gameObject.active = true;
        this.gameObject.SetActiveRecursively(true);
        StartCoroutine(DoActions(onBeginConversation));
        BattleValue.Instance.battleScreenGo.animation.Play("OnBeginConversation");
    }

    /// <summary>
    /// Resets the reveal for the incoming dialog: the character count goes back to zero, the
    /// continue button stays hidden until Update finishes revealing, and portrait and name come
    /// from the dialog's secondary NPC when set, else from the conversation's primary NPC.
    /// </summary>
    protected override void OnNewDialog()
    {
        Debug.Log("On New Dialog");
        currentState = BattleConversationState.NewDialog;
        isParsedTextFinish = false;
        currentDialog.NbCharacters = 0;
        continueButton.gameObject.SetActiveRecursively(false);

        npcPortrait.renderer.material = (currentDialog.SecondaryNPC != null) ? currentDialog.SecondaryNPC.Material : currentConversation.PrimaryNPC.Material;
        npcName.text = (currentDialog.SecondaryNPC != null) ? currentDialog.SecondaryNPC.Name : currentConversation.PrimaryNPC.Name;
        if (npcNameShadow != null)
        {
            npcNameShadow.text = npcName.text;
        }

        // Choice buttons left from the previous dialog are destroyed first; clearing the list
        // alone would leave their objects in the scene.
        for (int i = 0; i < choices.Count; i++)
        {
            Destroy(choices[i].gameObject);
        }
        choices.Clear();

        //TURN OFF LINE
        npcText.Show(false);


        // DoActions also starts WaitToShowDialog, so text display begins alongside the NPC actions
        // rather than after them.
        StartCoroutine(DoActions(onNewDialog));
    }

    protected override void OnEndConversation()
    {
        currentState = BattleConversationState.EndConversation;
        // Children are hidden but the root is set active again, because Unity cannot start
        // coroutines on an inactive object and the end actions run as coroutines.
        gameObject.SetActiveRecursively(false);
        gameObject.active = true;
        // Once the battle has ended, no animation or end actions run; OnFinishActions is called
        // directly and its EndConversation branch tears the conversation down.
        if (!Manager<BattleData, BattleManager>.Instance.Current.BattleEnded)
        {
            BattleValue.Instance.battleScreenGo.animation.Play("OnEndConversation");
            if (LevelManager.Instance.HasPopUp)
                StartCoroutine(DoActions(onEndConversation2));
            else
                StartCoroutine(DoActions(onEndConversation));
        }
        else
        {
            OnFinishActions();
        }

        LevelManager.Instance.HasConversation = false;
    }

    /// <summary>
    /// The state is set before the actions run so that OnFinishActions afterwards calls the base
    /// OnShowChoice to display the choices.
    /// </summary>
    public override void OnShowChoice()
    {
        currentState = BattleConversationState.ShowChoice;
        StartCoroutine(DoActions(onShowChoice));
    }

    /// <summary>
    /// The branch is chosen by list identity, not content. Each list's Activate coroutine is
    /// started and then polled every fixed update until its isFinish flag is set, so lists run
    /// strictly one after another; OnFinishActions runs at the end even for a null list.
    /// </summary>
    public IEnumerator DoActions(List<BattleConversationActionList> actions)
    {
        if (actions != null)
        {
            if (actions == onEndConversation2)
            {
                for (int i = 0; i < actions.Count; i++)
                {
                    // Before the second list starts, HasConversation is cleared and the coroutine
                    // waits until LevelManager has no current window, so that list runs only after
                    // the pop-up is gone.
                    if (i == 1)
                    {
                        LevelManager.Instance.HasConversation = false;
                        while (LevelManager.Instance.CurrentWindow != null)
                        {
                            yield return null;
                        }
                    }

                    StartCoroutine(actions[i].Activate());
                    while (!actions[i].isFinish)
                    {
                        yield return new WaitForFixedUpdate();
                    }
                }
            }
            else if (actions == onNewDialog)
            {
                if (currentDialog.SecondaryNPC != null)
                {
                    StartCoroutine(actions[1].Activate());
                    // WaitToShowDialog runs alongside the actions, not after them; the state check
                    // keeps it from starting once the state has moved on.
                    if (currentState == BattleConversationState.NewDialog)
                    {
                        StartCoroutine(WaitToShowDialog());
                    }
                    while (!actions[1].isFinish)
                    {
                        yield return new WaitForFixedUpdate();
                    }
                }
                else
                {
                    StartCoroutine(actions[0].Activate());
                    if (currentState == BattleConversationState.NewDialog)
                    {
                        StartCoroutine(WaitToShowDialog());
                    }
                    while (!actions[0].isFinish)
                    {
                        yield return new WaitForFixedUpdate();
                    }
                }
            }
            else
            {
                foreach (BattleConversationActionList acl in actions)
                {
                    StartCoroutine(acl.Activate());
                    while (!acl.isFinish)
                    {
                        yield return new WaitForFixedUpdate();
                    }
                }
            }
        }
        OnFinishActions();
    }

    /// <summary>
    /// The texts are loaded before the wait, so npcText already holds them when the ShowDialog
    /// state lets Update reveal characters.
    /// </summary>
    public IEnumerator WaitToShowDialog()
    {
        npcText.SetText(currentDialog.Texts);
        yield return new WaitForSeconds(timeToWait);
        currentState = BattleConversationState.ShowDialog;
    }

    /// <summary>
    /// Acts on the state at the moment a phase's actions end. BeginConversation shows the skip
    /// button only for skippable conversations and loads the first dialog; EndConversation resets
    /// the state, runs the base end logic, drops conversation and dialog, notifies both half boards
    /// and decides the tutorial hand-off; ShowChoice lets the base class show the choices; the
    /// other states do nothing.
    /// </summary>
    public void OnFinishActions()
    {
        switch (currentState)
        {
            case BattleConversationState.BeginConversation:
                skipButton.gameObject.SetActiveRecursively(currentConversation.IsSkipable);
                CurrentDialog = currentConversation.CurrentDialog;
                break;
            case BattleConversationState.EndConversation:
                this.npcText.Text = " ";
                currentState = BattleConversationState.BeginConversation;
                base.OnEndConversation();
                currentConversation = null;
                currentDialog = null;

                (LevelManager.Instance.CurrentState as LevelManager_State_Battle).HalfBoards[0].OnEndConversation();
                (LevelManager.Instance.CurrentState as LevelManager_State_Battle).HalfBoards[1].OnEndConversation();
                // Berendur's conversation leads to the power-card tutorial, which ends his exception; outside a tutorial it ends here
                if (LevelManager.Instance.InBerendurException && GameManager.Instance.isTutorial)
                    BattleValue.Instance.powercardTutorial.StartTutorial(LevelManager.Instance.CurrentState as LevelManager_State_Battle);
                else
                    LevelManager.Instance.InBerendurException = false;
                break;
            case BattleConversationState.NewDialog:
                break;
            case BattleConversationState.ShowChoice:
                base.OnShowChoice();
                break;
            case BattleConversationState.ChoiceDone:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Text advances only in ShowDialog. When the dialog's NbCharacters changes its integer part,
    /// that number goes to npcText.Show, and a true result ends the reveal and shows the continue
    /// button; for example 4.6 to 5.1 calls Show(5), while 5.1 to 5.9 stays at 5 and calls nothing.
    /// </summary>
    protected override void Update()
    {
        if (currentConversation != null)
        {
            if (currentState == BattleConversationState.ShowDialog)
            {
                currentConversation.Update();

                if (!isParsedTextFinish)
                {
                    if (currentDialog != null)
                    {
                        if (nbCharacters != (int)currentDialog.NbCharacters)
                        {
                            nbCharacters = (int)currentDialog.NbCharacters;
                            if (npcText.Show(nbCharacters))
                            {
                                isParsedTextFinish = true;
                                continueButton.gameObject.SetActiveRecursively(true);
                            }
                        }
                    }
                }
            }
        }
        // Click lock: cTimer counts down by frame time and frees the continue button at zero, so
        // clicks within delay seconds of the last accepted one are ignored.
        if (mScriptBusy)
        {
            cTimer -= Time.deltaTime;
            if (cTimer <= 0)
            {
                mScriptBusy = false;
            }
        }
    }

    protected override void OnContinueButtonClicked()
    {
        if (!mScriptBusy)
        {
            Debug.Log("BattleContinue!");
            mScriptBusy = true;
            cTimer = delay;

            // More pages remain in this dialog, so the reveal restarts from zero characters on the
            // next page.
            if (npcText.HasNext())
            {
                currentDialog.NbCharacters = 0;
                //HasNext then go to next set of Text
                npcText.Next();

                //We Still have text to read
                isParsedTextFinish = false;
            }
            else
            {
                // With no choices, or a single choice whose text is empty, the conversation moves
                // on without showing choices and the new current dialog is loaded; any other set
                // of choices is shown to the player.
                if (currentDialog.Choices.Count == 0)
                {
                    currentConversation.GoTo(string.Empty);
                    CurrentDialog = currentConversation.CurrentDialog;
                }
                else if (currentDialog.Choices.Count == 1 && currentDialog.Choices[0].Text.Length == 0)
                {
                    currentConversation.GoTo(currentDialog.Choices[0].NextDialog);
                    CurrentDialog = currentConversation.CurrentDialog;
                }
                else
                {
                    currentState = BattleConversationState.ShowChoice;
                    OnShowChoice();
                }
            }
        }
    }
}
