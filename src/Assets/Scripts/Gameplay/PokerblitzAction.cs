/*
 * Changes attack hands on the board in one of five ways read from XML: distorting, decimating,
 * deleting or filling hands, or switching one hand for another. Load and the copy constructor bind
 * the chosen method to mFunc through SetFunc, while Switch is handled directly. When the action is
 * set to random, ActivateEffects applies the method to up to HANDS randomly drawn enemy hands, or
 * swaps one random enemy hand with one random player hand. OnSelectorSelected applies the same
 * effect to hands passed in its event. Only card stacks whose attack hand holds more than one card
 * count as hands.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class PokerblitzAction : BaseAction
{
    #region Constructors
    public PokerblitzAction () { }

    public PokerblitzAction (PokerblitzAction action)
        : base(action)
    {
        mType = action.mType;
        mNbCards = action.mNbCards;
        mNbHands = action.mNbHands;
        mIsRandom = action.mIsRandom;
        // A delegate bound in the source points at the source instance, so the copy binds its own
        // through SetFunc after the fields are copied.
        SetFunc ();
    }

    public override BaseAction Clone ()
    {
        return new PokerblitzAction (this);
    }

    public enum PokerblitzActionType
    {
        Distort,
        Decimate,
        Switch,
        Delete,
        Fill,
    };
    #endregion

    // params TYPE (a PokerblitzActionType), VALUE (cards), HANDS (hands), RANDOM (the hands are the enemy's, at random)
    public override void Load (XmlElement template, XmlElement node)
    {
        LoadCooldown (node);
        // The parse ignores case, so "fill" selects Fill, and an unknown name throws.
        mType = (PokerblitzActionType)Enum.Parse (typeof(PokerblitzActionType), GetParam<string> (node, template, "TYPE"), true);
        mNbCards = GetParam<int> (node, template, "VALUE");
        mNbHands = GetParam<int> (node, template, "HANDS");
        mIsRandom = GetParam<bool> (node, template, "RANDOM");
        SetFunc ();
    }

    /// <summary>
    /// Switch has no case here and leaves mFunc unset, because swaps are done directly in
    /// ActivateEffects and OnSelectorSelected.
    /// </summary>
    private void SetFunc ()
    {
        switch (mType)
        {
        case PokerblitzActionType.Distort:
            mFunc = Distort;
            break;

        case PokerblitzActionType.Decimate:
            mFunc = Decimate;
            break;

        case PokerblitzActionType.Delete:
            mFunc = Delete;
            break;

        case PokerblitzActionType.Fill:
            mFunc = Fill;
            break;
        }
    }

    #region Private
    private List<AttackHand> GetPlayerHands ()
    {
        List<AttackHand> output = new List<AttackHand> ();
        Array.ForEach (Owner.mHalfboard.GetCardStack (), stack =>
        {
            // Only a stack whose attack hand holds more than one card counts as a hand.
            if (stack.GetAttackHand().Count > 1)
            {
                output.Add (stack.GetAttackHand ());
            }
        });

        return output;
    }

    private List<AttackHand> GetEnnemyHands ()
    {
        List<AttackHand> output = new List<AttackHand> ();
        Array.ForEach (Owner.mEnemy.mHalfboard.GetCardStack (), stack =>
        {
            if (stack.GetAttackHand().Count > 1)
            {
                output.Add (stack.GetAttackHand ());
            }
        });

        return output;
    }

    private void Distort(List<AttackHand> hands)
    {
        hands.ForEach (hand => hand.Distort (mNbCards));
    }

    private void Decimate (List<AttackHand> hands)
    {
        hands.ForEach (hand => hand.Decimate (mNbCards));
    }

    private void Delete (List<AttackHand> hands)
    {
        hands.ForEach (hand => hand.Delete ());
    }

    private void Fill (List<AttackHand> hands)
    {
        hands.ForEach (hand => hand.Fill (mNbCards));
    }
    #endregion

    private delegate void PokerblitzFunc(List<AttackHand> hands);

    private PokerblitzActionType mType;
    private int mNbCards;
    private int mNbHands;
    private bool mIsRandom;
    private PokerblitzFunc mFunc;

    public override void OnActivate ()
    {
        Owner.Attack (this);
    }

    public override void ActivateEffects ()
    {
        switch (mType)
        {
        case PokerblitzActionType.Distort:
        case PokerblitzActionType.Decimate:
        case PokerblitzActionType.Delete:
        case PokerblitzActionType.Fill:
            // When RANDOM is false, this branch does nothing.
            if (mIsRandom)
            {
                List<AttackHand> hands = GetEnnemyHands ();
                List<AttackHand> selected = new List<AttackHand> ();
                // Draws up to mNbHands distinct enemy hands. With HANDS 3 and two eligible hands,
                // both are taken and the loop then stops.
                for (int i = 0; i < mNbHands; ++i)
                {
                    if (hands.Count > 0)
                    {
                        // Random.Range with int bounds excludes the maximum, so the index stays
                        // inside the list. Removing the drawn hand keeps it from being picked
                        // twice.
                        AttackHand randHand = hands[UnityEngine.Random.Range (0, hands.Count)];
                        selected.Add (randHand);
                        hands.Remove (randHand);
                    }
                    else
                    {
                        break;
                    }
                }
                mFunc (selected);
            }
            break;

        case PokerblitzActionType.Switch:
            if (mIsRandom)
            {
                List<AttackHand> ennemyHands = GetEnnemyHands ();
                List<AttackHand> playerHands = GetPlayerHands ();
                // Both sides need at least one hand of more than one card, or no swap is made.
                if (ennemyHands.Count > 0 && playerHands.Count > 0)
                {
                    AttackHand attackerHand = ennemyHands[UnityEngine.Random.Range (0, ennemyHands.Count)];
                    AttackHand targetHand = playerHands[UnityEngine.Random.Range (0, playerHands.Count)];
                    AttackHand.Swap (attackerHand, targetHand);
                }
            }
            break;
        }
    }

    private void OnSelectorSelected(object sender, TEventArgs<List<AttackHand>> e)
    {
        if (mType != PokerblitzActionType.Switch)
        {
            mFunc (e.Info);
        }
        else
        {
            // Switch acts only on exactly two hands, swapping the first with the second; any other
            // count is ignored.
            if (e.Info.Count == 2)
            {
                AttackHand.Swap (e.Info[0], e.Info[1]);
            }
        }
    }

    public override void OnDeactivate()
    {
    }

    public bool CanActivate()
    {
        switch (mType)
        {
        case PokerblitzActionType.Distort:
        {
            break;
        }
        case PokerblitzActionType.Decimate:
        {
            break;
        }
        case PokerblitzActionType.Switch:
        {
            break;
        }
        case PokerblitzActionType.Delete:
        {
            break;
        }
        case PokerblitzActionType.Fill:
        {
            break;
        }
        }

        // Every type falls through to true.
        return true;
    }
}
