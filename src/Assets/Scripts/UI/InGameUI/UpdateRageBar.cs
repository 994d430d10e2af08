/*
 * Draws a two-layer rage bar on the legacy GUI layer and animates it as the player's rage changes.
 * When rage changes, one texture snaps to the new width and glows briefly while the other layer
 * catches up after a delay, so the gap shows the size of the gain or loss. StartBattle sets both
 * layers to the current rage, and Update tracks changes each frame from there.
 * SetTemporaryRageCost previews the rage left after a cost on the first texture.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UpdateRageBar : MonoBehaviour {
    private const string RageString = "RP {0}/{1}";
    public GUIText mBarText;
    public GUITexture mFirstTexture;
    public GUITexture mSecondTexture;
    public Controller mPlayer;
    public float mBarSpeed;
    public float mGlowTime;
    public Color mFirstTextureGlowColor;
    public Color mSecondTextureGlowColor;
    public Color mFirstTextureTemporaryColor;
    public Color mSecondTextureTemporaryColor;
    public Vector3 mPosition;
    public int mTemporaryRage;

    private int mCurrentRage;
    private float mLastFrameRage;

    public float mTimeToWait;

    private float mPercent;
    private float mTimer;

    public float mPercentTemporary;
    public float mSpeedTemporary;
    private bool mTemporaryPositive;
    private float width;
    private Rect mPixelInsetFirst;
    private Rect mPixelInsetSecond;
    private Color mFirstTextureColor;
    private Color mSecondTextureColor;

    void Awake() {
        mTemporaryRage = -1;
        mPixelInsetFirst = mFirstTexture.pixelInset;
        mPixelInsetSecond = mSecondTexture.pixelInset;
        width = mFirstTexture.pixelInset.width;
        // Half the bar's pixel width in viewport units, so the label is shifted half a bar across
        // from the bar's anchor.
        Vector3 distance = Camera.mainCamera.ScreenToViewportPoint(new Vector3(width / 2f, 0, 0));
        Vector3 newPosition = Camera.mainCamera.WorldToViewportPoint(mPosition);
        newPosition.z = this.transform.position.z;
        this.transform.position = newPosition;
        mBarText.gameObject.transform.position += distance;

        mPercent = 0f;
        mTimer = 0f;

        mCurrentRage = -1;
        // -1 marks that no battle has started yet; StartBattle replaces both values.
        mLastFrameRage = -1f;
    
        mFirstTextureColor = mFirstTexture.color;
        mSecondTextureColor = mSecondTexture.color;
    }
    public void StartBattle()
    {
        mLastFrameRage = 0f;
        mCurrentRage = mPlayer.Rage;
        mPixelInsetSecond.width = width * mPlayer.Rage / mPlayer.mMaxRage;
        mSecondTexture.pixelInset = mPixelInsetSecond;

        mPixelInsetFirst.width = width * mPlayer.Rage / mPlayer.mMaxRage;
        mFirstTexture.pixelInset = mPixelInsetFirst;
    }
    // Update is called once per frame
    void Update() {
        if (mPlayer != null) {
            mBarText.text = string.Format(RageString, mPlayer.Rage, mPlayer.mMaxRage);
            if (mCurrentRage != mPlayer.Rage) {
                // A change while the delay is still running keeps the current delay, so rapid
                // changes share one wait before the catch-up animation.
                if (mTimer <= 0) {
                    mTimer = mTimeToWait;
                    if (mPercent >= 1f) {
                        mPercent = 0f;
                    }
                }
                // A gain snaps the second texture forward and a loss snaps the first back; the
                // other layer is left behind to animate.
                if (mCurrentRage < mPlayer.Rage) {
                    StartCoroutine(SetColorForTime(mSecondTexture, mSecondTextureColor, mSecondTextureGlowColor));
                    mPixelInsetSecond.width = width * mPlayer.Rage / mPlayer.mMaxRage;
                    mSecondTexture.pixelInset = mPixelInsetSecond;
                }
                else {
                    StartCoroutine(SetColorForTime(mFirstTexture, mFirstTextureColor, mFirstTextureGlowColor));
                    mPixelInsetFirst.width = width * mPlayer.Rage / mPlayer.mMaxRage;
                    mFirstTexture.pixelInset = mPixelInsetFirst;
                }
            }
            if (mTimer > 0f) {
                mTimer -= Time.deltaTime;
            }
            else {
                // Because mPercent keeps growing and is fed back into Lerp from the moved value,
                // the lagging layer eases in and lands on the target once mPercent reaches 1. For
                // example, with width 200 and max 100, a drop from 50 to 30 shrinks the second
                // texture from 100 toward 60 pixels.
                mPercent += Time.deltaTime * mBarSpeed;
                if (mLastFrameRage < mPlayer.Rage) {
                    mLastFrameRage = Mathf.Lerp(mLastFrameRage, mCurrentRage, mPercent);
                    mPixelInsetFirst.width = width * mLastFrameRage / mPlayer.mMaxRage;
                    mFirstTexture.pixelInset = mPixelInsetFirst;
                }
                else {
                    mLastFrameRage = Mathf.Lerp(mLastFrameRage, mCurrentRage, mPercent);
                    mPixelInsetSecond.width = width * mLastFrameRage / mPlayer.mMaxRage;
                    mSecondTexture.pixelInset = mPixelInsetSecond;
                }
            }
            // Stored last, so on the next frame the comparison above and the Lerp target both use
            // this frame's rage.
            mCurrentRage = mPlayer.Rage;
        }

    }

    /// <summary>
    /// Overlapping calls on one texture each restore the base color after their own wait.
    /// </summary>
    IEnumerator SetColorForTime(GUITexture bar, Color baseColor, Color glowColor) {
        bar.color = glowColor;

        yield return new WaitForSeconds(mGlowTime);

        bar.color = baseColor;
    }

    /// <summary>
    /// -1 clears the preview; mTemporaryRage then reads -1 for none, 0 when the cost is more than
    /// the current rage, and 1 when shown. For example, rage 40, cost 15, max 100 and width 200
    /// give a first-texture width of 50 pixels.
    /// </summary>
    void SetTemporaryRageCost(int rageCost) {
        if (rageCost != -1) {
            int tempRage = mPlayer.Rage - rageCost;
            if (tempRage < 0) {
                mTemporaryRage = 0;
                mPercentTemporary = 0f;
                mTemporaryPositive = true;
            }
            else {
                mTemporaryRage = 1;
                mPixelInsetFirst.width = width * tempRage / mPlayer.mMaxRage;
                mFirstTexture.pixelInset = mPixelInsetFirst;
                mFirstTexture.color = mFirstTextureTemporaryColor;
            }
        }
        else {
            mTemporaryRage = -1;
            mPixelInsetFirst.width = width * mPlayer.Rage / mPlayer.mMaxRage;
            mFirstTexture.pixelInset = mPixelInsetFirst;
            mFirstTexture.color = mFirstTextureColor;
        }
    }
}
