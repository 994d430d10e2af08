/*
 * Shows one card in an inventory view with a price field and one action button. AddCard parents
 * the card at the slate's origin and switches the text and button renderers to masked shaders.
 * SetButtonPreset activates the card hierarchy, reads its PowerCardObject and the matching entries
 * from the owning TradeInventory, places the text and button, and picks the label and handler for
 * the BUY, EQUIP or SELL preset before deactivating the card hierarchy again. The handlers drop
 * clicks while the owner is sliding or in transit; otherwise they pass the card's base reference
 * to the owner's buy, sell or equip operation.
 */
using System;
using UnityEngine;

/// <summary>
/// Gere le bouton buy d'une carte dans l'invetaire marchand et le bouton sell d'une carte de l'inventaire du joueur
/// </summary>
public class InventoryCardSlate : MonoBehaviour
{
    public GUIButton mButton1;
    public TextMesh mButtonText;
    public TextMesh mTextField;

    /// <summary>
    /// Card parented under this slate by AddCard and destroyed by DestroyScript.
    /// </summary>
    public GameObject mCardGO;

    /// <summary>
    /// Source of the inventory lookups, the deck capacities, the current trade state and the
    /// operations the handlers call.
    /// </summary>
    public TradeInventory mOwner;

    public void DestroyScript()
    {
        mOwner = null;
        mTextField = null;
        mButton1 = null;
        mButtonText = null;

        Destroy(mCardGO);
    }

    public void AddCard(GameObject card)
    {
        // Takes over the given card; the 180-degree turn is added to its current rotation, and the
        // scale of 112 on X and Y fits it to this slate's units.
        this.mCardGO = card;
        this.mCardGO.transform.parent = gameObject.transform;

        this.mCardGO.transform.localPosition = new Vector3(0, 0, 0);

        this.mCardGO.transform.Rotate(new Vector3(0, 180, 0));

        this.mCardGO.transform.localScale = new Vector3(112, 112, 1);

        // Reading renderer.material gives each of these objects its own material instance before
        // its shader is changed.
        mTextField.renderer.material.shader = Shader.Find("GUI/Masked Z Text Shader color");
        mButtonText.renderer.material.shader = Shader.Find("GUI/Masked Z Text Shader color");
        mButton1.renderer.material.shader = Shader.Find("Transparent/Masked Vertex Colored");
    }

