/*
 * Shows the player's inventory as cards in a deck, split into tabs by item type, and shows the HP
 * and RP readouts. Start connects the six type buttons and the ally gallery button to their
 * handlers, fills in the bars, then calls PlaceCards. PlaceCards sorts the inventory, adds a card
 * to the deck for each non-null item and then runs the blessing handler. The base popup calls the
 * two overrides: IsAddCard filters items, and GetSelectedButton maps the current selectedType to
 * its tab button.
 */
using UnityEngine;

public class InventoryPopup : BaseInvTradePopUp
{
    public InventoryDeck deck;
    public GUIButton blessingTypeButton;
    public GUIButton secretTypeButton;
    public GUIButton runicTypeButton;
    public GUIButton allyTypeButton;
    public GUIButton questTypeButton;
    public GUIButton treasureTypeButton;
    public GUIButton allyGalleryButton;
    public TextMesh hpText;
    public TextMesh rpText;

    private AllyGallery allyGallery;

    #region GUI
    protected override void Start()
    {
        base.Start();

        blessingTypeButton.onMouseUpDelegate = OnBlessingSelected;
        secretTypeButton.onMouseUpDelegate = OnSecretSelected;
        runicTypeButton.onMouseUpDelegate = OnRunicSelected;
        allyTypeButton.onMouseUpDelegate = OnAllySelected;
        questTypeButton.onMouseUpDelegate = OnQuestSelected;
        treasureTypeButton.onMouseUpDelegate = OnTreasureSelected;
        allyGalleryButton.onMouseUpDelegate = OnAllyGallerySelected;

        UpdateBars();

        PlaceCards();
    }

    public void UpdateBars()
    {
        // Both numbers in the label are the same value, 100 plus the player's bonus for the
        // attribute. For example, an HP bonus of 25 gives "125 / 125".
        hpText.text = string.Format("{0} / {0}", 100 + LevelManager.Instance.Player.mBonus.GetBonus(PlayerBonus.ENUM_TARGET.PLAYER, PlayerBonus.ATTRIBUTE_STRING, "HP"));
        rpText.text = string.Format("{0} / {0}", 100 + LevelManager.Instance.Player.mBonus.GetBonus(PlayerBonus.ENUM_TARGET.PLAYER, PlayerBonus.ATTRIBUTE_STRING, "RP"));
    }

    protected void PlaceCards()
    {
        inventory.SortDeck(); // the deck's slots follow its cards (InventoryDeck.AddCard fills slot cards.Count): a hole would move a card inside this loop
        foreach (InventoryItems item in inventory.mDecks)
        {
            if (item != null)
            {
                deck.AddCard(NewCard(item));
            }
        }
        // Runs the blessing handler only after every card is in the deck, so the popup opens on
        // that tab.
        OnBlessingSelected();

    }

    protected override bool IsAddCard(InventoryItems item)
    {
        // Equipped items are filtered out, so only items that are not equipped count here.
        return !item.isEquipped;
    }

    protected override GUIButton GetSelectedButton()
    {
        switch (selectedType)
        {
            case ItemType.Blessing:
                return blessingTypeButton;
            case ItemType.Secret:
                return secretTypeButton;
            case ItemType.Runic:
                return runicTypeButton;
            case ItemType.Ally:
                return allyTypeButton;
            case ItemType.Quest:
                return questTypeButton;
            case ItemType.Treasures:
                return treasureTypeButton;

        }

        // Returned when selectedType matches none of the six handled types.
        return null;
    }
    #endregion
    public void OnAllyGallerySelected()
    {
        // Each press creates a new gallery from the resource prefab. The field keeps only the
        // AllyGallery component found under the newest instance.
        var go = Instantiate(Resources.Load("UI/AllyGallery/AllyGallery")) as GameObject;
        allyGallery = go.GetComponentInChildren<AllyGallery>();
    }

}
