/*
 * Generic serializable store of log objects keyed by string id, used as the base of the log
 * collections; lookups on a missing id return null.
 */
using System;
using UnityEngine;

[Serializable()]
public class Logs<LogClass>  where LogClass:class {

    #region Member

    public SerializableDictionary<String, LogClass> mLogs = new SerializableDictionary<string, LogClass>();

    #endregion //Member

    #region Constructor
    #endregion //Constructor

    #region Methods

    public LogClass Get(String index)
    {
        // Stays null when index is absent.
        LogClass log = null;

        mLogs.TryGetValue(index, out log);

        return log;
    }

    public void Clear() {
        mLogs = new SerializableDictionary<string, LogClass>();
    }

    public void Add(String index, LogClass log)
    {
        // Duplicate ids are ignored, so the first log added for an id is the one kept.
        if (!mLogs.ContainsKey(index))
        {
            mLogs.Add(index, log);
        }
    }
    #endregion //Methods
}
