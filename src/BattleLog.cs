/*
 * Records one battle's result for saving: its id, how many tries were made and whether it has been
 * won, with an OnWin event raised when a win is set.
 */
using System;
using UnityEngine;

[Serializable()]
public class BattleLog
{
    #region Member

    string mId;
    int mNbTry;
    bool mHasWin = false;

    /// <summary>
    /// Handlers are left out of serialization, so a restored log has no subscribers until code
    /// subscribes again.
    /// </summary>
    [NonSerialized()]
    EventHandler mOnWin;

    #endregion //Member

    #region Constructor

    public BattleLog(BattleData battle)
    {
        mId = battle.Id;
        mHasWin = false;

        mNbTry = 0;
    }

    #endregion //Constructor

    #region Properties

    public event EventHandler OnWin
    {
        add { mOnWin += value; }
        remove { mOnWin -= value; }
    }

    public string Id
    {
        get { return mId; }
    }

    public int NbTry
    {
        get { return mNbTry; }
        set
        {
            mNbTry = value;
        }
    }

    public bool HasWin
    {
        get { return mHasWin; }
        set
        {
            // Fires on every assignment of true, even when already won, and before mHasWin
            // changes, so a handler that reads HasWin still sees the previous value.
            if (value == true && mOnWin != null)
            {
                mOnWin(null, EventArgs.Empty);
            }
            mHasWin = value;
        }
    }

    #endregion //Properties

}
