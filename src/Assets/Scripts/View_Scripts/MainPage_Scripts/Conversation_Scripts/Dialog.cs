/*
 * Holds one dialog's runtime state: its localized text, an optional secondary NPC, the choices
 * currently offered, and the count of revealed characters that Conversation.Update raises. Start
 * resets the count and rebuilds the choices.
 */
using System.Collections.Generic;

public class Dialog
{
    //----------- VARIABLES ------------
    private DialogData mData;
    private Conversation mConversation;
    private List<Choice> mChoices = new List<Choice>();
    private float mNbCharacters;

    //----------- METHODS --------------
    public Dialog(DialogData data, Conversation conversation)
    {
        mData = data;
        mConversation = conversation;
    }

    public string Id
    { get { return mData.Id; } }

    public Conversation Conversation
    { get { return mConversation; } }

    public List<Choice> Choices
    { get { return mChoices; } }

    public string Texts
    { get { return StringTable.Instance.GetString(mData.TextId); } }

    /// <summary>
    /// An empty or null NpcId gives null without a lookup.
    /// </summary>
    public NPC SecondaryNPC
    { get { return string.IsNullOrEmpty(mData.NpcId) ? null : Manager<NPCData, NPCManager>.Instance.Get(mData.NpcId); } }

    /// Number of characters shown so far.
    public float NbCharacters
    {
        get { return mNbCharacters; }
        set { mNbCharacters = value; }
    }

    /// Keeps the choices whose conditions hold.
    public void Start()
    {
        mNbCharacters = 0;
        // A new list is made instead of clearing the old one, so anyone holding the old Choices
        // list keeps the old choices.
        mChoices = new List<Choice>();
        foreach (ChoiceData data in mData.Choices)
        {
            if (Action.HasConditionComplete(data.ConditionList))
            {
                Choice choice = data.Instantiate(this);
                // Each kept choice gets its position among the kept ones. If the second of three
                // choices fails its conditions, the other two get 0 and 1.
                choice.Start(mChoices.Count);
                mChoices.Add(choice);
            }
        }
    }
}
