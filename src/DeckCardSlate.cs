/*
 * Holds one card object inside a deck slot and drives the slot's unequip button and its single
 * action button. AddCard reparents and places the card, replacing any earlier one.
 * SetPWCLayerAndShaders moves the card's renderers to the UI layer with masked shaders.
 * SetButtonPreset reads the card's PowerCardObject and the matching entries in the owning
 * TradeInventory's player and merchant inventories to choose which button shows, its label and its
 * click handler. Each handler drops clicks while the owner's slide master is sliding or the owner
 * is in transit; otherwise it passes the card's base reference to the owner.
 */
using System;
using System.Text;
using UnityEngine;

public class DeckCardSlate : MonoBehaviour
{
    public GUIButton mUnequipButton;
    public GUIButton mButton1;
    public TextMesh mButtonText;

    public GameObject mCardGO;
    
    /// <summary>
    /// Supplies the inventory lookups and the buy, sell and unequip operations, and its Sliding and
    /// mInTransit flags gate every handler in this class.
    /// </summary>
    public TradeInventory mOwner;

    public void ChangeButtonFunction()
    {

    }

    /// <summary>
    /// Drops the slate's references and destroys the held card; the slate's own GameObject is not
    /// destroyed here.
    /// </summary>
    public void DestroyScript()
    {
        mUnequipButton = null;
        mButton1 = null;
        mButtonText = null;

        // Unity's Destroy takes effect at the end of the current frame, so the card object still
        // exists for the rest of this frame.
        Destroy(mCardGO);

        mOwner = null;

    }

    public void AddCard(GameObject card)
    {
        // Destroying the previous card keeps the slate holding at most one card; the new card then
        // belongs to the slate and is destroyed with it in DestroyScript.
        if (this.mCardGO != null)
        {
            GameObject.Destroy(mCardGO);
        }

        this.mCardGO = card;
        this.mCardGO.transform.parent = gameObject.transform;

        // Fixed local offset and unit scale for the deck slot; Rotate adds 180 degrees about Y to
        // whatever rotation the card arrived with, so the final facing depends on its incoming
        // orientation.
        this.mCardGO.transform.localPosition = new Vector3(-0.116f, 0.13f, -1.35f);
        this.mCardGO.transform.localScale = new Vector3(1f, 1f, 1f);
        this.mCardGO.transform.Rotate(new Vector3(0, 180, 0));
    }

    public void SetPWCLayerAndShaders()
    {
        int uiLayer = LayerMask.NameToLayer("UI");

        // Only the root's layer is checked: once a card has been converted its root sits on the UI
        // layer, so repeat calls return here and do not copy the materials again.
        if( mCardGO.layer == uiLayer)
            return;

        Shader vertShader = Shader.Find("Transparent/Masked VertexLit_Zwrite");
        Shader textShader = Shader.Find("GUI/Masked Z Text Shader color");

        // The true argument includes renderers on inactive children, so hidden parts of the card
        // are converted too.
        Array.ForEach<Renderer>(mCardGO.GetComponentsInChildren<Renderer>(true), obj =>
        {
            obj.gameObject.layer = uiLayer;
            // The VertexLit test runs first, so a shader whose name contains both words gets the
            // vertex-lit replacement; renderers that match neither test keep their material but
            // still move to the UI layer.
            if (obj.sharedMaterial.shader.name.Contains("VertexLit"))
            {
                // Copy assigned material, update shader
                Material Mat = new Material(obj.sharedMaterial);
                Mat.shader = vertShader;
                // Assigning the copy through material gives this renderer its own instance and
                // leaves the shared material, which other cards may use, unchanged.
                obj.material = Mat;
                Mat = null;
            }
            else  if (obj.sharedMaterial.shader.name.Contains("Text"))
            {
                // Copy assigned material, update shader
                Material Mat = new Material(obj.sharedMaterial);
                Mat.shader = textShader;
                obj.material = Mat;
                Mat = null;
            }
        });

        vertShader = null;
        textShader = null;
    }

