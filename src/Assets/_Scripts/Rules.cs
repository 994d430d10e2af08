/*
 * Holds one set of card-battle rules as public fields: movement, stealing, damage per poker hand,
 * health, drawing, rage and turn structure. A shared Default is built once in the static
 * constructor through the private parameterless constructor, which writes a fixed preset. A Rules
 * made with an id starts with every field except the id at its language default (false, 0 or null)
 * until Load is called. Load copies the attributes of one XML element into the fields through
 * XMLHelper, and reports any exception through GameManager instead of throwing it.
 */
using UnityEngine;
using System.Xml;

public class Rules
{
    /// <summary>
    /// Assigned by the static constructor before any member of Rules is first used, so readers
    /// never see it null.
    /// </summary>
    public static Rules Default;
	/// <summary>
	/// Set only by the public constructor; Default keeps it null.
	/// </summary>
	private string mId ;

    /// <summary>
    /// Moving
    /// </summary>
	public bool move_Free;  //if Free is true, the other move options are ignored
	public bool move_Flip;
	public bool move_Empty;
    
    /// <summary>
    /// Stealing
    /// </summary>
	public bool steal_Allow;
	public bool steal_flipOnSteal;
	public bool steal_AttackHand; // if false, only face up stacks
	public bool steal_ToEmptyStack;
	public int steal_Cooldown; //in plays  
	public int steal_LimitTurn;
	public int steal_LimitStack;
	
    /// <summary>
    /// Attacking
    /// </summary>
    public bool attack_FlipOnAttack;
    public bool attack_AutoAttack;  //instead of can attack
    public bool attack_FullAttackHandOnly;
    // base damage
    public int attack_OnePairDamage;
    public int attack_TwoPairDamage;
    public int attack_ThreeOfAKindDamage;
    public int attack_StraightDamage;
    public int attack_FlushDamage;
    public int attack_FullHouseDamage;
    public int attack_FourOfAKindDamage;
    public int attack_StraightFlushDamage;
    public int attack_RoyalFlushDamage;
    public int attack_FiveOfAKindDamage;
    public int attack_FumbleDamage;


    /// <summary>
    /// Health
    /// </summary>
    public int attack_StartHP;
    public int attack_MaxHP;
    public int attack_StartRage;


    /// <summary>
    /// Cards
    /// </summary>
    public bool draw_FillEmptyStack;
	public bool draw_StackAdding;
	public bool draw_AttackHandAdding;
    // only if attack hand adding is true, whether drawing a card will force a replacement
    public bool draw_AddReplaceAttackHand;
    public bool draw_FacedownAdding;
	public bool draw_RandomStackAdding;
    
    /// <summary>
    /// Rage
    /// </summary>
	public bool rage_Enabled;
    public float rage_GainOnDamageDone;
    public int rage_ThresholdOnDamageDone;
    public float rage_GainOnDamageReceived;
    public int rage_ThresholdOnDamageReceived;
    public int rage_StartingRage;
    public int rage_MaxRage;

    public int rage_BaseRage;
    public int rage_BaseHealth;

    public bool rageOnDmgUser;
    public bool rageOnDmgReceiver;

	/// <summary>
	/// Other
	/// </summary>
	public int other_TurnLimit;
	public int other_ActionLimit;
    public string other_Phase;

