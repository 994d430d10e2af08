using UnityEngine;

// Shows one power card of the board enlarged; clicking it again activates it
public class ZoomController : MonoBehaviour
{
	public UnityPosition mZoomPosition;
	public float mZoomScale = 2f;
	public float mZoomTime = 0.3f;

	private PowerCardObject mSelected;
	private Vector3 mLastPosition;
	private Vector3 mLastScale;
	private PowerCardObject mUnzoomed;

	public bool isCardSelected(PowerCardObject card)
	{
		return card != null && mSelected == card;
	}

	public void ZoomPC(PowerCardObject card)
	{
		// Only one card is zoomed at a time, and the previous card is restored first.
		if (mSelected != null)
			UnzoomPC(mSelected);
		mSelected = card;
		// a card zoomed again while still going back keeps the place it was going back to
		if (card != mUnzoomed || card.GetComponent<iTween>() == null)
			mLastPosition = card.transform.position;
		mLastScale = card.transform.localScale;
		// With the default scale of 2, a scale of (1, 1, 1) becomes (2, 2, 2).
		card.transform.localScale = mLastScale * mZoomScale;
		if (mZoomPosition != null)
			iTween.moveTo(card.gameObject, mZoomTime, 0f, mZoomPosition.Position, iTween.EasingType.easeOutExpo);
		card.Zoomed(true);
	}

	public void UnzoomPC(PowerCardObject card)
	{
		// Unzooming a card that is not the selected one does nothing.
		if (!isCardSelected(card))
			return;
		mSelected = null;
		// Kept for ZoomPC's check of a card that is still moving back.
		mUnzoomed = card;
		card.transform.localScale = mLastScale;
		iTween.moveTo(card.gameObject, mZoomTime, 0f, mLastPosition, iTween.EasingType.easeOutExpo);
		card.Zoomed(false);
	}
}
