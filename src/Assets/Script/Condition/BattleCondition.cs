/*
 * Turns battle events into triggers for a battle event's action. Load reads a numeric type and
 * ordered string parameters from an XML element. EventCondition.Activate calls SetEventLink, which
 * hooks ManageEventBroadcast to the current battle, and Desactivate unhooks it. Each broadcast is
 * matched on message kind, sender class and a threshold from the first parameter, and a match
 * calls the owner's mBattleAction.Activate directly. Load must run before activation, since the
 * handler reads mType and mParams.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// A class BattleCondition , it will hook into event in battle
/// </summary>
public class BattleCondition : EventCondition<BattleEvent>, ICondition
{
    /// <summary>
    /// Set once by Load from the integer id attribute; it selects the one case ManageEventBroadcast
    /// tests, and a value with no case never fires.
    /// </summary>
    BattleConditionType mType;
    /// <summary>
    /// condition parameter
    /// </summary>
    List<string> mParams;

    /// <summary>
    /// Only stores the owning battle event; nothing is read or hooked until Load and Activate run.
    /// </summary>
    public BattleCondition(BattleEvent owner)
        :
        base(owner)
    {
    }

    /// <summary>
    /// Load this specific condition.
    /// </summary>
    /// <param name="element">Condition xml element.</param>
    public void Load(XmlElement element)
    {
        // Any exception while reading is shown in an error box and not rethrown, so the fields can
        // be left partly set.
        try
        {
            mType = (BattleConditionType)XMLHelper.QueryIntAttribute(element, "id");

            // Parameters keep document order, and every threshold case reads only the first value.
            XmlNodeList nodeList = element.SelectNodes("param");
            mParams = new List<string>();
            for (int i = 0; i < nodeList.Count; i++)
                mParams.Add(XMLHelper.QueryAttribute(nodeList[i] as XmlElement, "value"));

        }
        catch
        {
            // Error box is here to detect error at xml reading (DEBUG ONLY)
            GameManager.Instance.ShowErrorMsg(new ErrorMessage(GetType().ToString(), "Error during XML Loading"));
        }
    }

    /// <summary>
    /// Runs for every message the linked battle broadcasts, so each case filters on e.cType and
    /// usually the sender class; a match fires again on each later qualifying message.
    /// </summary>
    public override void ManageEventBroadcast(object sender, EventArgs args)
    {
        BattleArgs e = args as BattleArgs;

        switch (mType)
        {
            //mPlayerLifeDropTo50%
            case BattleConditionType.PLAYERLIFEDROPTOX:
                if (e.cType == BattleMsgType.eDamaged)
                {
                    Controller ctrl = sender as Controller;
                    if (ctrl is PlayerController)
                    {
                        // Example: a parameter of 50 gives 0.5. Casting health to float first
                        // makes the division fractional, so 40 of 100 health gives 0.4, which is
                        // at or below 0.5 and fires.
                        float percentage = float.Parse(mParams[0]) / 100f;
                        if ((float)ctrl.GetHealth() / ctrl.mMaxHealth <= percentage)
                        {
                            mOwner.mBattleAction.Activate();
                        }
                    }
                }
                break;
            //mPlayerRageAtLeast1
            case BattleConditionType.PLAYERRAGEATLEASTX:
                // This log runs on every broadcast a rage condition receives, before the message
                // kind is checked.
                Debug.Log("ENTER NEW CONDITION!");
                if (e.cType == BattleMsgType.eModdedRageValue)
                {
                    Controller ctrl = sender as Controller;
                    if (ctrl is PlayerController)
                    {
                        float rageCheck = float.Parse(mParams[0]);
                        // Inclusive test: with a parameter of 1, a rage value of 1 or more on the
                        // player's controller fires.
                        if (ctrl.GetRage() >= rageCheck)
                        {
                            mOwner.mBattleAction.Activate();
                        }
                    }
                }
                break;
            //mEnemyLifeDropTo50%
            case BattleConditionType.ENEMYLIFEDROPTOX:
                if (e.cType == BattleMsgType.eDamaged)
                {
                    Controller ctrl = sender as Controller;
                    if (ctrl is AIController)
                    {
                        float percentage = float.Parse(mParams[0]) / 100f;
                        if ((float)ctrl.GetHealth() / ctrl.mMaxHealth <= percentage)
                        {
                            mOwner.mBattleAction.Activate();
                        }
                    }
                }
                break;
            //mPlayerDealDmgAtLeast2
            case BattleConditionType.PLAYERDEALDMG:
                if (e.cType == BattleMsgType.eDamaged)
                {
                    Controller ctrl = sender as Controller;
                    // Matches eDamaged sent by an AIController and compares the message value with
                    // the integer threshold. ENEMYDEALDMG below runs the same test with a
                    // PlayerController sender.
                    if (ctrl is AIController)
                    {
                        int dmgUsed = int.Parse(mParams[0]);
                        if (e.value >= dmgUsed)
                        {
                            mOwner.mBattleAction.Activate();
                        }
                    }
                }
                break;
            //mEnemyDealDmgAtLeast3
            case BattleConditionType.ENEMYDEALDMG:
                if (e.cType == BattleMsgType.eDamaged)
                {
                    Controller ctrl = sender as Controller;
                    if (ctrl is PlayerController)
                    {
                        int dmgUsed = int.Parse(mParams[0]);
                        if (e.value >= dmgUsed)
                        {
                            mOwner.mBattleAction.Activate();
                        }
                    }
                }
                break;
            //mAfterXRound2
            case BattleConditionType.AFTERXROUND:
                if (e.cType == BattleMsgType.newBattleRound)
                {
                    int nthTurn = int.Parse(mParams[0]);
                    // Inclusive and not one-shot: with a parameter of 2 it fires at round 2 and
                    // again at every later round message.
                    if (e.value >= nthTurn)
                    {
                        mOwner.mBattleAction.Activate();
                    }
                }
                break;
            //mTreasureGreenOpened
            case BattleConditionType.TREASUREGREENOPENNED:
                if (e.cType == BattleMsgType.eOpenTreasure)
                {
                    // For treasure messages the sender is taken as a Chest. The three treasure
                    // cases differ only in the colour they accept.
                    Chest treasure = sender as Chest;
                    if (treasure.Type == Chest.CHEST_TYPE.Green)
                    {
                        mOwner.mBattleAction.Activate();
                    }
                }
                break;
            //mTreasureBlueOpened
            case BattleConditionType.TREASUREBLUEOPENNED:
                if (e.cType == BattleMsgType.eOpenTreasure)
                {
                    Chest treasure = sender as Chest;
                    if (treasure.Type == Chest.CHEST_TYPE.Blue)
                    {
                        mOwner.mBattleAction.Activate();
                    }
                }
                break;
            //mTreasurePurpleOpened
            case BattleConditionType.TREASUREPURPLEOPENNED:
                if (e.cType == BattleMsgType.eOpenTreasure)
                {
                    Chest treasure = sender as Chest;
                    if (treasure.Type == Chest.CHEST_TYPE.Purple)
                    {
                        mOwner.mBattleAction.Activate();
                    }
                }
                break;
            //mPlayerIsDefeated
            case BattleConditionType.PLAYERISDEFEATED:
                if (e.cType == BattleMsgType.eDead)
                {
                    Controller ctrl = sender as Controller;
                    if (ctrl is PlayerController)
                    {
                        mOwner.mBattleAction.Activate();
                    }
                }
                break;
            //mEnemyIsDefeated
            case BattleConditionType.ENEMYISDEFEATED:
                if (e.cType == BattleMsgType.eDead)
                {
                    Controller ctrl = sender as Controller;
                    if (ctrl is AIController)
                    {
                        mOwner.mBattleAction.Activate();
                    }
                }
                break;
            //mStartBattle
            case BattleConditionType.STARTBATTLE:
                // Start and end cases use no sender or parameter; the message kind alone fires the
                // action.
                if (e.cType == BattleMsgType.battleStart)
                {
                    mOwner.mBattleAction.Activate();
                }
                break;
            //mEndBattle
            case BattleConditionType.ENDBATTLE:
                if (e.cType == BattleMsgType.battleEnd)
                {
                    mOwner.mBattleAction.Activate();
                }
                break;
            //mDontHavePC1
            case BattleConditionType.DONTHAVEPOWERCARDX:
                // Unlike the other cases, this ignores the message kind, so any broadcast fires it
                // while the player holds zero cards of the first parameter's type.
                Inventory inv = LevelManager.Instance.Player.mInventory;
                if (inv.GetNumOfPCType(mParams[0]) == 0)
                {
                    mOwner.mBattleAction.Activate();
                }
                break;

            default:
                break;
        }


    }

    public override void SetEventLink()
    {
        // Binds to whichever battle is Current at activation. UnsetEventLink detaches from the
        // battle that is Current at that later call, so the handler only comes off if that is
        // still the same battle.
        BattleManager.Instance.Current.emHandler += ManageEventBroadcast;
    }

    public override void UnsetEventLink()
    {
        BattleManager.Instance.Current.emHandler -= ManageEventBroadcast;
    }
}