    /// <summary>
    /// Reached only from the static constructor, so it builds the Default preset and nothing else.
    /// Fields it does not set, such as the rage_Base values and the rageOnDmg flags, stay at zero
    /// or false in Default.
    /// </summary>
    private Rules()
    {
        move_Free = true;
        move_Flip = true;
        move_Empty = true;

        steal_Allow = true;
        steal_flipOnSteal = false;
        steal_AttackHand = false;
        steal_ToEmptyStack = true;
        steal_Cooldown = -1;
        steal_LimitTurn = -1;
        steal_LimitStack = -1;

        attack_FlipOnAttack = true;
        attack_AutoAttack = false;
        attack_FullAttackHandOnly = true;
        // Damage per hand grows with hand strength, except that five of a kind (25) deals less
        // than a royal flush (35) and equals a straight flush.
        attack_OnePairDamage = 2;
        attack_TwoPairDamage = 4;
        attack_ThreeOfAKindDamage = 10;
        attack_StraightDamage = 15;
        attack_FlushDamage = 15;
        attack_FullHouseDamage = 20;
        attack_FourOfAKindDamage = 20;
        attack_StraightFlushDamage = 25;
        attack_RoyalFlushDamage = 35;
        attack_FiveOfAKindDamage = 25;
        attack_FumbleDamage = 10;

        // Start and maximum HP are equal, so a preset player begins at full health of 150.
        attack_StartHP = 150;
        attack_MaxHP = 150;

        draw_FillEmptyStack = true;
        draw_StackAdding = false;
        draw_AttackHandAdding = false;
        draw_AddReplaceAttackHand = false;
        draw_FacedownAdding = true;
        draw_RandomStackAdding = false;

        rage_Enabled = true;
        rage_GainOnDamageDone = 2;
        rage_ThresholdOnDamageDone = 2;
        rage_GainOnDamageReceived = 2;
        rage_ThresholdOnDamageReceived = 2;
        rage_StartingRage = 0;
        rage_MaxRage = 100;

        other_TurnLimit = -1;
        other_ActionLimit = 7;
        // A comma-separated list kept as one string and stored unparsed; whatever reads it splits
        // it.
        other_Phase = "d,f,a,f";
    }
    /// <summary>
    /// Only the id is stored; every rule field must be filled by Load before this instance is
    /// useful.
    /// </summary>
    public Rules(string id)
    {
        mId = id;
    }

    /// <summary>
    /// The static constructor runs once, before Default or any other static member is first used.
    /// </summary>
    static Rules() { Default = new Rules(); }

