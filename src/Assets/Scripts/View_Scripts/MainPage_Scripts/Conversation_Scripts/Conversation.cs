/*
 * Runs one conversation from its data. It builds a Dialog per DialogData, and Start picks the
 * entry dialog. GoTo moves between dialogs and records each visit in a route, while OnChoice
 * records the choices picked. When GoTo gets an id with no dialog, the conversation ends and the
 * route is written to the player's conversation logs. Update reveals the current dialog's text at
 * 40 characters per second.
 */
using System.Collections.Generic;
using UnityEngine;

public class Conversation
{
    //----------- VARIABLES ------------
    private const float CHARACTERS_PER_SECOND = 40f;

    private ConversationData mData;
    private Dictionary<string, Dialog> mDialogs;
    private Dialog mCurrentDialog;
    // the dialogs shown and the choices picked (-1: none), written to the player's logs at the end
    private List<KeyValuePair<string, int>> mRoute = new List<KeyValuePair<string, int>>();

    //----------- METHODS --------------
    public Conversation(ConversationData data)
    {
        mData = data;
        mDialogs = new Dictionary<string, Dialog>();
        // Dictionary.Add throws if two dialogs share an id.
        foreach (DialogData dialog in data.Dialogs.Values)
        { mDialogs.Add(dialog.Id, dialog.Instantiate(this)); }
    }

    public string Id
    { get { return mData.Id; } }

    public ConversationData Data
    { get { return mData; } }

    public NPC PrimaryNPC
    { get { return Manager<NPCData, NPCManager>.Instance.Get(mData.PrimaryNpc); } }

    public Dialog CurrentDialog
    { get { return mCurrentDialog; } }

    public bool IsSkipable
    { get { return mData.IsSkipable; } }

    public Dictionary<string, Dialog> Dialogs
    { get { return mDialogs; } }

    /// Enters the dialog of the first root condition that holds, else the first dialog.
    public void Start()
    {
        // Clears any route left from an earlier run before recording this one.
        mRoute.Clear();
        foreach (ConversationRootCondition condition in mData.RootConditions)
        {
            if (condition.isComplete())
            {
                GoTo(condition.GoTo);
                return;
            }
        }
        // With no root condition holding, it enters the first key the dictionary enumerates.
        foreach (string id in mDialogs.Keys)
        {
            GoTo(id);
            return;
        }
        // With no dialogs at all, the conversation ends at once and an empty route is logged.
        GoTo(string.Empty);
    }

    /// An unknown or empty id ends the conversation and logs it.
    public void GoTo(string dialogId)
    {
        Dialog dialog;
        // The null check is needed because TryGetValue throws on a null key.
        mCurrentDialog = (dialogId != null && mDialogs.TryGetValue(dialogId, out dialog)) ? dialog : null;
        if (mCurrentDialog != null)
        {
            mRoute.Add(new KeyValuePair<string, int>(dialogId, -1));
            mCurrentDialog.Start();
        }
        else
        { WriteLog(); }
    }

    public void OnChoice(Choice choice)
    {
        // A dialog must be current here, since its id is recorded alongside the choice's id.
        mRoute.Add(new KeyValuePair<string, int>(mCurrentDialog.Id, choice.Id));
    }

    private void WriteLog()
    {
        ConversationLogs logs = LevelManager.Instance.Player.ConversationLogs;
        logs.Add(Id, new ConversationLog(this));
        foreach (KeyValuePair<string, int> step in mRoute)
        {
            // Every step logs its dialog, and a choice step also logs the choice. The route
            // [(a,-1),(a,2),(b,-1)] gives AddDialog a; AddDialog a and AddChoice a 2; AddDialog b.
            logs.AddDialog(Id, step.Key);
            if (step.Value >= 0)
            { logs.AddChoice(Id, step.Key, step.Value); }
        }
        mRoute.Clear();
    }

    public void Update()
    {
        // At 60 frames per second, deltaTime is about 0.0167, so about 0.67 characters are
        // revealed per frame.
        if (mCurrentDialog != null)
        { mCurrentDialog.NbCharacters += Time.deltaTime * CHARACTERS_PER_SECOND; }
    }
}
