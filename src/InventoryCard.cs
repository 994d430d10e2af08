/*
 * Draggable card shown in the inventory or trade pop-up. On mouse down it records where it
 * started, and while dragging it follows the cursor. On release it casts two short rays, resolves
 * their readings into one target area, and asks CanDrag whether the move from its current
 * positionType is allowed. An allowed move runs RemoveCard for the old area and then AddCardTo for
 * the new one, in that order because RemoveCard branches on positionType before the target area
 * overwrites it. A refused or unresolved drop snaps the card back.
 */
using UnityEngine;

public class InventoryCard : MonoBehaviour {
	public enum InventoryPosition{
		INVENTORY,
		DECK,
		TRADER,
		BUY,
		SELL,
	}

	/// <summary>
	/// Both drop rays point along +x and are 10 units long.
	/// </summary>
	private static Vector3 mDirection = new Vector3(1,0,0);

	/// <summary>
	/// Start points of the two drop rays: 30 units above the centre and 8 back in z, and 30 below
	/// and 8 forward in z.
	/// </summary>
	private Vector3 mTopLeftOffset = new Vector3(0,30,-8);
	private Vector3 mTopRightOffset = new Vector3(0,-30,8);

	public BaseInvTradePopUp parent;
	/// <summary>
	/// Which area the card sits in; CanDrag, RemoveCard, AddCardTo and the hover prices all branch
	/// on it.
	/// </summary>
	public InventoryPosition positionType;
	public InventoryItems item;
	
	private Vector3 mBasePosition;

	private Vector3 mScreenSpace;
	private Vector3 mOffset;

	private Vector3 mCurrentScreenSpace;

	private Vector3 mLastPosition;

	private bool beingDragged;
	
	public Camera renderCamera;
		
	public void ReturnToLastPosition(){
		transform.position = mLastPosition;
	}
	
