/*
 * Runtime nexus built from NexusData. Initialize resolves the localized name and builds a
 * NexusLocation for each filled data slot; Update then re-checks each frame whether all locations
 * are won and latches that into the arena and talk-show flags. CheckInput blocks leaving with
 * Escape until the nexus's requirements are met: every duel action's battle won for an arena,
 * every conversation action's conversation logged for a talk show. OnEnter raises emHandler for
 * outside listeners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Nexus : IDynamicData
{
    #region Member

    NexusData mData;
    string mId;
    string mName;

    NexusLocation[] mLocations;

    bool mIsArenaDone = false;
    bool mIsTalkShowDone = false;
    #endregion //Member

    public delegate void ExternalMsgHandler(object sender, EventArgs e);
    /// <summary>
    /// Raised by OnEnter with a null sender and empty arguments.
    /// </summary>
    public event ExternalMsgHandler emHandler;

    #region Constructor

    public Nexus(NexusData data)
    {
        mData = data;
    }

    #endregion //Constructor

    #region Properties

    public NexusData Data
    {
        get { return mData; }
    }

    public string Name
    {
        get { return mName; }
    }

    public NexusLocation[] Locations
    {
        get { return mLocations; }
    }

    public bool IsArenaDone
    {
        get { return mIsArenaDone; }
    }

    public bool IsTalkShowDone
    {
        get { return mIsTalkShowDone; }
    }

    #endregion //Properties

    #region Methods

    public void Initialize()
    {
        mName = StringTable.Instance.GetString(mData.LocaleName);

        // Always eight slots; positions whose data slot is null stay null, so every loop over
        // mLocations skips nulls.
        mLocations = new NexusLocation[8];
        for (int i = 0; i < 8; ++i)
        {
            if (mData.Locations[i] != null)
            {
                mLocations[i] = new NexusLocation(mData.Locations[i]);
            }
        }
    }

    public void Render()
    {

    }

    public bool isArenaComplete()
    {
        // Battle ids are the first parameter of each DUEL action across all filled locations.
        List<string> battlesId = new List<string>();
        foreach (NexusLocation location in mLocations)
        {
            if (location != null)
            {
                foreach (NexusAction action in location.Data.Actions)
                {
                    if (action.Type == NexusAction.NexusAction_Type.DUEL)
                    {
                        battlesId.Add(action.Params[0]);
                    }
                }
            }
        }

        // A battle with no log or without a win makes the arena incomplete; with no duel actions
        // the result is true.
        foreach (string Id in battlesId)
        {
            BattleLog log = LevelManager.Instance.Player.BattleLogs.Get(Id);
            if (log == null || log.HasWin == false)
            {
                return false;
            }
        }
        return true;
    }

    public bool isTalkShowComplete()
    {
        List<string> conversationsId = new List<string>();
        foreach (NexusLocation location in mLocations)
        {
            if (location != null)
            {
                foreach (NexusAction action in location.Data.Actions)
                {
                    if (action.Type == NexusAction.NexusAction_Type.CONVERSATION)
                    {
                        conversationsId.Add(action.Params[0]);
                    }
                }
            }
        }

        foreach (string Id in conversationsId)
        {
            // Only the presence of a log counts; which dialogs or choices it holds is not checked.
            ConversationLog log = LevelManager.Instance.Player.ConversationLogs.Get(Id);
            if (log == null)
            {
                return false;
            }
        }
        return true;
    }

    public void CheckInput()
    {

        // Reacts on key release, and one nexus, matched by its id, is left out of this handling.
        if (Input.GetKeyUp(KeyCode.Escape) && !(mData.Id == "cf10cb1760e7c8e7491b3ff06399ca69"))
        {
            // The talk-show requirement is checked before the arena one, so a nexus with both
            // shows only the talk message until that is met; quitting happens only while
            // LevelManager's sub-state is idle.
            if (mData.IsTalkshow && !isTalkShowComplete())
            {
                GameManager.Instance.Tooltip.New("You must talk to everyone!", Color.black, 1f);
            }
            else if (mData.IsArena && !isArenaComplete())
            {
                GameManager.Instance.Tooltip.New("You must battle to everyone!", Color.black, 1f);
            }
            else if (LevelManager.Instance.CurrentSubState.GetType() == typeof(LevelManager_SubState_Idle))
            {
                (LevelManager.Instance.CurrentState as LevelManager_State_Nexus).Quit();
            }

            return;
        }
    }

    public void Update()
    {
        Check();
    }

    void Check()
    {
        //Arena
        if (mData.IsArena && !mIsArenaDone)
        {
            // Starts true and ANDs in each filled location's HasWin, so one unwon location keeps
            // it false; with no filled locations it becomes true.
            bool isDone = true;
            foreach (NexusLocation location in mLocations)
            {
                if (location != null)
                {
                    isDone &= location.HasWin;
                }
            }
            // Once true the flag is not cleared here, so the scan stops running for this nexus.
            mIsArenaDone = isDone;
        }
        if (mData.IsTalkshow && !mIsTalkShowDone)
        {
            // Uses the same HasWin scan as the arena check.
            bool isDone = true;
            foreach (NexusLocation location in mLocations)
            {
                if (location != null)
                {
                    isDone &= location.HasWin;
                }
            }
            mIsTalkShowDone = isDone;
        }

    }

    public void OnEnter()
    {
        if (emHandler != null)
        {
            emHandler(null, EventArgs.Empty);
        }
    }

    #endregion //Methods
}
