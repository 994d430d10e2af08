/*
 * One dialog of a conversation, read from XML: its text id, optional speaking NPC and its ordered
 * choices. Instantiate builds a runtime Dialog bound to a given Conversation.
 */
using System.Collections.Generic;
using System.Xml;

public class DialogData
{
    //---------- VARIABLES -----------
    private string mId;
    private string mOwnerId;
    private string mTextId;
    private string mNpcId;
    private List<ChoiceData> mChoices = new List<ChoiceData>();

    //---------- METHODS -------------
    public DialogData(string ownerId)
    {
        // Set at construction, before Load, from the conversation's id.
        mOwnerId = ownerId;
    }

    //|||||||||||||| PROPERTIES ||||||||||||||
    public string Id
    { get { return mId; } }

    /// The conversation id.
    public string OwnerId
    { get { return mOwnerId; } }

    public string TextId
    { get { return mTextId; } }

    /// The NPC speaking instead of the conversation's primary NPC, or empty.
    public string NpcId
    { get { return mNpcId; } }

    public List<ChoiceData> Choices
    { get { return mChoices; } }

    public void Load(XmlElement element)
    {
        try
        {
            mId = XMLHelper.QueryAttribute(element, "id");
            mTextId = XMLHelper.QueryAttribute(element, "text");
            mNpcId = XMLHelper.QueryAttribute(element, "npc");

            XmlNodeList choiceList = element.SelectNodes("choices/choice");
            for (int i = 0; i < choiceList.Count; ++i)
            {
                // A choice's index is its position in the XML, counting from 0, and it is given
                // this dialog as its owner.
                ChoiceData choice = new ChoiceData(i, this);
                choice.Load(choiceList[i] as XmlElement);
                mChoices.Add(choice);
            }
        }
        catch
        {
            // Errors are reported, not thrown; choices already added stay.
            GameManager.Instance.ShowErrorMsg(new ErrorMessage(GetType().ToString(), "Error during XML Loading"));
        }
    }

    public Dialog Instantiate(Conversation owner)
    {
        return new Dialog(this, owner);
    }
}