	public void OnBeginDrag(){
		beingDragged = true;
		Vector3 temp =  renderCamera.WorldToScreenPoint(transform.position);
		mScreenSpace = temp;
		mCurrentScreenSpace =temp;
		
		// ScreenToWorldPoint reads z as distance from the camera, so subtracting 5 carries the
		// card 5 units nearer the camera while it is dragged.
		mCurrentScreenSpace.z = mScreenSpace.z - 5f;
		// mLastPosition is where ReturnToLastPosition and refused drops send the card back.
		mLastPosition = transform.position;
		mOffset = transform.position - renderCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, mScreenSpace.z));
	}

	public void OnMouseDown(){
		if(Input.GetMouseButtonDown(0)){
			OnBeginDrag();
		}
	}
	
	public void OnDrawGizmosSelected(){
		Gizmos.DrawSphere(transform.position + mTopLeftOffset, 10f);
		Gizmos.DrawSphere(transform.position + mTopRightOffset, 10f);
		Gizmos.DrawLine(transform.position + mTopLeftOffset, transform.position + mTopLeftOffset + mDirection * 50f);
		Gizmos.DrawLine(transform.position + mTopRightOffset, transform.position + mTopRightOffset + mDirection * 50f);
	}

	public void OnMouseUp(){
		if(Input.GetMouseButtonUp(0)&&beingDragged){
			beingDragged = false;
			RaycastHit hit1;
			RaycastHit hit2;
			bool hit1Hit = false; bool hit2Hit = false;
			InventoryPosition? type1;
			InventoryPosition? type2;
			type1 = null;
			type2 = null;
			int collisionLayers = 0;
			collisionLayers |= 1 << LayerMask.NameToLayer("UI");
			if(Physics.Raycast(transform.position + mTopLeftOffset,mDirection,out hit1,10f)){
				// A hit counts if its collider has a parent transform or the hit carries a
				// rigidbody; NewCard gives every card a rigidbody.
				if(hit1.collider != null && hit1.collider.transform.parent != null || hit1.rigidbody != null){
					hit1Hit = true;
					var obj = hit1.transform.gameObject;
					// Area tags map straight to a position, and hitting another card adopts that
					// card's positionType. Any other tag leaves type1 null, which counts as no
					// usable reading.
					switch(obj.tag){
					case "Trade":
						type1 = InventoryPosition.TRADER;
						break;
					case "Inventory":
						type1 = InventoryPosition.INVENTORY;
						break;
					case "Deck":	
						type1 = InventoryPosition.DECK;
						break;
					case "Buy":
						type1 = InventoryPosition.BUY;
						break;
					case "Sell":
						type1 = InventoryPosition.SELL;
						break;
					case "Card":
						type1 = obj.GetComponent<InventoryCard>().positionType;
						break;
					}
				}
			}
			if(Physics.Raycast(transform.position + mTopRightOffset, mDirection, out hit2, 10f)){
				if(hit2.collider != null && hit2.collider.transform.parent != null || hit2.rigidbody != null){
					hit2Hit = true;
					var obj = hit2.transform.gameObject;
					switch(obj.tag){
					case "Trade":
						type2 = InventoryPosition.TRADER;
						break;
					case "Inventory":
						type2 = InventoryPosition.INVENTORY;
						break;
					case "Deck":	
						type2 = InventoryPosition.DECK;
						break;
					case "Buy":
						type2 = InventoryPosition.BUY;
						break;
					case "Sell":
						type2 = InventoryPosition.SELL;
						break;
					case "Card":
						type2 = obj.GetComponent<InventoryCard>().positionType;
						break;
					}
				}
			}
			// Worked cases: if both rays read DECK, the target is DECK. An INVENTORY card whose
			// rays read INVENTORY and DECK ignores its own area and goes to DECK. Two readings
			// that differ from each other and from the card's own area send it back, and a single
			// usable ray decides alone.
			if(hit1Hit && type1.HasValue){
				if(hit2Hit && type2.HasValue){
					if(type2.Value == type1.Value)
						OnHit(type1.Value);
					else if(type1.Value == this.positionType)
						OnHit (type2.Value);
					else if(type2.Value == this.positionType)
						OnHit(type1.Value);
					else
						ReturnToLastPosition();
				}else{
					OnHit(type1.Value);
				}
			}else if(hit2Hit && type2.HasValue){
				OnHit(type2.Value);
			}else {
				ReturnToLastPosition();
			}
		}
	}
	
	/// <summary>
	/// Allowed moves: into INVENTORY only from SELL or DECK. Into DECK only an unequipped PowerCard
	/// from INVENTORY, while the deck holds fewer than DECK_SIZE cards. Into TRADER only from BUY.
	/// BUY and SELL targets are treated alike: a sellable INVENTORY card goes to the sell area and
	/// a TRADER card to the buy area, each subject to that area's CanAddCard.
	/// </summary>
	public bool CanDrag(InventoryPosition from, InventoryPosition to){
		switch(to){
		case InventoryPosition.INVENTORY:			
			if(from == InventoryPosition.SELL || from == InventoryPosition.DECK){
				return true;
			}
			return false;
		case InventoryPosition.DECK:
			if(from == InventoryPosition.INVENTORY && item.card is PowerCard && !item.isEquipped && (parent as InventoryPopup).deck.cards.Count < Inventory.DECK_SIZE){
				return true;
			}
			return false;
		case InventoryPosition.TRADER:
			if(from == InventoryPosition.BUY){
				return true;
			}
			return false;
		case InventoryPosition.BUY:
		case InventoryPosition.SELL:
			if(from == InventoryPosition.INVENTORY && item.card.IsSellable){
				return (parent as TradePopup).sell.CanAddCard();
			}else if(from == InventoryPosition.TRADER){
				return (parent as TradePopup).buy.CanAddCard();
			}
			return false;
		}
		return false;
	}
	
	public void OnHit(InventoryPosition hitType){
		// Dropping a card on its own area is not a move, so it just returns.
		if(hitType != positionType ){
			if(CanDrag(positionType,hitType)){
				RemoveCard();
				AddCardTo(hitType);
			}else{
				transform.position = mLastPosition;
			}
		}else{
			transform.position = mLastPosition;
		}
	}

	public void OnMouseDrag(){
		if(beingDragged){
			// Only x and y follow the cursor; depth stays as set in OnBeginDrag, and mOffset keeps
			// the grab point under it.
			mCurrentScreenSpace.y = Input.mousePosition.y;
			mCurrentScreenSpace.x = Input.mousePosition.x;
			
			transform.position = renderCamera.ScreenToWorldPoint(mCurrentScreenSpace) + mOffset;
		}
	}

	public void RemoveCard(){
		switch(positionType){
		case InventoryPosition.INVENTORY:
			// Leaving the inventory list only resets its scroll position here; the card stays in
			// items until the rebuild.
			parent.OnCardChange();
			break;
		case InventoryPosition.DECK:
			(parent as InventoryPopup).deck.RemoveCard(this);
			break;
		case InventoryPosition.TRADER:
			// A trader card jumps back to the trader list, and AddCardTo builds a new card for the
			// buy area instead of moving this one.
			ReturnToLastPosition();
			break;
		case InventoryPosition.BUY:
			(parent as TradePopup).buy.RemoveCard(this);
			break;
		case InventoryPosition.SELL:
			(parent as TradePopup).sell.RemoveCard(this);
			break;
			
		}
	}
	
	protected void OnMouseEnter(){
		// Trader and buy cards show the buying cost; inventory and sell cards show the selling
		// worth, or N/A when the card cannot be sold. Nothing is shown in the inventory pop-up.
		if(parent is TradePopup){
			if(positionType == InventoryPosition.TRADER || positionType == InventoryPosition.BUY){
				(parent as TradePopup).cardBuyingWorth.text = item.card.BuyingCost.ToString();
			}else if(positionType == InventoryPosition.INVENTORY || positionType == InventoryPosition.SELL){
				if(!item.card.IsSellable){
					(parent as TradePopup).cardSellingCost.text = "N/A";
				}else{
					(parent as TradePopup).cardSellingCost.text = item.card.SellingWorth.ToString();
				}
			}
		}
	}
	
	protected void OnMouseExit(){
		// Prices stay visible while the card is being dragged.
		if(!beingDragged){
			if(parent is TradePopup){
				(parent as TradePopup).cardSellingCost.text = string.Empty;
				(parent as TradePopup).cardBuyingWorth.text = string.Empty;
			}
		}
	}
	
	public void AddCardTo(InventoryPosition pos){
		switch(pos){
		case InventoryPosition.INVENTORY:
			// The card rejoins the list only if it belongs to the tab on screen and did not come
			// from SELL; otherwise it is destroyed. Either way, OnNewSelectedType then rebuilds
			// the list from the inventory data.
			if(BaseInvTradePopUp.PowercardTypeToItemtype(this.item.card.Type) == parent.selectedType && positionType != InventoryPosition.SELL){
				this.positionType = pos;
				parent.items.Add(this); // the rebuild below makes its card again
			}else{
				Destroy(this.gameObject);
			}
			parent.OnNewSelectedType();
			break;
		case InventoryPosition.DECK:
			(parent as InventoryPopup).deck.AddCard(this);
			break;
		case InventoryPosition.BUY:
		case InventoryPosition.SELL:
			// The target area is chosen by where the card came from, not by which tag was hit: an
			// inventory card goes to sell and a trader card to buy.
			if(positionType == InventoryPosition.INVENTORY){
				(parent as TradePopup).OnSellSelected();
				(parent as TradePopup).sell.AddCard(this);
			}else if(positionType == InventoryPosition.TRADER){
				(parent as TradePopup).OnBuySelected();
				(parent as TradePopup).buy.AddCard(parent.NewCard(item));
			}
			break;
		case InventoryPosition.TRADER:
			// CanDrag lets only buy-area cards reach here, and those were made by NewCard from
			// trader cards, so destroying one leaves the trader's card in place.
			Destroy(this.gameObject);
			break;
		}
	}
}
