/*
 * Tracks conversation progress on top of the keyed Logs store, in three levels. A conversation log
 * is added through Logs.Add, dialogs are then registered under it with AddDialog, and choices
 * under a dialog with AddChoice. Each Has method checks the level above first, so a query on an
 * unknown conversation or dialog returns false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable()]
public class ConversationLogs : Logs<ConversationLog>
{
    #region Methods

    /// <summary>
    /// Expects AddDialog to have run for this conversation and dialog; a choice already recorded is
    /// not added twice.
    /// </summary>
    public void AddChoice(string conversationId, string dialogId, int choiceId)
    {
        if (!HasChoice(conversationId, dialogId, choiceId))
        {
            mLogs[conversationId].Dialogs[dialogId].Add(choiceId);
        }
    }

    public bool HasChoice(string conversationId, string dialogId, int choiceId)
    {
        return HasConversation(conversationId) && HasDialogs(conversationId, dialogId) && mLogs[conversationId].Dialogs[dialogId].Contains(choiceId);
    }

    public void AddDialog(string conversationId, string dialogId)
    {
        // HasDialogs is also false for an unknown conversation, so the conversation must already
        // be in mLogs for the indexer below.
        if (!HasDialogs(conversationId, dialogId))
        {
            mLogs[conversationId].Dialogs.Add(dialogId, new List<int>());
        }
    }

    public bool HasDialogs(string conversationId, string dialogId)
    {
        return HasConversation(conversationId) && mLogs[conversationId].Dialogs.ContainsKey(dialogId);
    }

    public bool HasConversation(string conversationId)
    {
        return mLogs.ContainsKey(conversationId);
    }

    /// <summary>
    /// Looks up each logged conversation's data by id and compares its PrimaryNpc, returning on the
    /// first match; with no logs the result is false.
    /// </summary>
    public bool HasSpokenToNPC(string npcId) {
        foreach(KeyValuePair<string, ConversationLog> kvp in mLogs) {
            Debug.Log("PrimaryNPC " + Manager<ConversationData, ConversationManager>.Instance.DataDictionary[kvp.Value.Id].PrimaryNpc);
            Debug.Log("npcId " + npcId);
            if (Manager<ConversationData, ConversationManager>.Instance.DataDictionary[kvp.Value.Id].PrimaryNpc == npcId) {
                Debug.Log("true! ");
                return true;
            }
        }
        return false;
    }


    #endregion //Methods
}
