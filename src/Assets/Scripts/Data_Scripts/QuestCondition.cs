/*
 * Tracks one quest objective: gathering cards, reaching a nexus, talking to an NPC or winning a
 * battle, defined by a type and parameter strings read from XML. It can be checked in two ways.
 * IsDone polls the player's current state. SetEventLink instead subscribes ManageEventBroadcast to
 * the matching inventory, nexus, location or battle log, so the objective is marked complete as
 * events arrive and the owning quest is asked to recheck itself. UnsetEventLink detaches those
 * handlers, and ToString builds the objective text from manager and string-table data.
 */
using System;
using System.Collections.Generic;
using System.Xml;

[Serializable]
public class QuestCondition : EventCondition<Quest>
{
    /// <summary>
    /// A shared instance built through the private constructor with no owner; its type is the enum
    /// default and its parameters stay null until Load runs.
    /// </summary>
    public static QuestCondition EmptyQuestCondition = new QuestCondition();

    private QuestConditionType mType;
    /// <summary>
    /// For GATHERPC, index 0 is the required card count and index 1 the card type id; the other
    /// types read index 0 as a nexus, NPC or battle id.
    /// </summary>
    private List<string> mParams;

    private QuestCondition()
        : base(null)
    {}

    public QuestCondition(Quest owner) : base(owner)
    { }

    public QuestConditionType Type
    { get { return mType; } }

    public List<string> Params
    { get { return mParams; } }

    public void Load(XmlElement element)
    {
        try
        {
            // Failures are reported rather than thrown. An id with no enum member still casts, and
            // every switch in this class then ignores it.
            mType = (QuestConditionType)XMLHelper.QueryIntAttribute(element, "id");
            XmlNodeList paramElementList = element.SelectNodes("param");
            mParams = new List<string>();
            for (int i = 0; i < paramElementList.Count; ++i)
            { mParams.Add(XMLHelper.QueryAttribute(paramElementList[i] as XmlElement, "value")); }
        }
        catch
        { GameManager.Instance.ShowErrorMsg(new ErrorMessage(GetType().ToString(), "Error during XML Loading")); }
    }

    public bool IsDone()
    {
        // The flag is cleared before each check, so an objective met earlier but no longer met,
        // such as cards since spent, reads false again. Example: GATHERPC with parameters "3" and
        // a card id needs three or more cards of that type; holding two gives false.
        mIsComplete = false;
        switch (mType)
        {
            case QuestConditionType.GATHERPC:
                Inventory inventory = LevelManager.Instance.Player.mInventory;
                int numOfCards = int.Parse(mParams[0]);
                if (inventory.GetNumOfPCType(mParams[1]) >= numOfCards)
                {
                    mIsComplete = true;
                    return true;
                }
                break;
            case QuestConditionType.TRAVELTONEXUS:
                // TRAVELTONEXUS and TALKTO both count as met once the first parameter exists as a
                // key in the player's counter.
                if (LevelManager.Instance.Player.Counter.HasKey(mParams[0]))
                {
                    mIsComplete = true;
                    return true;
                }
                break;
            case QuestConditionType.TALKTO:
                if (LevelManager.Instance.Player.Counter.HasKey(mParams[0]))
                {
                    mIsComplete = true;
                    return true;
                }
                break;
            case QuestConditionType.WINBATTLE:
                // Met only when a log for the battle exists and records a win; a missing log
                // counts as not met.
                BattleLog battleLog = LevelManager.Instance.Player.BattleLogs.Get(mParams[0]);
                if (battleLog != null && battleLog.HasWin)
                {
                    mIsComplete = true;
                    return true;
                }
                break;
        }
        return false;
    }

    /// <summary>
    /// The sender's type depends on mType and is cast with "as". GATHERPC recounts the cards, and
    /// TALKTO compares the location's NPC id. TRAVELTONEXUS and WINBATTLE complete on any event
    /// from their source without inspecting it. Each success asks the owner to recheck completion.
    /// </summary>
    public override void ManageEventBroadcast(object sender, EventArgs args)
    {
        switch (mType)
        {
            case QuestConditionType.GATHERPC:
                Inventory inventory = sender as Inventory;
                int numOfCards = int.Parse(mParams[0]);
                if (inventory.GetNumOfPCType(mParams[1]) >= numOfCards)
                {
                    mIsComplete = true;
                    mOwner.CheckForCompletion();
                }
                break;
            case QuestConditionType.TRAVELTONEXUS:
                mIsComplete = true;
                mOwner.CheckForCompletion();
                break;
            case QuestConditionType.TALKTO:
                NexusLocation nexusLocation = sender as NexusLocation;
                if (nexusLocation.Data.NpcId == mParams[0])
                {
                    mIsComplete = true;
                    mOwner.CheckForCompletion();
                }
                break;
            case QuestConditionType.WINBATTLE:
                mIsComplete = true;
                mOwner.CheckForCompletion();
                break;
        }
    }

