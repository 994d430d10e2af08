/*
 * Holds one conversation read from editor XML: its id, primary NPC, skip flag, root conditions and
 * dialogs keyed by dialog id. Instantiate makes a runtime Conversation from it, and both
 * HasActionType overloads scan every choice of every dialog for an action type.
 */
using System.Collections.Generic;
using System.Xml;

public class ConversationData : IData<Conversation>
{
    //---------- VARIABLES -----------
    private string mId;
    private string mPrimaryNpc;
    private bool mIsSkipable;
    private List<ConversationRootCondition> mRootConditions = new List<ConversationRootCondition>();
    private Dictionary<string, DialogData> mDialogs = new Dictionary<string, DialogData>();

    //|||||||||||||| PROPERTIES ||||||||||||||
    public string Id
    { get { return mId; } }

    public string PrimaryNpc
    { get { return mPrimaryNpc; } }

    public bool IsSkipable
    { get { return mIsSkipable; } }

    public List<ConversationRootCondition> RootConditions
    { get { return mRootConditions; } }

    public Dictionary<string, DialogData> Dialogs
    { get { return mDialogs; } }

    //---------- METHODS -------------
    public void Load(XmlElement element)
    {
        try
        {
            // Read first, because each DialogData below is given this id as its owner.
            mId = XMLHelper.QueryAttribute(element, "id");
            mPrimaryNpc = XMLHelper.QueryAttribute(element, "npc");
            mIsSkipable = XMLHelper.QueryBoolAttribute(element, "skipable");

            XmlNodeList conditionList = element.SelectNodes("conditions/condition");
            for (int i = 0; i < conditionList.Count; ++i)
            {
                // Each condition is given this conversation as its owner.
                ConversationRootCondition condition = new ConversationRootCondition(this);
                condition.Load(conditionList[i] as XmlElement);
                mRootConditions.Add(condition);
            }

            XmlNodeList dialogList = element.SelectNodes("dialogs/dialog");
            for (int i = 0; i < dialogList.Count; ++i)
            {
                DialogData dialog = new DialogData(mId);
                dialog.Load(dialogList[i] as XmlElement);
                // A repeated dialog id throws here; the catch then reports it, and the dialogs
                // after it are not loaded.
                mDialogs.Add(dialog.Id, dialog);
            }
        }
        catch
        {
            // A failed load is only reported; the data keeps whatever was read before the error.
            GameManager.Instance.ShowErrorMsg(new ErrorMessage(GetType().ToString(), "Error during XML Loading"));
        }
    }

    public bool HasActionType(DialogAction.DialogAction_Type type, out string firstParam)
    {
        // Stops at the first matching choice and returns its first parameter; with no match,
        // firstParam is empty.
        foreach (DialogData dialog in mDialogs.Values)
        {
            foreach (ChoiceData choice in dialog.Choices)
            {
                if (Action.HasActionType(type, choice.ConditionList, choice.Actions, null, out firstParam))
                { return true; }
            }
        }
        firstParam = string.Empty;
        return false;
    }

    public bool HasActionType(DialogAction.DialogAction_Type type, string[] args)
    {
        foreach (DialogData dialog in mDialogs.Values)
        {
            foreach (ChoiceData choice in dialog.Choices)
            {
                // Same search, with args passed where the other overload passes null.
                if (Action.HasActionType(type, choice.ConditionList, choice.Actions, args))
                { return true; }
            }
        }
        return false;
    }

    public Conversation Instantiate()
    {
        // A new Conversation on each call.
        return new Conversation(this);
    }
}
