/*
 * Holds what the player went through in one conversation for saving: the conversation id plus, for
 * each dialog id, the list of choice ids picked there, filled by ConversationLogs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable()]
public class ConversationLog
{
    #region Member

    string mId;
    /// <summary>
    /// Keys are dialog ids; each list holds the choice ids made in that dialog.
    /// </summary>
    SerializableDictionary<string, List<int>> mDialogs;

    #endregion //Member

    #region Constructor

    public ConversationLog(Conversation conversation) {
        mId = conversation.Id;
        mDialogs = new SerializableDictionary<string, List<int>>();
    }

    #endregion //Constructor

    #region Properties

    public string Id {
        get { return mId; }
    }
    public SerializableDictionary<string, List<int>> Dialogs
    {
        get { return mDialogs; }
    }


    #endregion //Properties
}
