/*
 * Drives the trade screen's buttons. Start wires each button to a handler, and every handler
 * forwards to mOwner, either changing its TIState or calling SyncPWCType with a SliderCategory.
 * Category handlers do nothing while mOwner.mSlideMaster reports Sliding, and they pass whether
 * the current state is TRADESELL, so the same buttons serve both buying and selling. mRunicType,
 * the runic sub-type panel, is shown only by the Runic button and is hidden by mode changes and by
 * the non-runic categories.
 */
using UnityEngine;

public class TradeWindow : TradeInvenBase {

	public GUIButton mGo2Inventory;
	public GUIButton mGo2Exit;
	public GameObject mAnimationOwner;
	public GUIRadioButton mBuy;	
	public GUIRadioButton mSell;	
	public GUIRadioButtonGroup mBuySellGroup;
	/// <summary>
	/// Starts the window with the runic sub-type panel hidden, as if a non-runic category were
	/// chosen.
	/// </summary>
	public void Init() {
		mRunicType.SetActiveRecursively( false );		
	}
	// Use this for initialization
	void Start () {
		mBlessing.SetButtonClickedDelegate( BlessingButtonHandler );
		mSecret.SetButtonClickedDelegate( SecretButtonHandler );
		mRunic.SetButtonClickedDelegate( RunicButtonHandler );
		mQuest.SetButtonClickedDelegate( QuestButtonHandler );
		mAlly.SetButtonClickedDelegate( AllyButtonHandler );
		mLoot.SetButtonClickedDelegate( LootButtonHandler );
		mFire.SetButtonClickedDelegate( FireButtonHandler );
		mIron.SetButtonClickedDelegate( IronButtonHandler );
		mIce.SetButtonClickedDelegate( IceButtonHandler );
		mNature.SetButtonClickedDelegate( NatureButtonHandler );
		mThunder.SetButtonClickedDelegate( ThunderButtonHandler );
		mPoison.SetButtonClickedDelegate( PoisonButtonHandler );
		mFate.SetButtonClickedDelegate( FateButtonHandler );
		mGlory.SetButtonClickedDelegate( GloryButtonHandler );
		mDoom.SetButtonClickedDelegate( DoomButtonHandler );
		mDivinity.SetButtonClickedDelegate( DivinityButtonHandler );
		mFear.SetButtonClickedDelegate( FearButtonHandler );
		mSlideLeft.SetButtonClickedDelegate( LeftButtonHandler );
		mSlideRight.SetButtonClickedDelegate( RightButtonHandler );		
		
		mGo2Inventory.SetButtonClickedDelegate( Go2InventoryButtonHandler );
		mGo2Exit.SetButtonClickedDelegate( ExitButtonHandler );
		mBuy.SetButtonClickedDelegate( BuyButtonHandler );
		mSell.SetButtonClickedDelegate( SellButtonHandler );
		mAllRunic.SetButtonClickedDelegate( AllRunicButtonHandler );
		mAllCards.SetButtonClickedDelegate(AllCardsButtonHandler);
		// Both slide arrows start hidden.
		ShowSlideButton( SlideButton.BOTH, false );
	}	
	
	/// <summary>
	/// Base cleanup runs first, then this class's own references are dropped so the destroyed
	/// window holds none of them.
	/// </summary>
	public override void DestroyScript() {
		base.DestroyScript();
		mGo2Inventory = null;
		mGo2Exit = null;
		mBuy = null;
		mSell = null;
		mAnimationOwner = null;
		mBuySellGroup = null;
	}	
	
	/**
	 * Handling Buttons delegate
	 */
	 public void Go2InventoryButtonHandler() {
		// Returns to the inventory view through the owner's state change.
		mOwner.ChangeTIState( TIState.INVENTORY );
	 }
	 public void ExitButtonHandler() {
		 mOwner.QuitHandler();
	 }
	 /// <summary>
	 /// Switching to buy mode also hides the runic sub-type panel, and the sell handler below does
	 /// the same for TRADESELL.
	 /// </summary>
	 public void BuyButtonHandler() {
		mOwner.ChangeTIState( TIState.TRADEBUY );
		mRunicType.SetActiveRecursively( false );
	 }
	 public void SellButtonHandler() {
		mOwner.ChangeTIState( TIState.TRADESELL );
		mRunicType.SetActiveRecursively( false );
	 }
	 
