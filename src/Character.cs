using System;
using System.Collections;
using System.Collections.Generic;
using System.Resources;
using UnityEngine;



/// <summary>
/// Class that handles the message events for the character
/// </summary>
public class Character : MonoBehaviour
{
	#region animationNames
	/// <summary>
	/// Clip names looked up in the legacy Animation component; the optional ones (IDLE2, ATTACK02,
	/// CAST2, DEFEND) are checked with ContainAnimation before use.
	/// </summary>
	public const string ACTIVATE = "activate_mod";
	public const string ATTACK01 = "attack01_mod";
	public const string ATTACK02 = "attack02_mod";
	public const string CAST = "cast01_mod";
	public const string CAST2 = "cast02_mod";
	public const string DEFEND = "defend_mod";
	public const string FUMBLE = "fumble_mod";
	public const string HIT = "hit_mod";
	public const string IDLE = "idle_mod";
	public const string IDLE2 = "idle02_mod";
	/// <summary>
	/// Idle-variant timer: mCumulatedTime counts up toward mTargetTime, which ResetTargetTime
	/// redraws after every IDLE2 playback.
	/// </summary>
	private float mTargetTime;
	private float mCumulatedTime;
	public const string TAG = "tag_mod";
	/// <summary>
	/// Together these bound the idle-variant delay to IDLEDELAY plus or minus IDLERANGE seconds,
	/// that is from 20 up to but not including 40.
	/// </summary>
	public const int IDLEDELAY = 30;	
	public const int IDLERANGE = 10;	
	#endregion
	
	#region precastString
	/// <summary>
	/// PreCast plays the LEFT clip for halfboard Id 0 and the RIGHT clip for any other Id.
	/// </summary>
	private const string PRECASTLEFT 	= "VFX_slidePowercard_0_5sec_bounce_LEFT";
	private const string PRECASTRIGHT 	= "VFX_slidePowercard_0_5sec_bounce_RIGHT";
	#endregion
	
	/// <summary>
	/// When true, StartParticleEffect spawns at the enemy character of the partner's owner, so it
	/// needs mTagTeamCharacter set.
	/// </summary>
	public bool rangedAttack;
	
	//Needed by the controller to let's the rest of the system know information about it's attacks
	private Controller mOwner;	
	public Character mTagTeamCharacter;

	//meshID of the character tagging the character
	//Used to determin which model to bring in for the tag team move
	public string mTaggerMeshID;

	private string mSpellPrefabID;
	/// <summary>
	/// While this is non-null, WaitForSpellFinish and WaitForSpellTagFinish keep yielding; a
	/// destroyed Unity object compares equal to null, so destroying it releases them.
	/// </summary>
	private GameObject mSpellVFX;
	
	/// <summary>
	/// Second part of the LoadSpell ID, or "" when there is none; StartCastingAnimation spawns it
	/// as an aura.
	/// </summary>
	private string mAuraPrefabID;
	private GameObject mAuraVFX;

	//Similarly, character's halfboard object
	public Halfboard mCHalfboard;
	/// <summary>
	/// Timer for clip-driven attacks (fumble, plain attack, tag melee): Update adds frame time to
	/// mAttackCount and calls AttackFinish once it reaches mAttackCountTarget, which is set to the
	/// clip length.
	/// </summary>
	private bool mIsAttackCount;	
	private float mAttackCount;
	private float mAttackCountTarget;

	/// <summary>
	/// When true, ProcessIdle02 returns at once and the idle timer is frozen.
	/// </summary>
	public bool blockIdle2;
	/// <summary>
	/// Head of the queue is the attack in progress. Many methods Peek it, so it must not be empty
	/// while an attack runs. It leaves only by Dequeue in WaitForSpellFinish, or by Clear in
	/// OnNewTurn or at battle end.
	/// </summary>
	public Queue<PlayerAttack> mAttack;
	public bool mTagTeam;	
	/// <summary>
	/// Set when AttackController starts an attack and cleared in WaitForSpellFinish; while set, no
	/// further queued attack starts.
	/// </summary>
	public bool inAction;	

	/// <summary>
	/// Gate so AttackFinish starts WaitForSpellFinish only once per attack; AttackController resets
	/// it.
	/// </summary>
	private bool isAttackFinish;
	public AttackSoundType AttackSound;
	public HitSoundType HitSound;

	public string currentActionAnime = "";
	/// <summary>
	/// returns the owner
	/// </summary>
	public Controller Owner {
		get {return mOwner;}
		set {mOwner = value;}
	}

	//used to take sparatrack damage.
	public delegate void ExternalMsgHandler(Character character, ExternalMsgArgs e);
	public event ExternalMsgHandler emHandler;
	
