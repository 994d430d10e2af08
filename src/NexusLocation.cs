using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;

/// <summary>
/// The run-time class from which a player can start a... number of things at a NexusLocation.
/// </summary>
[Serializable]
public class NexusLocation
{
    #region Variables

    private int mDataId;
    private NexusLocationData mData;

    private bool mIsBlinking;

    private NPC mNPC;
    private Nexus mOwner;

    private string mGreeting;
    private string mFarewell;

    private List<NexusAction> mActions;

    private bool mHasTalkedTo;
    private bool mHasWin;
    public bool notVisible = false;

    private ExternalMsgHandler mEmHandler;

    private bool mShowNpc = true;

    //Quests
    private List<Quest> mListQuestObjective;
    private List<Quest> mListQuestBegin;
    private List<Quest> mListQuestFinish;

    public bool useAltID = false;

    #endregion

    #region Constructors

    /// <summary>
    /// The lists are created before Initialize, which fills mActions from the data.
    /// </summary>
    public NexusLocation(NexusLocationData data)
    {
        mActions = new List<NexusAction>();
        mListQuestObjective = new List<Quest>();
        mListQuestBegin = new List<Quest>();
        mListQuestFinish = new List<Quest>();
        mData = data;
        Initialize();
    }

    #endregion

    #region Events

    public delegate void ExternalMsgHandler(object sender, EventArgs e);

