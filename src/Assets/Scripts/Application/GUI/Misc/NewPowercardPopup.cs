/*
 * Shows a powercard gained or lost. SetCard builds a card display from the "Powercard" resource
 * under cardPosition and sets the texts, and Start then plays the add or remove sound chosen by
 * that call. SetCard must therefore run before Start, such as right after instantiation. While
 * alive, the popup is registered in BattleValue.Instance, and OnDestroy clears that reference.
 */
using System;
using UnityEngine;

public class NewPowercardPopup : OkPopup
{
    public GameObject cardPosition;

    public GameObject pwcPrefab;

    public AudioClip addSound;
    public AudioClip removeSound;
    private bool mIsAdd;

    public TextMesh mTextShadow;

    protected override void Awake()
    {
        base.Awake();
        // SetCard parents the card under cardPosition, so it has to be set up here first.
        SetGameobject(ref cardPosition, "Item");
        if (BattleValue.Instance != null)
        {
            BattleValue.Instance.newPowercardPopup = this;
        }
    }

    protected void OnDestroy()
    {
        if (BattleValue.Instance != null)
        {
            BattleValue.Instance.newPowercardPopup = null;
        }
    }

    protected override void Start()
    {
        // mIsAdd comes from SetCard; if SetCard has not been called yet, it is false and the
        // remove sound plays.
        if (mIsAdd)
        {
            if(!SoundManager.Instance.CUTSOUNDS)
            {
                GameManager.Instance.UICamera.audio.PlayOneShot( addSound);
            }
        }
        else
        {
            if (!SoundManager.Instance.CUTSOUNDS)
            {
                GameManager.Instance.UICamera.audio.PlayOneShot(removeSound);
            }
        }

        base.Start();
    }

    public void SetCard(string cardId, bool isAdd, int uses)
    {
            SetCard(PowercardManager.Instance.Get(cardId), isAdd, uses);
    }

    public void SetCard(PowerCardBase card, bool isAdd, int uses)
    {
        mIsAdd = isAdd;
        var pwCard = Instantiate(Resources.Load("Powercard") as GameObject) as GameObject;

        var renderingLayerHolder = LayerMask.NameToLayer("UI");
        var pwcOb = pwCard.GetComponentInChildren<PowerCardObject>();
        pwcOb.mUsesCount = uses;
        pwcOb.SetPowerCard(card, false, true);
        // Disabled so that the card's own per-frame behaviour does not run in the popup.
        pwcOb.enabled = false;

        pwCard.transform.parent = cardPosition.transform;
        pwCard.transform.localPosition = Vector3.zero;
        pwCard.transform.localScale = new Vector3(130, 130, 1);
        pwCard.transform.localRotation = Quaternion.Euler(0, 180f, 0);

        // Passing true includes inactive children; every renderer's object is moved to the UI
        // layer and deactivated.
        Array.ForEach(pwCard.GetComponentsInChildren<Renderer>(true),
            obj => { obj.gameObject.active = false; obj.gameObject.layer = renderingLayerHolder; });

        if (isAdd)
        {
            Set("New Powercard",
                StringTable.Instance.GetString("7cd439ed6a5e0066a62c558c609407ec", card.FullName));
            mTextShadow.text = "New Powercard";
        }
        else
        {
            Set("Lose Powercard",
                StringTable.Instance.GetString("6d7752c1de1259e0e0b34dfbdf259014", card.FullName));
            mTextShadow.text = "Lose Powercard";
        }

    }
}