	/// <summary>
	/// Initialize the character, should be attached with a character belonging
	/// to the player
	/// </summary>
	void Awake() {
		// Starts with no attack running and an empty queue, so Update does nothing until
		// EnqueueAttack or Fumble adds work.
		blockIdle2 = false;
		inAction = false;
		mIsAttackCount = false;
		mAttack = new Queue<PlayerAttack>();
		mTagTeam = false;
		
		// Stop, Play and Sample apply the idle pose immediately instead of on the next animation
		// update.
		animation.Stop();
		animation.Play(IDLE);
		animation.Sample();
		
		// Idle timer starts at zero against a fresh random target.
		ResetTargetTime();
		
		mCumulatedTime = 0;	
		
		// Keyed by child GameObject name; Add throws on two children with the same name.
		mOptimizedVFXList = new Dictionary<string, OptimizedVFXAnim>();
		OptimizedVFXAnim[] optimizedVFXList = gameObject.GetComponentsInChildren<OptimizedVFXAnim>();
		foreach(OptimizedVFXAnim optimizedVFX in optimizedVFXList){
			mOptimizedVFXList.Add(optimizedVFX.name, optimizedVFX);
			//Disable so that the AwakeVFX Effect doesn't play
			optimizedVFX.gameObject.SetActiveRecursively(false);
		}
	}
	
    private void Update(){
        if (inAction)
        {
            if (mIsAttackCount)
            {
                // For example, with a 1.5 second fumble clip, AttackFinish fires on the first
                // frame where the summed frame times reach 1.5.
                mAttackCount += Time.deltaTime;
                if (mAttackCount >= mAttackCountTarget)
                {
					AttackFinish();
					// Cleared after AttackFinish so the timer stops for good, even though inAction
					// stays set until the spell wait completes.
					mIsAttackCount = false;
                }
            }
        }
        else if (mAttack.Count > 0 && mTagTeam == false)
        {
            AttackController();
        }
        
        // Runs every frame, whether or not an attack is active.
        ProcessIdle02();
    }

    /// <summary>
    /// Drops all queued attacks and stops the clip timer; inAction and the current spell are left
    /// as they are.
    /// </summary>
    public void OnNewTurn()
    {
    	Debug.Log("On New Turn!!!! mAttack.Count = " + mAttack.Count);
    	
	    mAttack.Clear();
	    mIsAttackCount = false;
    }

    void ProcessIdle02()
    {	
		if(blockIdle2)
			return;
    	if( ContainAnimation(IDLE2) )
    	{
    		// While an attack runs, the count is zeroed each frame, so the variant needs a full
    		// idle stretch after the attack ends.
    		if(inAction)
    			mCumulatedTime = 0;
    		
    		mCumulatedTime += Time.deltaTime;
    		if(mCumulatedTime >= mTargetTime)
    		{
    			mCumulatedTime = 0;
    			ResetTargetTime();
    			
    			// Queuing IDLE after the variant returns the avatar to its base loop.
    			animation.CrossFade(IDLE2);
    			animation.CrossFadeQueued(IDLE);
    		}
    	}
    }
    
    void ResetTargetTime()
    {
        System.Random rand = new System.Random();
        // NextDouble is in [0,1), so r lies in [-1,1); for example r = 0.5 gives 30 + 0.5 × 10 =
        // 35 seconds.
        float r = (float)rand.NextDouble() * 2 - 1;
        mTargetTime = IDLEDELAY + r * IDLERANGE;	
    }

    /// <summary>
    /// Adds Queue of Attacks
    /// </summary>
    /// <param name="attack">
    /// A <see cref="PlayerAttack"/>
    /// </param>
    public void EnqueueAttack(PlayerAttack attack)
    {
		// Attacks arriving after the battle has ended are silently dropped.
		if(Manager<BattleData, BattleManager>.Instance.Current.BattleEnded == false)
	        mAttack.Enqueue(attack);
    }

    public void PreCast()
    {
		string animation;
    	// get the animation ID
		if(mTagTeam)
		    animation=AnimationRepo.Instance.GetAnimationID(AnimationTypes.PowerCardAnim, mTagTeamCharacter.mAttack.Peek().effect.Action.Card.RunicType);
		else if(mAttack.Peek().effect.Action.Card.RunicType == "SLAYER")
		    animation=AnimationRepo.Instance.GetAnimationID( AnimationTypes.PowerCardAnim, (mAttack.Peek().effect as Attack).Type);
		else
		    animation=AnimationRepo.Instance.GetAnimationID( AnimationTypes.PowerCardAnim, mAttack.Peek().effect.Action.Card.RunicType);

    	// If not avalable, take the default one
    	if(animation == AnimationRepo.MissingAsset || animation=="" )
    		animation = "VFX_powerCard_default_Prefab";

		GameObject precastObj;
		GameObject cardObj;

		precastObj = Instantiate(Resources.Load(animation)) as GameObject;
		cardObj = Instantiate(BattleValue.Instance.PowercardCard) as GameObject;
		// The card is parented with identity local transform so it follows the precast prefab's
		// animation exactly.
		cardObj.transform.parent = precastObj.transform;
		cardObj.transform.localPosition = Vector3.zero;
		cardObj.transform.localRotation = Quaternion.identity;
		cardObj.transform.localScale = Vector3.one;
			
		PowercardAnimation powercardAnimation = precastObj.GetComponentInChildren<PowercardAnimation>();
			
		PowerCardObject powercardObj = precastObj.gameObject.GetComponentInChildren<PowerCardObject>();
		powercardObj.SetPlayer(Owner);
		// Uses shown on the card are the count found in the owner's halfboard plus one; a card not
		// found there (-1) shows 0.
		powercardObj.mUsesCount = SearchNumUseInDeck( mAttack.Peek().effect.Action.Card.Id, mAttack.Peek().effect.Action.Owner)+1;
		powercardObj.SetPowerCard(mAttack.Peek().effect.Action.Card, true, true);
		
		powercardAnimation.SetParams(this);
		
		precastObj.animation.Play((mCHalfboard.Id==0)? PRECASTLEFT:PRECASTRIGHT);

        

		// Any exception from reaching the card's first button or starting the blitz animation is
		// swallowed, so the precast visuals already spawned remain.
		try
		{
			Card.StartPokerBlitzAnimation(mAttack.Peek().effect.Action.Card.SceneReference.mButtons[0].transform.position,BattleValue.Instance.CenterPokerBoard.transform.position);
		}
		catch(Exception){}
    }