    /// <summary>
    /// Reads each rule from a same-named attribute of the element. Because out arguments must
    /// always be assigned by the callee, each QueryAttribute call overwrites its field, whether or
    /// not the attribute is present.
    /// </summary>
    public void Load(XmlElement element)
    {
        // A single try wraps every read, so an exception stops the sequence partway: fields read
        // before the failing attribute hold the new values and the rest keep their previous ones.
        try
        {
            // Moving
            XMLHelper.QueryAttribute(element, "moveFree", out move_Free);
            XMLHelper.QueryAttribute(element, "moveFlip", out move_Flip);
            XMLHelper.QueryAttribute(element, "moveEmpty", out move_Empty);

            // Stealing
            XMLHelper.QueryAttribute(element, "stealAllow", out steal_Allow);
            XMLHelper.QueryAttribute(element, "stealFlip", out steal_flipOnSteal);
            XMLHelper.QueryAttribute(element, "stealAttack", out steal_AttackHand);
            XMLHelper.QueryAttribute(element, "stealEmptyStack", out steal_ToEmptyStack);
            XMLHelper.QueryAttribute(element, "stealCooldown", out steal_Cooldown);
            XMLHelper.QueryAttribute(element, "stealLimitTurn", out steal_LimitTurn);
            XMLHelper.QueryAttribute(element, "stealLimitStack", out steal_LimitStack);

            // Attacking
            XMLHelper.QueryAttribute(element, "attackFlip", out attack_FlipOnAttack);
            XMLHelper.QueryAttribute(element, "attackAuto", out attack_AutoAttack);  //instead of can attack
            XMLHelper.QueryAttribute(element, "attackFullOnly", out attack_FullAttackHandOnly);
            // base damage
            XMLHelper.QueryAttribute(element, "attackOnePair", out attack_OnePairDamage);
            XMLHelper.QueryAttribute(element, "attackTwoPair", out attack_TwoPairDamage);
            XMLHelper.QueryAttribute(element, "attackThreeOfAKind", out attack_ThreeOfAKindDamage);
            XMLHelper.QueryAttribute(element, "attackStraight", out attack_StraightDamage);
            XMLHelper.QueryAttribute(element, "attackFlush", out attack_FlushDamage);
            XMLHelper.QueryAttribute(element, "attackFullHouse", out attack_FullHouseDamage);
            XMLHelper.QueryAttribute(element, "attackFourOfAKind", out attack_FourOfAKindDamage);
            XMLHelper.QueryAttribute(element, "attackStraightFlush", out attack_StraightFlushDamage);
            XMLHelper.QueryAttribute(element, "attackRoyalFlush", out attack_RoyalFlushDamage);
            XMLHelper.QueryAttribute(element, "attackFumble", out attack_FumbleDamage);
            XMLHelper.QueryAttribute(element, "attackFiveOfAKind", out attack_FiveOfAKindDamage);
            // Health
            XMLHelper.QueryAttribute(element, "attackStartHP", out attack_StartHP);
            XMLHelper.QueryAttribute(element, "attackMaxHP", out attack_MaxHP);

            // Cards
            XMLHelper.QueryAttribute(element, "drawFillEmpty", out draw_FillEmptyStack);
            XMLHelper.QueryAttribute(element, "drawStackAdding", out draw_StackAdding);
            XMLHelper.QueryAttribute(element, "drawAttackAdding", out draw_AttackHandAdding);
            XMLHelper.QueryAttribute(element, "drawAddReplaceAttack", out draw_AddReplaceAttackHand);
            XMLHelper.QueryAttribute(element, "drawFaceDownStacks", out draw_FacedownAdding);
            XMLHelper.QueryAttribute(element, "drawRandomStacks", out draw_RandomStackAdding);

            // Rage
            XMLHelper.QueryAttribute(element, "rageEnabled", out rage_Enabled);
            // The float rage gains use a return value rather than an out argument, but this still
            // replaces the field on every call.
            rage_GainOnDamageDone = XMLHelper.QueryFloatAttribute(element, "rageGainDone");
            XMLHelper.QueryAttribute(element, "rageThresholdDone", out rage_ThresholdOnDamageDone);
            rage_GainOnDamageReceived = XMLHelper.QueryFloatAttribute(element, "rageGainReceived");
            XMLHelper.QueryAttribute(element, "rageThresholdReceived", out rage_ThresholdOnDamageReceived);
            XMLHelper.QueryAttribute(element, "rageStart", out rage_StartingRage);
            XMLHelper.QueryAttribute(element, "rageMaximum", out rage_MaxRage);

            // These attribute names differ from the field names: baseHealth fills rage_BaseHealth
            // and baseRage fills rage_BaseRage.
            XMLHelper.QueryAttribute(element, "baseHealth", out rage_BaseHealth);
            XMLHelper.QueryAttribute(element, "baseRage", out rage_BaseRage);

            // The rageSkillUser and rageSkillReceiver attributes fill rageOnDmgUser and
            // rageOnDmgReceiver.
            XMLHelper.QueryAttribute(element, "rageSkillUser", out rageOnDmgUser);
            XMLHelper.QueryAttribute(element, "rageSkillReceiver", out rageOnDmgReceiver);

            // Other
            XMLHelper.QueryAttribute(element, "otherTurnLimit", out other_TurnLimit);
            XMLHelper.QueryAttribute(element, "otherActionLimit", out other_ActionLimit);
            XMLHelper.QueryAttribute(element, "otherPhase", out other_Phase);
        }
        catch
        {
            // The error names this type through GetType, and the method returns normally, so the
            // caller is not told that loading stopped.
            GameManager.Instance.ShowErrorMsg(new ErrorMessage(this.GetType().ToString(), "Error during XML Loading"));
        }
    }
}