    public void SetButtonPreset(InventorySlatePreset preset)
    {
        // GetComponentInChildren without the include-inactive flag only finds components on active
        // objects, so the card hierarchy is switched on here and switched off again at the end of
        // the method.
        mCardGO.SetActiveRecursively(true);

        // Enable button 1 by default
        mButton1.gameObject.SetActiveRecursively(true);

        // Obtenir la carte
        PowerCardObject pwCard = mCardGO.GetComponentInChildren<PowerCardObject>();

        // Cleared first, so branches that set no price leave the field blank; this covers every
        // EQUIP case and the SELL cases that show no price.
        mTextField.text = string.Empty;
        // The card is looked up in the merchant's inventory in the TRADEBUY state and in the
        // player's inventory otherwise.
        InventoryItems pw = mOwner.GetCardReference(SliderCategory.ALL, false, pwCard.mPowerCardBaseRef,(mOwner.CurrentState != TIState.TRADEBUY) ? mOwner.mPlayerSortedInventory : mOwner.mMerchantSortedInventory);
        // The new-card marker shows only outside TRADEBUY, and never on Quest or Trophy cards.
        pwCard.SetAsNewCard(pw.IsNew && mOwner.CurrentState != TIState.TRADEBUY && pw.card.Type != PowerCardType.Quest && pw.card.Type != PowerCardType.Trophy);


        // Reset on every call because the EQUIP preset shrinks the button to zero for Quest,
        // HackSilver and Trophy cards; without this, a slate reused for another card would keep an
        // invisible button.
        mButton1.transform.localScale = new Vector3(0.6947891f,0.5459058f,0.8f);

        switch (preset)
        {
            // Every BUY branch writes the merchant's BuyingCost followed by a localised suffix
            // into the text field; only the button's handler and label differ.
            case InventorySlatePreset.BUY: // Afficher le bouton pour acheter et afficher le prix pour acheter
                InventoryItems invItem = mOwner.GetCardReference(SliderCategory.ALL, true, pwCard.mPowerCardBaseRef, mOwner.mMerchantSortedInventory);
                InventoryItems ownedItem = mOwner.GetCardReference(SliderCategory.ALL, false, pwCard.mPowerCardBaseRef, mOwner.mPlayerSortedInventory);

                // Adjust position because it is not a 3D button
                mTextField.transform.localPosition = new Vector3(0, -181f, 0);
                mButton1.transform.localPosition = new Vector3(0, -221f, 0);

                // Affordability is checked first: a BuyingCost of 30 against 20 money gives the
                // inert button whatever the card's other state.
                if (invItem.card.BuyingCost <= LevelManager.Instance.Player.Money)
                {
                    if (pwCard.mPowerCardBaseRef.Usable) // Si la carte est utilisable, afficher le prix pour buy des uses
                    {
                        // A usable card the player already owns buys extra uses instead of a new
                        // copy; an unowned usable card, and any non-usable card even if owned,
                        // goes to Buy_Handler.
                        if (ownedItem != null)
                        {
                            // Example: owning 10 uses while the merchant has 0 gives the inert
                            // button with the second message; owning 99 uses gives the first
                            // message whatever the merchant's stock.
                            if (ownedItem.mUses < 99 && invItem.mUses > 0) // Si le joueur peut acheter
                            {
                                mTextField.text = invItem.card.BuyingCost.ToString() + " " + StringTable.Instance.GetString("deb7e15860763f59c4a0e965fb5f1ef1");
                                mButton1.SetButtonClickedDelegate(new GUIButton.SpriteButtonClicked(AddUses_Handler));
                                mButtonText.text = StringTable.Instance.GetString("0a8f6e7a3f8e15b51055cc581bcf2660");
                            }
                            else // Le joueur ne peut pas acheter, pcq il a déja 99 uses ou le marchand n'a plus d'uses
                            {
                                mTextField.text = invItem.card.BuyingCost.ToString() + " " + StringTable.Instance.GetString("deb7e15860763f59c4a0e965fb5f1ef1");
                                mButton1.SetButtonClickedDelegate(new GUIButton.SpriteButtonClicked(Nothing));
                                if (ownedItem.mUses >= 99)
                                    mButtonText.text = StringTable.Instance.GetString("78b65a7a1986b731c15061dfb61cd14c");
                                else
                                    mButtonText.text = StringTable.Instance.GetString("b5815c096dce97e3c7476e0aef24e46d");
                            }
                        }
                        else // Le joueur n'a pas la carte, donc il peut l'acheter
                        {
                            mTextField.text = invItem.card.BuyingCost.ToString() + " " + StringTable.Instance.GetString("deb7e15860763f59c4a0e965fb5f1ef1");
                            mButton1.SetButtonClickedDelegate(new GUIButton.SpriteButtonClicked(Buy_Handler));
                            mButtonText.text = StringTable.Instance.GetString("61b4be3527074308254bb2501a68beb4");
                        }
                    }
                    else // La carte n'est pas utilisable, le joueur l'achète simplement
                    {
                        mTextField.text = invItem.card.BuyingCost.ToString() + " " + StringTable.Instance.GetString("deb7e15860763f59c4a0e965fb5f1ef1");
                        mButton1.SetButtonClickedDelegate(new GUIButton.SpriteButtonClicked(Buy_Handler));
                        mButtonText.text = StringTable.Instance.GetString("61b4be3527074308254bb2501a68beb4");
                    }
                }
                else // Sinon
                {
                    mTextField.text = invItem.card.BuyingCost.ToString() + " " + StringTable.Instance.GetString("deb7e15860763f59c4a0e965fb5f1ef1");
                    mButton1.SetButtonClickedDelegate(new GUIButton.SpriteButtonClicked(Nothing));
                    mButtonText.text = StringTable.Instance.GetString("476f54a14eeb3fbebb85e40365f9e068");
                }
                break;

            case InventorySlatePreset.EQUIP: // Afficher le bouton pour equiper, afficher message d'erreur si le deck est plein
                
                // Adjust position because it is not a 3D button
                mTextField.transform.localPosition = new Vector3(0, -210f, 0);
                mButton1.transform.localPosition = new Vector3(0, -211f, 0);

                // Both capacity branches first hide the button of Quest, HackSilver and Trophy
                // cards through zero scale and empty text; a positive GetDeckCapacity is what lets
                // the remaining cards reach Equip_Handler.
                if (mOwner.GetDeckCapacity() > 0)
                {
                    if (pwCard.mPowerCardBaseRef.Type == PowerCardType.Quest
                        || pwCard.mPowerCardBaseRef.Type == PowerCardType.HackSilver
                        || pwCard.mPowerCardBaseRef.Type == PowerCardType.Trophy)
                    {
                        mButton1.SetButtonClickedDelegate(new GUIButton.SpriteButtonClicked(Nothing));
                        mButtonText.text = "";
                        mButton1.transform.localScale = new Vector3(0, 0, 0);
                    }
                    else if (pwCard.mPowerCardBaseRef.Type == PowerCardType.Blessing && mOwner.GetDeckBlessingCapacity() > 0 ||
                              pwCard.mPowerCardBaseRef.Type == PowerCardType.Secret && mOwner.GetDeckSecretCapacity() > 0)
                    {
                        mButton1.SetButtonClickedDelegate(new GUIButton.SpriteButtonClicked(Nothing));
                        mButtonText.text = StringTable.Instance.GetString("abe1645fd4518792ca2f66182bd7be84");
                    }
                    else if (pwCard.mPowerCardBaseRef.Usable) // Si la carte est utilisable 
                    {
                        // The uses come from the card object's mUsesCount, not from an inventory
                        // entry: a usable card with 0 gets the inert button and the no-uses text.
                        if(pwCard.mUsesCount > 0)
                        {
                            mButton1.SetButtonClickedDelegate(new GUIButton.SpriteButtonClicked(Equip_Handler));
                            mButtonText.text = StringTable.Instance.GetString("0389ec254109cbb105fcb96b9807cf3a");
                        }
                        else // La carte n'a plus d'uses
                        {
                            mButton1.SetButtonClickedDelegate(new GUIButton.SpriteButtonClicked(Nothing));
                            mButtonText.text = StringTable.Instance.GetString("b5815c096dce97e3c7476e0aef24e46d");
                        }
                    }
                    else
                    {
                        mButton1.SetButtonClickedDelegate(new GUIButton.SpriteButtonClicked(Equip_Handler));
                        mButtonText.text = StringTable.Instance.GetString("0389ec254109cbb105fcb96b9807cf3a");
                    }
                }
                else
                {
                    // Same hiding of Quest, HackSilver and Trophy cards as when the deck has room.
                    if (pwCard.mPowerCardBaseRef.Type == PowerCardType.Quest
                        || pwCard.mPowerCardBaseRef.Type == PowerCardType.HackSilver
                        || pwCard.mPowerCardBaseRef.Type == PowerCardType.Trophy)
                    {
                        mButton1.SetButtonClickedDelegate(new GUIButton.SpriteButtonClicked(Nothing));
                        mButtonText.text = "";
                        mButton1.transform.localScale = new Vector3(0, 0, 0);
                    }
                    else if (pwCard.mPowerCardBaseRef.Type == PowerCardType.Blessing && mOwner.GetDeckBlessingCapacity() > 0 ||
                              pwCard.mPowerCardBaseRef.Type == PowerCardType.Secret && mOwner.GetDeckSecretCapacity() > 0)
                    {
                        mButton1.SetButtonClickedDelegate(new GUIButton.SpriteButtonClicked(Nothing));
                        mButtonText.text = StringTable.Instance.GetString("abe1645fd4518792ca2f66182bd7be84");
                    }
                    else
                    {
                        // With no deck capacity, every remaining card gets the inert button; the
                        // text marks a usable card with no uses apart from the other cases.
                        mButton1.SetButtonClickedDelegate(new GUIButton.SpriteButtonClicked(Nothing));

                        if (pwCard.mPowerCardBaseRef.Usable && pwCard.mUsesCount <= 0)
                            mButtonText.text = StringTable.Instance.GetString("b5815c096dce97e3c7476e0aef24e46d");
                        else
                            mButtonText.text = StringTable.Instance.GetString("d2acc7254d3f8a43c1cd5ed7d22fe728");
                    }
                }
                break;
            case InventorySlatePreset.SELL: // Afficher le bouton pour vendre et afficher le prix pour vendre
                // SELL looks up the player's entry through GetCardFromPlayerInventory with the
                // card's type, unlike the other presets, which use GetCardReference.
                InventoryItems ownCard = mOwner.GetCardFromPlayerInventory(pwCard.mPowerCardBaseRef,pwCard.mPowerCardBaseRef.Type);
                
                // Ajuster la position: it is not a 3D button
                mTextField.transform.localPosition = new Vector3(0, -181f, 0);
                mButton1.transform.localPosition = new Vector3(0, -221f, 0);


                // A card that cannot be sold gets the inert button and no price; a sellable usable
                // card sells uses only while it has some and otherwise shows no price; a sellable
                // non-usable card is sold whole through Sell_Handler, priced at SellingWorth.
                if (ownCard.card.IsSellable ) // Vérifie si la carte peut être vendu
                {
                    if (pwCard.mPowerCardBaseRef.Usable) // Si la carte est utilisable, afficher le prix pour vendre des uses
                    {
                        if (ownCard.mUses > 0)
                        {
                            mTextField.text = ownCard.card.SellingWorth.ToString() + " " + StringTable.Instance.GetString("deb7e15860763f59c4a0e965fb5f1ef1");
                            mButton1.SetButtonClickedDelegate(new GUIButton.SpriteButtonClicked(SellUses_Handler));
                            mButtonText.text = StringTable.Instance.GetString("ed608c4ac57655dc400306e9ef911e28");
                        }
                        else
                        {
                            mButton1.SetButtonClickedDelegate(new GUIButton.SpriteButtonClicked(Nothing));
                            mButtonText.text = StringTable.Instance.GetString("b5815c096dce97e3c7476e0aef24e46d");
                        }
                    }
                    else
                    {
                        mTextField.text = ownCard.card.SellingWorth.ToString() + " " + StringTable.Instance.GetString("deb7e15860763f59c4a0e965fb5f1ef1");
                        mButton1.SetButtonClickedDelegate(new GUIButton.SpriteButtonClicked(Sell_Handler));
                        mButtonText.text = StringTable.Instance.GetString("448d1289b1be934aaf5c2e65746bbf62");
                    }
                }
                else // On désactive les boutons
                {
                    mButton1.SetButtonClickedDelegate(new GUIButton.SpriteButtonClicked(Nothing));
                    mButtonText.text = StringTable.Instance.GetString("a3d345afbbdf39eafcea4f873ddcd1f2");
                }

                break;
        }

        // The method leaves the card hierarchy inactive, whichever preset ran.
        mCardGO.SetActiveRecursively(false);
    }

