/*
 * Holds one choice offered at a nexus location, built from XML and run when the player picks it or
 * when it fires on its own. Load reads the action type, its string parameters and an optional
 * condition. Activate then branches on the type to open a battle popup, start a trade, a
 * conversation or a quest, switch nexus, or only bump the condition's counter. Conversations that
 * start on their own are parked in shared UnityNexus state (HasAutoConversation,
 * autoConversationId) and started later by DelayConversation or by the next Activate, whichever
 * comes first. isVisible lets the owning location decide which choices to show.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// The class for an action you can do at a NexusLocation. Starts a battle, convo, shop, etc.
/// </summary>
public class NexusAction : ActionHolder<NexusAction.NexusAction_Type, NexusLocationData>
{
    #region Enums

    /// <summary>
    /// Different types of Nexus actions.
    /// </summary>
    public enum NexusAction_Type
    {
        DUEL,
        TRADE,
        CONVERSATION,
        STARTQUEST,
        SETHIDDEN,
        USEALTID,
        AUTOCONVERSATION,
        ONECONVERSATION,
        DUEL_NOT_ARENA_BOUND,
        AUTONEXUSSWITCH
    }

    #endregion

    #region Variables

    private bool mActive;

    private int mCounter;
    private NexusActionCondition mCondition;

    #endregion

    #region Constructors

    /// <summary>
    /// Starts as a parameterless CONVERSATION. Load replaces both the type and the parameter list.
    /// </summary>
    public NexusAction(NexusLocationData owner)
    {
        mOwner = owner;
        Type = NexusAction_Type.CONVERSATION;
        mParams = new List<string>();

        mCounter = 0;
        mActive = false;
    }

    #endregion

    #region Properties

    public bool Active
    {
        get { return mActive; }
    }

    #endregion

    #region Methods

    public void Load(XmlElement element)
    {
        try
        {
            XmlNode node = element.SelectSingleNode("action");
            // The integer id maps by declaration order, so 0 is DUEL and 9 is AUTONEXUSSWITCH.
            Type = (NexusAction_Type) (node as XmlElement).QueryIntAttribute("id");

            // Parameters keep their document order. Activate and the helpers only read the first
            // one, mParams[0].
            XmlNodeList param_list = node.SelectNodes("param");
            mParams = new List<string>();
            for (int i = 0; i < param_list.Count; i++)
            {
                mParams.Add(((XmlElement) param_list[i]).QueryAttribute("value"));
            }

            // The condition is optional. Without one, isVisible falls back to the type alone.
            XmlNode child = element.SelectSingleNode("condition");
            if (child != null)
            {
                mCondition = new NexusActionCondition(this);
                mCondition.Load(child as XmlElement);
            }

            // Don't start once conversations or auto conversations!
            if (Type.Equals(NexusAction_Type.ONECONVERSATION)
                || Type.Equals(NexusAction_Type.AUTOCONVERSATION)
                || Type.Equals(NexusAction_Type.AUTONEXUSSWITCH))
            {
                // For these three self-starting types, the condition id is registered with
                // LocalCondition so the action is limited in how often it fires.
                LocalCondition<NexusAction>.RegisterXTimes(mCondition.GetId());
            }
        }
        catch (Exception)
        {
            // Any exception ends loading with whatever was set so far, and the condition id is
            // logged only if a condition had been created.
            if (mCondition != null)
            {
                Debug.LogError(mCondition.GetId());
            }
            GameManager.Instance.ShowErrorMsg(new ErrorMessage(GetType().ToString(),
                                                               "Error during XML Loading"));
        }
    }

    public void Activate()
    {
        // Don't count or do anything in a transition or have a pop up up.
        if (!TransitionManager.Instance.isDone || LevelManager.Instance.HasPopUp ||
            Input.GetKey(KeyCode.Escape))
        {
            return;
        }

        // A parked auto conversation takes priority: it starts instead of this action, and the
        // flag is cleared so DelayConversation will not start it a second time.
        if (UnityNexus.Instance.HasAutoConversation)
        {
            StartConversation(UnityNexus.Instance.autoConversationId);
            UnityNexus.Instance.HasAutoConversation = false;
            return;
        }

        switch (Type)
        {
            case NexusAction_Type.DUEL:
            case NexusAction_Type.DUEL_NOT_ARENA_BOUND:
                UnityNexus.Instance.HideNexusLocation(true);
                NewBattlePopup popup = IPopUp.Create<NewBattlePopup>();
                popup.SetBattle(mParams[0]);
                // For duels the condition is counted only when the popup closes, through
                // BattlePopupClosed, not at the moment of the click.
                popup.Closed += BattlePopupClosed;
                break;
            case NexusAction_Type.TRADE:
                GameManager.Instance.StartCoroutine(Trade());
                break;
            case NexusAction_Type.CONVERSATION:

                // The talk event fires on the runtime location found through the owning nexus id
                // and this location's id, before counting and before the conversation starts.
                Manager<NexusData, NexusManager>.Instance.Get(Owner.OwnerId).Locations[Owner.Id].BroadcastTalkEvent();

                if (mCondition != null)
                {
                    LevelManager.Instance.Player.Counter.AddToCount(mCondition.GetId());
                }
                // New way of starting a conversation.
                StartConversation(mParams[0]);
                break;
            case NexusAction_Type.STARTQUEST:
                if (mCondition != null)
                {
                    LevelManager.Instance.Player.Counter.AddToCount(mCondition.GetId());
                }
                StartQuest(mParams[0], mOwner.NpcId);
                break;
            case NexusAction_Type.SETHIDDEN:
                LevelManager.Instance.Player.Counter.AddToCount(mCondition.GetId());
                break;

            case NexusAction_Type.AUTOCONVERSATION:
                LevelManager.Instance.Player.Counter.AddToCount(mCondition.GetId());

                // Has to do this to stop the conversation and the battle from clapping.
                // Since auto conversation can blow everything up.
                GameManager.Instance.StartCoroutine(DelayConversation());
                break;
            case NexusAction_Type.ONECONVERSATION:
                if (mCondition != null)
                {
                    LevelManager.Instance.Player.Counter.AddToCount(mCondition.GetId());
                }
                StartConversation(mParams[0]);
                break;

            case NexusAction_Type.USEALTID:
                LevelManager.Instance.Player.Counter.AddToCount(mCondition.GetId());
                break;
            case NexusAction_Type.AUTONEXUSSWITCH:
                LevelManager.Instance.Player.Counter.AddToCount(mCondition.GetId());
                GoToNexus();
                break;
        }
    }

    /// <summary>
    /// Parks the conversation id in UnityNexus before waiting, so that if any action is activated
    /// during the wait, Activate starts this conversation instead.
    /// </summary>
    public IEnumerator DelayConversation()
    {
        UnityNexus.Instance.HasAutoConversation = true;
        UnityNexus.Instance.autoConversationId = mParams[0];

        // A zero-second wait still yields, so the popup check below runs no earlier than a later
        // frame.
        yield return new WaitForSeconds(0f);

        while (LevelManager.Instance.HasPopUp)
        {
            yield return null;
        }

        // Starts only if the parked conversation is still pending and not overridden. If Activate
        // already consumed it, the flag is false and nothing starts twice.
        if (UnityNexus.Instance != null && UnityNexus.Instance.HasAutoConversation
            && !UnityNexus.Instance.OverrideAutoConversation)
        {
            StartConversation(mParams[0]);
            UnityNexus.Instance.HasAutoConversation = false;
        }
    }

    public void GoToNexus()
    {
        // Go To the Nexus and set next nexus load to star fade in.
        LevelManager.Instance.NextNexusLoadIsWhite = true;
        Manager<NexusData, NexusManager>.Instance.GoToScene(mParams[0], false);
    }

    /// <summary>
    /// Converts the action into its string representation.
    /// </summary>
    public override string ToString()
    {
        switch (Type)
        {
            case NexusAction_Type.DUEL:
            case NexusAction_Type.DUEL_NOT_ARENA_BOUND:
                return StringTable.Instance.GetString("381a2acf163afa244966c72dab81a871");
            case NexusAction_Type.TRADE:
                return StringTable.Instance.GetString("36c2346156e0daeea3c6b4f51ffca599");
            case NexusAction_Type.CONVERSATION:
            case NexusAction_Type.ONECONVERSATION:
                return StringTable.Instance.GetString("2c355c395b930e2926df72b2deab08df");
            case NexusAction_Type.STARTQUEST:
                return StringTable.Instance.GetString("ab1dc1f025c645996187d5b5c7ef02e3");
        }
        // Types with no button label, such as TRADE's neighbours SETHIDDEN or USEALTID, fall
        // through to this literal.
        return "Null";
    }

    /// <summary>
    /// Checks if an action is visible or not to the player.
    /// </summary>
    /// <returns>
    /// True if the action is visible, false if the action is not.
    /// </returns>
    public bool isVisible()
    {
        if (mCondition != null)
        {
            return mCondition.isComplete();
        }
        // Without a condition, every type is visible except SETHIDDEN. NexusLocation.isVisible
        // hides the whole location when a SETHIDDEN action reports visible.
        return !Type.Equals(NexusAction_Type.SETHIDDEN);
    }

    public bool isComplete()
    {
        if (!mCondition.isComplete())
        {
            return false;
        }
        return true;
    }

    private void BattlePopupClosed(object sender, EventArgs e)
    {
        if (mCondition != null)
        {
            LevelManager.Instance.Player.Counter.AddToCount(mCondition.GetId());
        }
    }

    private IEnumerator Trade()
    {
        // The trade starts at the end of the frame, after the current GUI pass, using the NPC data
        // looked up by the owner's NpcId.
        yield return new WaitForEndOfFrame();
        StartTrade(Manager<NPCData, NPCManager>.Instance.Get(mOwner.NpcId));
    }

    #endregion
}