    // Le bouton affiche le prix pour upgrader sinon affiche un message d'erreur
    public void SetButtonPreset(DeckSlatePreset preset)
    {
        // Obtenir la carte
        PowerCardObject pwc = mCardGO.GetComponentInChildren<PowerCardObject>();

        // On grise la carte si elle est utilisable et qu'il ne lui reste plus d'uses
        InventoryItems ownCard = mOwner.GetCardReference(SliderCategory.ALL, false, pwc.mPowerCardBaseRef, mOwner.mPlayerSortedInventory);
        // A usable card whose entry in the player's inventory has zero uses is greyed; a
        // non-usable card is not greyed here.
        pwc.GreyOutCard(pwc.mPowerCardBaseRef.Usable && ownCard.mUses == 0);

        switch (preset)
        {
            // Only the unequip handler is set and the action button is hidden; the unequip
            // button's active state is left as it is.
            case DeckSlatePreset.UNEQUIP:
                mUnequipButton.SetButtonClickedDelegate(new GUIButton.SpriteButtonClicked(UnequipButton_Handler));

                // Désactive le bouton buy
                mButton1.gameObject.SetActiveRecursively(false);
                break;
            // The action button shows only for a usable card that the merchant stocks with uses
            // left; it then reads as a purchase, a cap message or an affordability message,
            // depending on the checks below.
            case DeckSlatePreset.ADDUSES:
                // Obtenir la carte d'inventaire du marchand
                InventoryItems invItem = mOwner.GetCardReference(SliderCategory.ALL, true, pwc.mPowerCardBaseRef, mOwner.mMerchantSortedInventory);

                // Désactive le bouton unequip
                mUnequipButton.gameObject.SetActiveRecursively(false);

                if (pwc.mPowerCardBaseRef.Usable) // Si la carte est utilisable, afficher le bouton pour buy des uses
                {
                    if (invItem != null && invItem.mUses > 0)
                    {
                        // Example: a BuyingCost of 50 against 40 money skips to the inert button
                        // with the affordability text.
                        if (invItem.card.BuyingCost <= LevelManager.Instance.Player.Money)
                        {
                            // 99 uses is the cap: with 98 the button buys a use, with 99 it stays
                            // visible but inert with another message.
                            if (ownCard.mUses < 99) // Si le joueur peut acheter
                            {
                                mButton1.gameObject.SetActiveRecursively(true);
                                mButton1.SetButtonClickedDelegate(new GUIButton.SpriteButtonClicked(AddUsesButton_Handler));
                                mButtonText.text = StringTable.Instance.GetString("0a8f6e7a3f8e15b51055cc581bcf2660");
                            }
                            else // Le joueur ne peut pas acheter, pcq il a déja 99 uses
                            {
                                mButton1.gameObject.SetActiveRecursively(true);
                                // Nothing keeps the button visible so that its text explains why
                                // it cannot be used, while a click does nothing.
                                mButton1.SetButtonClickedDelegate(new GUIButton.SpriteButtonClicked(Nothing));
                                mButtonText.text = StringTable.Instance.GetString("78b65a7a1986b731c15061dfb61cd14c");
                            }
                        }
                        else // Sinon
                        {
                            mButton1.gameObject.SetActiveRecursively(true);
                            mButton1.SetButtonClickedDelegate(new GUIButton.SpriteButtonClicked(Nothing));
                            mButtonText.text = StringTable.Instance.GetString("476f54a14eeb3fbebb85e40365f9e068");
                        }
                    }
                    else
                    {
                        mButton1.gameObject.SetActiveRecursively(false);
                    }
                }
                else
                {
                    mButton1.gameObject.SetActiveRecursively(false);
                }
                break;
            case DeckSlatePreset.SELLUSES:
                // Reads the player's own entry; the sell button shows only while that entry has
                // uses left, and the unequip button is hidden either way.
                InventoryItems invItem2 = mOwner.GetCardReference(SliderCategory.ALL, false, pwc.mPowerCardBaseRef, mOwner.mPlayerSortedInventory);
                if (invItem2.mUses > 0)
                {
                    mUnequipButton.gameObject.SetActiveRecursively(false);

                    mButton1.gameObject.SetActiveRecursively(true);
                    mButton1.SetButtonClickedDelegate(new GUIButton.SpriteButtonClicked(SellUsesButton_Handler));
                    mButtonText.text = StringTable.Instance.GetString("ed608c4ac57655dc400306e9ef911e28");
                }
                else // On desactive les deux bouton.
                {
                    mUnequipButton.gameObject.SetActiveRecursively(false);
                    mButton1.gameObject.SetActiveRecursively(false);
                }
                break;
        }
    }

    public void UnequipButton_Handler()
    {
        // Clicks during a slide or transit are dropped, and the card component is fetched from the
        // held object at click time.
        if (!mOwner.mSlideMaster.Sliding && !mOwner.mInTransit)
        {
            PowerCardObject pwCard = mCardGO.GetComponentInChildren<PowerCardObject>();

            mOwner.RemoveCardFromDeck(pwCard.mPowerCardBaseRef);
        }
    }
    /// <summary>
    /// Cette méthode est appeler après avoir cliqué sur le bouton add uses dans l'affichage des cartes liées au joueur
    /// </summary>
    public void AddUsesButton_Handler()
    {
        if (!mOwner.mSlideMaster.Sliding && !mOwner.mInTransit)
        {
            PowerCardObject pwCard = mCardGO.GetComponentInChildren<PowerCardObject>();

            // The use effect is moved onto layer 31 before the use is added; the check skips the
            // recursive walk when it is already there.
            if (pwCard.mUseDwEffect.layer != 31)
            {
                Utils.SetLayerRecursively(pwCard.mUseDwEffect, 31);
            }

            // The card object's own use count is raised here before the owner records the
            // purchase, whereas InventoryCardSlate's AddUses_Handler only calls the owner.
            pwCard.AddUse();
            mOwner.BuyUsesPwrCard(pwCard.mPowerCardBaseRef);
        }
    }

    public void SellUsesButton_Handler()
    {
        if (!mOwner.mSlideMaster.Sliding && !mOwner.mInTransit)
        {
            PowerCardObject pwCard = mCardGO.GetComponentInChildren<PowerCardObject>();

            if (pwCard.mUseDwEffect.layer != 31)
            {
                Utils.SetLayerRecursively(pwCard.mUseDwEffect, 31);
            }

            // Mirrors the buy path: the card's count drops first, then the owner records the sale.
            pwCard.RemoveUse();
            mOwner.SellUsesPwrCard(pwCard.mPowerCardBaseRef);
        }
    }

    /// <summary>
    /// No-op click handler for buttons that stay visible but must do nothing.
    /// </summary>
    public void Nothing()
    {
    }
}
