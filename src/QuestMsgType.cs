/// <summary>
/// Four quest message kinds, each prefixed with e, numbered zero through three.
/// </summary>
public enum QuestMsgType
{    
    eGatherPCard,
    eTravelToNode,
    eTalkToNpc,
    ePayNPC
}
