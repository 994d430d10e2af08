/*
 * Runs a trade window between the player and an NPC trader. Buy and sell panels keep running
 * totals; UpdateTotal turns them into a net amount and shows the player's projected money with a
 * colour and an arrow. Trade commits only when the projected money would not be negative: it adds
 * the net to the player's money, then lets the sell and buy panels commit. Cancel and closing the
 * window make both panels cancel. Start wires the category, overlay, accept and cancel buttons
 * before placing the trader's wares, and the two overlays switch which panel is visible.
 */
using System;
using UnityEngine;

public class TradePopup : BaseInvTradePopUp
{
    public GUIButton blessingTypeButton;
    public GUIButton secretTypeButton;
    public GUIButton runicTypeButton;
    public GUIButton allyTypeButton;
    public GUIButton treasureTypeButton;
    public InventoryBuy buy;
    public InventorySell sell;
    public GUIGraphic portrait;
    public GUIButton buyOverlay;
    public GUIButton sellOverlay;
    public InventoryTrader traderDeck;
    public GUIButton acceptButton;
    public GUIButton cancelButton;
    public NPC trader;
    public TextMesh totalText;
    public TextMesh cardBuyingWorth;
    public TextMesh cardSellingCost;
    public GUIGraphic arrowTrade;
    public Texture2D arrowUpTexture;
    public Texture2D arrowDownTexture;

    /// <summary>
    /// Net of the pending trade, sell total minus buy total. Example: selling 120 and buying 80
    /// gives +40, shown as money plus 40 in green with the up arrow; buying 80 alone gives -80 in
    /// red with the down arrow.
    /// </summary>
    private int total;

    public void UpdateTotal()
    {
        this.total = this.sell.total - this.buy.total;
        this.money.text = (LevelManager.Instance.Player.Money + this.total).ToString();
        if (this.total == 0)
        {
            this.money.renderer.material.color = Color.white;
            this.arrowTrade.renderer.enabled = false;
        }
        else if (this.total < 0)
        {
            this.money.renderer.material.color = Color.red;
            this.arrowTrade.renderer.enabled = true;
            this.arrowTrade.Texture = this.arrowDownTexture;
        }
        else
        {
            this.arrowTrade.renderer.enabled = true;
            this.arrowTrade.Texture = this.arrowUpTexture;
            this.money.renderer.material.color = Color.green;
        }
        this.totalText.text = this.total.ToString();
    }

    public void SetNpc(NPC npc)
    {
        this.trader = npc;
        this.portrait.renderer.material = npc.Material;
    }

    public void Trade()
    {
        // Example: 50 money with a total of -70 would end at -20, so the trade is refused and a
        // one-second tooltip shows instead.
        if (LevelManager.Instance.Player.Money + this.total >= 0)
        {
            // Refreshed from the panels so the amount added is their current net; recomputed after
            // they commit so the display follows their new state.
            this.UpdateTotal();
            LevelManager.Instance.Player.Money += this.total;
            this.sell.OnSell();
            this.buy.OnBuy();
            this.UpdateTotal();
            this.OnNewSelectedType();
            this.UpdateMoney();
        }
        else 
        {
            GameManager.Instance.Tooltip.New("Not enough money",Color.black,1);
        }
    }

    protected void Cancel()
    {
        this.buy.OnCancel();
        this.sell.OnCancel();
        this.UpdateTotal();
        this.OnNewSelectedType();
    }

    /// <summary>
    /// Opens on the buy panel, with the buy overlay hidden and the sell overlay shown as the way to
    /// switch panels.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        this.blessingTypeButton.onMouseUpDelegate = new SpriteBase.SpriteMouseDelegate(this.OnBlessingSelected);
        this.secretTypeButton.onMouseUpDelegate = new SpriteBase.SpriteMouseDelegate(this.OnSecretSelected);
        this.runicTypeButton.onMouseUpDelegate = new SpriteBase.SpriteMouseDelegate(this.OnRunicSelected);
        this.allyTypeButton.onMouseUpDelegate = new SpriteBase.SpriteMouseDelegate(this.OnAllySelected);
        this.treasureTypeButton.onMouseUpDelegate = new SpriteBase.SpriteMouseDelegate(this.OnTreasureSelected);
        this.buyOverlay.renderer.enabled = false;
        this.buyOverlay.SetButtonClickedDelegate(new GUIButton.SpriteButtonClicked(this.OnBuySelected));
        this.sellOverlay.renderer.enabled = true;
        this.sellOverlay.SetButtonClickedDelegate(new GUIButton.SpriteButtonClicked(this.OnSellSelected));
        this.sell.SetVisible(false);
        this.buy.SetVisible(true);
        this.acceptButton.SetButtonClickedDelegate(new GUIButton.SpriteButtonClicked(this.Trade));
        this.cancelButton.SetButtonClickedDelegate(new GUIButton.SpriteButtonClicked(this.Cancel));
        this.UpdateTotal();
        this.PlaceCards();
    }

    protected override GUIButton GetSelectedButton()
    {
        switch (this.selectedType)
        {
            case ItemType.Blessing:
                return blessingTypeButton;
            case ItemType.Secret:
                return secretTypeButton;
            case ItemType.Runic:
                return runicTypeButton;
            case ItemType.Ally:
                return allyTypeButton;
            case ItemType.Treasures:
                return treasureTypeButton;
        }
        // Types without a button in this window give null.
        return null;
    }


    protected override bool IsAddCard(InventoryItems item)
    {
        // Only items flagged isSelling are admitted.
        return item.isSelling;
    }

    protected void PlaceCards()
    {
        // The Blessing category is selected before the wares load; each ware id in the trader's
        // data is resolved through the power card manager and added to the trader deck.
        this.OnBlessingSelected();
        foreach (string str in this.trader.Data.Wares)
        {
            PowerCardBase info = Manager<PowerCardBase, PowercardManager>.Instance.Get(str);
            this.traderDeck.AddCard(this.NewCard(info));
        }
    }
	
	public void OnBuySelected()
	{
		// Acts only while the sell overlay is hidden, meaning the sell panel is showing, so
		// clicking the tab of the panel already shown does nothing.
		if(!sellOverlay.renderer.enabled)
		{
			buyOverlay.renderer.enabled = false;
	        sellOverlay.renderer.enabled = true;
			sell.SetVisible(false);
			buy.SetVisible(true);
		}
	}
	
	public void OnSellSelected()
	{
		if(!buyOverlay.renderer.enabled)
		{
			buyOverlay.renderer.enabled = true;
			sellOverlay.renderer.enabled = false;
			buy.SetVisible(false);
			sell.SetVisible(true);
		}
	}
	
	public override void OnClosed(EventArgs ea)
	{
	    // Pending selections in both panels are cancelled before the base class closes the window.
	    sell.OnCancel();
	    buy.OnCancel();
		
		base.OnClosed(ea);
	}
}