	/// <summary>
	/// The click is ignored while the slider is animating. The second argument is true only in
	/// TRADESELL: pressing Blessing while selling passes true, and pressing it while buying passes
	/// false. The same guard and argument apply to every category handler below.
	/// </summary>
	public void BlessingButtonHandler() {
		if( !mOwner.mSlideMaster.Sliding ) {
			mOwner.SyncPWCType( SliderCategory.BLESSING, ( mOwner.CurrentState == TIState.TRADESELL ), true, true, false );
			mRunicType.SetActiveRecursively( false );
		}
	}
	public void SecretButtonHandler() {
		if( !mOwner.mSlideMaster.Sliding ) {
			mOwner.SyncPWCType( SliderCategory.SECRET, ( mOwner.CurrentState == TIState.TRADESELL ), true, true, false );
			mRunicType.SetActiveRecursively( false );
		}
	}
	/// <summary>
	/// Shows the runic panel first and loads all runic cards. It then clears the sub-category
	/// selection and selects index 0, so the selection restarts at the first sub-category button.
	/// </summary>
	public void RunicButtonHandler() {
		if( !mOwner.mSlideMaster.Sliding ) {
			mRunicType.SetActiveRecursively( true );
			mOwner.SyncPWCType( SliderCategory.ALLRUNIC, ( mOwner.CurrentState == TIState.TRADESELL ), true, true, false );
			mSubCategoryGRGroup.ResetCurrentSelection();
			mSubCategoryGRGroup.ToggleSelection( 0 );
		}
	}
	public void AllyButtonHandler() {
		if( !mOwner.mSlideMaster.Sliding ) {
			mOwner.SyncPWCType( SliderCategory.ALLY, ( mOwner.CurrentState == TIState.TRADESELL ), true, true, false );
			mRunicType.SetActiveRecursively( false );
		}
	}
	public void QuestButtonHandler() {
		if( !mOwner.mSlideMaster.Sliding ) {
			mOwner.SyncPWCType( SliderCategory.QUEST, ( mOwner.CurrentState == TIState.TRADESELL ), true, true, false );
			mRunicType.SetActiveRecursively( false );
		}
	}
	public void LootButtonHandler() {
		if( !mOwner.mSlideMaster.Sliding ) {
			mOwner.SyncPWCType( SliderCategory.TROPHY, ( mOwner.CurrentState == TIState.TRADESELL ), true, true, false );
			mRunicType.SetActiveRecursively( false );
		}
	}
	/// <summary>
	/// The element handlers leave mRunicType as it is, so the runic panel stays open while
	/// switching among sub-types.
	/// </summary>
	public void FireButtonHandler() {
		if( !mOwner.mSlideMaster.Sliding ) {
			mOwner.SyncPWCType( SliderCategory.FIRE, ( mOwner.CurrentState == TIState.TRADESELL ), true, true, false );
		}
	}
	public void IronButtonHandler() {
		if( !mOwner.mSlideMaster.Sliding ) {
			mOwner.SyncPWCType( SliderCategory.IRON, ( mOwner.CurrentState == TIState.TRADESELL ), true, true, false );
		}
	}
	public void IceButtonHandler() {
		if( !mOwner.mSlideMaster.Sliding ) {
			mOwner.SyncPWCType( SliderCategory.ICE, ( mOwner.CurrentState == TIState.TRADESELL ), true, true, false );
		}
	}
	public void NatureButtonHandler() {
		if( !mOwner.mSlideMaster.Sliding ) {
			mOwner.SyncPWCType( SliderCategory.NATURE, ( mOwner.CurrentState == TIState.TRADESELL ), true, true, false );
		}
	}
	public void ThunderButtonHandler() {
		if( !mOwner.mSlideMaster.Sliding ) {
			mOwner.SyncPWCType( SliderCategory.THUNDER, ( mOwner.CurrentState == TIState.TRADESELL ), true, true, false );
		}
	}
	public void PoisonButtonHandler() {
		if( !mOwner.mSlideMaster.Sliding ) {
			mOwner.SyncPWCType( SliderCategory.POISON, ( mOwner.CurrentState == TIState.TRADESELL ), true, true, false );
		}
	}
	public void FateButtonHandler() {
		if( !mOwner.mSlideMaster.Sliding ) {
			mOwner.SyncPWCType( SliderCategory.FATE, ( mOwner.CurrentState == TIState.TRADESELL ), true, true, false );
		}
	}
	public void GloryButtonHandler() {
		if( !mOwner.mSlideMaster.Sliding ) {
			mOwner.SyncPWCType( SliderCategory.GLORY, ( mOwner.CurrentState == TIState.TRADESELL ), true, true, false );
		}
	}
	public void DoomButtonHandler() {
		if( !mOwner.mSlideMaster.Sliding ) {
			mOwner.SyncPWCType( SliderCategory.DOOM, ( mOwner.CurrentState == TIState.TRADESELL ), true, true, false );
		}
	}
	public void DivinityButtonHandler() {
		if( !mOwner.mSlideMaster.Sliding ) {
			mOwner.SyncPWCType( SliderCategory.DIVINITY, ( mOwner.CurrentState == TIState.TRADESELL ), true, true, false );
		}
	}
	public void FearButtonHandler() {
		if( !mOwner.mSlideMaster.Sliding ) {
			mOwner.SyncPWCType( SliderCategory.FEAR, ( mOwner.CurrentState == TIState.TRADESELL ), true, true, false );
		}
	}
		/// <summary>
		/// Syncs the same ALLRUNIC category as the Runic button but neither shows the panel nor
		/// touches the selection group.
		/// </summary>
		public void AllRunicButtonHandler() {
		if( !mOwner.mSlideMaster.Sliding ) {
			mOwner.SyncPWCType( SliderCategory.ALLRUNIC, ( mOwner.CurrentState == TIState.TRADESELL ), true, true, false );
		}
	}
	
	/// <summary>
	/// Switching to all cards hides the runic panel again.
	/// </summary>
	public void AllCardsButtonHandler() {
		if( !mOwner.mSlideMaster.Sliding ) {
			mOwner.SyncPWCType( SliderCategory.ALLCARDS, ( mOwner.CurrentState == TIState.TRADESELL ), true, true, false );
			mRunicType.SetActiveRecursively( false ); 
		}
	}
}
