/*
 * Shows an end-of-demo promotion popup with store and social-link buttons. Its OK action either
 * records demo completion and saves, or reloads the save, before returning to the menu. Set reuses
 * the base conversation setup, but ProcessDialogs is overridden with an empty body, so this class
 * fills the description and binds every button itself.
 */
using UnityEngine;

public class DemoPromoPopup : UserMessagePopup
{
    public GUIButton BuyButton;
    public GUIButton Twitter;
    public GUIButton Facebook;
    public GUIButton Forum;
    public TextFieldMesh Description;
    public TextFieldMesh DescriptionShadow;
    public GameObject BuyNowText;

    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Space) || Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.Escape))
        {
            // Keyboard close is ignored while the entry animation plays, so the popup cannot be
            // dismissed before it has finished appearing.
            if (!animation.IsPlaying("demoEnding_enter"))
            {
                OkButtonDelegate();
            }
        }
    }

    public override void Set(Conversation conversation)
    {
        base.Set(conversation);
        // Clears the one-shot guard so that OkButtonDelegate can act once for this conversation.
        activated = false;
        BuyButton.SetButtonClickedDelegate(BuyButtonDelegate);
        Twitter.SetButtonClickedDelegate(TwitterDelegate);
        Facebook.SetButtonClickedDelegate(FacebookDelegate);
        Forum.SetButtonClickedDelegate(ForumDelegate);
        okButton.SetButtonClickedDelegate(OkButtonDelegate);

        Description.SetText(StringTable.Instance.GetStringWithTags("7cdc87023350f5d50608620d520791bd"));
        DescriptionShadow.SetText(StringTable.Instance.GetStringWithTags("7cdc87023350f5d50608620d520791bd"));
        if (!GameManager.Instance.isDemo)
        {
            // Shifting 5000 units along x moves the buy button out of view instead of disabling
            // it; the same shift hides the buy-now text below.
            BuyButton.transform.Translate(5000, 0, 0);
        }
        if (GameManager.Instance.isDemoPress)
        {
            BuyNowText.transform.Translate(5000, 0, 0);
        }
    }

    protected override void ProcessDialogs()
    {
    }

    public void BuyButtonDelegate()
    {
        Application.OpenURL("http://store.steampowered.com/app/102200/?snr=1_5_9__13");
    }

    public void FacebookDelegate()
    {
        Application.OpenURL("http://www.facebook.com/examplegame");
    }

    public void TwitterDelegate()
    {
        Application.OpenURL("http://www.twitter.com/examplegame");
    }

    public void ForumDelegate()
    {
        Application.OpenURL("http://www.examplegame.example/forums");
    }

    public void OkButtonDelegate()
    {
        if (!activated)
        {
        activated = true;
        if (GameManager.Instance.isDemo)
        {
            LevelManager.Instance.Player.mFinishedTheDemo =true;
            GameManager.Instance.Save(true);

        }
        else
        {
            GameManager.Instance.Load();
        }
        LevelManager.Instance.ChangeSubState(typeof(LevelManager_SubState_Idle));
        LevelManager.Instance.ChangeState(typeof(LevelManager_State_Menu));
        }
    }
}
