/*
 * Drives a computer opponent in a card battle by evaluating its own and the enemy's half-board,
 * then making at most one move each time the move block in Update completes. PreCalculate clears
 * the turn flags and runs the evaluation, either inline in the editor or on a worker thread.
 * Update does not act until isCalculateComplete is set, a countdown has expired and nothing is
 * animating or blocking. A move is chosen in order from: a killing attack hand, a power card
 * (picked by DoPowerCardMove and gated by IsTimeToPlay), an attack hand, a card move, or ending
 * the stage. After a move, isNewTurn is raised again, so the next frame either recalculates or
 * ends the stage once action points run out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class AIController : Controller
{
	/// <summary>
	/// Number of priority slots. The constructor fills one slot for each state value from 0 to 5,
	/// and UpdateTresholdPriority indexes these slots.
	/// </summary>
	const short NUM_STATE_PRIORITY = 6;
	/// <summary>
	/// Delay in seconds between two AI moves. Update counts it down in mTimeBeforeMove.
	/// </summary>
	const float TIME_BETWEEN_MOVES = 1.5f;
	
	/// <summary>
	/// When true, the next Update either ends the stage (no action points left) or calls
	/// PreCalculate, which clears this flag again.
	/// </summary>
	public bool isNewTurn = true;
	/// <summary>
	/// The list index is a rank and the value is the power card state at that rank.
	/// UpdateTresholdPriority rewrites it from the health slice that applies.
	/// </summary>
	List<AI_PowerCard_State> m_powerCardPriority = new List<AI_PowerCard_State>();
	/// <summary>
	/// Chance per power card state, indexed by the state cast to int rather than by rank.
	/// </summary>
	List<short> m_powerCardChance = new List<short>();
	float mTimeBeforeMove;
    Avatar m_avatar;
    Pokerblitz m_pokerblitzAI;
    bool isManual;
    bool isStepByStep;
    /// <summary>
    /// Set by StartCalculate, which can run on another thread. Update refuses to act until it is
    /// true.
    /// </summary>
    bool isCalculateComplete;
    /// <summary>
    /// A new worker thread is created on every PreCalculate call outside the editor.
    /// </summary>
    System.Threading.Thread t;

    /// <summary>
    /// Seeds an identity priority order (rank i holds state i) and zero chances, then builds the
    /// evaluator with the avatar's type and level and a back-reference to this controller.
    /// </summary>
    public AIController(Avatar avatar)
	{
        m_avatar = avatar;
        for(int i = 0; i < NUM_STATE_PRIORITY;++i)
        {
            m_powerCardPriority.Add((AI_PowerCard_State)i);
            m_powerCardChance.Add(0);
        }
        m_pokerblitzAI = new Pokerblitz(m_avatar.PBType, m_avatar.PBLevel, this);
        isNewTurn = true;
	}
    public void SetManual(bool manual)
    {
        isManual = manual;
    }
    public void SwitchStepByStep()
    {
        isStepByStep = !isStepByStep;
    }
    public override void OnActionStage()
    {
        mTimeBeforeMove = TIME_BETWEEN_MOVES;
        TraceAI( m_avatar.AIClass + " " + m_avatar.AIType + " " + m_avatar.AITrait);
        // The cast assumes the current level state is the battle state. Example: NbRounds 0 or 1
        // gives the Normal evaluator type, and from round 2 the avatar's own type is used.
        if ((LevelManager.Instance.CurrentState as LevelManager_State_Battle).NbRounds < 2)
        {
            m_pokerblitzAI.SetAiType(AI_Pokerblitz_type.Normal);
        }
        else
        {
            m_pokerblitzAI.SetAiType(m_avatar.PBType);
        }

        Debug.Log("PRECALCULATING ONActionStage");
        PreCalculate(true);
    }
    /// <summary>
    /// Each maximum is the avatar's base value plus the player bonus for that attribute. For
    /// example, StartingHealth 100 plus an HP bonus of 20 starts the battle at 120 health with 0 AP
    /// and 0 rage.
    /// </summary>
    public override void OnNewGame()
    {
        mMaxHealth = m_avatar.StartingHealth + mBonus.GetBonus(PlayerBonus.ENUM_TARGET.PLAYER, PlayerBonus.ATTRIBUTE_STRING, "HP");
        mMaxRage = m_avatar.StartingRage + mBonus.GetBonus(PlayerBonus.ENUM_TARGET.PLAYER, PlayerBonus.ATTRIBUTE_STRING, "RP");
        mMaxAP = Manager<BattleData, BattleManager>.Instance.Current.Rules.other_ActionLimit + mBonus.GetBonus(PlayerBonus.ENUM_TARGET.PLAYER, PlayerBonus.ATTRIBUTE_STRING, "AP");
        mCurrentHealth = mMaxHealth;
        mCurrentAP = 0;
        Rage = 0;
    }
    /// <summary>
    /// Clearing isNewTurn stops Update from calling this again every frame. Clearing
    /// isCalculateComplete keeps Update from acting on stale results until Calculate finishes.
    /// </summary>
    public void PreCalculate(bool isWait)
    {
        isNewTurn = false;
        isCalculateComplete = false;

        // In the editor the evaluation blocks the calling frame. Elsewhere it runs on a worker
        // thread, and Update polls isCalculateComplete to learn when it is done.
        if (Application.isEditor)
            {
            StartCalculate();
            }
            else
            {
            t = new System.Threading.Thread(StartCalculate);
                t.Start();
            }

        // With isWait false, a move can happen on the first frame after the calculation completes,
        // with no pause.
        if (!isWait)
        {
            mTimeBeforeMove = 0;
        }
        else
        {
            mTimeBeforeMove = TIME_BETWEEN_MOVES;
        }
    }
    public override void Update(float dt)
	{
        // In manual mode this controller makes no moves and never advances the stage.
        if(isManual)
            return;
        if(isNewTurn && !LevelManager.Instance.HasPopUp && !Manager<BattleData, BattleManager>.Instance.Current.BattleEnded && !LevelManager.Instance.isInTutorial)
        {
            if (ActionPoint == 0)
            {
                // The stage is only advanced when the own character is idle and has no queued
                // attack, and no popup, chest or battle end is active. Otherwise Update returns
                // and tries again next frame, still holding isNewTurn.
                if (!mChararacter.inAction && mChararacter.mAttack.Count == 0 && !LevelManager.Instance.HasPopUp && !Manager<BattleData, BattleManager>.Instance.Current.IsChestOpening && !Manager<BattleData, BattleManager>.Instance.Current.BattleEnded)
                    (LevelManager.Instance.CurrentState as LevelManager_State_Battle).NextStage();
                return;
            }
            Debug.Log("PRECALCULATING UPDATE NEW TURN");
            PreCalculate(true);
        }
        // The countdown is decremented whenever this line is reached, before the other conditions
        // are checked, so the delay keeps running while animations or popups hold the move back.
        if ((mTimeBeforeMove = mTimeBeforeMove - Time.deltaTime) < 0 
        && !mChararacter.inAction 
        && !isNewTurn 
        && isCalculateComplete
        && !mEnemy.mChararacter.inAction 
        && !mEnemy.mChararacter.mTagTeam 
        && !LevelManager.Instance.HasPopUp 
        && !Manager<BattleData, BattleManager>.Instance.Current.BattleEnded   
        && !LevelManager.Instance.isInTutorial
        && !Manager<BattleData, BattleManager>.Instance.Current.IsChestOpening             
        )
		{
            // In step-by-step mode a move happens only on the frame Space is pressed, and the
            // evaluator first recomputes from the current boards.
            if (isStepByStep)
            {
                if (!Input.GetKeyDown(KeyCode.Space))
                    return;
                m_pokerblitzAI.Calculate(mHalfboard.GetCardStack(), mEnemy.mHalfboard.GetCardStack());
            }

            if (ActionPoint > 0)
            {
                // A Neutral avatar acts on a 95% roll and otherwise ends the stage. Every other
                // trait always acts.
                if (m_avatar.AITrait != AI_Trait.Neutral || HasWinRandom())
                {
                    Debug.Log("====== AP " + ActionPoint + " Action ====== START");
                    bool hasPlayPowerCard = false;
                    bool isConfident = false;

                    // At evaluator level 100, an attack hand that kills the player is played at
                    // once, skipping power cards and all other choices.
                    if (m_avatar.PBLevel == 100 && m_pokerblitzAI.isBestAttackHandKillPlayer(mHalfboard.GetCardStack()))
                    {
                        m_pokerblitzAI.PlayBestAttackHand(mHalfboard.GetCardStack(), this);
                        isNewTurn = true;
                        mTimeBeforeMove = TIME_BETWEEN_MOVES;
                        GameManager.Instance.StartCoroutine(PlayAISound());
                        return;
                    }

                    // Fury only tries a power card when the first 95% roll fails and the second
                    // roll wins, about 4.75% of passes. Magical always tries. Other traits try on
                    // a single 95% roll.
                    if (m_avatar.AITrait != AI_Trait.Fury || !HasWinRandom())
                    {
                        if (m_avatar.AITrait == AI_Trait.Magical || HasWinRandom())
                        {
                            isConfident = true;
                            // The argument is true when the hand worth stealing is at least a full
                            // house and the evaluator is stealing a card. In that case
                            // DoPowerCardMove plays only a card that the organizer reports as a
                            // new first priority.
                            hasPlayPowerCard = DoPowerCardMove(m_pokerblitzAI.GetHandToStealValue() >= CardCombination.FullHouse && m_pokerblitzAI.IsStealingACard());
                        }
                    }

                    Debug.Log("HAS PLAYED POWERCARD = " + hasPlayPowerCard);

                    if (!hasPlayPowerCard)
                    {
                        // The Offensif type plays any attack hand it has before considering card
                        // moves.
                        if(m_avatar.PBType == AI_Pokerblitz_type.Offensif && m_pokerblitzAI.HasAttackHand(mHalfboard.GetCardStack()))
                        {
                            m_pokerblitzAI.PlayBestAttackHand(mHalfboard.GetCardStack(), this);
                        }
                        else
                        {
                            // Otherwise an attack hand is played when the steal target is weak
                            // (below a full house for Defence, below four of a kind for other
                            // types), when it kills, or when the best card value is None. If none
                            // of these hold, a card move is tried, then any attack hand.
                            if(m_pokerblitzAI.HasAttackHand(mHalfboard.GetCardStack()) && 
                                  (m_pokerblitzAI.GetHandToStealValue() < (m_avatar.PBType == AI_Pokerblitz_type.Defence ? CardCombination.FullHouse : CardCombination.FourOfAKind) ||  
                                   m_pokerblitzAI.isBestAttackHandKillPlayer(mHalfboard.GetCardStack()) ||  
                                   m_pokerblitzAI.GetBestCardValue() == CardCombination.None))
                            {
                                m_pokerblitzAI.PlayBestAttackHand(mHalfboard.GetCardStack(), this);
                            }
                            else if (m_pokerblitzAI.PlayBestMoveCard(mHalfboard.GetCardStack(), mEnemy.mHalfboard.GetCardStack(), this))
                            {
                                
                            }
                            else if (m_pokerblitzAI.HasAttackHand(mHalfboard.GetCardStack()))
                            {
                                m_pokerblitzAI.PlayBestAttackHand(mHalfboard.GetCardStack(), this);
                            }
                            else
                            {
                                // isConfident means DoPowerCardMove already ran this pass without
                                // playing, so it is not repeated. The stage ends instead.
                                if(!isConfident && DoPowerCardMove(false))
                                {

                                }
                                else
                                    (LevelManager.Instance.CurrentState as LevelManager_State_Battle).NextStage();
                            }
                        }
                    }                    
                    // The delay and the sound follow every acting pass, including one that only
                    // advanced the stage.
                    mTimeBeforeMove = TIME_BETWEEN_MOVES;
                    GameManager.Instance.StartCoroutine(PlayAISound());
                }
                else
                {
                    (LevelManager.Instance.CurrentState as LevelManager_State_Battle).NextStage();
                }
            }
            else
			{
                (LevelManager.Instance.CurrentState as LevelManager_State_Battle).NextStage();
			}

            // Raising the flag makes the next frame recalculate for the next move or end the stage
            // when action points are gone.
            isNewTurn = true;
        }   	
	}

    /// <summary>
    /// Started as a coroutine on GameManager. It waits a quarter second, then plays the clip at the
    /// world origin at full volume unless sounds are cut.
    /// </summary>
    public IEnumerator PlayAISound()
    {
        yield return new WaitForSeconds(0.25f);
        if (!SoundManager.Instance.CUTSOUNDS)
            AudioSource.PlayClipAtPoint(Resources.Load("sound25", typeof(AudioClip)) as AudioClip, Vector3.zero, 1);
    }

    /// <summary>
    /// Coroutine form of the evaluation. It computes synchronously, marks completion, then yields
    /// once.
    /// </summary>
    IEnumerator UStartCalculate()
    {
        m_pokerblitzAI.Calculate(mHalfboard.GetCardStack(), mEnemy.mHalfboard.GetCardStack());
        isCalculateComplete = true;
        yield return null;
    }
    /// <summary>
    /// Runs on the worker thread outside the editor. The stopwatch only feeds the log line, and
    /// isCalculateComplete is set only after Calculate returns normally.
    /// </summary>
    void StartCalculate()
    {
        System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
        sw.Start();
        try
        {
            m_pokerblitzAI.Calculate(mHalfboard.GetCardStack(), mEnemy.mHalfboard.GetCardStack());
        }
        catch (Exception)
        {
            // the battle was left while its AI calculated on this thread: the state and the board it read are gone
            if (LevelManager.Instance.CurrentState is LevelManager_State_Battle) throw;
            // Outside a battle the exception is swallowed and isCalculateComplete stays false, so
            // no move is ever made from a partial result.
            return;
        }
        sw.Stop();
        Debug.Log("startCalculate! =" + sw.ElapsedMilliseconds);
        isCalculateComplete = true;
    }
    bool HasWinRandom()
    {
        // The default roll succeeds 95% of the time.
        return HasWinRandom(95);
    }
    bool HasWinRandom(float pourcent)
    {
        // The percentage is scaled to 0–1 and compared with a uniform float. For example, 95
        // becomes 0.95, and a draw of 0.4 wins.
        bool winRandom = UnityEngine.Random.Range(0f, 1f) < pourcent / 100;
        TraceAI("WinRandom "+ pourcent + "% = " + winRandom);
        return winRandom;
    }
	/// <summary>
	/// Walks power card actions in the order the organizer returns, skipping any that are
	/// activated, locked, used up, full or not yet timely. It returns false at the first remaining
	/// card that costs more rage or AP than available, so cards further down the list are not
	/// tried.
	/// </summary>
	bool DoPowerCardMove(bool isShouldSteal)
	{
        bool isNewFirstPriority = false;
        List<PowerCardAction> allPower = m_avatar.GetPCOrganizer().OrganizeHand(this, ref isNewFirstPriority);
        // When a steal is wanted, a card is played only if the organizer flagged a new first
        // priority. Otherwise the caller falls through to attack hands and card moves.
        if (!isNewFirstPriority && isShouldSteal)
            return false;

        List<PowerCardAction> activatedAction = new List<PowerCardAction>();

		foreach (PowerCardAction action in allPower)
		{
            TraceAI("= actions: " + action.Name + " =");
			if (action.IsActivated)
			{
                TraceAI("Card already activated");	
				continue;
			}
			if (action.Card.IsLocked)
			{
                TraceAI("Card locked");
				continue;
			}
			if (!CardCanBeUsed(action.Card))
			{
				TraceAI("Card have no Use Left");
				continue;
			}
			if (action.IsFull())
			{
                TraceAI("Card is fulled");
				continue;
			}
			if (!IsTimeToPlay(action))
			{
				TraceAI("not time to play");
				continue;
			}
			if(action.IsActivated)
			{
                TraceAI("cooling down");
				continue;
			}
			if(Rage < action.Cost.Rage)
			{
                TraceAI("no rage");
				return false;
			}
			if(ActionPoint < action.Cost.ActionPoint)
			{
                TraceAI("no AP");
				return false;
			}

            TraceAI("playing " + action.Card.FullName + " type: " + action.Card.Type);
            TraceAI("playing " + action.Description + " Rage: " + action.Cost.Rage + " AP: " + action.Cost.ActionPoint + " health: " + action.Cost.Health);

            if (action.GetActionType() == (int)AI_PowerCard_State.Buff)
            {
                // Each Dispel effect on a Buff card is aimed at the first entry of its
                // ActionsToDispel list, so that list must not be empty here.
                action.Effects.ForEach(delegate(BaseAction effect)
                {
                    if (effect.GetType() == typeof(Dispel))
                    {
                        Dispel dispel = effect as Dispel;
                        dispel.TargetAction = dispel.ActionsToDispel[0].mAction;
                    }
                });

            }
            bool hasShield = false;

            // A Shield card, or a Fear or Poison debuff, is deferred when the enemy's shields
            // match a test attack built from its runic type and first effect.
            if (action.GetActionType() == (int)AI_PowerCard_State.Shield)
            {
                PlayerAttack attackTest = new PlayerAttack();
                attackTest.type = action.Card.RunicType;
                attackTest.effect = action.Effects[0];
                Shield shield = mEnemy.mShields.GetShield(attackTest);
                if (shield != null)
                {
                    hasShield = true;
                    activatedAction.Add(action);
                    continue;
                }
            }
            else if(action.GetActionType() == (int)AI_PowerCard_State.Debuff)
            {
                if (action.Card.RunicType == RunicType.Fear || action.Card.RunicType == RunicType.Poison)
                {
                    PlayerAttack attackTest = new PlayerAttack();
                    attackTest.type = action.Card.RunicType;
                    attackTest.effect = action.Effects[0];
                    Shield shield = mEnemy.mShields.GetShield(attackTest);
                    if (shield != null)
                    {
                        hasShield = true;
                        activatedAction.Add(action);
                        continue;
                    }
                }
            }

            if(!hasShield)
            {
                
                // Any non-deferred card that passes every check is activated immediately, and the
                // loop ends.
                action.OnActivate();
                Vector3 offset = action.Card.SceneReference.transform.position;
                offset.y = offset.y - 1;
                return true;
            }
            
			
		}

        // With no other card played, the first deferred card is activated anyway.
        if(activatedAction.Count > 0)
        {
            activatedAction[0].OnActivate();
            Vector3 offset = activatedAction[0].Card.SceneReference.transform.position;
            offset.y = offset.y - 1;
            return true;
        }
		return false;
	}
    bool IsTimeToPlay(PowerCardAction action)
    {
        switch (action.GetActionType())
        {
            //HEAL & someCC
            case (int)AI_PowerCard_State.Heal:
                // Heal is timely at or below 80% of max health. For example, with max 150, health
                // must be 120 or less.
                return Health <= MaxHealth * 0.8;
            //SHIELD
            case (int)AI_PowerCard_State.Shield:
                {
                    int numActivated = 0;
                    int numBlockedType = 0;
                    for (int i = 0; i < action.Effects.Count; i++)
                    {
                        Shield shield = action.Effects[i] as Shield;
                        if (shield != null)
                        {
                            // For each Shield effect, this counts applied shield powers of its
                            // attack type and cards of that type. The shield is played only when
                            // such a card exists and no shield of the type is already applied.
                            numActivated += GetNbAppliedPower(AI_PowerCard_State.Shield, shield.GetAttackType());
                            numBlockedType += HasCardOfSameType(shield.GetAttackType());
                        }
                    }

                    TraceAI("numBlockedType " + numBlockedType + " numActivated " + numActivated);
                    return numBlockedType >= 1 && numActivated == 0;
                }
            //ATTACK
            case (int)AI_PowerCard_State.Attack:
                return true;
            //DISPELL
            case (int)AI_PowerCard_State.Dispel:
                {
                    // Timely when any Dispel effect on the card reports that it can activate.
                    foreach (BaseAction it in action.Effects)
                    {
                        if (it.GetType() == typeof(Dispel) && ((Dispel)it).CanActivate())
                        {
                            return true;
                        }
                    }
                    return false;
                }
            //BUFF (spell power)
            case (int)AI_PowerCard_State.Buff:
                {
                    int numActivated = 0;
                    for (int i = 0; i < action.Effects.Count; i++)
                    {
                        if (action.Effects[i] != null)
                        {
                            ActionBonus actionBonus = action.Effects[i] as ActionBonus;
                            if (actionBonus != null)
                            {
                                // A melee attack bonus counts as already active when the board has
                                // no attack hand, which blocks the buff. Otherwise an effect
                                // counts as active when an identical action is already running
                                // over time.
                                if (actionBonus.Type == PlayerBonus.MELEE_STRING && actionBonus.BonusType == PlayerBonus.ATTACK_STRING)
                                {
                                    if (mHalfboard.HasAttackHand())
                                    {
                                        numActivated += (ActionsOvertime.GetSameAction(action.Effects[i]) == null) ? 0 : 1;
                                    }
                                    else
                                    {
                                        numActivated += 1;
                                    }
                                }
                                else
                                {
                                    numActivated += (ActionsOvertime.GetSameAction(action.Effects[i]) == null) ? 0 : 1;
                                }
                            }
                            else
                            {
                                numActivated += (ActionsOvertime.GetSameAction(action.Effects[i]) == null) ? 0 : 1;
                            }
                        }
                    }

                    TraceAI("Buff Activated " + numActivated);
                    // The buff is played only when none of its effects is counted as active.
                    return numActivated < 1;
                }
            //DEBUFF (hinder power)
            case (int)AI_PowerCard_State.Debuff:
                int nbDebuffActivated = 0;
                for (int i = 0; i < action.Effects.Count; i++)
                {
                    if (action.Effects[i] != null)
                    {
                        // A Lock effect that cannot activate vetoes the whole debuff. The other
                        // effects block it only when an identical action is already running on the
                        // enemy.
                        if (action.Effects[i].GetType() == typeof(Lock) && !((Lock)action.Effects[i]).CanActivate())
                        {
                            return false;
                        }
                        nbDebuffActivated += (mEnemy.ActionsOvertime.GetSameAction(action.Effects[i]) == null) ? 0 : 1;
                    }
                }
                TraceAI("DeBuff Activated " + nbDebuffActivated);
                return nbDebuffActivated < 1;
            //RAGE GAIN
            case (int)AI_PowerCard_State.Counter:
                // Counter cards, and any state not listed, are never timely.
                return false;
        }
        return false;
    }

    public List<PowerCard> GetCards()
	{
		List<PowerCard> cards = new List<PowerCard>();
		// The as cast turns any deck item whose card is not a PowerCard into a null entry in the
		// result.
		mInventory.mDecks.ForEach(delegate(InventoryItems item) { cards.Add(item.card as PowerCard); });
		return cards;
	}
    /// <summary>
    /// Linear maximum using the &gt; operator of PowerCardAction. On ties the earlier action is
    /// kept, and an empty list throws on the first index.
    /// </summary>
    public static PowerCardAction GetBestActionOfType(List<PowerCardAction> powers)
    {
        PowerCardAction action = powers[0];
        for (int i = 1; i < powers.Count; i++)
        {
            if (powers[i] > action)
                action = powers[i];
        }
        return action;
    }

    public bool HasStatusAilment()
    {
        foreach (BaseAction action in mActionsOvertime.Actions)
        {
            // Matches only the exact Burden and Attack types, because GetType comparison ignores
            // subclasses.
            if (action.GetType() == typeof(Burden) || action.GetType() == typeof(Attack))
                return true;
        }
        return false;
    }

	void UpdateTresholdPriority()
	{
        int lastSlice = 100;
        // Integer percentage. For example, health 83 of 150 gives 8300 / 150 = 55.
        int myHealthPercentage = (Health * 100 / MaxHealth);
        
        // Slices are consumed downward from 100, and the first slice whose range (lastSlice −
        // m_slice, lastSlice] contains the percentage is used. With slices 30, 40, 30 and 55%,
        // slice 0 covers 71–100 and slice 1 covers 31–70, so slice 1 is chosen. At 0% no such
        // slice matches, and the previous priorities stay unchanged.
        for (int i = 0; i < m_avatar.AiTresholdPriority.Count;++i)
        {
            TraceAI(lastSlice + " >= " + myHealthPercentage +" > " + lastSlice + " - " + m_avatar.AiTresholdPriority[i].m_slice);
            if (lastSlice >= myHealthPercentage)
            {
                if (myHealthPercentage > lastSlice - m_avatar.AiTresholdPriority[i].m_slice)
                {
                    TraceAI("Slice #" + i + " chosen!");
                    // Each prio field is a rank index into the priority list, while the chances
                    // below are stored by state index.
                    m_powerCardPriority[m_avatar.AiTresholdPriority[i].m_healPrio] = AI_PowerCard_State.Heal;
                    m_powerCardPriority[m_avatar.AiTresholdPriority[i].m_dispelPrio] = AI_PowerCard_State.Dispel;
                    m_powerCardPriority[m_avatar.AiTresholdPriority[i].m_attPrio] = AI_PowerCard_State.Attack;
                    m_powerCardPriority[m_avatar.AiTresholdPriority[i].m_shieldPrio] = AI_PowerCard_State.Shield;
                    m_powerCardPriority[m_avatar.AiTresholdPriority[i].m_buffPrio] = AI_PowerCard_State.Buff;
                    m_powerCardPriority[m_avatar.AiTresholdPriority[i].m_debuffPrio] = AI_PowerCard_State.Debuff;

                    m_powerCardChance[(int)AI_PowerCard_State.Heal] = m_avatar.AiTresholdPriority[i].m_healChance;
                    m_powerCardChance[(int)AI_PowerCard_State.Dispel] = m_avatar.AiTresholdPriority[i].m_dispelChance;
                    m_powerCardChance[(int)AI_PowerCard_State.Attack] = m_avatar.AiTresholdPriority[i].m_attChance;
                    m_powerCardChance[(int)AI_PowerCard_State.Shield] = m_avatar.AiTresholdPriority[i].m_shieldChance;
                    m_powerCardChance[(int)AI_PowerCard_State.Buff] = m_avatar.AiTresholdPriority[i].m_buffChance;
                    m_powerCardChance[(int)AI_PowerCard_State.Debuff] = m_avatar.AiTresholdPriority[i].m_debuffChance;
                    break;
                }
            }
            lastSlice -= m_avatar.AiTresholdPriority[i].m_slice;
        }
	}

    /// <summary>
    /// The body is empty, so every trace message passed here is discarded.
    /// </summary>
    private void TraceAI(string msg)
    {
    }
}
