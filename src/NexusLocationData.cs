/*
 * Holds the static description of one location inside a nexus: the NPC shown there, ids for
 * greeting and farewell strings, the choices offered and the conditions for showing the location.
 * Load fills it from XML by reading attributes and then building a NexusAction for each choice and
 * a NexusCondition for each visibility condition, passing itself as owner.
 */
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// The data class for a location within a nexus.
/// </summary>
public class NexusLocationData
{
    #region Variables

    /// <summary>
    /// Used with OwnerId to find this location in its nexus's Locations collection.
    /// </summary>
    private int mId;
    private string mOwnerId;

    private string mNpcId;
    private string mGreetingId;
    private string mFarewellId;
    private List<NexusCondition> mNConditions;
    private List<NexusAction> mActions;

    #endregion

    #region Constructors

    public NexusLocationData(int id, string ownerId)
    {
        mId = id;
        mOwnerId = ownerId;
        mActions = new List<NexusAction>();
        mNConditions = new List<NexusCondition>();
    }

    #endregion

    #region Properties

    public int Id
    {
        get { return mId; }
    }

    public string OwnerId
    {
        get { return mOwnerId; }
    }

    public string NpcId
    {
        get { return mNpcId; }
    }

    public string GreetingId
    {
        get { return mGreetingId; }
    }

    public string FarewellId
    {
        get { return mFarewellId; }
    }

    public List<NexusCondition> Conditions
    {
        get { return mNConditions; }
    }

    public List<NexusAction> Actions
    {
        get { return mActions; }
    }

    #endregion

    #region Methods

    public void Load(XmlElement element)
    {
        try
        {
            element.QueryAttribute("npc", out mNpcId);
            element.QueryAttribute("greeting", out mGreetingId);
            element.QueryAttribute("farewell", out mFarewellId);

            // Each choice element is passed whole to NexusAction.Load, which reads its own action
            // and condition children. That method catches its own exceptions, so one bad choice is
            // still added and does not stop the loop.
            XmlNodeList choice_list = element.SelectNodes("choices/choice");
            for (int i = 0; i < choice_list.Count; i++)
            {
                NexusAction action = new NexusAction(this);
                action.Load(choice_list[i] as XmlElement);
                mActions.Add(action);
            }

            XmlNodeList condition_list = element.SelectNodes("conditionsVisible/condition"); 
            for (int i = 0; i < condition_list.Count; i++)
            {
                NexusCondition condition = new NexusCondition(this);
                condition.Load(condition_list[i] as XmlElement);
                mNConditions.Add(condition);
            }
        }
        catch
        {
            GameManager.Instance.ShowErrorMsg(new ErrorMessage(GetType().ToString(),
                                                               "Error during XML Loading"));
        }
    }

    #endregion
}
