using UnityEngine;

public class LevelManager_SubState_Inventory : IState<LevelManager>
{
    // message: null, the player's Inventory, a battle id (the inventory before a battle) or the NPC to trade with.
    public void enter(IStateMachine<LevelManager> stateMachine, LevelManager objectInstance, object message)
    {
        // in front of the window that opened it (the battle popup's Inventory), which waits and comes back when it closes
        TradeInventory tradeInventory = (Object.Instantiate(Resources.Load("TradeInventory")) as GameObject).GetComponent<TradeInventory>();
        objectInstance.AddPopUpToFront(tradeInventory);
        // the other popups wait for the inventory (NormalWindowFlags), the inventory itself shows
        tradeInventory.FlagsContainer = PopUpFlagsContainer.OnAllFlags;
        tradeInventory.InitLists();
        // Only an NPC message sets a trader; null, an Inventory or a battle id all open the plain
        // inventory.
        if (message is NPC)
        {
            tradeInventory.SetTrader(message as NPC);
        }
        // Held only while this sub-state lasts; exit clears it.
        objectInstance.tradeWindow = tradeInventory;
    }

    public void execute(IStateMachine<LevelManager> stateMachine, LevelManager objectInstance)
    {
    }

    public void render2D(IStateMachine<LevelManager> statemachine, LevelManager ObjectInstance)
    {
    }

    public void checkInput(IStateMachine<LevelManager> statemachine, LevelManager ObjectInstance)
    {
    }

    public void exit(IStateMachine<LevelManager> stateMachine, LevelManager objectInstance)
    {
        objectInstance.tradeWindow = null;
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
