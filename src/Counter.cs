/*
 * Keeps named integer counters that persist with a save. The static ToCount dictionary seeds every
 * new or cleared Counter, and an id must be registered with Add before AddToCount can raise it.
 * GetString is a shared helper that joins strings through one reused StringBuilder.
 */
using System;
using System.Text;
using UnityEngine;

[Serializable()]
public class Counter
{
    #region Static

    [NonSerialized()]
    public static SerializableDictionary<string, int> ToCount;

    #endregion //Static

    #region Member

    SerializableDictionary<string, int> mCounters;

    #endregion //Member

    #region Constructor

    public Counter()
    {
        // Starts from the ToCount seed, so ToCount has to be filled before a Counter is created or
        // cleared for those ids to be present.
        mCounters = new SerializableDictionary<string, int>(ToCount);
    }

    #endregion //Constructor

    #region Properties

    #endregion //Properties

    #region Methods

    public int Get(string id)
    {
        // An id that is not tracked reads as 0.
        int c = 0;
        mCounters.TryGetValue(id, out c);
        return c;
    }

    public bool HasKey(string id) {
        return mCounters.ContainsKey(id);
    }
    public void Clear()
    {
        mCounters = new SerializableDictionary<string, int>(ToCount);
    }

    public void Add(string id)
    {

        // Registers the id at 0; an id already present keeps its count.
        if (!mCounters.ContainsKey(id))
        {
            mCounters.Add(id, 0);
        }
    }

    public void AddToCount(string id)
    {
        // Untracked ids are ignored rather than created.
        if (mCounters.ContainsKey(id))
        {
            ++mCounters[id];
        }
    }

    #region String

    [NonSerialized()]
    static StringBuilder sBuilder;

    static Counter() {
        sBuilder = new StringBuilder(128);
        ToCount = new SerializableDictionary<string, int>();
    }
    public static string GetString(params string[] Args)
    {
        // Joins the arguments in order, so ("Save", "_", "2") gives "Save_2"; setting Length to 0
        // afterwards lets the next call start from an empty builder.
        Array.ForEach(Args, str => sBuilder.Append(str));

        String saveName = sBuilder.ToString();
        sBuilder.Length = 0;
        return saveName;
    }

    #endregion //String

    #endregion //Methods
}