    public void AddUses_Handler()
    {
        if (!mOwner.mSlideMaster.Sliding && !mOwner.mInTransit)
        {
            PowerCardObject pwCard = mCardGO.GetComponentInChildren<PowerCardObject>();

            // Only the owner records the purchase; the card object's own use count is not changed
            // here.
            mOwner.BuyUsesPwrCard(pwCard.mPowerCardBaseRef);
        }
    }

    public void Buy_Handler()
    {
        if (!mOwner.mSlideMaster.Sliding && !mOwner.mInTransit)
        {
            PowerCardObject pwCard = mCardGO.GetComponentInChildren<PowerCardObject>();

            mOwner.BuyPwrCard(pwCard.mPowerCardBaseRef);
        }
    }


    public void Equip_Handler()
    {
        if (!mOwner.mSlideMaster.Sliding && !mOwner.mInTransit)
        {
            PowerCardObject pwCard = mCardGO.GetComponentInChildren<PowerCardObject>();

            mOwner.AddCard2FirstDeckSlot(pwCard.mPowerCardBaseRef);

            // During the tutorial the scene must hold an object tagged "Inventory Tutorial" with a
            // Tutorial component, which is advanced one step after the card is equipped.
            if (LevelManager.Instance.isInTutorial)
            {
                Tutorial tuto = GameObject.FindGameObjectWithTag("Inventory Tutorial").GetComponent<Tutorial>();
                tuto.Next();
            }
        }
    }

    public void Sell_Handler()
    {
        if (!mOwner.mSlideMaster.Sliding && !mOwner.mInTransit)
        {
            PowerCardObject pwCard = mCardGO.GetComponentInChildren<PowerCardObject>();

            mOwner.SellPwrCard(pwCard.mPowerCardBaseRef);
        }
    }

    public void SellUses_Handler()
    {
        if (!mOwner.mSlideMaster.Sliding && !mOwner.mInTransit)
        {
            PowerCardObject pwCard = mCardGO.GetComponentInChildren<PowerCardObject>();

            mOwner.SellUsesPwrCard(pwCard.mPowerCardBaseRef);
        }
    }
    public void Nothing()
    {
    }

    public delegate void ButtonDelegate();
}
