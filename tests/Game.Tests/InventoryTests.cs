/*
 * Exercises the inventory, the deck, trade with an NPC, the drag-and-drop inventory and trade
 * popups, the ally gallery and the new card notices. It does this by calling the handlers that
 * their buttons, drags and animation events reach. The constructor starts a game, saves
 * LevelManager's private priority, resets the player and builds every prefab the windows load;
 * Dispose returns LevelManager to idle and the menu and restores the priority. Open changes to the
 * Inventory sub-state and waits out the fade. Slate and DeckSlate find the slates the window
 * built, so assertions read the same buttons and texts a player sees, and Popup builds and opens
 * the drag-and-drop popups.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// J30-J33: the inventory and deck, trade with an NPC, the drag-and-drop trade popup, the ally gallery and the new card notices,
// through the handlers that their buttons and animation events call.
public class InventoryTests : IDisposable
{
    /// <summary>
    /// Card ids shared by several tests.
    /// </summary>
    const string FROST = "6463d4ac33ddaa1b8e9a17358cc185ad";
    const string BRINBARROW = "8a7e65cee84a744dc7b567bf701b0d0b";
    const string SLAYER = "a4fd8a8f55825adb03621b3964ff85b3";

    // The menu never opens the inventory: the priority that the inventory sub-state sets there is put back after each test
    static readonly FieldInfo sPriority = typeof(LevelManager).GetField("mCurrentPriority", BindingFlags.NonPublic | BindingFlags.Instance);
    /// <summary>
    /// The priority as StartGame left it, before any test has opened the inventory.
    /// </summary>
    readonly object mPriority;

    public InventoryTests()
    {
        StartTests.StartGame();
        mPriority = sPriority.GetValue(LevelManager.Instance);
        GameManager.Instance.ResetPlayer();
        // The prefabs must exist before any test opens a window or popup.
        Prefabs();
    }

    // The LevelManager outlives the scenes: each test leaves it in the menu, idle
    public void Dispose()
    {
        // Only what a test left changed is changed back; two frames let the changes settle before
        // the priority is restored.
        if (!(LevelManager.Instance.CurrentSubState is LevelManager_SubState_Idle))
            LevelManager.Instance.ChangeSubState(typeof(LevelManager_SubState_Idle));
        if (!(LevelManager.Instance.CurrentState is LevelManager_State_Menu))
            LevelManager.Instance.ChangeState(typeof(LevelManager_State_Menu));
        PlayerLoop.Run(2);
        sPriority.SetValue(LevelManager.Instance, mPriority);
    }

    static PlayerController Player { get { return LevelManager.Instance.Player; } }
    static Inventory Inv { get { return Player.mInventory; } }
    /// <summary>
    /// Each call hands out a clone, so cards added to the inventory are separate from the manager's
    /// card.
    /// </summary>
    static PowerCardBase Card(string id) { return PowercardManager.Instance.Get(id).Clone(); }

    [Fact]
    public void TheInventoryShowsTheCardsByCategoryAndTheDeckAndEquipsAndUnequips()
    {
        // The second value of AddingCard is the number of uses; the Fate Edge is added with 0
        // uses, which its slate reports as No uses.
        Inv.AddingCard(Card(FROST), 2);
        Inv.AddingCard(Card("pc_poison_sting"), 1);
        Inv.AddingCard(Card("pc_doom_chain"), 1);
        Inv.AddingCard(Card("pc_fate_edge"), 0);
        Inv.AddingCard(Card("pc_glory_rage"), 1);
        Inv.AddingCard(Card("pc_blessing_ward"), 1);
        TradeInventory window = Open(null);
        InventoryWindow tabs = window.InvWinInst();

        // Before any equip, deck slot 3 is shown and holds pc_secret_vigor, while slot 4 is
        // hidden.
        Assert.True(Slot(window, 3).active);
        Assert.False(Slot(window, 4).active);
        Assert.Equal("pc_secret_vigor", DeckSlate(window, 3).mCardGO.GetComponentInChildren<PowerCardObject>().mPowerCardBaseRef.Id);
        tabs.mFate.buttonClicked();
        Assert.Equal("No uses", Slate(window, "FATE", "pc_fate_edge").mButtonText.text);
        tabs.mBlessing.buttonClicked();
        // Equipping the Blessing heal leaves the Blessing ward reading One in the deck.
        Slate(window, "BLESSING", "pc_blessing_heal").mButton1.buttonClicked();
        Assert.Equal("One in the deck", Slate(window, "BLESSING", "pc_blessing_ward").mButtonText.text);

        tabs.mIce.buttonClicked();
        InventoryCardSlate frost = Slate(window, "ICE", FROST);
        Assert.Equal("Equip", frost.mButtonText.text);
        // Equipping the only Ice card puts it in mDecks[5], shows that slot, and leaves the ICE
        // category listing nothing.
        frost.mButton1.buttonClicked();
        Assert.Equal(FROST, Inv.mDecks[5].cardId);
        Assert.True(Inv.mDecks[5].isEquipped && Slot(window, 5).active);
        Assert.Empty(window.mSlideMaster.m_gameObjects["ICE"]);

        tabs.mPoison.buttonClicked();
        Slate(window, "POISON", "pc_poison_sting").mButton1.buttonClicked();
        tabs.mDoom.buttonClicked();
        Slate(window, "DOOM", "pc_doom_chain").mButton1.buttonClicked();
        // Poison and Doom fill the rest: no deck entry is null, so the Glory card reads Deck full.
        Assert.DoesNotContain(null, Inv.mDecks);
        tabs.mAllRunic.buttonClicked();
        Assert.Equal("Deck full", Slate(window, "ALLRUNIC", "pc_glory_rage").mButtonText.text);

        // Unequipping the first deck slate empties mDecks[7] and hides slot 7, and its card shows
        // again in the ALLRUNIC category.
        DeckSlate(window, 0).mUnequipButton.buttonClicked();
        Assert.Null(Inv.mDecks[7]);
        Assert.False(Slot(window, 7).active);
        Assert.NotNull(Slate(window, "ALLRUNIC", "f5ecc5ef58459b77caa065c15f29d0c6"));

        // Escape closes the window and the sub-state goes back to idle.
        Press(KeyCode.Escape);
        Assert.True(window == null);
        Assert.IsType<LevelManager_SubState_Idle>(LevelManager.Instance.CurrentSubState);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void TradingWithTheShippedTraderBuysCardsAndUsesAndSellsCardsAndUses()
    {
        Inv.AddingCard(Card("pc_trophy_wolf"), 0);
        Inv.AddingCard(Card(FROST), 2);
        // The money traced below: 140 - 40 for the shield = 100, - 40 for its second use = 60, -
        // 40 for a Fire Bolt use = 20. Selling the trophy for 15 then gives 35, and one Frost use
        // adds 8 for 43.
        Player.Money = 140;
        TradeInventory window = Open(Manager<NPCData, NPCManager>.Instance.Get("npc_trader"));
        TradeWindow tabs = window.GetComponentInChildren<TradeWindow>();

        tabs.mIron.buttonClicked();
        InventoryCardSlate shield = Slate(window, "MerchantIRON", "pc_iron_shield");
        Assert.Equal("40 Gold", shield.mTextField.text);
        Assert.Equal("Buy", shield.mButtonText.text);
        // A bought card goes straight into the deck, in mDecks[4], while the trader keeps one use.
        shield.mButton1.buttonClicked();
        Assert.Equal(100, Player.Money);
        Assert.Equal(1, Inv.SearchForNumOfUses("pc_iron_shield"));
        Assert.Equal(1, window.mNPCInventory.SearchForNumOfUses("pc_iron_shield"));
        Assert.Equal("pc_iron_shield", Inv.mDecks[4].cardId);
        // The deck slate buys the trader's last use; after that its button hides and the shop
        // slate reads No uses.
        DeckSlate(window, 4).mButton1.buttonClicked();
        Assert.Equal(60, Player.Money);
        Assert.Equal(2, Inv.SearchForNumOfUses("pc_iron_shield"));
        Assert.Equal(0, window.mNPCInventory.SearchForNumOfUses("pc_iron_shield"));
        Assert.False(DeckSlate(window, 4).mButton1.gameObject.active);
        Assert.Equal("No uses", shield.mButtonText.text);

        tabs.mFire.buttonClicked();
        InventoryCardSlate bolt = Slate(window, "MerchantFIRE", "pc_fire_bolt");
        Assert.Equal("Buy use", bolt.mButtonText.text);
        bolt.mButton1.buttonClicked();
        Assert.Equal(20, Player.Money);
        Assert.Equal(4, Inv.SearchForNumOfUses("pc_fire_bolt"));
        Assert.Equal(2, window.mNPCInventory.SearchForNumOfUses("pc_fire_bolt"));
        // 20 gold is below the use price, so the button reads Not enough gold and a second click
        // changes nothing.
        Assert.Equal("Not enough gold", bolt.mButtonText.text);
        bolt.mButton1.buttonClicked();
        Assert.Equal(20, Player.Money);

        tabs.mSell.buttonClicked();
        // 40 frames let the switch to selling play out before the Loot tab is used.
        PlayerLoop.Run(40);
        tabs.mLoot.buttonClicked();
        InventoryCardSlate trophy = Slate(window, "TROPHY", "pc_trophy_wolf");
        Assert.Equal("15 Gold", trophy.mTextField.text);
        trophy.mButton1.buttonClicked();
        Assert.Equal(35, Player.Money);
        // Selling the trophy removes the card entirely, while selling a Frost use leaves it with 1
        // of its 2 uses.
        Assert.Equal(0, Inv.GetNumOfPCType("pc_trophy_wolf"));
        tabs.mIce.buttonClicked();
        InventoryCardSlate frost = Slate(window, "ICE", FROST);
        Assert.Equal("Sell use", frost.mButtonText.text);
        frost.mButton1.buttonClicked();
        Assert.Equal(43, Player.Money);
        Assert.Equal(1, Inv.SearchForNumOfUses(FROST));

        Press(KeyCode.Escape);
        Assert.IsType<LevelManager_SubState_Idle>(LevelManager.Instance.CurrentSubState);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void TheDragAndDropTradeSettlesTheZonesTotalsOrRefusesThemForWantOfMoney()
    {
        Inv.AddingCard(Card("pc_trophy_wolf"), 0);
        // Worked total: the trophy sells for 15 and a Fire Bolt costs 40, so the zones total 15 -
        // 40 = -25 and the 30 gold falls to 5.
        Player.Money = 30;
        TradePopup popup = Popup<TradePopup>();
        PlayerLoop.Run(2);
        // The treasure tab puts the trophy among the popup's items.
        popup.treasureTypeButton.onMouseUpDelegate();
        InventoryCard trophy = popup.items.Find(c => c.item.cardId == "pc_trophy_wolf");
        Input.SetMouseButton(0, true); // a drag; the stand-in has no raycast, the drop on the sell zone is OnHit(SELL)
        trophy.OnMouseDown();
        PlayerLoop.Frame();
        Input.SetMouseButton(0, false);
        trophy.OnMouseUp();
        trophy.OnHit(InventoryCard.InventoryPosition.SELL);
        popup.traderDeck.cards.Find(c => c.item.cardId == "pc_fire_bolt").OnHit(InventoryCard.InventoryPosition.BUY);
        Assert.Equal("-25", popup.totalText.text);
        Assert.Equal("5", popup.money.text);

        // Accepting settles both zones and empties the sell zone.
        popup.acceptButton.buttonClicked();
        Assert.Equal(5, Player.Money);
        Assert.Equal(0, Inv.GetNumOfPCType("pc_trophy_wolf"));
        Assert.Equal(4, Inv.SearchForNumOfUses("pc_fire_bolt"));
        Assert.Empty(popup.sell.cards);

        // The shield costs more than the 5 gold left, so Accept changes nothing: the shield stays
        // in the buy zone, and the private tooltip text says why.
        popup.traderDeck.cards.Find(c => c.item.cardId == "pc_iron_shield").OnHit(InventoryCard.InventoryPosition.BUY);
        popup.acceptButton.buttonClicked();
        Assert.Equal(5, Player.Money);
        Assert.False(Inv.isCardInventory(Card("pc_iron_shield")));
        Assert.Single(popup.buy.cards);
        Assert.Equal("Not enough money", typeof(Tooltip).GetField("mText", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GameManager.Instance.Tooltip));

        // Quit destroys the popup two frames later, which Unity's == reports as null.
        popup.quitButton.buttonClicked();
        PlayerLoop.Run(2);
        Assert.True(popup == null);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void TheDragAndDropDeckEquipsIntoTheSlotThatAnUnequipFreed()
    {
        // The deck starts with four cards; dropping the first back into the inventory leaves three
        // and frees mDecks[3], where the Frost then lands.
        Inv.AddingCard(Card(FROST), 2);
        InventoryPopup popup = Popup<InventoryPopup>();
        PlayerLoop.Run(2);
        popup.deck.cards[0].OnHit(InventoryCard.InventoryPosition.INVENTORY);
        Assert.Equal(3, Inv.mDecks.FindAll(i => i != null).Count);
        // The runic tab shows the Frost, so its card can be dropped on the deck.
        popup.runicTypeButton.onMouseUpDelegate();
        popup.items.Find(c => c.item.cardId == FROST).OnHit(InventoryCard.InventoryPosition.DECK);

        Assert.Equal(FROST, Inv.mDecks[3].cardId);
        Assert.Equal(4, Inv.mDecks.FindAll(i => i != null).Count);
        Assert.True(Inv.mCurrentItems[PowerCardType.Secret][0].isEquipped);
        // The deck shows four card objects again, one per filled entry.
        Assert.Equal(4, popup.deck.cards.Count);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void TheTraderShowsASlayerCardUnderItsAttacksType()
    {
        NPC trader = Manager<NPCData, NPCManager>.Instance.Get("npc_trader");
        // The trader's data is shared, so the extra ware and its use count are removed in finally
        // even when an assertion fails.
        trader.Data.Wares.Add(SLAYER);
        trader.Data.WaresUses.Add("2");
        try
        {
            TradeInventory window = Open(trader);
            window.GetComponentInChildren<TradeWindow>().mIron.buttonClicked();
            Assert.NotNull(Slate(window, "MerchantIRON", SLAYER));
            // The slayer card is found both under the Iron tab and in the merchant's all-runic
            // list.
            Assert.Contains(window.mMerchantSortedInventory["MerchantALLRUNIC"], i => i.cardId == SLAYER);
            Press(KeyCode.Escape);
        }
        finally
        {
            trader.Data.Wares.RemoveAt(trader.Data.Wares.Count - 1);
            trader.Data.WaresUses.RemoveAt(trader.Data.WaresUses.Count - 1);
        }
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void EquippingADeckCardIntoAnotherSlotMovesIt()
    {
        InventoryItems strike = Inv.mDecks[0];
        // ChangeCard moves the card: its old slot becomes null rather than keeping a second
        // reference. RemoveCardFromDeck then leaves no slot holding it.
        Inv.ChangeCard(5, strike);
        Assert.Null(Inv.mDecks[0]);
        Assert.Same(strike, Inv.mDecks[5]);
        Inv.RemoveCardFromDeck(strike);
        Assert.DoesNotContain(strike, Inv.mDecks);
    }

    [Fact]
    public void TheDragAndDropInventoryKeepsOneCardObjectPerCardShownAndDragsThroughTheInterfaceCamera()
    {
        Inv.AddingCard(Card(FROST), 2);
        InventoryPopup popup = Popup<InventoryPopup>();
        PlayerLoop.Run(2);
        // Switching tabs three times rebuilds the item list each time. Afterwards each shown item
        // must have exactly one card object, and the card sent back from the deck must have only
        // one.
        popup.runicTypeButton.onMouseUpDelegate();
        popup.blessingTypeButton.onMouseUpDelegate();
        popup.runicTypeButton.onMouseUpDelegate();
        InventoryItems strike = popup.deck.cards[0].item;
        popup.deck.cards[0].OnHit(InventoryCard.InventoryPosition.INVENTORY);
        PlayerLoop.Run(1);
        // FindObjectsOfTypeAll also finds inactive objects, so leftover hidden cards would be
        // counted.
        List<InventoryCard> shown = new List<UnityEngine.Object>(UnityEngine.Object.FindObjectsOfTypeAll(typeof(InventoryCard)))
            .ConvertAll(o => (InventoryCard)o).FindAll(c => c.positionType == InventoryCard.InventoryPosition.INVENTORY);
        Assert.Equal(popup.items.Count, shown.Count);
        Assert.Single(shown, c => c.item == strike);

        // A main camera and an orthographic GUI camera off to the side at x = 500, both tagged, so
        // the drag can go through the interface camera rather than the main one.
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        GameObject gui = new GameObject("GUI Camera") { tag = "GUI Camera" };
        gui.AddComponent<Camera>().orthographic = true;
        gui.transform.position = new Vector3(500, 0, -10);
        DraggedInventoryCard dragged = new GameObject("Dragged").AddComponent<DraggedInventoryCard>();
        dragged.transform.position = new Vector3(501, 2, 0);
        // Mouse down and drag happen at the same mouse position, so the card must stay at (501, 2,
        // 0), within 0.001.
        Input.SetMousePosition(new Vector3(100, 100, 0));
        Input.SetMouseButton(0, true);
        dragged.OnMouseDown();
        dragged.OnMouseDrag();
        Input.SetMouseButton(0, false);
        Assert.True(Vector3.Distance(dragged.transform.position, new Vector3(501, 2, 0)) < 0.001f);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void TheNoticesShowTheNewAllyCardAndTheGalleryTheOwnedAndTheUnknownAllies()
    {
        AvatarData berendur = Manager<AvatarData, AvatarManager>.Instance.GetData("avatar_ally_berendur");
        Material portrait = new Material(Shader.Find("Diffuse"));
        // The ally's portrait is registered under its resource name; the ally notice must show
        // this very material.
        PlayerLoop.SetResource(berendur.PreBattlePortrait, portrait);
        // Granting two uses of the ally card brings up a card notice first, then the ally notice
        // after its OK.
        ActionHolder<QuestAction.QuestAction_Type, Quest>.AddPowerCard(BRINBARROW, 2);
        PlayerLoop.Run(2);

        NewPowercardPopup notice = Assert.IsType<NewPowercardPopup>(LevelManager.Instance.CurrentWindow);
        PowerCardObject shown = notice.cardPosition.GetComponentInChildren<PowerCardObject>();
        Assert.Equal(BRINBARROW, shown.mPowerCardBaseRef.Id);
        Assert.True(shown.transform.Find("Face").gameObject.active);
        Assert.Equal("You gain the power card Berendur.", notice.textfield.Text);
        notice.OnOkClicked();
        PlayerLoop.Run(2);
        NewAllyPopup ally = Assert.IsType<NewAllyPopup>(LevelManager.Instance.CurrentWindow);
        Assert.Equal("Berendur joins you as an ally.", ally.textfield.Text);
        Assert.Same(portrait, ally.portrait.renderer.sharedMaterial);
        ally.OnOkClicked();
        PlayerLoop.Run(2);
        // With both notices closed, the player holds the two uses.
        Assert.Equal(2, Inv.SearchForNumOfUses(BRINBARROW));
        Inv.AddingCard(Card("pc_trophy_wolf"), 1);

        TradeInventory window = Open(null);
        // The ally card just gained shows its new badge. The starting deck card does not, and
        // neither does the trophy added afterwards once the Loot tab has been shown.
        Assert.True(Slate(window, "ALLCARDS", BRINBARROW).mCardGO.GetComponentInChildren<PowerCardObject>().mNewCard.active);
        Assert.False(DeckSlate(window, 0).mCardGO.GetComponentInChildren<PowerCardObject>().mNewCard.active);
        window.InvWinInst().mLoot.buttonClicked();
        PlayerLoop.Run(2);
        Assert.False(Slate(window, "TROPHY", "pc_trophy_wolf").mCardGO.GetComponentInChildren<PowerCardObject>().mNewCard.active);
        window.InvWinInst().mAllyGallery.buttonClicked();
        AllyGallery gallery = (AllyGallery)UnityEngine.Object.FindObjectOfType(typeof(AllyGallery));
        List<GameObject> slates = gallery.slideMaster.m_gameObjects["main"];
        // The gallery lists eight allies. The owned Berendur comes first, named and with a copy of
        // its portrait; the others are Unknown with the unknown portrait. Slate 1 is shown and
        // slate 2 hidden.
        Assert.Equal(8, slates.Count);
        Assert.Equal("Berendur", slates[0].transform.Find("titleL1Text").GetComponent<TextMesh>().text);
        Assert.Equal("portrait_brinbarrow(Clone)", slates[0].transform.Find("pictureGraphic").renderer.sharedMaterial.name);
        Assert.Equal("Unknown", slates[1].transform.Find("titleL1Text").GetComponent<TextMesh>().text);
        Assert.Same(Resources.Load("portrait_unknown"), slates[7].transform.Find("pictureGraphic").renderer.sharedMaterial);
        Assert.True(slates[1].active && !slates[2].active);

        // The inventory button closes the gallery but keeps the inventory window, which the exit
        // handler then closes.
        gallery.inventoryButton.buttonClicked();
        PlayerLoop.Run(2);
        Assert.True(gallery == null && window != null);
        window.InvWinInst().ExitButtonHandler();
        PlayerLoop.Run(2);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void TheTradersSwapTakesTheFireBoltHeldTwiceAndTheDragAndDropDeckShowsTheDeckWithTheHoleItLeft()
    {
        // With this extra use the Fire Bolt is held twice, and the swap must take both.
        ActionHolder<QuestAction.QuestAction_Type, Quest>.AddPowerCard("pc_fire_bolt", 1); // quest_nexus's loot
        Conversation trader = ConversationManager.Instance.Get("conv_trader");
        trader.Start();
        trader.CurrentDialog.Choices.Find(c => c.Id == 4).Activate(); // "Will you take my Fire Bolt for a Blessing?"

        // Neither the card nor any use is left, so a restart no longer offers choice 4.
        Assert.Equal(0, Inv.GetNumOfPCType("pc_fire_bolt"));
        Assert.Equal(0, Inv.SearchForNumOfUses("pc_fire_bolt"));
        trader.Start();
        Assert.DoesNotContain(trader.CurrentDialog.Choices, c => c.Id == 4);
        PlayerLoop.Run(2);
        // The notices come one per OK, in order: a gain, a loss, then another gain.
        foreach (string notice in new[] { "gain", "lose", "gain" })
        {
            Assert.StartsWith("You " + notice, ((NewPowercardPopup)LevelManager.Instance.CurrentWindow).textfield.Text);
            ((NewPowercardPopup)LevelManager.Instance.CurrentWindow).OnOkClicked();
            PlayerLoop.Run(2);
        }

        InventoryPopup popup = Popup<InventoryPopup>();
        PlayerLoop.Run(2);
        // The popup shows one card per filled deck entry, skipping the hole the swap left.
        Assert.Equal(Inv.mDecks.FindAll(i => i != null).Count, popup.deck.cards.Count);
        popup.quitButton.buttonClicked();
        PlayerLoop.Run(2);
        Assert.True(popup == null);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    // The inventory as the player opens it (I key, menu button) or as a trader's trade opens it, after its fade in
    static TradeInventory Open(NPC trader)
    {
        // A null trader opens the player's own inventory; 30 frames let the fade-in clip end,
        // after which mInTransit must be false.
        LevelManager.Instance.ChangeSubState(typeof(LevelManager_SubState_Inventory), trader);
        TradeInventory window = LevelManager.Instance.tradeWindow;
        PlayerLoop.Run(30);
        Assert.False(window.mInTransit);
        return window;
    }

    static void Press(KeyCode key)
    {
        // The key is held for exactly one frame, then two more frames let the game act on it.
        Input.SetKey(key, true);
        PlayerLoop.Frame();
        Input.SetKey(key, false);
        PlayerLoop.Run(2);
    }

    static GameObject Slot(TradeInventory window, int i) { return window.mDeckSlots[i]; }
    /// <summary>
    /// The first DeckCardSlate under the slot, inactive ones included.
    /// </summary>
    static DeckCardSlate DeckSlate(TradeInventory window, int i) { return window.mDeckSlots[i].GetComponentsInChildren<DeckCardSlate>(true)[0]; }

    // The slate of a card in a category of the slider
    static InventoryCardSlate Slate(TradeInventory window, string category, string id)
    {
        // Returns the slate whose card has that id, or null when the category lists no such card.
        foreach (GameObject go in window.mSlideMaster.m_gameObjects[category])
        {
            InventoryCardSlate slate = go.GetComponentsInChildren<InventoryCardSlate>(true)[0];
            if (slate.mCardGO.GetComponentsInChildren<PowerCardObject>(true)[0].mPowerCardBaseRef.Id == id) return slate;
        }
        return null;
    }

    // The prefabs as they hold what the code reads: the card, the slates, the inventory and trade windows with their
    // buttons and fade/slide animations (whose last frame sends OnAnimationFinished), and the TradeInventory itself
    internal static void Prefabs()
    {
        // The card prefab carries the use effect and new badge objects that the tests check, and a
        // Face renderer.
        GameObject card = PlayerLoop.CreatePrefab("Powercard");
        PowerCardObject pco = card.AddComponent<PowerCardObject>();
        pco.mUseDwEffect = Child(card, "UseDwEffect");
        pco.mNewCard = Child(card, "NewBadge");
        Child(card, "Face").AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Transparent/VertexLit"));
        // TextLine must exist before Fill runs, because Fill hands it to every TextFieldMesh it
        // finds.
        PlayerLoop.CreatePrefab("TextLine").AddComponent<TextMesh>().gameObject.AddComponent<MeshRenderer>();

        GameObject root = PlayerLoop.CreatePrefab("TradeInventory");
        TradeInventory ti = root.AddComponent<TradeInventory>();
        ti.mInventoryWindow = Window<InventoryWindow>("InventoryWindow");
        ti.mTrade = Window<TradeWindow>("TradeWindow");
        ti.mPowercardPrefab = card;
        ti.mSlatePrefab = Prefab<InventoryCardSlate>("InventoryCardSlate").gameObject;
        ti.mDeckSlatePrefab = Prefab<DeckCardSlate>("DeckCardSlate").gameObject;
        ti.mSlideMaster = Child(root, "SlideMaster").AddComponent<SlideMaster>();
        ti.mSlideMaster.slider = Child(ti.mSlideMaster.gameObject, "Slider");
        ti.mDeckParent = Child(root, "Deck");
        // The deck slots start empty.
        ti.mDeckSlots = new List<GameObject>();

        Child(Prefab<NewPowercardPopup>("NewPowercardPopup").gameObject, "Item");
        Prefab<NewAllyPopup>("NewAllyPopup");
        AllyGallery gallery = Fill(Child(PlayerLoop.CreatePrefab("UI/AllyGallery/AllyGallery"), "Gallery").AddComponent<AllyGallery>());
        gallery.slideMaster = Child(gallery.gameObject, "SlideMaster").AddComponent<SlideMaster>();
        gallery.slideMaster.slider = Child(gallery.slideMaster.gameObject, "Slider");
        // AllySlate is looked up by name in the game's assembly, and its pictureGraphic field is
        // set by reflection to a child with a renderer.
        Component slate = Fill(PlayerLoop.CreatePrefab("UI/AllyGallery/AllySlate").AddComponent(typeof(AllyGallery).Assembly.GetType("AllySlate")));
        slate.GetType().GetField("pictureGraphic").SetValue(slate, Child<MeshRenderer>(slate.gameObject, "pictureGraphic").gameObject);
        // The portraits are registered and renamed, so the gallery's copy is named
        // portrait_brinbarrow(Clone) and the unknown portrait is the same object that
        // Resources.Load returns.
        foreach (string portrait in new[] { "portrait_brinbarrow", "portrait_unknown" })
        {
            PlayerLoop.SetResource(portrait, new Material(Shader.Find("Diffuse")));
            Resources.Load(portrait).name = portrait;
        }
    }

    // A prefab of the script, with its buttons, graphics and texts as children named after its fields
    static T Prefab<T>(string name) where T : Component { return Fill(PlayerLoop.CreatePrefab(name).AddComponent<T>()); }
    static T Fill<T>(T script) where T : Component
    {
        // Each public field typed as a GUIGraphic, TextMesh or TextFieldMesh gets a child of that
        // type named after the field.
        foreach (FieldInfo f in script.GetType().GetFields())
            if (typeof(GUIGraphic).IsAssignableFrom(f.FieldType) || f.FieldType == typeof(TextMesh) || f.FieldType == typeof(TextFieldMesh))
                f.SetValue(script, Child(script.gameObject, f.Name, f.FieldType));
        foreach (TextFieldMesh text in script.GetComponentsInChildren<TextFieldMesh>(true))
            text.prefabText = (GameObject)Resources.Load("TextLine");
        return script;
    }

    // The drag-and-drop inventory or trade popup, opened with the player's inventory (and the shipped trader): nothing in the game opens them
    static T Popup<T>() where T : BaseInvTradePopUp
    {
        // Built as a prefab first, then IPopUp.Create<T> returns the popup that is actually used;
        // trade still refers to the prefab's component and is only checked for null afterwards.
        T popup = Prefab<T>(typeof(T).Name);
        popup.scrollview = Child(popup.gameObject, "Scrollview").AddComponent<GUIScrollView>();
        popup.scrollview.verticalScrollbar = Child(popup.scrollview.gameObject, "Bar").AddComponent<GUIScrollbar>();
        popup.scrollview.verticalScrollbar.slider = Child<Thumb>(popup.scrollview.verticalScrollbar.gameObject, "Thumb");
        popup.powercardPrefab = (GameObject)Resources.Load("Powercard");
        popup.items = new List<InventoryCard>();
        TradePopup trade = popup as TradePopup;
        if (trade != null)
        {
            trade.traderDeck = Child(popup.gameObject, "Trader").AddComponent<InventoryTrader>();
            trade.traderDeck.items = Child(trade.traderDeck.gameObject, "Items");
            trade.buy = Zone<InventoryBuy>(trade);
            trade.sell = Zone<InventorySell>(trade);
        }
        else
        {
            // The inventory popup gets a deck that points back at it.
            InventoryDeck deck = (popup as InventoryPopup).deck = Child(popup.gameObject, "Deck").AddComponent<InventoryDeck>();
            deck.inventory = popup as InventoryPopup;
            deck.items = Child(deck.gameObject, "Items");
        }

        popup = IPopUp.Create<T>();
        popup.SetInventory(Inv);
        // A trade popup trades with the shipped trader.
        if (trade != null) (popup as TradePopup).SetNpc(Manager<NPCData, NPCManager>.Instance.Get("npc_trader"));
        return popup;
    }

    static T Zone<T>(TradePopup popup) where T : InventoryTradingGround
    {
        // A child named after the zone type, pointing back at the popup, with an empty card list.
        T zone = Child(popup.gameObject, typeof(T).Name).AddComponent<T>();
        zone.inventory = popup;
        zone.items = Child(zone.gameObject, "Items");
        zone.cards = new List<InventoryCard>();
        return zone;
    }

    static GameObject Window<T>(string name) where T : TradeInvenBase
    {
        GameObject go = PlayerLoop.CreatePrefab(name);
        go.AddComponent<Animation>();
        // Each of the four clips lasts 0.25 seconds; the two that open a view end with an
        // OnAnimationFinished event at their last moment.
        foreach (string clip in new[] { TradeInventory.FADEIN, TradeInventory.FADEOUT, TradeInventory.SLIDEOUT, TradeInventory.SLIDEIN })
        {
            AnimationClip c = new AnimationClip();
            c.length = 0.25f;
            if (clip == TradeInventory.FADEIN || clip == TradeInventory.SLIDEIN)
            {
                AnimationEvent e = new AnimationEvent();
                e.functionName = "OnAnimationFinished";
                e.time = c.length;
                c.AddEvent(e);
            }
            go.animation.AddClip(c, clip);
        }
        go.AddComponent<TradeInventoryAnimLink>();
        T window = go.AddComponent<T>();
        window.mRunicType = Child(go, "RunicType");
        GameObject buySell = Child(go, "BuySell");
        // Runic type buttons go under RunicType, Buy and Sell under BuySell, and every other
        // button under the window root; the two parents then get the radio groups.
        List<string> runic = new List<string> { "mFire", "mIron", "mIce", "mNature", "mThunder", "mPoison", "mFate", "mGlory", "mDoom", "mDivinity", "mFear", "mAllRunic" };
        foreach (FieldInfo f in typeof(T).GetFields())
        {
            if (!typeof(GUIButton).IsAssignableFrom(f.FieldType)) continue;
            GameObject parent = runic.Contains(f.Name) ? window.mRunicType : f.Name == "mBuy" || f.Name == "mSell" ? buySell : go;
            f.SetValue(window, Child(parent, f.Name, f.FieldType));
        }
        window.mSubCategoryGRGroup = window.mRunicType.AddComponent<GUIRadioButtonGroup>();
        TradeWindow trade = window as TradeWindow;
        if (trade != null) trade.mBuySellGroup = buySell.AddComponent<GUIRadioButtonGroup>();
        return go;
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }

    // A child with the component and a renderer (that the texts, buttons and graphics have)
    static T Child<T>(GameObject parent, string name) where T : Component { return (T)Child(parent, name, typeof(T)); }
    static Component Child(GameObject parent, string name, Type type)
    {
        GameObject child = Child(parent, name);
        // A renderer type gets no extra MeshRenderer, since a GameObject holds only one renderer.
        if (!typeof(Renderer).IsAssignableFrom(type)) child.AddComponent<MeshRenderer>();
        return child.AddComponent(type);
    }
}
