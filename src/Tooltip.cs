/*
 * Shows one text label beside the mouse through Unity's immediate-mode GUI and keeps it alive
 * across scene loads. New replaces the text only when it differs, ignoring case. Update moves the
 * label when the mouse moves, keeps it on screen, restarts the hover delay and counts down timed
 * labels. OnGUI draws once mLife passes mTimeToWait, measuring the label once per new text.
 */
using UnityEngine;

public class Tooltip : MonoBehaviour
{
	GUIStyle mStyle = new GUIStyle();
	
	string mText = string.Empty;
	
	Color mColor;
	Rect mRect;
	bool mInitialized;
	
	/// <summary>
	/// Seconds the current text has waited; the label is drawn once this exceeds mTimeToWait.
	/// </summary>
	public float mLife;
	
	/// <summary>
	/// Compared with a squared distance, so with 1 only a mouse move of more than one unit counts.
	/// </summary>
	float mMaxDelta = 1;
	float mTimeToWait = 1;
	
	Vector2 mLastMousePosition;
	
	Texture2D mFillTexture = UnityHelper.GetTexture("TransparentSpot");

	float mTimeToShow;
	
	bool mIsShowTime;
	
	void Awake()
	{
		mStyle.font = GameManager.Instance.DialogFont;
		
		DontDestroyOnLoad(this);
	}
	
	public void New(string text, Color color, float timeShowed) 
	{
		// Shown at once; if the text equals the current one ignoring case, only the timer and the
		// timed flag change.
		New(text, color, true);
		
		mTimeToShow = timeShowed;
		
		mIsShowTime = true;
	}
	
	public void New(string text, Color color, bool instant)
	{
		if( string.Compare(mText, text, true) != 0)
		{
			mText = text;
		
			mColor = color;
		
			mLastMousePosition = GameManager.Instance.MousePosition;
		
			mInitialized = false;
			mRect = new Rect(mLastMousePosition.x+12, mLastMousePosition.y, 0, 0);
			mIsShowTime = false;
			
			// Example: with mTimeToWait at 1, mLife becomes 2, so OnGUI draws on its next call.
			if( instant)
				mLife = mTimeToWait + 1;
			else
				mLife = 0;
		}
	}
	
	public void Remove(string text)
	{
		if( string.Compare(mText, text, true) == 0)
			mText = string.Empty;
	}
	
	public void Remove()
	{
		mText = string.Empty;
		mLife = 0;
	}
	
	void Update()
	{
		if (mText.Length > 0)
		{
			if ((mLastMousePosition - GameManager.Instance.MousePosition).SqrMagnitude() > mMaxDelta)
			{
				mLastMousePosition = GameManager.Instance.MousePosition;
				
				mRect.x = mLastMousePosition.x+12;
				mRect.y = mLastMousePosition.y;
				
				// The label flips to the left of the cursor past the right edge and upward past
				// the bottom; width and height are 0 until OnGUI first measures the text.
				if (mRect.x + mRect.width > Screen.width) mRect.x -= mRect.width +12;
				if (mRect.y + mRect.height > Screen.height ) mRect.y -= mRect.height;
				
				// Timed labels keep showing while the mouse moves; other labels restart the delay
				// and are measured again.
				if (!mIsShowTime)
				{
					mInitialized = false;
					mLife = 0;
				}
			}
			
			if( mIsShowTime)
			{
				// Once the display time runs out the text is cleared, which stops both updating
				// and drawing.
				if (mTimeToShow > 0)
					mTimeToShow -= Time.deltaTime;
				else
				{
					mIsShowTime = false;
					mText = string.Empty;
				}
			}
			else if (mLife <= mTimeToWait)
				mLife += Time.deltaTime;	
		}
	}
	
	void OnGUI()
	{
		if (mText.Length > 0 && mLife > mTimeToWait)
		{
			if (!mInitialized)
			{
				Vector2 size = mStyle.CalcSize(new GUIContent(mText));
				mRect.width = size.x;
				mRect.height = size.y;
				mInitialized = true;
			}
			
			GUI.DrawTexture(mRect, mFillTexture);
			mStyle.normal.textColor = mColor;
			GUI.Label(mRect, mText, mStyle);
		}
	}
}