	/// <summary>
	/// Linear scan of the controller's halfboard power cards; returns the first match's use count,
	/// or -1 when no Id matches.
	/// </summary>
	private int SearchNumUseInDeck(string id, Controller controller)
	{
		foreach(PowerCardObject tmpCard in controller.mHalfboard.mPowercards)
		if( tmpCard.mPowerCardBaseRef.Id == id)
			return tmpCard.mUsesCount;
			
		return -1;
	}
	
	public void Cast()
	{
		SpellVFX Spell;
		if(mTagTeam)
		{
			mSpellVFX = Instantiate(Resources.Load(mTagTeamCharacter.mSpellPrefabID)) as GameObject;
			Spell = mSpellVFX.GetComponentInChildren<SpellVFX>();
			Spell.SetOwner(this);
			if( mTagTeamCharacter.mCHalfboard.Id == 1)
				mSpellVFX.transform.localScale = new Vector3(-1,1,1);

		}
		else
		{
			mSpellVFX = Instantiate(Resources.Load(mSpellPrefabID)) as GameObject;
			Spell = mSpellVFX.GetComponentInChildren<SpellVFX>();
			Debug.Log("spellVFX = " + mSpellVFX);
			Spell.SetOwner(this);
			if( mCHalfboard.Id == 1)
				mSpellVFX.transform.localScale = new Vector3(-1,1,1);
		}
	}

    /// <summary>
    /// Plays DEFEND when the avatar has that clip and HIT otherwise, then returns to idle.
    /// </summary>
    public void Shield()
    {
    	//If the avatar has a defense animation, then play it.
    	//Otherwise Play the Hurt Animation.Examples of those relics include.
    	//Adencor.
    	if(ContainAnimation(DEFEND)) 
    	{
	    	animation.CrossFade(DEFEND);
    		animation.CrossFadeQueued(IDLE);
    	}
    	else
    	{
    		animation.CrossFade(HIT);
    		animation.CrossFadeQueued(IDLE);
    	}
    }
    
    /// <summary>
    /// Plays TAG in reverse from its last frame; the stored mesh ID is what CallTagBuddy later
    /// instantiates.
    /// </summary>
    public void Tag(string taggerMeshID)
    {	
	    //Store for use later when Queueing Tag Character
	    mTaggerMeshID = taggerMeshID;
	    
	    //We want the player to play it backwards. The trigger point is at the last frame, setting enableDetection false
	    
	    animation[TAG].time = animation[TAG].length;
	    animation[TAG].speed = -1;
	    animation.Play(TAG);
    	
    }

