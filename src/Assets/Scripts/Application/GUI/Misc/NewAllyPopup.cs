/*
 * Announces a newly recruited ally. Start plays the recruit sounds before OkPopup binds the OK
 * button, and SetAvatar fills the title, a message built around the avatar's localized name, and
 * the portrait material.
 */
using UnityEngine;

public class NewAllyPopup : OkPopup
{
    public GUIGraphic portrait;
    public AudioClip popupSound;
    public TextMesh titleShadow;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        SoundManager.Instance.PlaySound("Interface/Ally_Recruited_outside_Results_Screen_", false);

        if (!SoundManager.Instance.CUTSOUNDS)
        {
            GameManager.Instance.UICamera.audio.PlayOneShot(popupSound);
        }
        base.Start();
    }

    public void SetAvatar(Avatar avatar)
    {
        Set(StringTable.Instance.GetString("077126533afcd682e28592068731bc6a"),
                StringTable.Instance.GetString("3fd50b8d82afb1c42cd229becdf9a084", StringTable.Instance.GetString(avatar.Name)));
        titleShadow.text = StringTable.Instance.GetString("077126533afcd682e28592068731bc6a");
        portrait.renderer.material = avatar.PreBattlePortrait;
    }
}
