/*
 * A quest-completion OK popup that plays the completion sound, plus popupSound unless CUTSOUNDS is
 * on, before OkPopup binds the OK button.
 */
using UnityEngine;

public class FinishQuestPopUp : OkPopup
{
    public AudioClip popupSound;

    protected override void Start()
    {
        SoundManager.Instance.PlaySound("Interface/Quest_Completed_And_Archived_", false);

        if (!SoundManager.Instance.CUTSOUNDS)
        {
            GameManager.Instance.UICamera.audio.PlayOneShot(popupSound);
        }
        base.Start();
    }
}