    /// <summary>
    /// Starts the queue head along one of three paths: fumble, plain attack (effect null) or power
    /// card effect. Heads already marked completed are skipped, so Update calls this each idle
    /// frame until WaitForSpellFinish dequeues them.
    /// </summary>
    private void AttackController(){// or cast
        
        // Reset so the upcoming AttackFinish can start WaitForSpellFinish for this attack.
        isAttackFinish = false;
        
		PlayerAttack currentPA = mAttack.Peek();
		if(currentPA.completed == true)
			return;
	
        if (currentPA.isOn(PAtkType.isFumble) )
        {
			// Cross-fades when a clip is already playing, so the change blends; from a stopped
			// state it plays directly.
			if(animation.isPlaying)
			{
				animation.CrossFade (FUMBLE);
	            animation.CrossFadeQueued (IDLE);
			}
			else
			{
				animation.Play (FUMBLE);
	            animation.PlayQueued (IDLE);
			}

			
			Debug.Log("AttackController = currentPA isFumble ATTACK COUNT TRUE!!!!!");

	        mIsAttackCount = true;
	        mAttackCount = 0;
	        mAttackCountTarget = animation[FUMBLE].length;
	        // inAction blocks new attacks, and the clip timer ends this one through AttackFinish.
	        inAction = true;
			currentPA.completed = true;
			return;
        }
        
        if(currentPA.effect == null)
        {
            // Plain attacks under 20 damage use ATTACK01. Heavier ones use ATTACK02 when the
            // avatar has it; for example, 25 damage with no ATTACK02 clip still uses ATTACK01.
            if (currentPA.Damage < 20)
            {
				currentActionAnime = ATTACK01;
            }
	  		else if (ContainAnimation(ATTACK02))
            {
                currentActionAnime = ATTACK02;
            }
            else
            {
                currentActionAnime = ATTACK01;
            }
            
            Debug.Log("AttackController = currentPA.effect == null ATTACT COUNT TRUE!!!!");
            
            mIsAttackCount = true;
            mAttackCount = 0;
            mAttackCountTarget = animation[currentActionAnime].length;
            if(animation.isPlaying)
            {
	            animation.CrossFade (currentActionAnime);
	            animation.CrossFadeQueued (IDLE);
            }
            else
            {
	            animation.Play (currentActionAnime);
	            animation.PlayQueued (IDLE);
            }
            inAction = true;
            currentPA.completed = true;
            return;
        }

		// Each case sets currentActionAnime and calls LoadSpell, which only stores prefab IDs;
		// nothing is spawned until Cast runs later.
		switch (currentPA.effect.Action.GetActionType())
        {
            //Attack Cast 01 Animaton
            case (int)AI_PowerCard_State.Attack:
            
				Attack attack = (Attack)currentPA.effect;
				if(attack.Type == "MELEE")
				{
					currentActionAnime = ATTACK01;
					LoadSpell(AnimationRepo.Instance.GetAnimationID( AnimationTypes.AttackSpell, attack.Type));
				}	
				else
				{
					currentActionAnime = CAST;
					//Sitting Here is the meshID of the spell effect
					//We'll read it.
					
					//RM-330 Unmaking Rune Granite cannot use his special attack
					if(currentPA.effect.Action.Card.RunicType == "SLAYER")
					{
		                LoadSpell("SpellVFX_thunder_RuneOfUnmaking,SpellVFXCaster_thunder");
					}
					else
					{
		                LoadSpell(AnimationRepo.Instance.GetAnimationID( AnimationTypes.AttackSpell, attack.Type));
					}
				}
                break;
                
            case (int)AI_PowerCard_State.Buff:
                currentActionAnime = ACTIVATE;
                // Exact type comparison: a subclass of Heal takes the else branch and loads GLORY.
                if (currentPA.effect.GetType() == typeof(Heal))
                {
                    Heal bonus = (Heal)currentPA.effect;
		            LoadSpell(AnimationRepo.Instance.GetAnimationID( AnimationTypes.BuffSpell, bonus.Type));
	
					//If Raw Power, Look for the second cast.
            		if(bonus.Type == "RP" && ContainAnimation(CAST2))
            			currentActionAnime = CAST2;
                }
                else
                {
					ActionBonus actionBonus = currentPA.effect as ActionBonus;
					LoadSpell(AnimationRepo.Instance.GetAnimationID( AnimationTypes.BuffSpell, "GLORY"));
                }
	            break;
	            
            case (int)AI_PowerCard_State.Debuff:
		        currentActionAnime = CAST;
                // Checked in order: Burden type, Attack type, LOCK base type, then DOOM for
                // anything else. A MELEE Attack here switches to ATTACK01 and loads no spell, so
                // mSpellPrefabID keeps its previous value.
                if (currentPA.effect.GetType() == typeof(Burden))
                {
                    Burden debuff = (Burden)currentPA.effect;
					LoadSpell(AnimationRepo.Instance.GetAnimationID(AnimationTypes.DeBuffSpell, debuff.Type));
                }
                else if (currentPA.effect.GetType() == typeof(Attack))
                {
					Attack attack2 = (Attack)currentPA.effect;
					if(attack2.Type == "MELEE")
						currentActionAnime = ATTACK01;
					else
                    	LoadSpell(AnimationRepo.Instance.GetAnimationID( AnimationTypes.AttackSpell, attack2.Type));
                }
                else if(currentPA.effect.BaseType == BaseAction.ENUM_ACTION.LOCK)
                {
					LoadSpell(AnimationRepo.Instance.GetAnimationID( AnimationTypes.DeBuffSpell, "LOCK"));
                }
                else
                {
					LoadSpell(AnimationRepo.Instance.GetAnimationID( AnimationTypes.DeBuffSpell, "DOOM"));
                }
                break;
                
            case (int)AI_PowerCard_State.Dispel:                
                Dispel dispel = (Dispel)currentPA.effect;
                currentActionAnime = ACTIVATE;
				LoadSpell(AnimationRepo.Instance.GetAnimationID( AnimationTypes.DispellSpell, dispel.Target));
                break;

            case (int)AI_PowerCard_State.Heal:                
                Heal heal = currentPA.effect as Heal;
				currentActionAnime = ACTIVATE;
				LoadSpell(AnimationRepo.Instance.GetAnimationID( AnimationTypes.HealSpell, "HP"));
                break;

            case (int)AI_PowerCard_State.Shield:
                Shield shield = (Shield)currentPA.effect;
                currentActionAnime = ACTIVATE;
				LoadSpell(AnimationRepo.Instance.GetAnimationID( AnimationTypes.ShieldSpell, shield.Type));
                break;

        }

        // An effect with a cooldown whose Duration differs from CurrentDuration resolves at once:
        // damage applies, debuffs show a DoT effect on the enemy, and AttackFinish runs, all
        // without a precast. In every other case, PreCast runs and the clip timer stays off, so
        // the attack waits for an outside call to AttackFinish.
        if (mAttack.Peek().effect.Duration.HasCooldown())// if it has a cooldown
        {
            if (mAttack.Peek().effect.Duration.Duration != mAttack.Peek().effect.Duration.CurrentDuration)
            {
                inAction = true;
                ApplyDmg();
                if (currentPA.effect.Action.GetActionType() == (int)AI_PowerCard_State.Debuff){
                	mOwner.mEnemy.mChararacter.StartOnCharacterParticleEffect("CombatVFX_DoT");  
                }
                
                Debug.Log("mAttack.Peek().effect.Duration.Duration != mAttack.Peek().effect.Duration.CurrentDuration");
		
                AttackFinish(); //end the attack by prematurely activating animation end trigger

            }
            else // create the the actual attack
            {
        		PreCast();
				Debug.Log("preCast");
                inAction = true;
                mIsAttackCount = false;
            }
        }
        else
        {
			PreCast();
			Debug.Log("preCast 2");
			
            inAction = true;
            mIsAttackCount = false;
        }
		// Marks the head so later AttackController calls do not restart it.
		currentPA.completed = true;
    }
    
