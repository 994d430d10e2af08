/*
 * Holds a Conversation while LevelManager is in the dialog substate. enter starts the conversation
 * and either hands it to a popup through HasConversationException or puts it in a conversation
 * window, which is the battle screen's own during a battle. Each frame, input goes to that window.
 * exit destroys the window unless it is a BattleConversation.
 */
using UnityEngine;
using System.Collections;

public class LevelManager_SubState_Dialog : IState<LevelManager>
{
    public UnityConversation unityConversation;
    public bool forceVisible;

    public void render2D(IStateMachine<LevelManager> statemachine, LevelManager ObjectInstance)
    {
    }

    private static readonly string[] STORY_BOTS = { "StoryBot1", "StoryBot2", "StoryBot3", "StoryBot4", "StoryBot5", "StoryBot6" };
    /// <summary>
    /// Drawing index for each STORY_BOTS entry, matched by position: StoryBot4, at index 3, gets
    /// drawing 4, and StoryBot6 gets drawing 3.
    /// </summary>
    private static readonly int[] STORY_DRAWINGS = { 0, 1, 2, 4, 5, 3 };
    // the conversation that UnityConversation and CompleteQuestPopUp start at the demo's end
    private const string DEMO_ENDING = "5cebd78f03c05020b9bd7c91b1e13705";

    /// The message is the Conversation to hold.
    public void enter(IStateMachine<LevelManager> stateMachine, LevelManager objectInstance, object message)
    {
        forceVisible = false;
        Conversation conversation = message as Conversation;
        // The conversation is started before the popup check, so a popup receives a conversation
        // that has already started.
        conversation.Start();
        // When a popup takes the conversation, no window is made or assigned here.
        if (!HasConversationException(conversation))
        {
            // in a battle, the battle screen's own conversation window
            GameObject convGO = LevelManager.Instance.CurrentState is LevelManager_State_Battle ? BattleValue.Instance.battleConversation.gameObject : Object.Instantiate(GameManager.Instance.ConversationWindow) as GameObject;
            unityConversation = convGO.GetComponent<UnityConversation>();
            unityConversation.CurrentConversation = conversation;
        }
    }

    /// A conversation without NPC name shows as a message popup (the demo's ending one as the demo's promotion), a StoryBot one as a storybook (as in CutSceneBase).
    private bool HasConversationException(Conversation conversation)
    {
        string name = conversation.PrimaryNPC.Name;
        // IndexOf gives -1 for a name that is not in STORY_BOTS, and the storyBot >= 0 test below
        // rejects that.
        int storyBot = System.Array.IndexOf(STORY_BOTS, name);
        bool demoEnding = conversation.Id == DEMO_ENDING;
        // The demo-ending id is tested in this first branch, so it gets the promotion popup even
        // when its NPC is a StoryBot.
        if (name == "" || demoEnding)
        {
            GameObject go = Object.Instantiate(Resources.Load(demoEnding ? "UI/UserFeedback/DemoPromoPopup" : "UI/UserFeedback/UserMessagePopup") as GameObject) as GameObject;
            go.GetComponentInChildren<UserMessagePopup>().Set(conversation);
            return true;
        }
        else if (storyBot >= 0)
        {
            GameObject go = Object.Instantiate(Resources.Load("UI/UserFeedback/storybook") as GameObject) as GameObject;
            StoryPopup storyBookObj = go.GetComponentInChildren<StoryPopup>();
            storyBookObj.SetDrawingAsset(STORY_DRAWINGS[storyBot]);
            storyBookObj.Set(conversation);
            return true;
        }
        return false;
    }

    public void execute(IStateMachine<LevelManager> stateMachine, LevelManager objectInstance)
    {
    }

    public void checkInput(IStateMachine<LevelManager> statemachine, LevelManager ObjectInstance)
    {
        if (unityConversation != null)
        {
            unityConversation.CheckInput();
        }
    }

    public void exit(IStateMachine<LevelManager> stateMachine, LevelManager objectInstance)
    {
        // A BattleConversation is left alive and still referenced. Any other window is destroyed
        // and the reference cleared.
        if (unityConversation != null && !(unityConversation is BattleConversation))
        {
            Object.Destroy(unityConversation.gameObject);
            unityConversation = null;
        }
    }

    public bool isFinished()
    {
        return m_isFinished;
    }

    public void endState()
    {
        m_isFinished = true;
    }

    private bool m_isFinished;
}
