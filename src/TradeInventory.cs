/*
 * Runs the pop-up that shows the player's cards and deck and, once a trader NPC is given, the
 * trader's wares for buying and selling. Init builds the deck slots and splits the player's
 * inventory into per-category lists keyed by the strings in mSliderCategory; merchant lists use
 * the same keys prefixed with MERCHANT. It then opens either the trade-buy state or the plain
 * inventory state. ChangeTIState starts a window animation, sets mInTransit and stores a callback;
 * OnAnimationFinishHandler runs that callback, which refreshes the deck and slider and clears
 * mInTransit. Each buy, sell, equip and unequip action is refused while mInTransit or mProcessing
 * is set, changes the Inventory objects, and then rebuilds the sorted lists, the deck and the
 * slates.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Security.Cryptography;


/// <summary>
/// Derives from IPopUp: it overrides Start, DestroyScript and PopUpCheckInput, and raises
/// OnRealClose when quitting.
/// </summary>
public class TradeInventory : IPopUp 
{
	#region Constants
	/// <summary>
	/// Animation clip names played through each window's TradeInventoryAnimLink. The fades swap
	/// between the inventory and trade windows; the slide pair (out, then in queued after it) swaps
	/// buy and sell inside the trade window.
	/// </summary>
	public const string FADEIN = "FadeIn_Inventory";
	public const string FADEOUT = "FadeOut_Inventory";
	public const string SLIDEIN = "Slide_IN_inventoryTrade";
	public const string SLIDEOUT = "Slide_OUT_inventoryTrade";
	/// <summary>
	/// Prefix added to every category name for merchant slider categories and merchant list keys,
	/// so the player's "FIRE" becomes "MerchantFIRE" for the trader.
	/// </summary>
	public const string MERCHANT = "Merchant";
	
	/// <summary>
	/// Signature of the callbacks that ChangeTIState stores in mDelayActionDelegate and
	/// OnAnimationFinishHandler invokes.
	/// </summary>
	public delegate void DelayActionDelegate();
	#endregion
	
	#region Public Field
	public GameObject mInventoryWindow;
	public GameObject mTrade;
	public GameObject mUFPopup;
	
	public SlideMaster mSlideMaster;
	
	public GameObject mDeckParent;
	/// <summary>
	/// One slot object per deck position, created by CreateDeckInterface; SetUpDeck indexes it in
	/// step with mPlayerInventory.mDecks.
	/// </summary>
	public List<GameObject> mDeckSlots;
	public GameObject mSlatePrefab;
	public GameObject mPowercardPrefab;
	public GameObject mDeckSlatePrefab;
	#endregion
	
	#region Private Field
	private GameObject mSlideMasterGO;
	/// <summary>
	/// InventoryWindow component of the window ChangeTIState creates, taken from the same
	/// instantiated window that CallInterface stores in mInventoryWindowInstance.
	/// </summary>
	private InventoryWindow mInvenInstance;
	/// <summary>
	/// Trade window component, created the first time TRADEBUY is entered; TRADESELL uses it
	/// without creating it.
	/// </summary>
	private TradeWindow mTradeInstance;
	
	/// <summary>
	/// Category names. A name's position must equal the integer value of its SliderCategory,
	/// because every lookup indexes this list with a cast enum value.
	/// </summary>
	public List<string> mSliderCategory;
	public List<float> mDeckXPos;
    public NPC mTraderNPC;
	public Inventory mPlayerInventory;
	public NPCTraderInventory mNPCInventory;
	/// <summary>
	/// Player cards grouped by category name, rebuilt from scratch by SetUpPlayerInventory after
	/// every change. One item can sit in several lists: its own category, ALLRUNIC, and ALLCARDS
	/// when new.
	/// </summary>
	public Dictionary<string, List<InventoryItems>> mPlayerSortedInventory;
	/// <summary>
	/// Same grouping for the trader with MERCHANT-prefixed keys; it stays null until SetTrader
	/// builds it.
	/// </summary>
	public Dictionary<string, List<InventoryItems>> mMerchantSortedInventory;
	public DelayActionDelegate mDelayActionDelegate;
	public InventoryWindow mInventoryWindowInstance;
	
	private TIState mCurrentState;
	private SliderCategory mCurrentSliderCat;
	/// <summary>
	/// Set for the length of one buy, sell, equip or unequip, so an overlapping call does nothing.
	/// </summary>
	public bool mProcessing;
	/// <summary>
	/// True from the start of ChangeTIState until a transit-complete callback clears it; actions
	/// and further state changes are ignored meanwhile.
	/// </summary>
	public bool mInTransit;
	#endregion
	
	public InventoryWindow InvWinInst()
	{
		return mInventoryWindowInstance;
	}
	
	public TIState CurrentState
    {
    	get
    	{
    		return mCurrentState;
    	}
	}
	
	#region Monobehaviours
	protected override void Start()
	{
		// Cleared before Init because Init's call to ChangeTIState returns early while this is
		// set.
		mInTransit = false;
		
		Init();
	}
	
	/// <summary>
	/// Fills the category names and deck slot x positions that Init, SetTrader and
	/// CreateDeckInterface read, so it must run before them. ALLCARDS collects new cards; ALLRUNIC
	/// collects every category from FIRE to MELEE.
	/// </summary>
	public void InitLists()
	{
		mSliderCategory = new List<string>();
		mSliderCategory.Add("BLESSING");
		mSliderCategory.Add("SECRET");
		mSliderCategory.Add("ALLY");
		mSliderCategory.Add("QUEST");
		mSliderCategory.Add("TROPHY");
		mSliderCategory.Add("FIRE");
		mSliderCategory.Add("IRON");
		mSliderCategory.Add("NATURE");
		mSliderCategory.Add("THUNDER");
		mSliderCategory.Add("ICE");
		mSliderCategory.Add("POISON");
		mSliderCategory.Add("FEAR");
		mSliderCategory.Add("DIVINITY");
		mSliderCategory.Add("DOOM");
		mSliderCategory.Add("GLORY");
		mSliderCategory.Add("FATE");
		mSliderCategory.Add("MELEE");
		mSliderCategory.Add("ALLRUNIC");
		mSliderCategory.Add("ALLCARDS");
		
		// Eight local x positions, one per deck slot, so Inventory.DECK_SIZE can be at most eight.
		mDeckXPos = new List<float>( new float[] {-686f, -490f, -290, -92, 108, 310, 508, 705});
		
	}
	
	/// <summary>
	/// Order matters here. The deck slots need mDeckXPos, and sorting needs mSliderCategory and the
	/// player inventory. Slide categories must exist before mSlideMaster.Init and before
	/// ChangeTIState fills a window. For trade mode, SetTrader must already have run so mTraderNPC
	/// is set.
	/// </summary>
	public void Init()
	{
		mCurrentState = TIState.NONE;
		mPlayerInventory = LevelManager.Instance.Player.mInventory;
        
		CreateDeckInterface();
		
		mPowercardPrefab = Resources.Load("Powercard") as GameObject;
		
		SetUpPlayerInventory();
		
		//loop thru each category and call create SlideCategory
		foreach(string cat in mSliderCategory)
		{
			// Creates one player slider category per name; the merchant ones are created in
			// SetTrader.
			mSlideMaster.CreateSlideCategory(cat);
		}
		
		mSlideMaster.Init(4,
			new Rect(0,0,252f,200f), //length of original slate widht in pixel
			6f,
			true);
		
		// With a trader the pop-up opens in buy mode. During the tutorial game, the trade tutorial
		// starts once per player, guarded by the isTutorialTrade flag.
		if(mTraderNPC != null)
		{
			ChangeTIState(TIState.TRADEBUY);			
			if(GameManager.Instance.isTutorial && !LevelManager.Instance.Player.isTutorialTrade)
			{
				LevelManager.Instance.Player.isTutorialTrade = true;
				GameObject.FindGameObjectWithTag("Trade Tutorial").GetComponent<TradeTutorial>().StartTutorial(this);
			}
		}
		else
		{
			// Without a trader, the inventory window's button to the trade view is hidden;
			// mInvenInstance exists here because ChangeTIState(INVENTORY) has just created it.
			ChangeTIState(TIState.INVENTORY);
			
			mInvenInstance.mGo2Trade.gameObject.SetActiveRecursively(false);
		}
		
		mProcessing = false;
	}
	
	/// <summary>
	/// Tears down deck slots, slider slates, windows and lists, calling each component's own
	/// DestroyScript before destroying it. Merchant data is null-checked because it exists only
	/// after SetTrader.
	/// </summary>
	public override void DestroyScript()
	{
		base.DestroyScript();
		
		//deck slate
		foreach(GameObject deckSlateGO in mDeckSlots)
		{
			DeckCardSlate dcs = deckSlateGO.GetComponentInChildren<DeckCardSlate>();
			if(dcs != null)
			{
				dcs.DestroyScript();
			}
			
			Destroy(deckSlateGO);
		}
		
		mDeckSlots.Clear();
		mDeckSlots = null;
		
		mSlideMasterGO = null;
		
		//player inventory
		foreach(KeyValuePair<string, List<GameObject>> invItems in mSlideMaster.m_gameObjects)
		{
			foreach(GameObject gameObj in invItems.Value)
			{
				InventoryCardSlate ICS = gameObj.GetComponentInChildren<InventoryCardSlate>();
				if(ICS != null)
				{
					ICS.DestroyScript();
				}

				Destroy(gameObj);
			}
		}
		
		mSlideMaster.m_gameObjects.Clear();
		mSlideMaster.m_gameObjects = null;
		
		mSlideMaster.DestroyScript();
		Destroy(mSlideMaster);
		
		if(mInvenInstance != null)
		{
			mInvenInstance.DestroyScript();
			Destroy(mInvenInstance);
		}
		
		if(mTradeInstance != null)
		{
			mTradeInstance.DestroyScript();
			Destroy(mTradeInstance);
		}
		
		if(mInventoryWindowInstance != null)
		{
			mInventoryWindowInstance.DestroyScript();
			Destroy(mInventoryWindowInstance);
		}
		
		mSliderCategory.Clear();
		mSliderCategory = null;
		
		mDeckXPos.Clear();
		mDeckXPos = null;
		
		mTraderNPC = null;
		
		mPlayerInventory = null;
		
		if(mNPCInventory != null)
		{
			mNPCInventory.DestroyScript();
			mNPCInventory = null;
		}
		
		if(mMerchantSortedInventory != null)
		{
			mMerchantSortedInventory.Clear();
			mMerchantSortedInventory = null;
		}
		
		mPlayerSortedInventory.Clear();
		mPlayerSortedInventory = null;
		
		mDelayActionDelegate = null;	
	}
	#endregion
	
	#region Public

	/// <summary>
	/// Builds the trader's inventory from its ware ids using cards from PowercardManager.
	/// Non-usable cards get a count of 1; usable ones take the WaresUses entry at the same index,
	/// so that list must be at least as long as Wares. It then adds the MERCHANT-prefixed slider
	/// categories and sorts the wares into them.
	/// </summary>
	public void SetTrader(NPC trader)
	{	
		mTraderNPC = trader;
		mNPCInventory = new NPCTraderInventory();
		for(int i = 0; i < mTraderNPC.Data.Wares.Count; i++)
		{
			PowerCardBase card = PowercardManager.Instance.Get(mTraderNPC.Data.Wares[i]).Clone();
			if(!card.Usable)
			{
                mNPCInventory.AddingCard(card, 1);
			}
			else
			{
                mNPCInventory.AddingCard(card, Convert.ToInt32(mTraderNPC.Data.WaresUses[i]));
			}		
        }
		
		foreach(string cat in mSliderCategory)
		{
			mSlideMaster.CreateSlideCategory(MERCHANT + cat);
		}
		
		//setup merchant's slide stuff
        SetUpTraderNPCInventory();
	}

	public override void PopUpCheckInput()
	{
		if(!LevelManager.Instance.isInTutorial)
		{
			if(Input.GetKeyUp(KeyCode.Escape) || (Input.GetKeyUp(KeyCode.I) && mTraderNPC == null))
	    	{
	    		QuitHandler();
	    	}
		}
	}
	
	/// <summary>
	/// Rebuilds mPlayerSortedInventory from mPlayerInventory.mCurrentItems, replacing the previous
	/// dictionary. New blessings, secrets, allies and runic cards also go into ALLCARDS; quests and
	/// trophies never do.
	/// </summary>
	public void SetUpPlayerInventory()
	{
		mPlayerSortedInventory = new Dictionary<string, List<InventoryItems>>();
		foreach(string cat in mSliderCategory)
		{
			mPlayerSortedInventory.Add(cat, new List<InventoryItems>());
		}
		
		
		// Fill in the first 5 sliders's content: BLESSINGS, SECRETS, ALLIES, QUESTS, TROPHIES
		foreach (InventoryItems item in mPlayerInventory.mCurrentItems[PowerCardType.Blessing])
		{
			mPlayerSortedInventory[mSliderCategory[(int)SliderCategory.BLESSING]].Add(item);
			
			//new blessings goes into new category
			if(item.IsNew)	
			{
				mPlayerSortedInventory[mSliderCategory[(int)SliderCategory.ALLCARDS]].Add(item);				
			}
		}
		foreach (InventoryItems item in mPlayerInventory.mCurrentItems[PowerCardType.Secret])
		{	
			if(item.IsNew)	
			{
				mPlayerSortedInventory[mSliderCategory[(int)SliderCategory.ALLCARDS]].Add(item);				
			}
			
			mPlayerSortedInventory[mSliderCategory[(int)SliderCategory.SECRET]].Add(item);
		}
		foreach (InventoryItems item in mPlayerInventory.mCurrentItems[PowerCardType.Ally])
		{
			if(item.IsNew)	
			{
				mPlayerSortedInventory[mSliderCategory[(int)SliderCategory.ALLCARDS]].Add(item);				
			}
			
			mPlayerSortedInventory[mSliderCategory[(int)SliderCategory.ALLY]].Add(item);
		}
		foreach (InventoryItems item in mPlayerInventory.mCurrentItems[PowerCardType.Quest])
		{
			mPlayerSortedInventory[mSliderCategory[(int)SliderCategory.QUEST]].Add(item);
		}
		foreach (InventoryItems item in mPlayerInventory.mCurrentItems[PowerCardType.Trophy])
		{
			mPlayerSortedInventory[mSliderCategory[(int)SliderCategory.TROPHY]].Add(item);
		}
		
		//all sort out runic type types
		foreach(InventoryItems item in mPlayerInventory.mCurrentItems[PowerCardType.Runic])
		{
			if(item.IsNew)	
			{
				mPlayerSortedInventory[mSliderCategory[(int)SliderCategory.ALLCARDS]].Add(item);				
			}
			
			// A runic card goes into the list named by its RunicType, or for "SLAYER" into the
			// list named by the Type of the Attack that is the first effect of its first active
			// action. Example: RunicType "ICE" lands in ICE, and a SLAYER whose Attack Type is
			// "FIRE" lands in FIRE. A card matching neither is left out of the runic lists.
			if(mPlayerSortedInventory.ContainsKey(item.card.RunicType))
			{
				mPlayerSortedInventory[item.card.RunicType].Add(item);
			}
			else if(item.card.RunicType == "SLAYER")
			{
				PowerCard pc = item.card as PowerCard;
				Attack at = pc.ActiveActions[0].Effects[0] as Attack;
				
				if(mPlayerSortedInventory.ContainsKey(at.Type))
					mPlayerSortedInventory[at.Type].Add(item);
			}
		}
		
		//sort the Attack & Defense types by their money costs and add to the ALL cat
		mPlayerSortedInventory[mSliderCategory[(int)SliderCategory.FIRE]].Sort(new Sort_ByCardSellValue());
		mPlayerSortedInventory[mSliderCategory[(int)SliderCategory.BLESSING]].Sort(new Sort_ByCardSellValue());
		mPlayerSortedInventory[mSliderCategory[(int)SliderCategory.DIVINITY]].Sort(new Sort_ByCardSellValue());
		mPlayerSortedInventory[mSliderCategory[(int)SliderCategory.DOOM]].Sort(new Sort_ByCardSellValue());
		mPlayerSortedInventory[mSliderCategory[(int)SliderCategory.FATE]].Sort(new Sort_ByCardSellValue());
		mPlayerSortedInventory[mSliderCategory[(int)SliderCategory.FEAR]].Sort(new Sort_ByCardSellValue());
		mPlayerSortedInventory[mSliderCategory[(int)SliderCategory.GLORY]].Sort(new Sort_ByCardSellValue());
		mPlayerSortedInventory[mSliderCategory[(int)SliderCategory.ICE]].Sort(new Sort_ByCardSellValue());
		mPlayerSortedInventory[mSliderCategory[(int)SliderCategory.IRON]].Sort(new Sort_ByCardSellValue());
		mPlayerSortedInventory[mSliderCategory[(int)SliderCategory.NATURE]].Sort(new Sort_ByCardSellValue());
		mPlayerSortedInventory[mSliderCategory[(int)SliderCategory.POISON]].Sort(new Sort_ByCardSellValue());
		mPlayerSortedInventory[mSliderCategory[(int)SliderCategory.THUNDER]].Sort(new Sort_ByCardSellValue());
		
		//Add all RUNIC Cards into the ALL_RUNIC category
		for(int i = (int)SliderCategory.FIRE; i <= (int)SliderCategory.MELEE; i++)
		{
			foreach(InventoryItems item in mPlayerSortedInventory[mSliderCategory[i]])
			{
				mPlayerSortedInventory[mSliderCategory[(int)SliderCategory.ALLRUNIC]].Add(item);
			}
		}
		
	}
	
	/// <summary>
	/// Same grouping as SetUpPlayerInventory, applied to mNPCInventory with MERCHANT-prefixed keys,
	/// except that new quests and trophies also go into ALLCARDS. Needs mNPCInventory from
	/// SetTrader.
	/// </summary>
	public void SetUpTraderNPCInventory()
	{
		mMerchantSortedInventory = new Dictionary<string, List<InventoryItems>>();
		foreach(string cat in mSliderCategory)
		{
			mMerchantSortedInventory.Add(MERCHANT + cat, new List<InventoryItems>());
		}
		
		//just simply dump in their inventory onto the respectie league using the enums
		foreach (InventoryItems item in mNPCInventory.mCurrentItems[PowerCardType.Blessing])
		{
			mMerchantSortedInventory[MERCHANT + mSliderCategory[(int)SliderCategory.BLESSING]].Add(item);
			
			//new blessings goes into new category
			if(item.IsNew)	
			{
				mMerchantSortedInventory[MERCHANT + mSliderCategory[(int)SliderCategory.ALLCARDS]].Add(item);				
			}
		}
		
		foreach (InventoryItems item in mNPCInventory.mCurrentItems[PowerCardType.Secret])
		{
			if(item.IsNew)	
			{
				mMerchantSortedInventory[MERCHANT + mSliderCategory[(int)SliderCategory.ALLCARDS]].Add(item);				
			}
			
			mMerchantSortedInventory[MERCHANT + mSliderCategory[(int)SliderCategory.SECRET]].Add(item);
		}
		
		foreach (InventoryItems item in mNPCInventory.mCurrentItems[PowerCardType.Ally])
		{
			if(item.IsNew)	
			{
				mMerchantSortedInventory[MERCHANT + mSliderCategory[(int)SliderCategory.ALLCARDS]].Add(item);				
			}
			
			mMerchantSortedInventory[MERCHANT + mSliderCategory[(int)SliderCategory.ALLY]].Add(item);
		}
		
		foreach (InventoryItems item in mNPCInventory.mCurrentItems[PowerCardType.Quest])
		{
			if(item.IsNew)	
			{
				mMerchantSortedInventory[MERCHANT + mSliderCategory[(int)SliderCategory.ALLCARDS]].Add(item);				
			}
			
			mMerchantSortedInventory[MERCHANT + mSliderCategory[(int)SliderCategory.QUEST]].Add(item);
		}
		
		foreach (InventoryItems item in mNPCInventory.mCurrentItems[PowerCardType.Trophy])
		{
			if(item.IsNew)	
			{
				mMerchantSortedInventory[MERCHANT + mSliderCategory[(int)SliderCategory.ALLCARDS]].Add(item);				
			}
			
			mMerchantSortedInventory[MERCHANT + mSliderCategory[(int)SliderCategory.TROPHY]].Add(item);
		}
		
		foreach (InventoryItems item in mNPCInventory.mCurrentItems[PowerCardType.Runic])
		{
			if(item.IsNew)	
			{
				mMerchantSortedInventory[MERCHANT + mSliderCategory[(int)SliderCategory.ALLCARDS]].Add(item);				
			}
			
			//addded for new runic types
			if(mMerchantSortedInventory.ContainsKey(MERCHANT + item.card.RunicType))
			{
				mMerchantSortedInventory[MERCHANT + item.card.RunicType].Add(item);
			}
			else if(item.card.RunicType == "SLAYER")
			{
				PowerCard pc = item.card as PowerCard;
				Attack at = pc.ActiveActions[0].Effects[0] as Attack;
				
				if(mMerchantSortedInventory.ContainsKey(MERCHANT + at.Type))
					mMerchantSortedInventory[MERCHANT + at.Type].Add(item);
			}
		}
		
		//sort the Attack & Defense types by their money costs and add to the ALL cat
		mMerchantSortedInventory[MERCHANT + mSliderCategory[(int)SliderCategory.FIRE]].Sort(new Sort_ByCardSellValue());
		mMerchantSortedInventory[MERCHANT + mSliderCategory[(int)SliderCategory.BLESSING]].Sort(new Sort_ByCardSellValue());
		mMerchantSortedInventory[MERCHANT + mSliderCategory[(int)SliderCategory.DIVINITY]].Sort(new Sort_ByCardSellValue());
		mMerchantSortedInventory[MERCHANT + mSliderCategory[(int)SliderCategory.DOOM]].Sort(new Sort_ByCardSellValue());
		mMerchantSortedInventory[MERCHANT + mSliderCategory[(int)SliderCategory.FATE]].Sort(new Sort_ByCardSellValue());
		mMerchantSortedInventory[MERCHANT + mSliderCategory[(int)SliderCategory.FEAR]].Sort(new Sort_ByCardSellValue());
		mMerchantSortedInventory[MERCHANT + mSliderCategory[(int)SliderCategory.GLORY]].Sort(new Sort_ByCardSellValue());
		mMerchantSortedInventory[MERCHANT + mSliderCategory[(int)SliderCategory.ICE]].Sort(new Sort_ByCardSellValue());
		mMerchantSortedInventory[MERCHANT + mSliderCategory[(int)SliderCategory.IRON]].Sort(new Sort_ByCardSellValue());
		mMerchantSortedInventory[MERCHANT + mSliderCategory[(int)SliderCategory.NATURE]].Sort(new Sort_ByCardSellValue());
		mMerchantSortedInventory[MERCHANT + mSliderCategory[(int)SliderCategory.POISON]].Sort(new Sort_ByCardSellValue());
		mMerchantSortedInventory[MERCHANT + mSliderCategory[(int)SliderCategory.THUNDER]].Sort(new Sort_ByCardSellValue());
		
		//Add all RUNIC Cards into the ALL_RUNIC category
		for(int i = (int)SliderCategory.FIRE; i <= (int)SliderCategory.MELEE; i++)
		{
			foreach(InventoryItems item in mMerchantSortedInventory[MERCHANT + mSliderCategory[i]])
			{
				mMerchantSortedInventory[MERCHANT + mSliderCategory[(int)SliderCategory.ALLRUNIC]].Add(item);
			}
		}
	}
	
	/// <summary>
	/// Makes the slider's slates for one category match its sorted list, then optionally switches
	/// the slider to it. The player side shows only unequipped cards; the merchant side shows every
	/// item. The slate pool grows with blank slates or shrinks from the front, and then each slate
	/// is rebound in order. Example: with five slates and three unequipped cards, two slates are
	/// removed and the remaining three get the cards in list order.
	/// </summary>
	public void SyncPWCType(SliderCategory sCat, bool player, bool switchTo, bool resetPos, bool useFade)
	{
		if(player)
		{
			int count = GetUnequippedCardCount(sCat);
			
			//check if there is the same number needed
			if(mSlideMaster.m_gameObjects[mSliderCategory[(int)sCat]].Count < count)
			{
				//needed to add cards
				int shortage = count - mSlideMaster.m_gameObjects[mSliderCategory[(int)sCat]].Count;
				
				for(int i = 0; i < shortage; i++)
				{
					mSlideMaster.AddGameObjects(
						CreateCardSlate(null), 
						mSliderCategory[(int)sCat]);
				}
			}
			else if(mSlideMaster.m_gameObjects[mSliderCategory[(int)sCat]].Count > count)
			{
				//must remove cards
				int remove = mSlideMaster.m_gameObjects[mSliderCategory[(int)sCat]].Count - count;
				
				for(int i = 0; i < remove; i++)
				{
					// Removes index 0 each time; which slates go makes no difference because every
					// remaining slate is rebound below.
					mSlideMaster.RemoveGameObjectAt(0,  mSliderCategory[(int)sCat]);
				}
			}
			
			int index = 0;
			
			//then loop from the sortedplayer inventory and there should be the same amount of items like that of the same sCat
			for(int i = 0; i < mPlayerSortedInventory[mSliderCategory[(int)sCat]].Count; i++)
			{
				if(!mPlayerSortedInventory[mSliderCategory[(int)sCat]][i].isEquipped)
				{
					GameObject invenCardSlate = mSlideMaster.m_gameObjects[mSliderCategory[(int)sCat]][index];
					// Turned on while updating so GetComponentInChildren finds the components (it
					// skips inactive objects by default), and turned off again afterwards.
					invenCardSlate.SetActiveRecursively(true);
					
					InventoryCardSlate ICS = invenCardSlate.GetComponentInChildren<InventoryCardSlate>();
					
					PowerCardObject pco = ICS.mCardGO.GetComponentInChildren<PowerCardObject>();
					
					// A slate is rebound only if it holds no card, holds a different card object
					// (reference comparison), or shows a different use count. Rebinding greys out
					// a usable card that has zero uses.
					if(pco.mPowerCardBaseRef == null)
					{
						pco.mUsesCount = mPlayerSortedInventory[mSliderCategory[(int)sCat]][i].mUses;
						pco.SetPowerCard(mPlayerSortedInventory[mSliderCategory[(int)sCat]][i].card, false, true);
						pco.GreyOutCard(pco.mPowerCardBaseRef.Usable && pco.mUsesCount == 0);
					}
					else if(pco.mPowerCardBaseRef != mPlayerSortedInventory[mSliderCategory[(int)sCat]][i].card)
					{
						pco.mUsesCount = mPlayerSortedInventory[mSliderCategory[(int)sCat]][i].mUses;
						pco.SetPowerCard(mPlayerSortedInventory[mSliderCategory[(int)sCat]][i].card, false, true);
						pco.GreyOutCard(pco.mPowerCardBaseRef.Usable && pco.mUsesCount == 0);
					}
					else if(pco.mUsesCount != mPlayerSortedInventory[mSliderCategory[(int)sCat]][i].mUses)
					{
						pco.mUsesCount = mPlayerSortedInventory[mSliderCategory[(int)sCat]][i].mUses;
						pco.SetPowerCard(mPlayerSortedInventory[mSliderCategory[(int)sCat]][i].card, false, true);
						pco.GreyOutCard(pco.mPowerCardBaseRef.Usable && pco.mUsesCount == 0);
					}

					// Button preset follows the current state: equip, buy or sell.
					SetInventorySlatePreset(ICS);

					invenCardSlate.SetActiveRecursively(false);
					index++;
				}
			}
			
			if(switchTo)
			{
				// Remembered so the refresh after each action resyncs this same view.
				mCurrentSliderCat = sCat;
				mSlideMaster.SwitchCategory(mSliderCategory[(int)sCat], true, resetPos, useFade);
			}
		}
		else
		{
			//check for cards ie. sCat = blessing but if this guy has ally then add 3 more for the category
			if(mSlideMaster.m_gameObjects[MERCHANT + mSliderCategory[(int)sCat]].Count < mMerchantSortedInventory[MERCHANT + mSliderCategory[(int)sCat]].Count)
			{
				int shortage = mMerchantSortedInventory[MERCHANT + mSliderCategory[(int)sCat]].Count - mSlideMaster.m_gameObjects[MERCHANT + mSliderCategory[(int)sCat]].Count;
				//add
				for(int i = 0; i < shortage; i++)
				{
					mSlideMaster.AddGameObjects(
						CreateCardSlate(null), 
						MERCHANT + mSliderCategory[(int)sCat]);
				}	
			}
			else if(mSlideMaster.m_gameObjects[MERCHANT + mSliderCategory[(int)sCat]].Count > mMerchantSortedInventory[MERCHANT + mSliderCategory[(int)sCat]].Count)
			{
				//remove
				int remove = mSlideMaster.m_gameObjects[MERCHANT + mSliderCategory[(int)sCat]].Count - mMerchantSortedInventory[MERCHANT + mSliderCategory[(int)sCat]].Count;
				for(int i = 0; i < remove; i++)
				{
					mSlideMaster.RemoveGameObjectAt(0,  MERCHANT + mSliderCategory[(int)sCat]);
				}
			}
	
			//loop through merchant's sortedInventory - sCat and for each card update things' card ref and stuff
			int index = 0;
			for(int i = 0; i < mMerchantSortedInventory[MERCHANT + mSliderCategory[(int)sCat]].Count; i++)
			{
				GameObject invenCardSlate = mSlideMaster.m_gameObjects[MERCHANT + mSliderCategory[(int)sCat]][index];
				invenCardSlate.SetActiveRecursively(true);
				
				InventoryCardSlate ICS = invenCardSlate.GetComponentInChildren<InventoryCardSlate>();
				
				PowerCardObject pco = ICS.mCardGO.GetComponentInChildren<PowerCardObject>();
					
				if(pco.mPowerCardBaseRef == null)
				{
					pco.mUsesCount = mMerchantSortedInventory[MERCHANT + mSliderCategory[(int)sCat]][i].mUses;
					pco.SetPowerCard(mMerchantSortedInventory[MERCHANT + mSliderCategory[(int)sCat]][i].card, false, true);
				}
				else if(pco.mPowerCardBaseRef != mMerchantSortedInventory[MERCHANT + mSliderCategory[(int)sCat]][i].card)
				{
					pco.mUsesCount = mMerchantSortedInventory[MERCHANT + mSliderCategory[(int)sCat]][i].mUses;
					pco.SetPowerCard(mMerchantSortedInventory[MERCHANT + mSliderCategory[(int)sCat]][i].card, false, true);
				}
				else if(pco.mUsesCount != mMerchantSortedInventory[MERCHANT + mSliderCategory[(int)sCat]][i].mUses)
				{
					pco.mUsesCount = mMerchantSortedInventory[MERCHANT + mSliderCategory[(int)sCat]][i].mUses;
					pco.SetPowerCard(mMerchantSortedInventory[MERCHANT + mSliderCategory[(int)sCat]][i].card, false, true);
				}

				SetInventorySlatePreset(ICS);
				
				invenCardSlate.SetActiveRecursively(false);
				index++;
			}
			
			
			if(switchTo)
			{
				mCurrentSliderCat = sCat;
				mSlideMaster.SwitchCategory(MERCHANT + mSliderCategory[(int)sCat], true, resetPos, useFade);
			}
		}	
	}
	
	/// <summary>
	/// Builds a slate holding a new power card object; with a null item the card stays blank until
	/// SyncPWCType binds it. All renderers move to the "UI" layer. Materials whose shader name
	/// contains "VertexLit" or "Text" are replaced by a new Material using a masked shader, so the
	/// shared material is left untouched. A name containing both gets the VertexLit replacement,
	/// because that test runs first.
	/// </summary>
	public GameObject CreateCardSlate(InventoryItems iItem)
	{
        GameObject slate;
        GameObject pwcGo = Instantiate(mPowercardPrefab) as GameObject;

        PowerCardObject pco = pwcGo.GetComponentInChildren<PowerCardObject>();

		if(iItem != null)
		{
			pco.isNew = iItem.IsNew;
			pco.SetPowerCard(iItem.card, false, true);
		}
        
        Shader MaskedTrans = Shader.Find("Transparent/Masked VertexLit_Zwrite");
        Shader MaskedZ = Shader.Find("GUI/Masked Z Text Shader color");
        int uiLayer = LayerMask.NameToLayer("UI");

        Transform parentTf = pco.gameObject.transform;
        Array.ForEach(parentTf.gameObject.GetComponentsInChildren<Renderer>(true), delegate(Renderer obj)
        {
            obj.gameObject.layer = uiLayer;

            if (obj.sharedMaterial.shader.name.Contains("VertexLit"))
            {
                Material tempMat = new Material(obj.sharedMaterial);
                tempMat.shader = MaskedTrans;
                obj.material = tempMat;
            }
            else if (obj.sharedMaterial.shader.name.Contains("Text"))
            {
                Material tempMat = new Material(obj.sharedMaterial);
                tempMat.shader = MaskedZ;
                obj.material = tempMat;
            }
        }
        );

        MaskedTrans = null;
        MaskedZ = null;
		
		slate = Instantiate(mSlatePrefab) as GameObject;
		
		InventoryCardSlate ics = slate.GetComponentInChildren<InventoryCardSlate>();
        ics.mOwner = this;
		ics.AddCard(pwcGo);
        pwcGo = null;
        
        return slate;
	}
	
	/// <summary>
	/// Sets the inventory slate's buttons for the current state. In any other state, such as NONE,
	/// the buttons are left as they were. It returns the same slate.
	/// </summary>
	public InventoryCardSlate SetInventorySlatePreset(InventoryCardSlate ics)
	{
		switch(mCurrentState)
		{
			case TIState.INVENTORY:
					ics.SetButtonPreset(InventorySlatePreset.EQUIP);
					break;
			case TIState.TRADEBUY:
					ics.SetButtonPreset(InventorySlatePreset.BUY);
					break;
			case TIState.TRADESELL:
					ics.SetButtonPreset(InventorySlatePreset.SELL);
					break;
		}
	
		return ics;
	}
	
	/// <summary>
	/// Deck counterpart: unequip in inventory mode, add uses when buying, sell uses when selling.
	/// </summary>
	public DeckCardSlate SetDeckSlatePreset(DeckCardSlate dcs)
	{
		switch(mCurrentState)
		{
			case TIState.INVENTORY:
					dcs.SetButtonPreset(DeckSlatePreset.UNEQUIP);
					break;
			case TIState.TRADEBUY:
					dcs.SetButtonPreset(DeckSlatePreset.ADDUSES);
					break;
			case TIState.TRADESELL:
					dcs.SetButtonPreset(DeckSlatePreset.SELLUSES);
					break;
		}
		
		return dcs;
	}
	
	/// <summary>
	/// Creates Inventory.DECK_SIZE slots under mDeckParent at the x positions from mDeckXPos, all
	/// at the same height and depth. Each slot is briefly turned on so its DeckCardSlate can be
	/// found and given an empty power card, then hidden until SetUpDeck shows it.
	/// </summary>
	private void CreateDeckInterface()
	{
		for(int i = 0; i < Inventory.DECK_SIZE; i ++)
		{
			GameObject deckslot = Instantiate(mDeckSlatePrefab) as GameObject;
			deckslot.transform.parent = mDeckParent.transform;
			deckslot.transform.localPosition = new Vector3(mDeckXPos[i], 7.224264f, -0.04f);
            mDeckSlots.Add(deckslot);
		}

        foreach (GameObject deckSlot in mDeckSlots)
        {
            deckSlot.SetActiveRecursively(true);
            GameObject deck = Instantiate(mPowercardPrefab) as GameObject;

            DeckCardSlate dcs = deckSlot.GetComponentInChildren<DeckCardSlate>();
            dcs.mOwner = this;
            
            dcs.AddCard(deck);
            deckSlot.SetActiveRecursively(false);
        }
	}
	
	/// <summary>
	/// Sorts the player's deck and mirrors it onto the slots by index. Empty entries hide their
	/// slot; filled ones show it and rebind the card only when needed. mDecks must not be longer
	/// than mDeckSlots.
	/// </summary>
	public void SetUpDeck()
	{
		LevelManager.Instance.Player.mInventory.SortDeck();
		
		for(int i = 0; i < mPlayerInventory.mDecks.Count; i ++)
		{
			if(mPlayerInventory.mDecks[i] == null)
			{
				mDeckSlots[i].SetActiveRecursively(false);
			}
			else
			{
				mDeckSlots[i].SetActiveRecursively(true);
				
				DeckCardSlate dcs = mDeckSlots[i].GetComponentInChildren<DeckCardSlate>();
				PowerCardObject pco = dcs.mCardGO.GetComponentInChildren<PowerCardObject>();
				
				if(pco.mPowerCardBaseRef == null )
				{
					pco.mUsesCount = mPlayerInventory.mDecks[i].mUses;
					pco.SetPowerCard(mPlayerInventory.mDecks[i].card, false, true);
					pco.enabled = false;
				}
				else if(pco.mPowerCardBaseRef.Id != mPlayerInventory.mDecks[i].card.Id)
				{
					
					if(pco.mPowerCardBaseRef.Type == PowerCardType.Blessing || 
						pco.mPowerCardBaseRef.Type == PowerCardType.Secret || 
						pco.mPowerCardBaseRef.Type == PowerCardType.Trophy)
					{
						if(mPlayerInventory.mDecks[i].card.Type != PowerCardType.Blessing 
							&& mPlayerInventory.mDecks[i].card.Type != PowerCardType.Secret 
							&& mPlayerInventory.mDecks[i].card.Type != PowerCardType.Trophy)
						{
							dcs.AddCard(Instantiate(mPowercardPrefab) as GameObject);
							pco = dcs.mCardGO.GetComponentInChildren<PowerCardObject>();
						}
					}
					
					pco.mUsesCount = mPlayerInventory.mDecks[i].mUses;
					pco.SetPowerCard(mPlayerInventory.mDecks[i].card, false, true);
					pco.enabled = false;
				}
				else if(pco.mUsesCount != mPlayerInventory.mDecks[i].mUses)
				{
					pco.SetUse(mPlayerInventory.mDecks[i].mUses);
					pco.enabled = false;
				}
				
				SetDeckSlatePreset(dcs);
			}
		}
	}
	
	/// <summary>
	/// Searches only the visible deck slots and matches on mPowerCardRef's Id; returns null when
	/// the card is not on the deck.
	/// </summary>
	public PowerCardObject GetCardObjectFromDeck(string id)
	{
		foreach(GameObject deck in mDeckSlots)
		{
			if(deck.active)
			{
				DeckCardSlate dcs = deck.GetComponentInChildren<DeckCardSlate>();
				PowerCardObject pco = dcs.mCardGO.GetComponentInChildren<PowerCardObject>();
				
				if(pco.mPowerCardRef.Id == id)
				{
					return pco;
				}
			}	
		}
			
		return null;
	}
	#endregion
	
	#region Runtime Functions
	
	/// <summary>
	/// Starts the animation for a new state and records the callback that completes the switch. It
	/// does nothing when the state is unchanged or a switch is already running. The slider stays
	/// disabled until OnAnimationFinishHandler turns it back on.
	/// </summary>
	public void ChangeTIState(TIState tiState)
	{
		if(mCurrentState == tiState)
		{
			return;
		}
		
		if(mInTransit)
		{
			return;
		}
		
		mInTransit = true;

		// The inventory window is created on first use and faded in; if a trade window exists, it
		// fades out and its buttons are hidden.
		if(tiState == TIState.INVENTORY)
		{
			if(mInvenInstance == null)
			{
				//create
				GameObject invenInst = CallInterface(TIInterface.INVENTORY);
				mInvenInstance = invenInst.GetComponentInChildren<InventoryWindow>();
			}
			
			mInvenInstance.ShowAllButtons(false);
			
			TradeInventoryAnimLink tial1 = mInvenInstance.gameObject.GetComponentInChildren<TradeInventoryAnimLink>();
			tial1.animation.Play(FADEIN);
			
			//if we are coming from trading or selling state:
			if(mTradeInstance != null)
			{
				TradeInventoryAnimLink tial2 = mTradeInstance.gameObject.GetComponentInChildren<TradeInventoryAnimLink>();
				tial2.animation.Play(FADEOUT);
				
				mTradeInstance.ShowAllButtons(false);
				mTradeInstance.ShowSlideButton(SlideButton.BOTH, false);
			}
			
			//onAnimationComplete call back
			mDelayActionDelegate = OnInventoryTransitComplete;
		}
		
		
		if(tiState == TIState.TRADEBUY)
		{
			// Buy and sell share the trade window, so going from sell to buy slides it out and in
			// again instead of fading.
			if(mCurrentState == TIState.TRADESELL)
			{
				TradeInventoryAnimLink tial2 = mTradeInstance.gameObject.GetComponentInChildren<TradeInventoryAnimLink>();
				tial2.animation.Play(SLIDEOUT);
				tial2.animation.PlayQueued(SLIDEIN);
			}
			else
			{
				if(mTradeInstance == null)
				{
					GameObject tradeInst = CallInterface(TIInterface.TRADE);
					mTradeInstance = tradeInst.GetComponentInChildren<TradeWindow>();
					mTradeInstance.ShowAllButtons(false);
				}
				TradeInventoryAnimLink tial = mTradeInstance.gameObject.GetComponentInChildren<TradeInventoryAnimLink>();
				tial.animation.Play(FADEIN);
				
				//if we currently are in invenmode then play the fade out
				if(mInvenInstance != null)
				{
					TradeInventoryAnimLink tial2 = mInvenInstance.gameObject.GetComponentInChildren<TradeInventoryAnimLink>();
					tial2.animation.Play(FADEOUT);
					mInvenInstance.ShowAllButtons(false);
				}
			}
	
			//onAnimationComplete call back
			mDelayActionDelegate = OnTradeBuyTransitComplete;
		}
		

		// Uses mTradeInstance directly, so it must come after a TRADEBUY switch that created the
		// trade window.
		if(tiState == TIState.TRADESELL)
		{
			TradeInventoryAnimLink tial = mTradeInstance.gameObject.GetComponentInChildren<TradeInventoryAnimLink>();
			tial.animation.Play(SLIDEOUT);
			tial.animation.PlayQueued(SLIDEIN);
			mTradeInstance.ShowAllButtons(false);
			//onAnimationComplete call back
			mDelayActionDelegate = OnTradeSellTransitComplete;
		}

        // Set before the animation ends, so SetInventorySlatePreset and SetDeckSlatePreset already
        // use the new state when the callback refreshes the slates.
        mCurrentState = tiState;
		
		mSlideMaster.GetComponentInChildren<SlideMaster>().SetActive(false);
	}
	
	/// <summary>
	/// Instantiates a window prefab under this object, makes this pop-up the owner of both the
	/// window and its animation link, and initialises it. The inventory window sits at local z 1.1
	/// and the trade window at 1.15. Any other value only instantiates the inventory prefab, with
	/// no parenting or setup.
	/// </summary>
	public GameObject CallInterface(TIInterface tiInterface)
	{
		GameObject inv;
		
		switch(tiInterface)
		{
				case TIInterface.INVENTORY:		
						inv = Instantiate(mInventoryWindow) as GameObject;
						inv.transform.parent = this.gameObject.transform;
						inv.transform.localPosition = new Vector3(0, 0, 1.1f);					
						mInventoryWindowInstance = inv.GetComponentInChildren<InventoryWindow>();
						
						TradeInventoryAnimLink tial1 = inv.GetComponentInChildren<TradeInventoryAnimLink>();
						tial1.mOwner = this;
						
						mInventoryWindowInstance.mOwner = this;
						mInventoryWindowInstance.Init();
					break;
					
				case TIInterface.TRADE:
						GameObject trade = Instantiate(mTrade) as GameObject;
						trade.transform.parent = this.gameObject.transform;
						trade.transform.localPosition = new Vector3(0, 0, 1.15f);					
						TradeWindow tw = trade.GetComponentInChildren<TradeWindow>();
						TradeInventoryAnimLink tial2 = trade.GetComponentInChildren<TradeInventoryAnimLink>();
						tial2.mOwner = this;
						tw.mOwner = this;
						tw.Init();
						inv = trade;
					break;
					
				default:
						inv = Instantiate(mInventoryWindow) as GameObject;
					break;
		}
	
		
		
		return inv;
	}
	
	/// <summary>
	/// Equips a card: finds its item in the current slider category by card Id and puts it in the
	/// first empty deck slot. It then refreshes the deck, the sorted lists and the current slider
	/// view without resetting position.
	/// </summary>
	public void AddCard2FirstDeckSlot(InventoryItems iItem)
	{
		if(mInTransit) return;
		
		if(!mProcessing)
		{
			mProcessing = true;
			
			AddCard2FirstDeckSlotNoUpdate(GetCardReference(mCurrentSliderCat, false, iItem.card, mPlayerSortedInventory));
				
			SetUpDeck();
			SetUpPlayerInventory();
			SyncPWCType(mCurrentSliderCat, true, true, false, false);
			
			mProcessing = false;
		}
	}
	
	/// <summary>
	/// Puts the item in the first empty deck index through Inventory.ChangeCard; a full deck leaves
	/// everything unchanged. Nothing is refreshed here, so callers must rebuild the views.
	/// </summary>
	public void AddCard2FirstDeckSlotNoUpdate(InventoryItems iItem)
	{
		for(int i = 0; i < mPlayerInventory.mDecks.Count; i++)
		{
			if(mPlayerInventory.mDecks[i] == null)
			{
				mPlayerInventory.ChangeCard(i, iItem);
				break;
			}
		}	
	}
	
	/// <summary>
	/// Unequips a card and is also blocked during tutorials. The item is searched across all
	/// categories, because a deck card can belong to any of them.
	/// </summary>
	public void RemoveCardFromDeck(PowerCardBase pwcb)
	{
		if(mInTransit || LevelManager.Instance.isInTutorial) return;

		if(!mProcessing)
		{
			mProcessing = true;
			
			mPlayerInventory.RemoveCardFromDeck(GetCardReference(SliderCategory.ALL, false, pwcb, mPlayerSortedInventory));
				
			SetUpDeck();
			SetUpPlayerInventory();
			SyncPWCType(mCurrentSliderCat, true, true, false, false);
			
			mProcessing = false;
		}
	}

	/// <summary>
	/// Returns the first item whose card Id matches, or null if there is none. ALL searches every
	/// list of the given dictionary in enumeration order. Any other category searches only its own
	/// list, with the MERCHANT prefix when merchant is true.
	/// </summary>
	public InventoryItems GetCardReference(SliderCategory sCat, bool merchant, PowerCardBase pwcb, Dictionary<string, List<InventoryItems>> inventory)
	{
		if(sCat == SliderCategory.ALL)
		{
			foreach(KeyValuePair<string, List<InventoryItems>> pair in inventory)
			{
				foreach(InventoryItems item in inventory[pair.Key])
				{
					if(item.card.Id == pwcb.Id)
					{
						return item;
					}				
				}
			}
		}
		else
		{
			foreach(InventoryItems item in inventory[(merchant ? MERCHANT : "") + mSliderCategory[(int)sCat]])
			{
				if(item.card.Id == pwcb.Id)
				{
					return item;
				}
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Counts empty deck entries, not the deck size; zero means the deck is full.
	/// </summary>
	public int GetDeckCapacity()
	{
		int result = 0;
		
		for(int i = 0; i < mPlayerInventory.mDecks.Count; i++)
		{
			if(mPlayerInventory.mDecks[i] == null)
			{
				result++;
			}
		}
		
		return result;
	}

	/// <summary>
	/// Counts filled deck entries holding a Blessing card.
	/// </summary>
	public int GetDeckBlessingCapacity()
	{
		int result = 0;
		
		for(int i = 0; i < mPlayerInventory.mDecks.Count; i++)
		{
			if(mPlayerInventory.mDecks[i] != null && mPlayerInventory.mDecks[i].card.Type == PowerCardType.Blessing)
			{
				result++;
			}
		}
		
		return result;
	}

	/// <summary>
	/// Counts filled deck entries holding a Secret card.
	/// </summary>
	public int GetDeckSecretCapacity()
	{
		int result = 0;
		
		for(int i = 0; i < mPlayerInventory.mDecks.Count; i++)
		{
			if(mPlayerInventory.mDecks[i] != null && mPlayerInventory.mDecks[i].card.Type == PowerCardType.Secret)
			{
				result++;
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Gives the number of slates the player slider needs for a category, counting only cards that
	/// are not equipped.
	/// </summary>
	private int GetUnequippedCardCount(SliderCategory sCat)
	{
		int cCount = 0;
		
		foreach(InventoryItems item in mPlayerSortedInventory[mSliderCategory[(int)sCat]])
		{
			if(!item.isEquipped)
			{
				cCount++;
			}
		}
		
		return cCount;
	}
	
	/// <summary>
	/// Buys one copy. Money drops by the merchant item's BuyingCost, and the player gets a clone
	/// with one use. The merchant loses the card if it is not usable, or one use if it is. If a
	/// deck slot is free, the bought item is placed in it at once.
	/// </summary>
	public void BuyPwrCard(PowerCardBase pwcb)
	{
		if(mInTransit) return;
		
		if(!mProcessing)
		{
			mProcessing = true;
			
			//remove from merchant inventory
			InventoryItems merchantIItem = GetCardFromMerchantInventory(pwcb, pwcb.Type);
			LevelManager.Instance.Player.Money -= merchantIItem.card.BuyingCost;
			InventoryItems playerIItem = GetCardFromPlayerInventory(pwcb, pwcb.Type);
			
			InventoryItems item = mPlayerInventory.AddingCardImmediate(pwcb.Clone(), 1, false);
			if(!merchantIItem.card.Usable)
			{
				mNPCInventory.RemoveCard(pwcb);
			}
			else
			{
				merchantIItem.mUses--;
			}
		
			
			//refresh the slate and reupdate
			SetUpPlayerInventory();
			
			//update the deck quickly
			if(GetDeckCapacity() > 0)
			{
				// Runs after SetUpPlayerInventory and before SetUpDeck, so the deck slot already
				// shows the new card when the views are rebuilt.
				AddCard2FirstDeckSlotNoUpdate(item);
			}
			
			SetUpTraderNPCInventory();
			
			SetUpDeck();
			
			SyncPWCType(mCurrentSliderCat, false, true, false, false);
			
			mProcessing = false;
		}
	}

	/// <summary>
	/// Buys one extra use of a card the player already owns, since playerIItem is used directly.
	/// Money drops by BuyingCost, the merchant item loses a use and the player item gains one. If
	/// the card is on the deck, its use effect is moved to layer 31 when needed and its counter is
	/// updated before everything is rebuilt.
	/// </summary>
	public void BuyUsesPwrCard(PowerCardBase pwcb)
	{
		if(mInTransit) return;
		
		if(!mProcessing)
		{
			mProcessing = true;
			
			//remove from merchant inventory
			InventoryItems merchantIItem = GetCardFromMerchantInventory(pwcb, pwcb.Type);
			LevelManager.Instance.Player.Money -= merchantIItem.card.BuyingCost;
			merchantIItem.mUses--;

			InventoryItems playerIItem = GetCardFromPlayerInventory(pwcb, pwcb.Type);
			
			playerIItem.mUses++;
			
			//update what is on the deck as well
			PowerCardObject pco = GetCardObjectFromDeck(merchantIItem.card.Id);
			if(pco != null)
			{
				if(pco.mUseDwEffect.layer != 31)
				{
					Utils.SetLayerRecursively(pco.mUseDwEffect, 31);
				}
				
				pco.mUsesCount--;
				pco.AddUse();
			}	
			
			SetUpTraderNPCInventory();
			
			SetUpPlayerInventory();
			
			SyncPWCType(mCurrentSliderCat, false, true, false, false);
			SetUpDeck();
						
			mProcessing = false;
		}
	}

	/// <summary>
	/// Sells a whole card for its SellingWorth and removes it from the player's inventory. It then
	/// rebuilds both sorted lists and the player slider; the merchant's stock is not changed.
	/// </summary>
	public void SellPwrCard(PowerCardBase pwcb)
	{
		if(mInTransit) return;
		
		if(!mProcessing)
		{
			mProcessing = true;
			
			InventoryItems playerIItem = GetCardFromPlayerInventory(pwcb, pwcb.Type);
			LevelManager.Instance.Player.Money += playerIItem.card.SellingWorth;
			
			mPlayerInventory.RemoveCard(pwcb);
	
			SetUpTraderNPCInventory();
	
			SetUpPlayerInventory();
			
			SyncPWCType(mCurrentSliderCat, true, true, false, false);
		
			mProcessing = false;
		}
	}

	/// <summary>
	/// Sells one use for one SellingWorth each time; two calls on a card worth 10 add 20. The deck
	/// card's counter is updated as in BuyUsesPwrCard, and then everything is rebuilt.
	/// </summary>
	public void SellUsesPwrCard(PowerCardBase pwcb)
	{
		if(mInTransit) return;
		
		if(!mProcessing)
		{
			mProcessing = true;
			
			InventoryItems playerIItem = GetCardFromPlayerInventory(pwcb, pwcb.Type);
			LevelManager.Instance.Player.Money += playerIItem.card.SellingWorth;
			
			//remove 1 uses
			playerIItem.mUses--;

			//check if card is somewhere on deck, if its there then update the uses display
			PowerCardObject pco = GetCardObjectFromDeck(playerIItem.card.Id);
				
			if(pco != null)
			{
				if(pco.mUseDwEffect.layer != 31)
				{
					Utils.SetLayerRecursively(pco.mUseDwEffect, 31);
				}
				
				pco.mUsesCount++;
				pco.RemoveUse();
			}
			
			SetUpTraderNPCInventory();
			
			SetUpPlayerInventory();
			
			SyncPWCType(mCurrentSliderCat, true, true, false, false);
			
			SetUpDeck();
		
			mProcessing = false;
		}
	}
	
	/// <summary>
	/// Removes the first item with a matching card Id. With ALL it removes at most one match from
	/// each list. The break straight after Remove stops the loop before the enumerator would see
	/// the changed list.
	/// </summary>
	private void RemovePowercard(SliderCategory sCat, bool merchant, PowerCardBase pwcb, Dictionary<string, List<InventoryItems>> inventory)
	{
		if(sCat == SliderCategory.ALL)
		{
			foreach(KeyValuePair<string, List<InventoryItems>> pair in inventory)
			{
				foreach(InventoryItems item in inventory[pair.Key])
				{
					if(item.card.Id == pwcb.Id)
					{
						inventory[pair.Key].Remove(item);			
						break;
					}				
				}
			}
		}
		else
		{
			foreach(InventoryItems item in inventory[(merchant ? MERCHANT : "") + mSliderCategory[(int)sCat]])
			{
				if(item.card.Id == pwcb.Id)
				{
					inventory[(merchant ? MERCHANT : "") + mSliderCategory[(int)sCat]].Remove(item);			
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Called when a window animation ends. It turns the slider back on and runs the callback
	/// ChangeTIState stored, so that callback must already be set.
	/// </summary>
	public void OnAnimationFinishHandler()
	{
		mSlideMaster.GetComponentInChildren<SlideMaster>().SetActive(true);
		
		mDelayActionDelegate();
	}
	
	/// <summary>
	/// Releases everything and destroys this object, which Unity does at the end of the frame, then
	/// hides it at once. Finally it raises the close event and returns the level to the idle
	/// sub-state.
	/// </summary>
	public void QuitHandler()
	{
		DestroyScript();
		
		Destroy(this.gameObject);
		
		this.gameObject.SetActiveRecursively(false);
		
		OnRealClose(EventArgs.Empty);
		
		LevelManager.Instance.ChangeSubState(typeof(LevelManager_SubState_Idle));
	}
	
	/// <summary>
	/// Looks only in the player's list for the given card type and matches by Id; returns null when
	/// the player lacks the card.
	/// </summary>
	public InventoryItems GetCardFromPlayerInventory(PowerCardBase pwcb, PowerCardType pwct)
	{
		foreach(InventoryItems item in mPlayerInventory.mCurrentItems[pwct])
		{			
			if(item.card.Id == pwcb.Id)
			{
				return item;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Looks only in the trader's list for the given card type and matches by Id; returns null when
	/// the trader lacks the card.
	/// </summary>
	public InventoryItems GetCardFromMerchantInventory(PowerCardBase pwcb, PowerCardType pwct)
	{
		foreach(InventoryItems item in mNPCInventory.mCurrentItems[pwct])
		{			
			if(item.card.Id == pwcb.Id)
			{
				return item;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Maps a slider category to the card type it holds. Every runic category and ALLRUNIC give
	/// Runic; any other value, such as ALLCARDS, falls through to Trophy.
	/// </summary>
	public PowerCardType ConvertSlideCatTypeToPwcType(SliderCategory sCat)
	{
		switch(sCat)
		{
			case SliderCategory.BLESSING:
					return PowerCardType.Blessing;
			case SliderCategory.SECRET:
					return PowerCardType.Secret;
			case SliderCategory.ALLY:
					return PowerCardType.Ally;
			case SliderCategory.QUEST:
					return PowerCardType.Quest;
			case SliderCategory.TROPHY:
					return PowerCardType.Trophy;
			case SliderCategory.FIRE:
			case SliderCategory.IRON:
			case SliderCategory.NATURE:
			case SliderCategory.THUNDER:
			case SliderCategory.ICE:
			case SliderCategory.POISON:
			case SliderCategory.FEAR:
			case SliderCategory.DIVINITY:
			case SliderCategory.DOOM:
			case SliderCategory.GLORY:
			case SliderCategory.FATE:
			case SliderCategory.MELEE:
			case SliderCategory.ALLRUNIC:
					return PowerCardType.Runic;
			default: //invalid
					return PowerCardType.Trophy;
		}
	}
	
	/// <summary>
	/// Completes the switch to inventory mode. It refreshes the deck, fills the player's ALLCARDS
	/// slider with position reset and fade, and enables the buttons. The go-to-trade button appears
	/// only when a trader is set. Clearing mInTransit last re-enables actions.
	/// </summary>
	public void OnInventoryTransitComplete()
	{
		SetUpDeck();
		
		//start up the panel and inject the content
		SyncPWCType(SliderCategory.ALLCARDS, true, true, true, true);
		
		mInvenInstance.ShowAllButtons(true);
		mInvenInstance.InitMainRadioGroup();
		mInvenInstance.mGo2Trade.gameObject.SetActiveRecursively(mTraderNPC != null ? true : false);
		
		mInTransit = false;
	}
	
	/// <summary>
	/// Completes buy mode: the slider shows the merchant's ALLCARDS, and the buy/sell group selects
	/// its first entry.
	/// </summary>
	public void OnTradeBuyTransitComplete()
	{
		SetUpDeck();
		
		//start up the panel and inject the content
		SyncPWCType(SliderCategory.ALLCARDS, false, true, true, true);
		
		mTradeInstance.ShowAllButtons(true);
		mTradeInstance.InitMainRadioGroup();
		mTradeInstance.mBuySellGroup.ToggleSelection(0);
		
		mInTransit = false;
	}
	
	/// <summary>
	/// Completes sell mode: the slider shows the player's ALLCARDS, and the buy/sell group selects
	/// its second entry.
	/// </summary>
	public void OnTradeSellTransitComplete()
	{
		SetUpDeck();
		
		//start up the panel and inject the content
		SyncPWCType(SliderCategory.ALLCARDS, true, true, true, true);
		
		mTradeInstance.ShowAllButtons(true);
		mTradeInstance.InitMainRadioGroup();
		mTradeInstance.mBuySellGroup.ToggleSelection(1);
		
		mInTransit = false;
	}
	#endregion
}