    /// <summary>
    /// Linear scan of the component's clip states by name; true on the first exact match.
    /// </summary>
    private bool ContainAnimation(string animationID){
    	foreach(AnimationState animState in animation){
    		if(animState.name == animationID) return true;
    	}
    	return false;
    }
    
    /// <summary>
    /// The ID is split by Utils.SplitArg: the first part is the spell prefab, the optional second
    /// part is the aura prefab. Halfboard Id 1 swaps one fate prefab for its enemy-side variant.
    /// </summary>
    void LoadSpell(string spellMeshID)
    {
    	string[] args = Utils.SplitArg(spellMeshID);
    	mSpellPrefabID = args[0];
    	
    	//RM 670 Lion King - Fate Ennemy+
    	if(mCHalfboard.Id == 1 && mSpellPrefabID == "spellVFX_fate_boostAP")
    	{
    		mSpellPrefabID = "spellVFX_fate_boostAP_ennemy";
    	}
    	
    	mAuraPrefabID = (args.Length > 1) ? args[1] : "";
    		
    }
    
	public void Hurt()
	{
        // Play snaps to HIT without blending, then cross-fades back to idle.
        animation.Play(HIT);
        animation.CrossFadeQueued(IDLE);
	}

	/// <summary>
	/// Wraps the damage in a PlayerAttack flagged as a fumble. AttackController then plays FUMBLE,
	/// and ApplyDmg applies it to this character's own owner.
	/// </summary>
	public void Fumble(int dmg)
	{
	    PlayerAttack attack = new PlayerAttack(dmg, "HP");
	    attack.SetOn(PAtkType.isFumble);
	    EnqueueAttack(attack);
	}
    
    /// <summary>
    /// Activate the effect of the power card
    /// Animation call back function
    /// </summary>
    public void ActivatePowercard()
    {
		#region ShowTheClashingEffectBeforeActivatePowerCardEffectsControler
		
	    //If the Next Attack is Supposed to be applied to a Relic Character, play the Animation
	    //Otherwise, Cast the Spell
	
		
		Debug.Log("mAttack = " + mAttack);
		Debug.Log("mAttack.Count = " + mAttack.Count);

		Debug.Log("mAttack.Peek() = " + mAttack.Peek());
		Debug.Log("mAttack.Peek().isAlly() = " + mAttack.Peek().isAlly());
	    // Ally cards start the tag-team exchange with the ally avatar's mesh; all other cards cast
	    // the spell directly.
	    if( mAttack.Peek().isAlly() )
	    {
	    	Avatar tagTeamAvatar = Manager<AvatarData, AvatarManager>.Instance.Get(mAttack.Peek().effect.Action.Card.AllyAvatarId);
	    	Tag(tagTeamAvatar.MeshID);
	    }
		else
	    {
		    Cast();
	    }
		#endregion
    }
    
    public void AttackFinish()
    {	
    	Debug.Log("ATTACKFINISH");
    	
        if (inAction || mTagTeam)
        {
            if (isAttackFinish == false)
            {
            	Debug.Log("ATTACKFINISH = true");
                isAttackFinish = true;
                //Wait for the current spell animation to finish, then remove it.
                StartCoroutine(WaitForSpellFinish());
            }
        }
    }
    
    public IEnumerator WaitForSpellTagFinish()
    {
        while (mSpellVFX != null)
        {
            yield return null;
        }
        
        if(mTagTeam)
        {
        	Destroy(gameObject);
        }
	    mTagTeamCharacter.animation[TAG].time = 0.1f;
	    mTagTeamCharacter.animation[TAG].speed = 1;
	    mTagTeamCharacter.animation.Play(TAG);
	    mTagTeamCharacter.animation.Sample();
	    mTagTeamCharacter.animation.CrossFadeQueued(IDLE);
	    yield return null;
    }
    
