using UnityEngine;
using System;
using System.Collections;

// The scene object of a power card: on the battle board, in the inventory or in a popup
public class PowerCardObject : MonoBehaviour
{
	#region Inspector
	public PowerCardActionButton[] mButtons;
	public GameObject mGlow;
	public TextMesh mAbilityN;
	public TextMesh mUsesText;
	public GameObject mUseDwEffect;
	public GameObject mNewCard;
	public Renderer mBorder;
	public Texture[] mBorderTextures;
	#endregion

	public int index;
	public int mUsesCount;
	public bool isMouseOver;
	public bool LockActionButton;
	public bool isNew;
	private bool mShowsNew;
	[NonSerialized] public Controller mCurrentOwner;
	[NonSerialized] public PowerCardBase mPowerCardBaseRef;
	[NonSerialized] public PowerCard mPowerCardRef;

	public event EventHandler OnZoom;
	public event EventHandler OnUnZoom;

	// The border of the card while it is usable
	public PowercardBorder DefaultBorder
	{
		get
		{
			if (mPowerCardRef == null)
				return PowercardBorder.OTHERS;
			if (mPowerCardRef.ActiveActions == null || mPowerCardRef.ActiveActions.Count == 0)
				return PowercardBorder.PASSIVE;
			// The red border goes only to an owner whose half-board Id is not 0. No owner or no
			// half-board gives blue. A card with no active actions is passive whoever owns it.
			return (mCurrentOwner != null && mCurrentOwner.mHalfboard != null && mCurrentOwner.mHalfboard.Id != 0) ? PowercardBorder.RED : PowercardBorder.BLUE;
		}
	}

	#region Card
	// inBattle shows the action buttons; a copy (animations, popups) is not the card's scene reference
	public void SetPowerCard(PowerCardBase card, bool inBattle, bool isCopy = false)
	{
		mPowerCardBaseRef = card;
		mPowerCardRef = card as PowerCard;
		// Only the card's own scene object registers itself on the PowerCard. Copies made for
		// popups or animations leave SceneReference and Owner untouched. OnDestroy unequips only
		// when the destroyed object is that reference.
		if (!isCopy && mPowerCardRef != null)
		{
			mPowerCardRef.SceneReference = this;
			// Owner is copied from mCurrentOwner, so SetPlayer has to run before SetPowerCard for
			// the owner to reach the card.
			mPowerCardRef.Owner = mCurrentOwner;
		}
		if (mAbilityN != null)
			mAbilityN.text = card.FullName;
		if (mButtons != null)
		{
			for (int i = 0; i < mButtons.Length; i++)
			{
				// Buttons past the card's action count get a null action and stay disabled.
				// Buttons with an action are enabled only in battle.
				bool hasAction = mPowerCardRef != null && mPowerCardRef.ActiveActions != null && i < mPowerCardRef.ActiveActions.Count;
				mButtons[i].mParent = this;
				mButtons[i].mAction = hasAction ? mPowerCardRef.ActiveActions[i] : null;
				mButtons[i].enabled = inBattle && hasAction;
			}
		}
		UpdateUses();
		ChangeBorder(DefaultBorder);
	}

	public void SetPlayer(Controller owner)
	{
		mCurrentOwner = owner;
	}

	public bool CanBeUsed()
	{
		// A card that is not Usable never runs out; a Usable card needs at least one use left.
		return !mPowerCardBaseRef.Usable || mUsesCount > 0;
	}

	public void AddUse()
	{
		mUsesCount++;
		UpdateUses();
	}

	public void RemoveUse()
	{
		mUsesCount = Mathf.Max(mUsesCount - 1, 0);
		UpdateUses();
	}

	public void SetUse(int uses)
	{
		mUsesCount = uses;
		UpdateUses();
	}

	private void UpdateUses()
	{
		if (mUsesText != null)
			mUsesText.text = (mPowerCardBaseRef != null && mPowerCardBaseRef.Usable) ? mUsesCount.ToString() : string.Empty;
	}

	public void ChangeBorder(PowercardBorder border)
	{
		// The border value is used directly as an index into mBorderTextures. A value past the end
		// leaves the current texture in place.
		if (mBorder != null && mBorderTextures != null && (int)border < mBorderTextures.Length)
			mBorder.material.mainTexture = mBorderTextures[(int)border];
	}

	public void GreyOutCard(bool grey)
	{
		ChangeBorder(grey ? PowercardBorder.GRAY : DefaultBorder);
		LateUpdate(); // the deck's cards, disabled, have no LateUpdate: their slate greys them out each time they are shown
	}

	public void SetAsNewCard(bool isNew)
	{
		mShowsNew = isNew;
		LateUpdate();
	}

	// The badge shows as SetAsNewCard last said, whatever activated the card since
	private void LateUpdate()
	{
		if (mNewCard != null && mNewCard.active != mShowsNew)
			mNewCard.SetActiveRecursively(mShowsNew);
	}

	public void Disable(bool onOff)
	{
		LockActionButton = onOff;
	}
	#endregion

	#region Zoom
	public void MouseUp()
	{
		if (BattleValue.Instance.zoomController.isCardSelected(this))
			BattleValue.Instance.zoomController.UnzoomPC(this);
		else
			BattleValue.Instance.zoomController.ZoomPC(this);
	}

	public void OnSelected()
	{
		isMouseOver = false;
	}

	public void Zoomed(bool zoomed)
	{
		// Reads the event into a local before the null check, so the handler tested is the handler
		// invoked.
		EventHandler handler = zoomed ? OnZoom : OnUnZoom;
		if (handler != null)
			handler(this, EventArgs.Empty);
	}

	public void RippleCard()
	{
		StartCoroutine(Ripple());
	}

	private IEnumerator Ripple()
	{
		// each ripple undoes its own growth, so one over a running one leaves the scale as it was
		transform.localScale = transform.localScale * 1.05f;
		yield return new WaitForSeconds(0.1f);
		transform.localScale = transform.localScale / 1.05f;
	}
	#endregion

	#region Animations
	public void OnBeginGame(float time, float delay, Vector3 position)
	{
		iTween.moveTo(gameObject, time, delay, position, iTween.EasingType.easeOutExpo);
	}

	public void OnEndGame(float time, float delay, Vector3 position)
	{
		iTween.moveTo(gameObject, time, delay, position, iTween.EasingType.easeOutExpo);
		// Destroys the whole root hierarchy, time + delay seconds after the call, once the move
		// has finished.
		StartCoroutine(DestroyAfter(time + delay));
	}

	// The card leaves the board (the battle's end, a forfeit): the passives that Halfboard.AddPowerCard applied come off
	private void OnDestroy()
	{
		if (mPowerCardRef != null && mPowerCardRef.SceneReference == this)
			mPowerCardRef.OnUnequip();
	}

	private IEnumerator DestroyAfter(float time)
	{
		yield return new WaitForSeconds(time);
		Destroy(transform.root.gameObject);
	}
	#endregion
}
