/*
 * Treasure chest shown in battle, locked by padlocks that each need a card combination.
 * SetTreasure stores the treasure and timer and places one padlock object per lock; OnNewRound
 * counts the timer down and raises TimerFinished. OnPokerBlitzAttack, hooked to a Controller's
 * PokerBlitzAttack event, removes the first lock the combination opens, and once none remain
 * UnlockTreasure plays the opening, shows a pop-up for each reward, folds usable rewards into
 * cards the player already holds, unhooks itself and raises Opened.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
public class Chest : MonoBehaviour
{
    /// <summary>
    /// Padlock slot layout in the chest's local space: slot i sits at x = LINESTART + LOCKSIZE * i,
    /// with fixed y and z.
    /// </summary>
    private const float LINESTART = -0.7529298f;
    private const float LOCKSIZE = 0.3764649f;
    private const float LOCKALIGNY = -0.1613464f;
    private const float LOCKALIGNZ = -0.07171631f;

    public enum CHEST_TYPE
    {
        Green,
        Blue,
        Purple
    }
    public event System.EventHandler Opened;
    public event System.EventHandler TimerFinished;
    public Treasure mTreasure;
    public Treasure Treasure
    {
        get { return mTreasure; }
        set
        {
            if (mTreasure == value)
                return;
            mTreasure = value;
        }
    }
    public bool mOpen;
    public bool Open
    {
        get { return mOpen; }
        set
        {
            if (mOpen == value)
                return;
            mOpen = value;
        }
    }
    public CHEST_TYPE mType;
    public CHEST_TYPE Type
    {
        get { return mType; }
        set { mType = value; }
    }
    public int mTimer;
    public int mTurnCounter;
    public List<TreasureLock> mLocks;
    public List<KeyValuePair<PowerCardBase, int>> mReward;
    public List<KeyValuePair<PowerCardBase, int>> Reward
    {
        get { return mReward; }
        set
        {
            if (mReward == value)
                return;
            mReward = value;
        }
    }
    public GameObject mChestMesh;
    /// <summary>
    /// Slot masks indexed by lock count minus one: bit i set means slot i of five holds a padlock.
    /// </summary>
    List<int> mLockPos;
    void Awake()
    {
        mLockPos = new List<int>();
        mLockPos.Add(System.Convert.ToInt32("00100", 2));
        mLockPos.Add(System.Convert.ToInt32("01010", 2));
        mLockPos.Add(System.Convert.ToInt32("10101", 2));
        mLockPos.Add(System.Convert.ToInt32("11011", 2));
        mLockPos.Add(System.Convert.ToInt32("11111", 2));
        GetComponentInChildren<TreasureQuestionMark>().SetOwner(this);
        transform.position = BattleValue.Instance.TreasurePosition.Position;
        mOpen = false;
        mTurnCounter = 0;
    }

    public void SetTreasure(Treasure tr, int timer)
    {
        mTreasure = tr;
        mTimer = timer;
        BuildLocks();
    }
    /// <summary>
    /// Picks the mask for the number of locks, so a treasure needs one to five locks or the index
    /// is out of range, then places each padlock in the next set slot. For three locks the mask is
    /// 10101 (21) with bits 0, 2 and 4 set, so i skips 1 and 3 and the padlocks land in slots 0, 2
    /// and 4; four locks use 11011, giving slots 0, 1, 3 and 4.
    /// </summary>
    void BuildLocks()
    {
        mLocks = new List<TreasureLock>();
        int i = 0;
        foreach (CardCombination cc in mTreasure.Locks)
        {
            GameObject padlock = (GameObject)Instantiate(Resources.Load("Padlock"));
            //si i pas dans mLockPos => incrément
            while ((mLockPos[mTreasure.Locks.Count - 1] & (1 << i)) != (1 << i))
            {
                ++i;
            }
            padlock.transform.parent = transform;
            padlock.transform.localPosition = new Vector3(LINESTART+LOCKSIZE * i, LOCKALIGNY, LOCKALIGNZ);

            mLocks.Add(new TreasureLock(cc, padlock));
            ++i;
        }
    }

    /// <summary>
    /// The timer is never reset, so once it reaches zero TimerFinished is raised again on every
    /// later round while a handler is attached.
    /// </summary>
    public void OnNewRound()
    {
        mTimer--;
        if (mTimer <= 0 && TimerFinished != null)
        {
            TimerFinished(this, System.EventArgs.Empty);
        }
    }

    void OnMouseExit()
    {
        GameManager.Instance.Tooltip.Remove();
    }
    void OnMouseEnter()
    {
        // The tooltip appears only with no pop-up open, the level in its idle sub-state and the
        // battle helper hidden.
        if (!LevelManager.Instance.HasPopUp && LevelManager.Instance.CurrentSubState.GetType() == typeof(LevelManager_SubState_Idle) && !(LevelManager.Instance.CurrentState as LevelManager_State_Battle).ShowHelper)
        {
            StringBuilder sb = new StringBuilder();
            if (!mOpen)
            {
                sb.Append("super potato");
            }

            GameManager.Instance.Tooltip.New(sb.ToString(), Color.black, false);
        }
    }

    /// <summary>
    /// At most one lock opens per attack, the first in list order that accepts the combination;
    /// once the list is empty the unlock sequence starts with the attacker as sender.
    /// </summary>
    public void OnPokerBlitzAttack(object sender, CardCombinationEventArgs e)
    {
        TreasureLock openedLock = null;
        foreach (TreasureLock tl in mLocks)
        {
            if (tl.TryOpen(e.combination))
            {
                openedLock = tl;
                break;
            }
        }
        if (openedLock != null)
        {
            mLocks.Remove(openedLock);
        }
        if (mLocks.Count == 0)
        {
            StartCoroutine(UnlockTreasure(sender));
        }
    }

    IEnumerator UnlockTreasure(object sender)
    {
            // A null sender skips the sound, the IsChestOpening flag and the two-second pause.
            if (sender != null)
            {
                SoundManager.Instance.PlaySound("Interface/Opening_Treasure_Chest", false);
                Manager<BattleData, BattleManager>.Instance.Current.IsChestOpening = true;
                yield return new WaitForSeconds(2f);
            }

            mReward = mTreasure.GetReward();
            gameObject.animation.Play("activateT_mod");
            yield return new WaitForSeconds(animation["activateT_mod"].length);
            List<int> toRemove = new List<int>();
            int n = 0;
            // Every reward gets a pop-up; a usable reward whose Id matches a power card already on
            // the player's half board adds its count to the first such card, and its index is
            // noted so it leaves mReward.
            foreach (var v in mReward)
            {
                IPopUp.Create<NewPowercardPopup>().SetCard(v.Key, true, v.Value);
                if (v.Key.Usable)
                {
                    for (int i = 0; i < LevelManager.Instance.Player.mHalfboard.mPowercards.Count; ++i)
                    {
                        PowerCardObject po = LevelManager.Instance.Player.mHalfboard.mPowercards[i];
                        if (po != null && po.mPowerCardBaseRef.Id == v.Key.Id)
                        {
                            po.mUsesCount += v.Value - 1;
                            po.AddUse();
                            toRemove.Add(n);
                            break;
                        }
                    }
                }
                ++n;
            }
            // Indices are removed from highest to lowest so the earlier ones stay valid: with
            // toRemove [0, 2], index 2 goes first, then 0.
            for (int k = toRemove.Count - 1; k >= 0; --k)
                mReward.RemoveAt(toRemove[k]);
            mOpen = true;
            (sender as  Controller).PokerBlitzAttack -= OnPokerBlitzAttack;
            if (Opened != null)
                 Opened(this, System.EventArgs.Empty);
            Manager<BattleData, BattleManager>.Instance.Current.IsChestOpening = false;
    }

    void Update()
    {
        // Runs only while a battle is current; renderers switch off whenever a pop-up is open and
        // back on when it closes.
        if (Manager<BattleData, BattleManager>.Instance.Current != null)
        {
            // hidden, not deactivated: an inactive chest gets no Update and loses its coroutines
            foreach (Renderer r in GetComponentsInChildren<Renderer>())
                r.enabled = !LevelManager.Instance.HasPopUp;
        }
    }
}