    public IEnumerator WaitForSpellFinish()
    {
    	
        while (mSpellVFX != null)
        {
            Debug.Log("yeild null");
            yield return null;
        }
        
		if(mTagTeam)
        {
            // Starting 0.1 seconds before the clip end, at speed -1, plays the tag clip backwards.
            animation[TAG].time = animation[TAG].length - 0.1f;
            animation[TAG].speed = -1;
            animation.Play(TAG);
        }
		else
		{
            inAction = false;
	        mIsAttackCount = false;
	
	        if (mAttack != null)
	        {
	            // Only attacks marked instant deal damage here; others resolve through ApplyDmg.
	            if (mAttack.Peek().isInstant())
	            {
	                Owner.OnDoDamage(mAttack.Peek());
	            }
	        	Owner.mEnemy.CheckIfDeath();
	        	
	        	// Either side at zero health or below empties the queue and marks the battle
	        	// ended, which also makes EnqueueAttack reject new attacks.
	        	if(Owner.Health <=0 || Owner.mEnemy.Health <= 0)
	        	{
	        		Debug.Log("Wait for spell Finish!!! mAttack.Count = " + mAttack.Count);
	        		mAttack.Clear();
	        		Manager<BattleData, BattleManager>.Instance.Current.BattleEnded = true;
	        	}
	        	else
	        	{
	        		Debug.Log("mSpellVFX = " + mSpellVFX);
	        		Debug.Log("mSpellPrefabID = " + mSpellPrefabID);
	        		Debug.Log("Wait for spell Finish!!! mAttack.Dequeue!!!! = " + mAttack.Count);
	        		Debug.Log("Wait for spell Finish!!! CurrentActionAnime RESET!!");
		            // Removing the head is what lets Update start the next queued attack once
		            // inAction is false.
		            mAttack.Dequeue();
	            	currentActionAnime = "";
	            }
	        }
    	}
        yield return null;
    }
    
	public void ApplyDmg()
	{
		try
		{
			if(mTagTeam)
	        {
	        	Debug.Log("Entered tagteam");
	        	PlayerAttack attack = mTagTeamCharacter.mAttack.Peek();
	        	if(attack.effect != null)
	        	{
					Debug.Log("Effect Activated");
		            attack.effect.ActivateEffects();
		        }
		        Debug.Log("Received Dmg");
	        	mTagTeamCharacter.Owner.mEnemy.OnReceiveDamage(attack);
	        }
	    	else if(mAttack.Peek().isOn(PAtkType.isFumble))
	    	{
	        	Owner.ApplyDamage(mAttack.Peek(), false, false, true);
	        	Owner.CheckIfDeath();
	    	}
	        else
	        {
	        	//We need to check if effect is null because if we are declaring an attack
	        	//then effect is null. This is because effect is a dependency on resources.
	        	if(mAttack.Peek().effect != null)
	        	{
		            mAttack.Peek().effect.ActivateEffects();
	        	}
		        mOwner.mEnemy.OnReceiveDamage(mAttack.Peek());
	        }
        }
		catch(Exception e)
		{
			Debug.Log("ApplyDmg - Catched Exception ");
			Debug.Log(e.Message);
			Debug.Log(e.StackTrace);
			Debug.Log(e.Source);
		}

	}
	
	public void StartParticleEffect(string arg)
	{

		
		string[] args = Utils.SplitArg(arg);

		//First check to see if RP attack has a WeaponParticleBone class attached to it.
		WeaponParticleBone bone = GetComponentInChildren<WeaponParticleBone>();
		Vector3 position;
		if(bone != null)
		{
			position = bone.transform.position;
		}
		else
		{
			position = transform.position;
		}
		
		if(rangedAttack)
		{
			position = mTagTeamCharacter.mOwner.mEnemy.mChararacter.transform.position;
			position.y = position.y + 1;
		}
		
		foreach (string spellVFX in args)
		{		
			GameObject spellVFXObj = Instantiate(Resources.Load(spellVFX), position , Quaternion.identity) as GameObject;
		
			if(mTagTeam) 
			{
				if(mTagTeamCharacter.mCHalfboard.Id == 1)
					spellVFXObj.transform.localScale = new Vector3(-1,1,1);
			}
			else
			{
				if(mCHalfboard.Id == 1)
					spellVFXObj.transform.localScale = new Vector3(-1,1,1);
			}
		}
	}
	

	/// <summary>
	/// Instantiates the specified particle/s effect and deletes the prefab after.
	/// Used for spells.
	/// </summary>
	/// <param name='arg'>
	/// Particle prefab.
	/// </param>
	public void StartFixedParticleEffect(string arg){
		// Empty argument does nothing. Names containing "SpellVFX_" become the tracked mSpellVFX,
		// with the last one winning, and are marked not casting; other prefabs spawn at their own
		// prefab position and are not tracked.
		if(arg == "")
		{
			return;
		}
		
		string[] effects = Utils.SplitArg(arg);
		
		foreach(string effect in effects)
		{
			if(effect.Contains("SpellVFX_")){
				mSpellVFX = Instantiate(Resources.Load(effect)) as GameObject;

				SpellVFX Spell;				
				Spell = mSpellVFX.GetComponentInChildren<SpellVFX>();
				Spell.IsCasting = false;
				Spell.SetOwner(this);
				if( mCHalfboard.Id == 1)
					mSpellVFX.transform.localScale = new Vector3(-1,1,1);
			} else {
				GameObject fixedSpellVFXObj = Instantiate(Resources.Load(effect)) as GameObject;
				if(mCHalfboard.Id == 1)
					fixedSpellVFXObj.transform.localScale = new Vector3(-1,1,1);				
			}
		}
	}

