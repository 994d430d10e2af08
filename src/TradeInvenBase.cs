/*
 * Drives the category tabs and the two slide arrows of one trade inventory window. Update shows
 * each arrow only while the owner's slide master could slide that way, and the arrow handlers
 * start a slide at SLIDESPEED only when one is possible. ShowAllButtons shows or hides the seven
 * main tabs, and hiding them also hides the runic type panel and both arrows. InitMainRadioGroup
 * selects ALLCARDS through its group, or directly when it has none.
 */
using UnityEngine;

public class TradeInvenBase : MonoBehaviour {

	public const int SLIDESPEED = 2000;

	public TradeInventory mOwner;
	public GUIRadioButton mBlessing;
	public GUIRadioButton mSecret;
	public GUIRadioButton mRunic;
	public GUIRadioButton mQuest;
	public GUIRadioButton mAlly;
	public GUIRadioButton mLoot;
	public GUIRadioButton mAllCards;
	public GUIRadioButton mFire;
	public GUIRadioButton mIron;
	public GUIRadioButton mIce;
	public GUIRadioButton mNature;
	public GUIRadioButton mThunder;
	public GUIRadioButton mPoison;
	public GUIRadioButton mFate;
	public GUIRadioButton mGlory;
	public GUIRadioButton mDoom;
	public GUIRadioButton mDivinity;
	public GUIRadioButton mFear;
	public GUIRadioButton mAllRunic;
	public GUIButton mSlideLeft;
	public GUIButton mSlideRight;
	public GameObject mRunicType;
	public GUIRadioButtonGroup mSubCategoryGRGroup;

	// The buttons are shown only on the window in use, once its transition is over.
	protected virtual void Update() {
		// mAllCards being active stands for the tabs being shown, so arrows hidden by
		// ShowAllButtons(false) are not brought back here.
		if( mOwner != null && mAllCards.gameObject.active && !mOwner.mSlideMaster.Sliding ) {
			ShowSlideButton( SlideButton.LEFT, mOwner.mSlideMaster.isSlidePossible( SlideMode.LEFT ) );
			ShowSlideButton( SlideButton.RIGHT, mOwner.mSlideMaster.isSlidePossible( SlideMode.RIGHT ) );
		}
	}

	public virtual void DestroyScript() {
		mOwner = null;
		mBlessing = mSecret = mRunic = mQuest = mAlly = mLoot = mAllCards = null;
		mFire = mIron = mIce = mNature = mThunder = mPoison = mFate = mGlory = mDoom = mDivinity = mFear = mAllRunic = null;
		mSlideLeft = null;
		mSlideRight = null;
		mRunicType = null;
		mSubCategoryGRGroup = null;
	}

	public void ShowSlideButton( SlideButton button, bool show ) {
		// BOTH passes both tests and sets both arrows, while LEFT sets only the left one and RIGHT
		// only the right.
		if( button != SlideButton.RIGHT ) {
			mSlideLeft.gameObject.SetActiveRecursively( show );
		}
		if( button != SlideButton.LEFT ) {
			mSlideRight.gameObject.SetActiveRecursively( show );
		}
	}

	public void ShowAllButtons( bool show ) {
		foreach( GUIRadioButton button in new GUIRadioButton[] { mBlessing, mSecret, mRunic, mQuest, mAlly, mLoot, mAllCards } ) {
			button.gameObject.SetActiveRecursively( show );
		}
		if( !show ) {
			mRunicType.SetActiveRecursively( false );
			ShowSlideButton( SlideButton.BOTH, false );
		}
	}

	// Selects the ALLCARDS tab, the one shown when a window opens.
	public void InitMainRadioGroup() {
		mRunicType.SetActiveRecursively( false );
		if( mAllCards.mGroup != null ) {
			// ToggleSelection is given the button's index in the group's array, and IndexOf gives
			// -1 if ALLCARDS is not in it.
			mAllCards.mGroup.ToggleSelection( System.Array.IndexOf( mAllCards.mGroup.mGUIRadioButtons, mAllCards ) );
		}
		else {
			mAllCards.SetSelected( true );
		}
	}

	public void LeftButtonHandler() {
		if( mOwner.mSlideMaster.isSlidePossible( SlideMode.LEFT ) ) {
			mOwner.mSlideMaster.SlideGObjects( SlideMode.LEFT, SLIDESPEED, false );
		}
	}

	public void RightButtonHandler() {
		if( mOwner.mSlideMaster.isSlidePossible( SlideMode.RIGHT ) ) {
			mOwner.mSlideMaster.SlideGObjects( SlideMode.RIGHT, SLIDESPEED, false );
		}
	}
}
