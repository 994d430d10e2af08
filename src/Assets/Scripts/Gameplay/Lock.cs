/*
 * Locks one of the enemy's eligible power cards. For a player owner, OnActivate opens a selector
 * background, and its in-animation callback builds a selector from the list filled by CanActivate,
 * so CanActivate has to run first. The player's choice sets mTarget and registers the duration,
 * then the out-animation callback attacks and deducts the cost. For any other owner, OnActivate
 * clears mTarget, so ActivateEffects picks a random eligible card before locking it. OnDeactivate
 * unlocks the target only when the action had a duration.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Collections.Generic;

public class Lock : BaseAction
{
	private PowerCard mTarget;
    private List<PowerCard> mPowercardToLock;
    private string mType;

    private GameObject selectorBackground;

    #region Constructors
    public Lock () { }

    /// <summary>
    /// Copies the target and the type but not the candidate list, so CanActivate must run on the
    /// copy before a player selector is built from it.
    /// </summary>
    public Lock (Lock lockAction) : base (lockAction)
    {
        mTarget = lockAction.mTarget;
        mType = lockAction.mType;
    }
    #endregion

    public override void Load (XmlElement template, XmlElement node)
    {
        LoadCooldown (node);
        mRangeValue = GetParam <Range> (node, template, "VALUE");
        // TYPE is matched as ALL, RUNIC, ALLY, or any PowerCardType name compared without case.
        mType = GetParam <string> (node, template, "TYPE");

        mDescription = StringTable.Instance.GetString (mDescription, mRangeValue.ToString ());
    }

    public override BaseAction Clone ()
    {
        return new Lock (this);
    }

    public bool CanActivate ()
    {
        // The list is rebuilt on every call, and the player's selector is built from the list left
        // by the latest call.
        mPowercardToLock = new List<PowerCard>();

        // Fill list of card that can be locked
        foreach (PowerCardObject p in Owner.mEnemy.mHalfboard.mPowercards)
        {
            PowerCard currentCard = p.mPowerCardRef;
            // A card qualifies only when it is unlocked, has a type other than None or Secret, can
            // be used, and the cooldown of its first active action is not running.
            if (!currentCard.IsLocked && currentCard.Type != PowerCardType.None &&
                currentCard.Type != PowerCardType.Secret && p.CanBeUsed() &&
                !p.mPowerCardRef.ActiveActions[0].Cooldown.IsWorking)
            {
                if (mType == "ALL")
                {
                    mPowercardToLock.Add(currentCard);
                }
                else if (mType == "RUNIC" && currentCard.Type == PowerCardType.Runic)
                {
                    mPowercardToLock.Add(currentCard);
                }
                else if (mType == "ALLY" && currentCard.Type == PowerCardType.Ally)
                {
                    mPowercardToLock.Add(currentCard);
                }
                else if (String.Compare(mType, currentCard.Type.ToString(), true) == 0)
                {
                    mPowercardToLock.Add(currentCard);
                }
            }
        }

		return mPowercardToLock.Count > 0;
    }

    public override void OnActivate ()
    {
        // This is an exact type check: a player owner picks the card through the selector flow,
        // while any other controller gets the random pick in ActivateEffects.
        if (Owner.GetType()==typeof(PlayerController))
        {
            // Selection mode stays on and the end-turn button stays hidden until
            // SelectorAnimationOutCallback reverses both.
            LevelManager.Instance.InDoomSelection = true;
            LevelManager.Instance.Player.mHalfboard.HideEndTurnButton();

            selectorBackground = GameObject.Instantiate(Resources.Load("UI/Battle/lockPowerCard_BG") as GameObject) as GameObject;

            SelectorBackground bg = selectorBackground.GetComponentInChildren<SelectorBackground>();
            bg.animInCCallback = SelectorAnimationInCallback;
            bg.animOutCCallback = SelectorAnimationOutCallback;
            bg.StartAnimationIn();
        }
        else
        {
            // Clearing the target makes ActivateEffects pick a fresh random card instead of
            // reusing an earlier one.
            mTarget = null;

            if (mDuration.HasCooldown())
            {
                Debug.Log("Adding Events");
                mDuration.Activate();
                Owner.mEnemy.AddActionOverTime(this);
                Owner.mEnemy.UpdateDispel += OnNewTurn;
                Owner.NewTurn += mDuration.OnNewTurn;
            }

            Owner.Attack(this);
            // Deducts the cost in place through the Controller minus Cost operator.
            Action.Owner -= Action.Cost;
        }
    }

    public void SelectorAnimationInCallback()
    {
        PowercardsSelector selector = PowercardsSelector.Create(mPowercardToLock);
        selector.Selected += OnSelectorSelected;
        Manager<BattleData, BattleManager>.Instance.Current.PowercardsSelector = selector;
    }

    public void SelectorAnimationOutCallback()
    {
        LevelManager.Instance.Player.mHalfboard.ShowEndTurnButton();
        // For a player owner, the attack and the cost deduction happen only here, after the
        // selection has set mTarget and the out-animation has finished.
        Owner.Attack(this);
        Action.Owner -= Action.Cost;
        GameObject.Destroy(selectorBackground);

        LevelManager.Instance.InDoomSelection = false;

    }

    public override void ActivateEffects()
    {
        if (mTarget == null)
        {
            List<PowerCard> playercardToLock = new List<PowerCard>();

            // Fill list of card that can be locked
            foreach (PowerCardObject p in Owner.mEnemy.mHalfboard.mPowercards)
            {
                PowerCard currentCard = p.mPowerCardRef;
                if (!currentCard.IsLocked && currentCard.Type != PowerCardType.None &&
                    currentCard.Type != PowerCardType.Secret && p.CanBeUsed() &&
                    !p.mPowerCardRef.ActiveActions[0].Cooldown.IsWorking)
                {
                    if (mType == "ALL")
                    {
                        playercardToLock.Add(currentCard);
                    }
                    else if (mType == "RUNIC" && currentCard.Type == PowerCardType.Runic)
                    {
                        playercardToLock.Add(currentCard);
                    }
                    else if (mType == "ALLY" && currentCard.Type == PowerCardType.Ally)
                    {
                        playercardToLock.Add(currentCard);
                    }
                    else if (String.Compare(mType, currentCard.Type.ToString(), true) == 0)
                    {
                        playercardToLock.Add(currentCard);
                    }
                }
            }

            // Integer division maps a draw from 0 to Count*100 onto a card index. With three
            // candidates, a draw of 157 gives index 1.
            int indexCardToLock = Utils.RandomNumber(0, playercardToLock.Count * 100) / 100;
			Debug.Log("playercardToLock " + playercardToLock.Count);
            mTarget = playercardToLock[indexCardToLock];
        }

        Manager<BattleData, BattleManager>.Instance.Current.PowercardsSelector = null;
        mTarget.Lock();
    }

    private void OnSelectorSelected(object sender, TEventArgs<PowerCardObject> e)
    {
        (sender as PowercardsSelector).Selected -= OnSelectorSelected;
        // The handler removed itself just above, so only one selection is taken. The chosen card
        // becomes the target, which lets ActivateEffects skip the random pick.
        mTarget = e.Info.mPowerCardRef;
        Manager<BattleData, BattleManager>.Instance.Current.PowercardsSelector = null;

        // This repeats the duration registration from the non-player branch of OnActivate, done
        // here once a card is chosen.
        if (mDuration.HasCooldown())
        {
            mDuration.Activate();
            Owner.mEnemy.AddActionOverTime(this);
            Owner.mEnemy.UpdateDispel += OnNewTurn;
            Owner.NewTurn += mDuration.OnNewTurn;
        }

        SelectorBackground bg = selectorBackground.GetComponentInChildren<SelectorBackground>();
        // The out-animation callback then attacks, deducts the cost and destroys the background.
        bg.StartAnimationOut();
    }

    public override void OnDeactivate()
    {
        // Events and the unlock are undone only for an action with a duration; an action without
        // one leaves its target locked.
        if (mDuration.HasCooldown())
        {
            Debug.Log("Removing Events");

            Owner.mEnemy.RemoveActionOverTime(this);
            Owner.mEnemy.UpdateDispel -= OnNewTurn;
            Owner.NewTurn -= mDuration.OnNewTurn;

            if (mTarget != null)
            {
                mTarget.UnLock();
            }
        }
    }
}