    public event ExternalMsgHandler emHandler
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add { mEmHandler += value; }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove { mEmHandler -= value; }
    }

    #endregion

    #region Properties

    public NexusLocationData Data
    {
        get { return mData; }
    }

    public bool IsBlinking
    {
        get { return mIsBlinking; }
        set { mIsBlinking = value; }
    }

    public NPC NPC
    {
        get { return mNPC; }
    }

    public List<NexusAction> Actions
    {
        get { return mActions; }
    }

    public bool HasTalkedTo
    {
        get { return mHasTalkedTo; }
    }

    public bool HasWin
    {
        get { return mHasWin; }
    }

    public bool ShowNpc
    {
        get { return mShowNpc; }
    }

    /// <summary>
    /// Gets the list of what quest this Location can start
    /// </summary>
    public List<Quest> QuestObjective
    {
        get { return mListQuestObjective; }
    }

    /// <summary>
    /// Returns true if this nexus Location can start a quest somehow
    /// </summary>
    public bool HasQuestObjective
    {
        get { return mListQuestObjective.Count > 0; }
    }

    /// <summary>
    /// Gets the list of what quest this Location can start
    /// </summary>
    public List<Quest> QuestBegin
    {
        get { return mListQuestBegin; }
    }

    /// <summary>
    /// Returns true if this nexus Location can start a quest
    /// </summary>
    public bool HasQuestBegin
    {
        get { return mListQuestBegin.Count > 0; }
    }

    /// <summary>
    /// Gets the list of what quest this Location can finish.
    /// </summary>
    public List<Quest> QuestFinish
    {
        get { return mListQuestFinish; }
    }

    /// <summary>
    /// Returns true if this nexus first Location can finish a quest
    /// </summary>
    public bool HasQuestFinish
    {
        get { return mListQuestFinish.Count > 0; }
    }

    #endregion

    #region Methods

    public void Initialize()
    {
        // The NPC, texts and owner are all looked up from mData, so a location cannot be built
        // from null data.
        mNPC = Manager<NPCData, NPCManager>.Instance.Get(mData.NpcId);
        mGreeting = StringTable.Instance.GetString(mData.GreetingId);
        mFarewell = StringTable.Instance.GetString(mData.FarewellId);
        mOwner = Manager<NexusData, NexusManager>.Instance.Get(mData.OwnerId);

        if (mData == null)
        {
            mData = mOwner.Data.Locations[mDataId];
        }

        // References to the data's NexusAction objects are added, so their state is shared by
        // every NexusLocation built from the same data.
        foreach (NexusAction action in mData.Actions)
        {
            mActions.Add(action);
        }
    }

    public void OnWin(object sender, EventArgs e)
    {
        mHasWin = true;
    }

    public void OnTalked(object sender, EventArgs e)
    {
        mHasTalkedTo = true;
    }

    /// <summary>
    /// Immediate mode GUI: both BeginArea calls and BeginVertical must be closed in reverse order
    /// before returning; the only early return comes before any of them.
    /// </summary>
    public void Render()
    {
        if (!isVisible())
        {
            return;
        }

        GUIStyle style = new GUIStyle();
        style.wordWrap = false;
        style.clipping = TextClipping.Overflow;
        style.stretchWidth = true;

        // LocationsRect is indexed by the data Id, so that Id must be below NexusValue's
        // NBLOCATION.
        GUILayout.BeginArea(NexusValue.Instance.LocationsRect[mData.Id], style);

        if (mShowNpc)
        {
            GUI.color = Color.white;
            GUI.DrawTexture(NexusValue.Instance.NPCRect, mNPC.Texture);
            GUI.color = Color.white;
        }

        GUI.Label(NexusValue.Instance.NameRect, mNPC.Name, style);

        // This area is for the choices a player can do from this nexus location.
        GUILayout.BeginArea(NexusValue.Instance.ChoiceRect);
        GUILayout.BeginVertical();
        
        for (int i = 0; i < mActions.Count; i++)
        {
            // SETHIDDEN actions never get a button; for the others the button appears only when
            // the action is visible.
            if (mActions[i].isVisible() && !mActions[i].Type.Equals(NexusAction.NexusAction_Type.SETHIDDEN) 
                && GUILayout.Button(mActions[i].ToString()))
            {
                // Broadcast the Talk event when this action button is pressed.
                if (mActions[i].Type == NexusAction.NexusAction_Type.CONVERSATION)
                {
                    // For a CONVERSATION button the talk event fires before Activate, and only
                    // when some handler is attached.
                    if (mEmHandler != null)
                    {
                        if (Application.isEditor)
                        {
                            BroadcastTalkEvent();
                        }
                        else
                        {
                            BroadcastTalkEvent();
                        }
                    }
                }

                // Activate can return without doing anything (transition, popup, Escape held), so
                // a click is not guaranteed to run the action.
                mActions[i].Activate();
            }
        }

        // The trade button is not an action, this is for what to do if npc has wares.
        if (mNPC.HasWares && GUILayout.Button("Trade"))
        {
            // The NPC is passed to the inventory sub state as its argument.
            LevelManager.Instance.ChangeSubState(typeof (LevelManager_SubState_Inventory), mNPC);
        }

        GUILayout.EndVertical();
        GUILayout.EndArea();
        GUILayout.EndArea();
    }

    public void _BroadcastTalkEvent()
    {
        // Invokes the handlers without a null check; BroadcastTalkEvent is the variant that checks
        // first.
        mEmHandler(this, new QuestArgs(QuestMsgType.eTalkToNpc));
    }

    /// <summary>
    /// This just activates a complete quest event.
    /// </summary>
    public void BroadcastTalkEvent()
    {
        if (mEmHandler != null)
        {
            if (Application.isEditor)
            {
                _BroadcastTalkEvent();
            }
            else
            {
                _BroadcastTalkEvent();
            }
        }
    }

    /// <summary>
    /// Checks if the Location is visible or not to the player.
    /// </summary>
    /// <returns>
    /// True if the Location is visible, false if the Location is not.
    /// </returns>
    public bool isVisible()
    {
        // notVisible overrides every condition.
        if (notVisible)
        {
            return false;
        }

        // useAltID is reset to false on every visibility check.
        useAltID = false;
        // Every location condition must be complete. After that, any SETHIDDEN action whose own
        // isVisible is true hides the whole location.
        foreach (NexusCondition condition in mData.Conditions)
        {
            if (!condition.isComplete())
            {
                return false;
            }
        }
        foreach (NexusAction action in mData.Actions)
        {
            if (action.Type == NexusAction.NexusAction_Type.SETHIDDEN && action.isVisible())
            {
                return false;
            }
        }
        return true;
    }

    public IEnumerator Blink(float time)
    {
        // Waits for a running blink to finish, so overlapping calls run one after another instead
        // of sharing a single timer.
        while (mIsBlinking)
        {
            yield return null;
        }
        mIsBlinking = true;
        yield return new WaitForSeconds(time);
        mIsBlinking = false;
    }

    #endregion
}