	/// <summary>
	/// Instantiates the specified particle/s effect on the character.
	/// Used for arbitrary "on player" effects such as Eladh's new effect.
	/// </summary>
	/// <param name='arg'>
	/// Particle prefab.
	/// </param>
	public void StartOnCharacterParticleEffect(string arg){
		// Spawns each listed prefab at this character's position, mirrored for halfboard Id 1; the
		// block effect takes the same path as all others.
		if(arg == "")
		{
			return;
		}
		
		string[] effects = Utils.SplitArg(arg);
		
		foreach(string effect in effects)
		{
			GameObject ParticleObj = null;
			
			if(effect == "CombatVFX_block"){
				ParticleObj = Instantiate(Resources.Load(effect), gameObject.transform.position, Quaternion.identity) as GameObject;
			} else {
				ParticleObj = Instantiate(Resources.Load(effect), gameObject.transform.position, Quaternion.identity) as GameObject;
			}	
			
			if( mCHalfboard.Id == 1){
				ParticleObj.transform.localScale = new Vector3(-1,1,1);
			}	
		}
	}
	
	/// <summary>
	/// Instantiates the specified particle/s effect on the character.
	/// Used for arbitrary "on player" effects such as Eladh's new effect.
	/// This function plays a specified particle animation on the downloaded assets.
	/// </summary>
	/// <param name='arg'>
	/// Particle prefab.
	/// </param>
	public void StartParticleAnimationOnCharacter(string arg){
		// Plays clip args[1] on the first child ParticleAnimation named args[0]; when no child
		// matches, nothing happens.
		if(arg != ""){
			//Split the Function Arguments
			string[] args = Utils.SplitArg(arg);
	
	
			ParticleAnimation particleAnimation;
			ParticleAnimation[] particleAnimations = gameObject.GetComponentsInChildren<ParticleAnimation>();
			foreach(ParticleAnimation particle in particleAnimations){
				if(particle.name == args[0]){
					particleAnimation = particle;
					particleAnimation.PlayAnimation(args[1]);
					//Only one match should be possible, so exit from this loop.
					break;				
				}
			}
			
		} else {
			Debug.Log("No arguments added to the StartParticleAnimationOnCharacter Trigger. No Action Taken.");
		}
	}


	#region EqualizeMobileParticleAnimation
	/// <summary>
	/// Filled in Awake with children deactivated; the method below reactivates one before playing
	/// it.
	/// </summary>
	private Dictionary<string, OptimizedVFXAnim> mOptimizedVFXList;
	
		public void StartOptimizedParticleAnimationOnCharacter(string arg)
		{
			if(arg != "")
			{
				string[] args = Utils.SplitArg(arg);
				
				// The indexer throws for a name that Awake did not collect, so args[0] must match
				// a child's exact name.
				mOptimizedVFXList[args[0]].gameObject.SetActiveRecursively(true);
				mOptimizedVFXList[args[0]].PlayAnimation(args[1]);
			}
			else
			{
				Debug.Log("No arguments added to the StartOptimizedParticleAnimationOnCharacter Trigger. No Action Taken.");
			}
		}
	
	#endregion
	
	
	#region TAGBUG
	
	/// <summary>
	/// On arrival, when the partner's head is a MELEE Attack, this avatar plays the partner's
	/// current clip under the clip timer. Any other effect, including non-Attack ones, goes through
	/// Cast.
	/// </summary>
	public void TagArrive()
    {
		#region BUG_19393_[AVABATTLE/CARDS]_TAG_TEAM_WINDOW_EFFECT_SHOULD_TAKE_DAMAGE_ANIMATION
    	
		Debug.Log("TagArroive");
    	

		
	        if (mTagTeamCharacter != null && mTagTeamCharacter.mAttack.Peek().effect != null)
	        {
				Attack attack = mTagTeamCharacter.mAttack.Peek().effect as Attack;
				
				//The melee maneuver plays the attack1
				if(attack != null && attack.Type == "MELEE")
				{
					mIsAttackCount = true;
		            inAction = true;
					
		            mAttackCount = 0;
	    	        mAttackCountTarget = animation[mTagTeamCharacter.currentActionAnime].length;
					animation.CrossFade(mTagTeamCharacter.currentActionAnime);
				}
				else			
	            	Cast();
	        }
	        
				#endregion BUG_19393_[AVABATTLE/CARDS]_TAG_TEAM_WINDOW_EFFECT_SHOULD_TAKE_DAMAGE_ANIMATION
    }

