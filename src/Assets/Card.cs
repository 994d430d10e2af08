/*
 * Handles one playing card on a two-sided battle board, letting the player move cards between
 * stacks either by dragging or by clicking twice. A drag runs through the card's AttackHand:
 * OnMouseDrag checks CanDrag and then asks the hand to begin and update the drag. OnBeginDrag,
 * OnDrag and OnEndDrag are the per-card steps, which keep the card at a fixed offset from the
 * cursor and put it back afterwards. On release, OnMouseUp casts two rays to find a target card,
 * and the target's hand receives the cards only if CheckReceiveMessage accepts its answer. In
 * click mode, the first click stores the card in the static Halfboard.SelectedCard and the second
 * click sends that hand to the clicked card's hand, with glow outlines and steal animations as
 * feedback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Card : MonoBehaviour
{
	/// <summary>
	/// Callback that takes any number of arguments; mouseDragDelegate and mouseUpDelegate hold one
	/// each.
	/// </summary>
	public delegate void ClickDelegate(params object[] p);
	
	/// <summary>
	/// Pairs a callback with the arguments it is invoked with. Because this is a struct, calling
	/// Set or Reset on one of the public fields below changes that field in place.
	/// </summary>
	public struct DelegateStruct
	{
		public ClickDelegate delegateFunc;
		public object[] delegateParams;
		
		private DelegateStruct(ClickDelegate func, params object[] delParams)
	    {
			delegateFunc = func;
			delegateParams = delParams;
	    }
		
		public void Set(ClickDelegate func, params object[] delParams)
	    {
			delegateFunc = func;
			delegateParams = delParams;
	    }
		
		public void Reset()
	    {
			delegateFunc = null;
			delegateParams = null;
	    }	
	}
	
	#region Membres Attributes
	/// <summary>
	/// Used as this card's index in its AttackHand.Cards, so 0 means the hand's first card; the
	/// split, redirect and unselect logic all depend on this.
	/// </summary>
	private int mId;
	public CardValue mValue;
	private bool mFlipped;
	private AttackHand mAttackHandRef;
	private CardStack mStackRef;
	
	/// <summary>
	/// Drag state: screen position at drag start (its z is the card's depth), cursor-to-card world
	/// offset, the cursor point reused each frame, and the position restored by OnEndDrag.
	/// </summary>
	private Vector3 mScreenSpace;
	private Vector3 mOffset;
	private Vector3 mCurrentScreenSpace;
	private Vector3 mLastPosition;
	
	/// <summary>
	/// Written into mOffset.z, so during a drag the card sits 1 unit in z from the cursor's world
	/// point.
	/// </summary>
	private float DragCardZ = 1f;
	
	/// <summary>
	/// Set on the first accepted OnMouseDrag frame and cleared in OnMouseUp; it tells a drop apart
	/// from a click.
	/// </summary>
	private bool mDragged;	
	/// <summary>
	/// Both drop raycasts point along world +z.
	/// </summary>
	private static Vector3 mDirection = Vector3.forward;
	
	/// <summary>
	/// Corner offsets added to card positions; they are used as raycast origins and as glow
	/// corners.
	/// </summary>
	private Vector3 mTopLeftOffset;
	private Vector3 mTopRightOffset;
	private Vector3 mBottomRightOffset;
	
	private int mLastLayer;
	
	/// <summary>
	/// Static, so it is shared by all cards; each Awake overwrites it with that card's first
	/// material colour.
	/// </summary>
	public static Color color;
	public Renderer renderer;
	/// <summary>
	/// Created lazily by the first UpdateGlow call and reused afterwards.
	/// </summary>
	private QuadRenderer glow;
	private Vector3 offsetGlow;

	public GameObject cardSheen;
	
	/// <summary>
	/// The drag callback fires once when a drag starts; the up callback fires on release after a
	/// drag, before any drop target is searched.
	/// </summary>
	public DelegateStruct mouseDragDelegate = new DelegateStruct();
	public DelegateStruct mouseUpDelegate = new DelegateStruct();
	#endregion
	
	#region Properties
	public int Id{
		get{return mId;} 
		set{mId = value;}
	}
	
	public CardStack Stack{
		get{return mStackRef;}
		set{mStackRef = value;}
	}
	
	public int Color{
		get{return mValue.Color;}
	}
	
	public Rules Rules
	{
		get { return Manager<BattleData, BattleManager>.Instance.Current.Rules; }
	}
	
	public int Number{
		get{return mValue.Number;}
	}
	
	public AttackHand AttackHand{
		get{return mAttackHandRef;}
		set{mAttackHandRef = value;}
	}
	
	public bool Flipped{
		get{return mFlipped;}
		set{mFlipped = value;}
	}

	public int Value{
		get{return mValue.Value;}
	}
	
	public CardValue CardValue{
		get{return mValue;}
		set{mValue = value;}
	}

	#endregion
	
	#region Methods
	
	#region Click & Drag

	private void Awake()
	{
		renderer = GetComponentInChildren<Renderer>();
		color = GetComponentInChildren<Renderer>().materials[0].color;
		// Color, Number, Value, ToString and UpdateTexture all read mValue, so a CardValue must be
		// assigned before they are used.
		mValue = null;
		mFlipped = false;
		mAttackHandRef = null;
		
		// The sheen object is hidden at startup.
		cardSheen.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Needs OnBeginDrag first: the z it set makes the screen point project at the card's original
	/// depth, and mOffset keeps the grab point under the cursor.
	/// </summary>
	public void OnDrag(float x, float y)
    {
        mCurrentScreenSpace.x = x;
		mCurrentScreenSpace.y = y;
		transform.position = Camera.mainCamera.ScreenToWorldPoint(mCurrentScreenSpace) + mOffset;
    }
	
    /// <summary>
    /// Only restores the pre-drag position and re-enables physics; moving the card to another stack
    /// happens through ReceiveCards.
    /// </summary>
    public void OnEndDrag()
    {
		transform.position = mLastPosition;
		rigidbody.isKinematic = false;
    }
	
	public void OnBeginDrag(bool steal)
	{
		if (steal) Steal();
		
		// Physics is switched off so the rigidbody does not fight the positions written by OnDrag.
		rigidbody.isKinematic = true;
		mScreenSpace = Camera.main.WorldToScreenPoint(transform.position);
		mCurrentScreenSpace.z = mScreenSpace.z;
		mLastPosition = transform.position;
		
		// For example, with the card at (2,1,0) and the cursor projecting to (1.5,1,0), the offset
		// is (0.5,0,0); z is then replaced by DragCardZ, giving (0.5,0,1).
		mOffset = transform.position - Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, mScreenSpace.z));
		mOffset.z = DragCardZ;
	}

    void OnMouseUp()
    {
		Debug.Log("ON CARD MOUSE UP... BUT NO CARD!");
		// Clicks and drops are ignored once the battle has ended.
		if (!Manager<BattleData, BattleManager>.Instance.Current.BattleEnded)
		{
			
			// Au Drag
			if (mDragged)
			{
				mDragged = false;

				if (mouseUpDelegate.delegateFunc != null)
					mouseUpDelegate.delegateFunc.Invoke(mouseUpDelegate.delegateParams);
				
				bool foundUp = false, foundDown = false;
				Card objCardUp = null, objCardDown = null, candidateCard = null;
				// The mask holds the layer of the dragged card's own halfboard (Id 0 maps to the
				// Player 1 layer) plus Ignore Raycast.
				int maskLayer = 0 | (1 << (LayerMask.NameToLayer((mStackRef.Halfboard.Id != 0) ? "Pokerblitz Player 2" : "Pokerblitz Player 1")));
				maskLayer |= 1 << (LayerMask.NameToLayer("Ignore Raycast"));
				
				RaycastHit hitUp, hitDown;
				// Both rays start at the dragged hand's first card, shifted to its top-left and
				// top-right corners. A hit counts only if the parent has another Card in a
				// different, unlocked stack that has a hand and sits on the halfboard whose turn
				// it is.
				if (Physics.Raycast(mAttackHandRef.Cards[0].transform.position + mTopLeftOffset, mDirection, out hitUp, float.PositiveInfinity, maskLayer))
				{
					if (hitUp.collider != null && hitUp.collider.transform.parent != null)
					{
						objCardUp = hitUp.collider.transform.parent.gameObject.GetComponent(typeof(Card)) as Card;
						if (objCardUp != null && objCardUp != this && objCardUp.Stack != mStackRef && objCardUp.Stack != null && !objCardUp.Stack.IsLocked && objCardUp.mAttackHandRef != null && objCardUp.Stack.Halfboard.Id == ((LevelManager.Instance.CurrentState as LevelManager_State_Battle).CurrentTurn))
							foundUp = true;
					}
				}
				
				if (Physics.Raycast(mAttackHandRef.Cards[0].transform.position + mTopRightOffset, mDirection, out hitDown, float.PositiveInfinity, maskLayer))
				{
					if (hitDown.collider != null && hitDown.collider.transform.parent != null)
					{
						objCardDown = hitDown.collider.transform.parent.gameObject.GetComponent(typeof(Card)) as Card;
						if (objCardDown != null && objCardDown != this && objCardDown.mStackRef != mStackRef && objCardDown.Stack != null && !objCardDown.Stack.IsLocked && objCardDown.mAttackHandRef != null && objCardDown.Stack.Halfboard.Id == ((LevelManager.Instance.CurrentState as LevelManager_State_Battle).CurrentTurn))
							foundDown = true;
					}
				}
					
				if (foundUp)
				{
					if (foundDown)
					{
						// When both corners hit, the card closer in x wins and ties go to the
						// upper one. For example, with this card at x=3, the upper at 2 and the
						// lower at 5, 1 ≤ 2 picks the upper.
						if (Mathf.Abs(objCardUp.transform.position.x - transform.position.x) <= 
							Mathf.Abs(objCardDown.transform.position.x - transform.position.x))
							candidateCard = objCardUp;
						else	
							candidateCard = objCardDown;
					}
					else
					{
						candidateCard = objCardUp;
					}
				}
				else if (foundDown)
				{
					candidateCard = objCardDown;
				}
				else
				{
					// No target: the hand ends its drag and goes back, and the own stack glows
					// again if it is this side's turn.
					mAttackHandRef.OnEndDrag();
					if (mStackRef.Halfboard.Id == ((LevelManager.Instance.CurrentState as LevelManager_State_Battle).CurrentTurn))
						mStackRef.UpdateGlow(true, false);
				}
				
				if (candidateCard)
				{
					// The hand snaps back first; ReceiveCards runs only when CheckReceiveMessage
					// accepts, otherwise a tooltip explains the refusal.
					mAttackHandRef.OnEndDrag();
					if (CheckReceiveMessage(candidateCard.AttackHand.CanReceiveCards(mAttackHandRef)))
					{
						candidateCard.AttackHand.ReceiveCards(mAttackHandRef);
					}
				}
				
				if (!SoundManager.Instance.CUTSOUNDS)
					BattleValue.Instance.audioSourceAll.PlayOneShot(BattleValue.Instance.cardReleaseSound);
			}
			else if ((LevelManager.Instance.HasVersus || (!LevelManager.Instance.HasVersus && (LevelManager.Instance.CurrentState as LevelManager_State_Battle).CurrentTurn == 0)))
			{
				// In click mode OnMouseDrag does nothing, so this branch is the only way to move
				// cards.
				if (GameManager.Instance.isClick)
				{
					if (Halfboard.SelectedCard == null)
					{
						Debug.Log("Start click and click");
						// A click on a non-first card runs the handler for its hand's first card
						// instead, so a selection always starts at index 0.
						if (AttackHand != null && mId>0)
						{
							AttackHand.Cards[0].OnMouseUp();
						}else if (AttackHand != null && AttackHand.Cards.Count > 0 && CanDrag((LevelManager.Instance.CurrentState as LevelManager_State_Battle).CurrentTurn, true))
						{
							if (!SoundManager.Instance.CUTSOUNDS)
								BattleValue.Instance.audioSourceAll.PlayOneShot(BattleValue.Instance.cardClickSound);
							
							
							// The selection is kept in the static Halfboard.SelectedCard. The
							// stack glow is replaced by an outline from this card to the last card
							// of its hand.
							Halfboard.SelectedCard = this;
							// on rend pas la mAttackHand de la stack et on prend la carte d'attaque
							AttackHand.Stack.UpdateGlow(false, false);
							AttackHand.Cards[0].UpdateGlow(true, AttackHand.Cards[AttackHand.Cards.Count-1]);
							Halfboard.SelectedCard.AttackHand.CardDraggedIndex = mId;
						}
					}
					else
					{
						if (AttackHand != null)
						{
							Debug.Log("Halfboard.SelectedCard = " + Halfboard.SelectedCard);
							Debug.Log("Halfboard.SelectedCard = " + Halfboard.SelectedCard);
							// Second click: the selected hand's outline is cleared before the
							// target is checked.
							Halfboard.SelectedCard.AttackHand.Cards[0].UpdateGlow(false);
							// The target must be on the current turn's halfboard and unlocked;
							// otherwise a tooltip appears and the selected stack's glow is
							// restored.
							if (mStackRef.Halfboard.Id == ((LevelManager.Instance.CurrentState as LevelManager_State_Battle).CurrentTurn) && !Stack.IsLocked)
							{
								// A selected card from the other halfboard means this move is a
								// steal, so its steal animation plays.
								if (mStackRef.Halfboard.Id != Halfboard.SelectedCard.AttackHand.Stack.Halfboard.Id)
								{
									Halfboard.SelectedCard.Steal();
								}
								else
								{
									Halfboard.SelectedCard.AttackHand.Stack.UpdateGlow(true, false);
								}
									
								// on envoit la main pour reception
								if (this != Halfboard.SelectedCard && AttackHand != null && AttackHand != Halfboard.SelectedCard.AttackHand && AttackHand != null && CheckReceiveMessage(AttackHand.CanReceiveCards(Halfboard.SelectedCard.AttackHand)))
								{
									if (!SoundManager.Instance.CUTSOUNDS)
										BattleValue.Instance.audioSourceAll.PlayOneShot(BattleValue.Instance.cardReleaseSound);
									
									// The tracer starts before ReceiveCards, so it reads both
									// stacks' card positions before the transfer.
									StartPokerBlitzAnimation(Halfboard.SelectedCard.AttackHand.Stack, mStackRef);
									AttackHand.ReceiveCards(Halfboard.SelectedCard.AttackHand);
								}
							}
							else
							{
								GameManager.Instance.Tooltip.New("Can't move to enemy board", UnityEngine.Color.black, 1);
								if (Halfboard.SelectedCard.Stack.Halfboard.Id == ((LevelManager.Instance.CurrentState as LevelManager_State_Battle).CurrentTurn))
									Halfboard.SelectedCard.AttackHand.Stack.UpdateGlow(true, false);
							}
						}
						
						// Runs whether or not the move succeeded: every card from the selected one
						// to the end of its hand is unselected and the selection is cleared.
						for (int i = Halfboard.SelectedCard.Id; i < Halfboard.SelectedCard.AttackHand.Cards.Count; ++i)
							Halfboard.SelectedCard.AttackHand.Cards[i].UnSelect();
						
						Halfboard.SelectedCard = null;
						
						Debug.Log("Finish click and click");
					}
				}
			}
		}
    }
	
	public void Select()
	{
		UpdateGlow(true);
	}
	
	public void UnSelect()
	{
		UpdateGlow(false);
	}
    #endregion

	/// <summary>
	/// Turns a receive result into a tooltip. Only NOERROR returns true; any value not listed is
	/// refused without a tooltip.
	/// </summary>
	private bool CheckReceiveMessage(AttackHand.ReceiveCardMessage message)
	{
		switch (message)
		{
			case AttackHand.ReceiveCardMessage.STEALTOEMPTYSTACK:
				GameManager.Instance.Tooltip.New("Can't steal to empty stack", UnityEngine.Color.black, 1);
				return false;
			case AttackHand.ReceiveCardMessage.MOVETOEMPTYSTACK:
				GameManager.Instance.Tooltip.New("Can't move to empty stack", UnityEngine.Color.black, 1);
				return false;
			case AttackHand.ReceiveCardMessage.TOOMUCHCARDS:
				GameManager.Instance.Tooltip.New("Too much cards", UnityEngine.Color.black, 1);
				return false;
			case AttackHand.ReceiveCardMessage.COMBINATIONERROR:
				GameManager.Instance.Tooltip.New("The combination is impossible", UnityEngine.Color.black, 1);
				return false;
			case AttackHand.ReceiveCardMessage.NOERROR:
				return true;
			default:
				return false;
		}
	}
	
	public void Flip()
	{
		// Plays the Flip clip and stops any other clip.
		animation.Play("Flip", PlayMode.StopAll);	
	}
	
	public void Steal()
	{
		if (!SoundManager.Instance.CUTSOUNDS)
			BattleValue.Instance.audioSourceAll.PlayOneShot(BattleValue.Instance.stealSound);
		
		// The Steal clip restarts even if it is already playing.
		animation.Stop();
		animation.Play("Steal", PlayMode.StopAll);
	}

	public void WaitEndOfSteal()
	{
		StartCoroutine(_WaitEndOfSteal());
	}
	
	/// <summary>
	/// Polls each frame until the Steal clip's time reaches its length, and goes on at once if the
	/// clip is not playing. It then re-lights the stack if it is that halfboard's turn.
	/// </summary>
	private IEnumerator _WaitEndOfSteal ()
	{
		if (animation.IsPlaying("Steal"))
		{
			while (animation["Steal"].time < animation["Steal"].length)
			{
				yield return null;
			}
		}
		
		if (mStackRef.Halfboard.Id == ((LevelManager.Instance.CurrentState as LevelManager_State_Battle).CurrentTurn))
			mStackRef.UpdateGlow(true, false);
		
		yield return null;
	}
	#region Drag

	/// <summary>
	/// Enforces both the AP check and the per-turn steal limit.
	/// </summary>
	public bool CanDrag(int playerHalfboardId, bool isTooltip)
	{
		return CanDrag(playerHalfboardId, isTooltip, false, false);
	}
	
	/// <summary>
	/// The checks run in order and the first failure returns false, with a tooltip when isTooltip
	/// is set. isWhateverAP skips the AP checks and isWhateverStealLimit skips only the per-turn
	/// limit.
	/// </summary>
	public bool CanDrag(int playerHalfboardId, bool isTooltip, bool isWhateverAP, bool isWhateverStealLimit)
	{
		if (mAttackHandRef == null)
			return false;
		// Dragging is blocked while a selection, popup or helper is open, or while the level
		// sub-state is anything but idle.
		if (Manager<BattleData, BattleManager>.Instance.Current.IsSelecting || LevelManager.Instance.HasPopUp || LevelManager.Instance.CurrentSubState.GetType() != typeof(LevelManager_SubState_Idle) || (LevelManager.Instance.CurrentState as LevelManager_State_Battle).ShowHelper)
			return false;
			
		if (mStackRef.IsLocked || !mStackRef.IsMovable)
			return false;
		
		// A card on the mover's own board needs only the owner to have AP above 0.
		if (mStackRef.Halfboard.Id == playerHalfboardId)
		{
			if (mStackRef.Halfboard.Owner.ActionPoint > 0 || isWhateverAP)
				return true;
			else
			{
				if (isTooltip) GameManager.Instance.Tooltip.New("Not enough AP", UnityEngine.Color.black, 1);
				return false;
			}
		}
		else
		{
			if (Rules.steal_Allow)
			{
				// A limit of -1 disables each steal check. For example, with steal_LimitStack 2
				// and CardStolen 2, the steal is refused.
				if (Rules.steal_LimitStack != -1 && mStackRef.CardStolen >= Rules.steal_LimitStack)
				{
					if (isTooltip) GameManager.Instance.Tooltip.New("Steal limit per stack exceeded", UnityEngine.Color.black, 1);
					return false;
				}
				else if (Rules.steal_LimitTurn != -1 && !isWhateverStealLimit && (LevelManager.Instance.CurrentState as LevelManager_State_Battle).NbSteals >= Rules.steal_LimitTurn)
				{
					if (isTooltip) GameManager.Instance.Tooltip.New("Steal limit per turn exceeded", UnityEngine.Color.black, 1);	
					return false;
				}
				else if (Rules.steal_Cooldown != -1 && (LevelManager.Instance.CurrentState as LevelManager_State_Battle).NbRounds < Rules.steal_Cooldown)
				{
					if (isTooltip) GameManager.Instance.Tooltip.New("You cannot steal until " + Rules.steal_Cooldown + " rounds", UnityEngine.Color.black, 1);
					return false;
				}
				else
				{
					
					// ATTACK HAND
					if (!Rules.steal_AttackHand)
					{
						// When attack hands are protected, a hand with any combination or with
						// more than one card cannot be stolen.
						if (mAttackHandRef.Combination != CardCombination.None || mAttackHandRef.Count > 1)
						{
							if (isTooltip) GameManager.Instance.Tooltip.New("Can't steal attack hand", UnityEngine.Color.black, 1);
							return false;
						}
					}
					
					
					// Only the first card of an enemy hand can be taken.
					if (mId > 0)
					{
						if (isTooltip) GameManager.Instance.Tooltip.New("Can't split attack hand", UnityEngine.Color.black, 1);
						return false;
					}
					
					// The AP checked belongs to the stack owner's mEnemy, which is the side taking
					// the card.
					if (mStackRef.Halfboard.Owner.mEnemy.ActionPoint > 0 || isWhateverAP)
						return true;
						
					else
					{
						if (isTooltip) GameManager.Instance.Tooltip.New("Not enough AP", UnityEngine.Color.black, 1);
						return false;
					}
				}
				
			}
			else
			{
				if (isTooltip) GameManager.Instance.Tooltip.New("Cannot steal", UnityEngine.Color.black, 1);
				return false;
			}
		}
	}
    
	/// <summary>
	/// Unity calls this every frame while the mouse is held on the collider; holding Escape, click
	/// mode or a finished battle stops it.
	/// </summary>
	private void OnMouseDrag()
    {
		
		if (!Input.GetKey(KeyCode.Escape) && !GameManager.Instance.isClick && !Manager<BattleData, BattleManager>.Instance.Current.BattleEnded) 
		{
			if (LevelManager.Instance.HasVersus || (!LevelManager.Instance.HasVersus && (LevelManager.Instance.CurrentState as LevelManager_State_Battle).CurrentTurn == 0))
			{
				if (CanDrag((LevelManager.Instance.CurrentState as LevelManager_State_Battle).CurrentTurn, true) && mAttackHandRef.Count > 0)
				{
					// The first accepted frame starts the hand's drag from index 0, with the steal
					// flag set when the card's halfboard is not the current turn's; later frames
					// only move the hand.
					if (!mDragged)
					{
						if (!SoundManager.Instance.CUTSOUNDS)
							BattleValue.Instance.audioSourceAll.PlayOneShot(BattleValue.Instance.cardClickSound);
						
						mAttackHandRef.OnBeginDrag(0, (mStackRef.Halfboard.Id != (LevelManager.Instance.CurrentState as LevelManager_State_Battle).CurrentTurn));
						mDragged = true;
						
						if (mouseDragDelegate.delegateFunc != null)
							mouseDragDelegate.delegateFunc.Invoke(mouseDragDelegate.delegateParams);
					}
		
					// The cursor is clamped to the bounds in BattleValue before being passed to
					// the hand.
					Vector2 clampVector = Input.mousePosition;
					clampVector.x = Mathf.Clamp(clampVector.x, BattleValue.Instance.max.x, BattleValue.Instance.min.x);
					clampVector.y = Mathf.Clamp(clampVector.y, BattleValue.Instance.min.y, BattleValue.Instance.max.y);
					mAttackHandRef.OnDrag(clampVector.x, clampVector.y);
				}
			}
		}
		
    }
    #endregion
	
	
	/// <summary>
	/// Copies the suit material's texture from Resources and then picks the card face from a
	/// 3-column, 5-row grid. For example, Number 7 gives index 5, so x = 2/3 and y = 1 − 2/5 = 0.6;
	/// Number 2 gives (0, 0.8).
	/// </summary>
	public void UpdateTexture()
	{
		Renderer renderer = GetComponentInChildren<Renderer>();
		// A suit value not listed leaves the texture unchanged.
		switch (this.CardValue.Color) 
		{
			case (int)CardColor.Clubs:
				renderer.materials[0].mainTexture = (Resources.Load("Cards_Clubs") as Material).mainTexture;
			break;
			case (int)CardColor.Diamonds:
				renderer.materials[0].mainTexture = (Resources.Load("Cards_Diamonds") as Material).mainTexture;	
			break;
			case (int)CardColor.Hearts:
				renderer.materials[0].mainTexture = (Resources.Load("Cards_Hearts") as Material).mainTexture;	
			break;
			case (int)CardColor.Spades:
				renderer.materials[0].mainTexture = (Resources.Load("Cards_Spades") as Material).mainTexture;	
			break;	
		}
		Material currentMat = renderer.sharedMaterials[0];
		Vector2 offset = new Vector2((this.Number-2)%3/3.00f, 1.00f-((int)((this.Number-2)/3.00f)+1)/5.00f);
		currentMat.mainTextureOffset = offset;
	
	}
	
	/// <summary>
	/// Shifts the second material's texture by half its width when up, or to 0 when down, choosing
	/// one half of that texture.
	/// </summary>
	public void SetSide(bool up)
	{
		Renderer renderer = gameObject.GetComponentInChildren<Renderer>();
		if (up)
		{
			Material currentMat = renderer.materials[1];
			Vector2 offset = new Vector2(0.5f, 0);
			currentMat.mainTextureOffset = offset;
		}
		else
		{
			Material currentMat = renderer.materials[1];
			Vector2 offset = new Vector2(0, 0);
			currentMat.mainTextureOffset = offset;
		}
	}
	
	public override string ToString ()
	{
		return this.CardValue.ToString();
	}
	
	#region Animations
	/// <summary>
	/// The Bezier control point is (start + target) × 0.6666 + offset. For example, from (0,0,0) to
	/// (3,0,0) with no offset it is (2,0,0); OnEndGame's 0.3333 gives (1,0,0).
	/// </summary>
	public void OnBeginGame(float time, float delay, Vector3 position, Vector3 offset)
	{
		iTween.moveToBezierWorld(gameObject, time, delay, iTween.EasingType.easeOutExpo, (string)null, null, null, iTween.LoopType.none, false, null, new Vector3[3] { transform.position, ((transform.position + position) * 0.6666f) + offset, position});
	}
	
	public void OnEndGame(float time, float delay, Vector3 position, Vector3 offset)
	{
		UpdateGlow(false);
		
		iTween.moveToBezierWorld(gameObject, time, delay, iTween.EasingType.easeOutExpo, (string)null, null, null, iTween.LoopType.none, false, null, new Vector3[3] { transform.position, ((transform.position + position) * 0.3333f) + offset, position});
	}
	
	/// <summary>
	/// Builds the glow from the QuadLine prefab on first use, under the renderer, in local space
	/// and hidden. Its corners are reset on every call, hidden or not.
	/// </summary>
	public void UpdateGlow(bool visible)
	{
		if (!glow)
		{
			glow = (Instantiate(Resources.Load("QuadLine")) as GameObject).GetComponent<QuadRenderer>();
			glow.gameObject.transform.parent = renderer.gameObject.transform;
			glow.transform.localPosition = Vector3.zero;
			glow.transform.localScale = new Vector3(0.96525097f, 0.96525097f, 1);
			glow.isWorldSpace = false;
			glow.SetColor(UnityEngine.Color.blue);
			glow.gameObject.SetActiveRecursively(false);
		}
		glow.topleft = CardStack.SetZ(mBottomRightOffset, 0);
		glow.bottomRight = CardStack.SetZ(mTopLeftOffset, 0);
		glow.UpdatePos();
		glow.gameObject.SetActiveRecursively(visible);
		
		if (visible)
		{	
			glow.SetWidth(0.15f);
			glow.SetTexture((LevelManager.Instance.CurrentState as LevelManager_State_Battle).CurrentTurn == 0 ? QuadRenderer.QuadGlowType.PlayerGlow : QuadRenderer.QuadGlowType.EnemyGlow);
		}
	}
	
	/// <summary>
	/// Outlines a run of cards: the far corner is lastDraggedCard's corner offset plus that card's
	/// position relative to this one. Corners are set only when visible; click mode draws it wider,
	/// slightly forward in z, with the large texture.
	/// </summary>
	public void UpdateGlow(bool visible, Card lastDraggedCard)
	{
		if (!glow)
		{
			glow = (Instantiate(Resources.Load("QuadLine")) as GameObject).GetComponent<QuadRenderer>();
			glow.gameObject.transform.parent = renderer.gameObject.transform;
			glow.transform.localPosition = Vector3.zero;
			glow.transform.localScale = new Vector3(0.96525097f, 0.96525097f, 1);
			glow.isWorldSpace = false;
			glow.SetColor(UnityEngine.Color.blue);
			glow.gameObject.SetActiveRecursively(false);
		}
		glow.gameObject.SetActiveRecursively(visible);
		
		if (visible)
		{	
			if (GameManager.Instance.isClick)
			{
				glow.topleft = CardStack.SetZ(mTopLeftOffset, -0.05f);
				glow.bottomRight = CardStack.SetZ(lastDraggedCard.mBottomRightOffset + (lastDraggedCard.transform.position - transform.position), -0.05f);
				glow.SetWidth(0.18f);
				glow.SetTexture((LevelManager.Instance.CurrentState as LevelManager_State_Battle).CurrentTurn == 0 ? QuadRenderer.QuadGlowType.PlayerLargeGlow : QuadRenderer.QuadGlowType.EnemyLargeGlow);
			}
			else
			{
				glow.topleft = CardStack.SetZ(mTopLeftOffset, 0);
				glow.bottomRight = CardStack.SetZ(lastDraggedCard.mBottomRightOffset + (lastDraggedCard.transform.position - transform.position), 0);
				glow.SetWidth(0.15f);
				glow.SetTexture((LevelManager.Instance.CurrentState as LevelManager_State_Battle).CurrentTurn == 0 ? QuadRenderer.QuadGlowType.PlayerGlow : QuadRenderer.QuadGlowType.EnemyGlow);
			}
			glow.UpdatePos();
		}
	}
	
	public static void StartPokerBlitzAnimation(CardStack moveFrom, CardStack moveTo)
	{
        // Nothing happens when the target stack is empty; otherwise the tracer runs from the first
        // dragged card to the target's first card.
        if (moveTo.Cards.Count > 0)
        {
            Card.StartPokerBlitzAnimation(
                moveFrom.AttackHand.GetDraggedCards()[0].transform.position,
                moveTo.Cards[0].transform.position);
        }
	}
	
	public static void StartPokerBlitzAnimation(Vector3 from, Vector3 to)
	{
		// Both ends and the board-centre waypoint are raised by 1 in z, and the tracer takes 0.5
		// seconds.
		from.z += 1;
		to.z += 1;
		
		GameObject tracer = Instantiate(Resources.Load("StealTracer") as GameObject) as GameObject;
		tracer.transform.position = from;

		List<Vector3> path = new List<Vector3> {new Vector3(BattleValue.Instance.CenterPokerBoard.transform.position.x, BattleValue.Instance.CenterPokerBoard.transform.position.y, BattleValue.Instance.CenterPokerBoard.transform.position.z + 1), to};
		iTween.moveToBezier(tracer, 0.5f, 0, path);
	}
	#endregion
	
	/// <summary>
	/// Lets a Card be used as its numeric Value; a null Card throws.
	/// </summary>
	public static implicit operator int(Card value)
	{
		return value.Value;
	}
	#endregion
}
