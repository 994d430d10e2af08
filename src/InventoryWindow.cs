/*
 * Connects the inventory screen's buttons to their handlers. Each category tab calls
 * CategoryHandler with its slider category, the runic button opens the runic sub-panel, and the
 * three extra buttons lead to trading, exit or the ally gallery. Category changes go to the owner
 * through SyncPWCType and are ignored while the owner's slide master is sliding. Start connects
 * every delegate and hides both slide buttons.
 */
using UnityEngine;

public class InventoryWindow : TradeInvenBase {

	public GUIButton mGo2Trade;
	public GUIButton mGo2Exit;
	public GUIButton mAllyGallery;

	public void Init() {
		// Hides the runic sub-category panel until the runic button or a runic sub-tab shows it.
		mRunicType.SetActiveRecursively( false );
	}

	void Start () {
		mBlessing.SetButtonClickedDelegate( delegate { CategoryHandler( SliderCategory.BLESSING, false ); } );
		mSecret.SetButtonClickedDelegate( delegate { CategoryHandler( SliderCategory.SECRET, false ); } );
		mRunic.SetButtonClickedDelegate( RunicButtonHandler );
		mQuest.SetButtonClickedDelegate( delegate { CategoryHandler( SliderCategory.QUEST, false ); } );
		mAlly.SetButtonClickedDelegate( delegate { CategoryHandler( SliderCategory.ALLY, false ); } );
		mLoot.SetButtonClickedDelegate( delegate { CategoryHandler( SliderCategory.TROPHY, false ); } );
		mAllCards.SetButtonClickedDelegate( delegate { CategoryHandler( SliderCategory.ALLCARDS, false ); } );
		mFire.SetButtonClickedDelegate( delegate { CategoryHandler( SliderCategory.FIRE, true ); } );
		mIron.SetButtonClickedDelegate( delegate { CategoryHandler( SliderCategory.IRON, true ); } );
		mIce.SetButtonClickedDelegate( delegate { CategoryHandler( SliderCategory.ICE, true ); } );
		mNature.SetButtonClickedDelegate( delegate { CategoryHandler( SliderCategory.NATURE, true ); } );
		mThunder.SetButtonClickedDelegate( delegate { CategoryHandler( SliderCategory.THUNDER, true ); } );
		mPoison.SetButtonClickedDelegate( delegate { CategoryHandler( SliderCategory.POISON, true ); } );
		mFate.SetButtonClickedDelegate( delegate { CategoryHandler( SliderCategory.FATE, true ); } );
		mGlory.SetButtonClickedDelegate( delegate { CategoryHandler( SliderCategory.GLORY, true ); } );
		mDoom.SetButtonClickedDelegate( delegate { CategoryHandler( SliderCategory.DOOM, true ); } );
		mDivinity.SetButtonClickedDelegate( delegate { CategoryHandler( SliderCategory.DIVINITY, true ); } );
		mFear.SetButtonClickedDelegate( delegate { CategoryHandler( SliderCategory.FEAR, true ); } );
		mAllRunic.SetButtonClickedDelegate( delegate { CategoryHandler( SliderCategory.ALLRUNIC, true ); } );
		mSlideLeft.SetButtonClickedDelegate( LeftButtonHandler );
		mSlideRight.SetButtonClickedDelegate( RightButtonHandler );

		mGo2Trade.SetButtonClickedDelegate( Go2TradeButtonHandler );
		mGo2Exit.SetButtonClickedDelegate( ExitButtonHandler );
		mAllyGallery.SetButtonClickedDelegate( AllyGalleryButtonHandler );
		// Both slide buttons start hidden.
		ShowSlideButton( SlideButton.BOTH, false );
	}

	public override void DestroyScript() {
		// The base cleanup runs first, then the three buttons this class adds are cleared.
		base.DestroyScript();
		mGo2Trade = null;
		mGo2Exit = null;
		mAllyGallery = null;
	}

	/**
	 * Handling Buttons delegate
	 */
	public void Go2TradeButtonHandler() {
		// Moves the owner's trade and inventory state to the buying screen.
		mOwner.ChangeTIState( TIState.TRADEBUY );
	}
	public void ExitButtonHandler() {
		mOwner.QuitHandler();
	}
	public void AllyGalleryButtonHandler() {
		// Loads the ally gallery prefab from Resources, instantiates it and passes this window to
		// its AllyGallery component.
		GameObject go = Instantiate( Resources.Load( "UI/AllyGallery/AllyGallery" ) ) as GameObject;
		go.GetComponentInChildren<AllyGallery>().Init( this );
	}

	public void RunicButtonHandler() {
		// Ignored while the slider animates, the same as the category tabs.
		if( !mOwner.mSlideMaster.Sliding ) {
			mRunicType.SetActiveRecursively( true );
			// Shows every runic card. The sub-tab group is then reset and its first tab selected,
			// so the highlighted tab matches that filter.
			mOwner.SyncPWCType( SliderCategory.ALLRUNIC, true, true, true, false );
			mSubCategoryGRGroup.ResetCurrentSelection();
			mSubCategoryGRGroup.ToggleSelection( 0 );
		}
	}

	// The runic sub-tabs keep the runic panel shown; the other tabs hide it.
	public void CategoryHandler( SliderCategory sCat, bool runicPanel ) {
		if( !mOwner.mSlideMaster.Sliding ) {
			mOwner.SyncPWCType( sCat, true, true, true, false );
			mRunicType.SetActiveRecursively( runicPanel );
		}
	}
}