    public void CallTagBuddy()
    {
        if (mTagTeamCharacter == null)
        {
            GameObject tagBuddyObj;
            if(mCHalfboard.Id == 0 )
	            tagBuddyObj = Instantiate(Resources.Load(mTaggerMeshID), BattleValue.Instance.AvatarPlayer1.Position, BattleValue.Instance.AvatarPlayer1.transform.rotation) as GameObject;
            else
            {
	            tagBuddyObj = Instantiate(Resources.Load(mTaggerMeshID), BattleValue.Instance.AvatarPlayer2.Position, BattleValue.Instance.AvatarPlayer2.transform.rotation) as GameObject;
	            tagBuddyObj.transform.localScale = new Vector3(-1,1,1);
			}
            
            RecursiveAvatarLayerSetup(tagBuddyObj);

            mTagTeamCharacter = tagBuddyObj.GetComponent<Character>();
            mTagTeamCharacter.mTagTeamCharacter = this;
            mTagTeamCharacter.mTagTeam = true;
        }
        else
        { 
            mTagTeamCharacter.AttackFinish();
        }

        StartCoroutine(WaitForSpellTagFinish());
    }

	/// <summary>
	/// Picks a melee hit clip by AttackSound and plays it through the level's player Controller;
	/// values not listed play nothing.
	/// </summary>
	public void PlayAttackSound()
	{
		Controller ctrl = LevelManager.Instance.Player;
		switch(AttackSound)
		{
		case AttackSoundType.ARROW:
            StartCoroutine(ctrl.DelayPlaySound(Resources.Load("Combat/Pokerblitz_Melee_Hit_Arrow", typeof(AudioClip)) as AudioClip));
			break;
		case AttackSoundType.BLUNT:
            StartCoroutine(ctrl.DelayPlaySound(Resources.Load("Combat/Pokerblitz_Melee_Hit_Blunt__Heavy_Edged", typeof(AudioClip)) as AudioClip));
			break;
		case AttackSoundType.EDGED:
            StartCoroutine(ctrl.DelayPlaySound(Resources.Load("Combat/Pokerblitz_Melee_Hit_Edged_Attack", typeof(AudioClip)) as AudioClip));
			break;
		case AttackSoundType.WEAPONLESS:
            StartCoroutine(ctrl.DelayPlaySound(Resources.Load("Combat/Pokerblitz_Melee_Hit_Weaponless_Attack", typeof(AudioClip)) as AudioClip));
			break;
		case AttackSoundType.OLDHITSOUND:
            StartCoroutine(ctrl.DelayPlaySound(Resources.Load("Combat/sound31", typeof(AudioClip)) as AudioClip));
			break;
		case AttackSoundType.MAGICAL:
            StartCoroutine(ctrl.DelayPlaySound(Resources.Load("Combat/Runic_Spell_Hit_Physical", typeof(AudioClip)) as AudioClip));
			break;
		}
	}
	
	/// <summary>
	/// Only the NORMAL hit type plays a sound, routed through this character's own owner.
	/// </summary>
	public void PlayHitSound()
	{
		HitSoundType hitSound = HitSound;
		switch(hitSound)
		{
		case HitSoundType.NORMAL:
			StartCoroutine(mOwner.DelayPlaySound(Resources.Load("Combat/sound28", typeof(AudioClip)) as AudioClip));
			break;
		}
	}
	
	/// <summary>
	/// Sets every descendant, but not the root itself, to layer 18 when halfboard Id is nonzero and
	/// to layer 17 otherwise.
	/// </summary>
	void RecursiveAvatarLayerSetup(GameObject parent)
	{
	    foreach (Transform child in parent.transform)
	    {
	        child.gameObject.layer = (mCHalfboard.Id != 0 )? 18 : 17;
			RecursiveAvatarLayerSetup(child.gameObject);
	    }
	}
	
	#endregion
	
	
	
	#region BUG FIX
	public void StartCastingAnimation()
	{
		if(ContainAnimation(currentActionAnime))
		{
			animation.CrossFade(currentActionAnime);
		}
		else
        {
           	animation.CrossFade(CAST);	
        }
		
        animation.CrossFadeQueued(IDLE);

		//The I know this looks stupid. But I know what I'm doing.
		//RM-670 Leo Lockhart Uses "_flagMA Sprite" as default field for casting Aura
        if( (mAuraPrefabID != "" && mAuraPrefabID != "_flagMA Sprite") || (mTagTeam && mTagTeamCharacter.mAuraPrefabID != "" && mTagTeamCharacter.mAuraPrefabID != "_flagMA Sprite"))
        {
            if(!mTagTeam)
            	mAuraVFX = Instantiate(Resources.Load(mAuraPrefabID), transform.position, Quaternion.identity) as GameObject;
            else
            	mAuraVFX = Instantiate(Resources.Load(mTagTeamCharacter.mAuraPrefabID), transform.position, Quaternion.identity) as GameObject;
        }
	}
	
	/// <summary>
	/// Destroying mSpellVFX here is what lets the spell wait coroutines proceed; the aura is
	/// destroyed along with it.
	/// </summary>
	public IEnumerator KillSpellPrefabs()
	{
		Debug.Log("KillSpellPrefabs()");
		if(mSpellVFX != null)
			Destroy(mSpellVFX.gameObject);
			
		
		if(mAuraVFX != null)
			Destroy(mAuraVFX.gameObject);
	
		yield return null;
	}
	#endregion
	
}