    public override void SetEventLink()
    {
        // Nothing is subscribed for an objective that is both activated and already complete.
        if (mActivated && mIsComplete)
        { return; }
        switch (mType)
        {
            case QuestConditionType.GATHERPC:
                Inventory inventory = LevelManager.Instance.Player.mInventory;
                inventory.emHandler += new Inventory.ExternalMsgHandler(this.ManageEventBroadcast);
                break;
            case QuestConditionType.TRAVELTONEXUS:
                Manager<NexusData, NexusManager>.Instance.Get(mParams[0]).emHandler += new Nexus.ExternalMsgHandler(ManageEventBroadcast);
                break;
            case QuestConditionType.TALKTO:
                // The NPC id leads to its location data, whose owner id selects the nexus; the
                // handler is attached to that nexus's location with the matching id.
                NexusLocationData nexusLocationData = Manager<NexusData, NexusManager>.Instance.GetNexusLocationDataByNPCID(mParams[0]);
                NexusLocation nexusLocation = Manager<NexusData, NexusManager>.Instance.Get(nexusLocationData.OwnerId)
                                                            .Locations[nexusLocationData.Id];
                nexusLocation.emHandler += new NexusLocation.ExternalMsgHandler(ManageEventBroadcast);
                break;
            case QuestConditionType.WINBATTLE:
                // A log built from the battle's data is added under the battle id, and the handler
                // is then attached to whatever log Get returns for that id.
                LevelManager.Instance.Player.BattleLogs.Add(mParams[0],
                    new BattleLog(Manager<BattleData, BattleManager>.Instance.GetData(mParams[0])));
                LevelManager.Instance.Player.BattleLogs.Get(mParams[0]).OnWin
                    += new EventHandler(ManageEventBroadcast);
                break;
        }
    }

    /// <summary>
    /// There is no early return here. C# delegate removal matches by target and method, so the new
    /// delegate instances still detach the ones SetEventLink attached.
    /// </summary>
    public override void UnsetEventLink()
    {
        switch (mType)
        {
            case QuestConditionType.GATHERPC:
                Inventory inventory = LevelManager.Instance.Player.mInventory;
                inventory.emHandler -= new Inventory.ExternalMsgHandler(this.ManageEventBroadcast);
                break;
            case QuestConditionType.TRAVELTONEXUS:
                Manager<NexusData, NexusManager>.Instance.Get(mParams[0]).emHandler -= new Nexus.ExternalMsgHandler(ManageEventBroadcast);
                break;
            case QuestConditionType.TALKTO:
                NexusLocationData nexusLocationData = Manager<NexusData, NexusManager>.Instance.GetNexusLocationDataByNPCID(mParams[0]);
                NexusLocation nexusLocation = Manager<NexusData, NexusManager>.Instance.Get(nexusLocationData.OwnerId)
                                                            .Locations[nexusLocationData.Id];
                if (nexusLocation != null) //Usefull when the nexus have change its content to another session
                { nexusLocation.emHandler -= new NexusLocation.ExternalMsgHandler(ManageEventBroadcast); }
                break;
            case QuestConditionType.WINBATTLE:
                BattleLog battleLog = LevelManager.Instance.Player.BattleLogs.Get(mParams[0]);
                if (battleLog != null) //Usefull when the game has no log of this battle
                { battleLog.OnWin -= new EventHandler(ManageEventBroadcast); }
                break;
        }
    }

    public override string ToString()
    {
        switch (mType)
        {
            case QuestConditionType.GATHERPC:
                // The card is fetched and cloned only to read its type. An ally gives "Recruit"
                // plus the card's full name; any other card gives "Find", the count and the name,
                // for example "Find 3" followed by the name.
                PowerCardBase powerCard = Manager<PowerCardBase, PowercardManager>.Instance.Get(Params[1]).Clone();
                
                if (powerCard.Type == PowerCardType.Ally)
                { return string.Format("Recruit {0}", Manager<PowerCardBase, PowercardManager>.Instance.Get(mParams[1]).FullName); }
                else
                { return string.Format("Find {0} {1}", mParams[0], Manager<PowerCardBase, PowercardManager>.Instance.Get(mParams[1]).FullName); }
            case QuestConditionType.TRAVELTONEXUS:
                // Names are looked up in the string table by the locale key on the nexus, NPC or
                // avatar data; for WINBATTLE the battle's AvatarId selects the avatar.
                return string.Format("Travel to {0}", StringTable.Instance.GetString(Manager<NexusData, NexusManager>.Instance.GetData(mParams[0]).LocaleName));
            case QuestConditionType.TALKTO:
                return string.Format("Talk to {0}", StringTable.Instance.GetString(Manager<NPCData, NPCManager>.Instance.GetData(mParams[0]).LocaleName));
            case QuestConditionType.WINBATTLE:
                return string.Format("Defeat {0}", StringTable.Instance.GetString(
                    Manager<AvatarData, AvatarManager>.Instance.GetData(
                        Manager<BattleData, BattleManager>.Instance.GetData(mParams[0]).AvatarId).LocaleName));
            default:
                return "Not Implemented!!!!!";
        }
    }
}
