/*
 * Plays a background's slide-in and slide-out animations and passes completion on to optional
 * callbacks.
 */
using UnityEngine;

public class SelectorBackground : MonoBehaviour
{
    public delegate void AnimationCompleteIn();
    public delegate void AnimationCompleteOut();

    private const string IDLE = "lockpowercardBG_idle";
    private const string BG_IN = "lockpowercardBG_slideIn";
    private const string BG_OUT = "lockpowercardBG_slideOut";

    public AnimationCompleteIn animInCCallback;
    public AnimationCompleteOut animOutCCallback;

    public void StartAnimationIn()
    {
        // PlayQueued starts the idle clip once the slide-in ends, so the background rests in idle
        // after sliding in.
        animation.Play(BG_IN);
        animation.PlayQueued(IDLE);
    }

    public void StartAnimationOut()
    {
        animation.Play(BG_OUT);
    }

    public void OnAnimationInComplete()
    {
        // The callbacks are optional; when none is assigned, the completion is ignored.
        if (animInCCallback != null)
            animInCCallback();
    }

    public void OnAnimationOutComplete()
    {
        if (animOutCCallback != null)
            animOutCCallback();
    }
}
