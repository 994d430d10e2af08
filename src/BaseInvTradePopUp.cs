/*
 * Shared base for the inventory and trade pop-ups: it turns the player's inventory items into
 * draggable card objects for one item category at a time, and rebuilds that list whenever the
 * category changes or a card moves back into it. The tab callbacks go through OnTypeSelected to
 * OnNewSelectedType, which calls CreateCards. CreateCards asks the subclass's IsAddCard whether
 * each item belongs and builds each accepted one with NewCard. SetInventory must be called before
 * any category is built, since CreateCards reads inventory.mCurrentItems.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public abstract class BaseInvTradePopUp : IPopUp {
	public GUIScrollView scrollview;
	public Inventory inventory;
	public TextMesh money;
	public ItemType selectedType;
	public GameObject powercardPrefab;
	/// <summary>
	/// Cards built for the selected category; CreateCards clears it, and InventoryCard.AddCardTo
	/// appends to it.
	/// </summary>
	public List<InventoryCard> items;
	public GUIButton quitButton;
	
	//--------------------------------------------------------------------
	//	Function Called	From	This	Script
	//	Subclasses must call base class's Awake function	
	//---------------------------------------------------------------------
	protected override void Awake(){
		base.Awake();
	}

	public void UpdateMoney(){
		money.text = LevelManager.Instance.Player.Money.ToString();
	}
	
	protected override void Start(){
		// Blessing is the category selected first; the card list itself is built only when
		// OnNewSelectedType runs.
		selectedType = ItemType.Blessing;
		UpdateMoney();
		quitButton.SetButtonClickedDelegate(this.OnQuitClicked);
	}
	
	public void SetInventory(Inventory inv){
		inventory = inv;
	}
	
	/// <summary>
	/// Maps a card type to its tab: Trophy and HackSilver both land in Treasures, and any type not
	/// listed falls back to Blessing.
	/// </summary>
	public static ItemType PowercardTypeToItemtype(PowerCardType type){
		switch(type){
		case PowerCardType.Blessing:
				return ItemType.Blessing;
		case PowerCardType.Secret:
				return ItemType.Secret;
		case PowerCardType.Ally:
				return ItemType.Ally;
		case PowerCardType.Runic:
				return ItemType.Runic;
		case PowerCardType.Trophy:
				return ItemType.Treasures;
		case PowerCardType.Quest:
				return ItemType.Quest;
			case PowerCardType.HackSilver:
				return ItemType.Treasures;
		default:
				return ItemType.Blessing;
		}
	}
	
	/// <summary>
	/// Builds one draggable card from the prefab. The PowerCardObject shows the card but is
	/// disabled. A gravity-free Rigidbody is added so the drop rays in InventoryCard.OnMouseUp
	/// accept a hit on it, and the "Card" tag lets those rays read its positionType.
	/// </summary>
	public InventoryCard NewCard(InventoryItems item){
		GameObject card_clone = Instantiate(powercardPrefab) as GameObject;
		
		PowerCardObject card_powercard = card_clone.GetComponentInChildren<PowerCardObject>();
		card_powercard.SetPowerCard(item.card, false, true);
		card_powercard.enabled = false;
		 
		Rigidbody rb = card_clone.AddComponent<Rigidbody>();
		rb.useGravity = false;
		
		InventoryCard card_I = card_clone.AddComponent<InventoryCard>();
		card_I.item = item;
		card_I.parent = this;
		card_I.renderCamera = quitButton.renderCamera; // the popup's camera, for the drag
		card_I.transform.localScale = new Vector3(90,90,1);
		card_I.transform.localRotation = Quaternion.Euler(0,180,0);
		card_I.gameObject.tag = "Card";
		
		// Every renderer, inactive ones included, moves to the UI layer. Materials using a
		// VertexLit or Text shader are copied before their shader is swapped, so the prefab's
		// shared material keeps its shader.
		Array.ForEach<Renderer>(card_clone.GetComponentsInChildren<Renderer>(true), obj => {
				obj.gameObject.layer = LayerMask.NameToLayer("UI");
				if(obj.sharedMaterial.shader.name.Contains("VertexLit")){
					Material m = new Material(obj.sharedMaterial);
					m.shader = Shader.Find("Transparent/Masked VertexLit_Zwrite");
					obj.material = m;
				}
				else if(obj.sharedMaterial.shader.name.Contains("Text")){
					Material m = new Material(obj.sharedMaterial);
					m.shader = Shader.Find("GUI/Masked Z Text Shader color");
					obj.material = m;
				}
			});
		
		return card_I;
	}
	
	public void OnNewSelectedType(){
		CreateCards(selectedType);
		scrollview.verticalScrollbar.slider.SetPercent(0);
	}
	
	public void OnCardChange(){
		scrollview.verticalScrollbar.slider.SetPercent(0);
	}

	private void CreateCards(ItemType type){
		// Only cards still in the INVENTORY area are destroyed; cards dragged into the deck, buy
		// or sell areas stay in the scene, though the list drops them all.
		items.ForEach(card => { if(card.positionType == InventoryCard.InventoryPosition.INVENTORY) Destroy(card.gameObject); });
		items.Clear();
		switch(type){
		case ItemType.Blessing:
			inventory.mCurrentItems[PowerCardType.Blessing].ForEach(this.CreateCard);
			break;
		case ItemType.Secret:
			inventory.mCurrentItems[PowerCardType.Secret].ForEach(this.CreateCard);
			break;
		case ItemType.Runic:
			inventory.mCurrentItems[PowerCardType.Runic].ForEach(this.CreateCard);
			break;
		case ItemType.Ally:
			inventory.mCurrentItems[PowerCardType.Ally].ForEach(this.CreateCard);
			break;
		case ItemType.Quest:
			inventory.mCurrentItems[PowerCardType.Quest].ForEach(this.CreateCard);
			break;
		case ItemType.Treasures:
			// The Treasures tab lists Trophy items first, then HackSilver items.
			inventory.mCurrentItems[PowerCardType.Trophy].ForEach(this.CreateCard);
			inventory.mCurrentItems[PowerCardType.HackSilver].ForEach(this.CreateCard);
			break;
		}
	}
	
	protected void CreateCard(InventoryItems item){
		// IsAddCard lets each subclass filter which items of the category appear.
		if(IsAddCard(item)){
			InventoryCard tempCard = NewCard(item);
			items.Add(tempCard); 
		}
	}
	
	public void OnQuitClicked(){
		// Raises the closed event before switching the level manager to its idle substate.
		OnClosed(EventArgs.Empty);
		LevelManager.Instance.ChangeSubState(typeof(LevelManager_SubState_Idle));
	}
	
	//--------------------------------------------------------------------
	//		callback funtion set in sprite button
	//	start
	//--------------------------------------------------------------------
	protected void OnBlessingSelected(){
		OnTypeSelected(ItemType.Blessing);
	}

	protected void OnRunicSelected(){
		OnTypeSelected(ItemType.Runic);
	}

	protected void OnSecretSelected(){
		OnTypeSelected(ItemType.Secret);
	}

	protected void OnAllySelected(){
		OnTypeSelected(ItemType.Ally);
	}

	protected void OnQuestSelected(){
		OnTypeSelected(ItemType.Quest);
	}

	protected void OnTreasureSelected(){
		OnTypeSelected(ItemType.Treasures);
	}
	
	private void OnTypeSelected(ItemType type){
		// GetSelectedButton is called before and after selectedType changes. A subclass that picks
		// the button from selectedType therefore dims the old tab to 0.25 grey and lights the new
		// one at 0.75.
		GetSelectedButton().renderer.material.color = new Color(0.25f, 0.25f, 0.25f, 1f);
		selectedType = type;
		GetSelectedButton().renderer.material.color = new Color(0.75f, 0.75f, 0.75f, 1f);
		OnNewSelectedType();
	}
	//-------------------------------------------------
	//	end
	//-------------------------------------------------
	
	public override void PopUpCheckInput(){
		if(Input.GetKeyUp(KeyCode.I) || Input.GetKeyUp(KeyCode.Escape)){
			OnQuitClicked();
		}
	}
	
	protected abstract bool IsAddCard(InventoryItems item);
	
	protected abstract GUIButton GetSelectedButton();
}
