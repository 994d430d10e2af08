/*
 * Handles mouse input and per-frame state for a power card's action button, on behalf of the card
 * object in mParent. Update recomputes whether the action is locked, rewrites the parent's ability
 * label and border, and counts down mActivationLocked; the click handlers read that state. A click
 * on a card the zoom controller already has selected starts ActivatePowercard at once. Otherwise,
 * a click on the owner's turn opens a half-second window in which a second press activates the
 * card. ActivatePowercard re-checks battle state and the action's own conditions, then unzooms,
 * waits, and calls OnActivate; most refusals play a fumble sound.
 */
using UnityEngine;
using System.Collections;

public class PowerCardActionButton : MonoBehaviour
{
    const string GLOW_IDLE = "VFX_SelectionGlow_idle";
    const string GLOW_PLAY = "VFX_SelectionGlow";
    /// <summary>
    /// Seconds that activation stays blocked after a click on an already-selected card. The
    /// double-click path uses 1.5 instead.
    /// </summary>
    const float LOCKDELAY = 2.0f;

    private float mLockCountdown = 0;

    public PowerCardObject mParent;
    public PowerCardAction mAction;

    public Color mUnlockColor;
    public Color mLockColor;
		
		private bool mDisabled;
		private string mLockedText;

		/// <summary>
		/// Set when Update writes a special label. The later branches use it to restore the action
		/// name and white colour once, not every frame.
		/// </summary>
		private bool hasChanged = false;
		
		/// <summary>
		/// Lock result from the latest Update. It decides the hover glow, the border, and whether a
		/// double-click unzooms.
		/// </summary>
		private bool locked;
		
		private bool mActivationLocked;
		
		/// <summary>
		/// True while the double-click window is open. During that time, further mouse-ups and
		/// TrapClicks calls are ignored.
		/// </summary>
		private bool testDoubleClick = false;
		
		#region MonoBehaviour

		void Awake()
    {

    }

    void OnMouseEnter()
    {
			if (mDisabled) return;


			if (LevelManager.Instance.IsFleeing || LevelManager.Instance.InDoomSelection) return;

			mParent.isMouseOver = true;
			if (!SoundManager.Instance.CUTSOUNDS) BattleValue.Instance.audioSourceAll.PlayOneShot(Resources.Load("Powercard/Power_Card_Mouseover", typeof(AudioClip)) as AudioClip);
       
			// Stops the parent's running coroutines before hover effects. Ripple and glow happen
			// only on the owner's turn, and only when the owner's halfboard Id is 0.
			mParent.StopAllCoroutines();
        
				if ((LevelManager.Instance.CurrentState as LevelManager_State_Battle).CurrentTurn == mParent.mCurrentOwner.mHalfboard.Id && mParent.mCurrentOwner.mHalfboard.Id == 0)
				{
					mParent.RippleCard();
				
					if (!locked && mAction != null)
					{
						mParent.mGlow.animation.Play(GLOW_PLAY);
					}
				}
		}

		public void Start()
		{
			if(mAction != null)
			{
				// Formats the looked-up string with the action name once. Update shows the result
				// when the card is locked.
				mLockedText = string.Format (StringTable.Instance.GetString ("2a85b608ce75368b6e1dca1bf261735e"), mAction.Name);
			}
		}

    void OnMouseExit()
    {
			if (mDisabled) return;

			if (LevelManager.Instance.IsFleeing || LevelManager.Instance.InDoomSelection) return;
			
			mParent.isMouseOver = false;
			mParent.mGlow.animation.Play(GLOW_IDLE);
    }

    void Update()
    {
        // Compares exact types, so any other state, a subclass included, skips the whole update.
        if (mParent == null || LevelManager.Instance.CurrentState.GetType() != typeof(LevelManager_State_Battle)) return;

        if (mActivationLocked)
        {
			// Counts down each frame. A 2.0 second lock clears after about 120 frames at 60 frames
			// per second.
			if ((mLockCountdown -= Time.deltaTime) <= 0)
			{
				Debug.Log ("Unlocked!");
				mActivationLocked = false;	
			}
        }

        if (mAction != null)
        {
			// Branches run in priority order: the first three always write a special label and set
			// hasChanged, and the rest restore the name only if an earlier frame changed it. For
			// example, a card that stops being locked but whose cost is unmet gets its name back
			// in white on the next frame and stays locked.
			locked = false;

			// check if he is on doom selection 
			if (HasDoomCardActionException(mAction))
			{
				locked = true;
				hasChanged = true;
				mParent.mAbilityN.text = StringTable.Instance.GetString("0a3c3b0ffdb390b329567dd4c6fd123b");  
				mParent.mAbilityN.renderer.material.color = Color.white;
			}
			else if (mAction.IsActivated)
			{
					locked = true;
					hasChanged = true;
					mParent.mAbilityN.text = StringTable.Instance.GetString("a6b2b00082f2d3a2e2fb0fe20fd8c153");
					mParent.mAbilityN.renderer.material.color = Color.white;
            }
            else if (mAction.Card.IsLocked)
            {
				hasChanged = true;
					locked = true;
				mParent.mAbilityN.text = mLockedText;
					mParent.mAbilityN.renderer.material.color = Color.red;
            }
            else if (mAction.IsFull())
            {
                locked = true;
                if (hasChanged)
                {
                    hasChanged = false;
                    mParent.mAbilityN.text = mAction.Name;
                    mParent.mAbilityN.renderer.material.color = Color.white;
                }
            }
            else if (!mAction.Cost.HasRequirements(mParent.mCurrentOwner))
            {				
                locked = true;
                if (hasChanged)
                {
                    hasChanged = false;
                    mParent.mAbilityN.text = mAction.Name;
                    mParent.mAbilityN.renderer.material.color = Color.white;
                }
            }
            else if (mParent.mPowerCardBaseRef.Usable && mParent.mUsesCount <= 0)
            {
                locked = true;
                if (hasChanged)
                {
                    hasChanged = false;
                    mParent.mAbilityN.text =  mAction.Name;
                    mParent.mAbilityN.renderer.material.color = Color.white;
                }
            }
			else if ((LevelManager.Instance.CurrentState as LevelManager_State_Battle).CurrentTurn != mParent.mCurrentOwner.mHalfboard.Id)
			{
				locked = true;
				if (hasChanged)
				{
					hasChanged = false;
					mParent.mAbilityN.text = mAction.Name;
					mParent.mAbilityN.renderer.material.color = Color.white;
				}
			}	
            else if (hasChanged)
            {
                hasChanged = false;
				mParent.mAbilityN.text = mAction.Name;
				mParent.mAbilityN.renderer.material.color = Color.white;
            }


			// Locked buttons get a gray border; otherwise the parent's default border is reapplied
			// each frame.
			if (locked) 
			{
				mParent.ChangeBorder (PowercardBorder.GRAY);
			} 
			else 
			{
				mParent.ChangeBorder (mParent.DefaultBorder);
			}
        }
    }

	private bool HasDoomCardActionException(PowerCardAction pca)
	{
		// Reads only the first effect, so Effects must not be empty. A first effect that is not a
		// Lock never counts.
		Lock l = pca.Effects[0] as Lock;
		
		if(l != null && !l.CanActivate())
		{
			return true;
		}
		
		return false;
	}
	
    void OnMouseUp()
    {
        if (mActivationLocked) return;
			if (mDisabled) return;

			if (LevelManager.Instance.IsFleeing || LevelManager.Instance.InDoomSelection) return;

        if (mParent == null || mAction == null) return;

        // Selection and the click sound happen before the type check. Secret and None cards are
        // therefore still selected, but never activated.
        mParent.OnSelected();

        if (!SoundManager.Instance.CUTSOUNDS) BattleValue.Instance.audioSourceAll.PlayOneShot(Resources.Load("Powercard/Power_Card_Mouseclick", typeof(AudioClip)) as AudioClip);

        if (mAction.Card.Type == PowerCardType.Secret || mAction.Card.Type == PowerCardType.None) return;

        if (mParent.LockActionButton) return;

			// While the double-click window is open, the second press is caught by
			// trapDoubleClicks, not here.
			if (testDoubleClick) return;

        if (BattleValue.Instance.zoomController.isCardSelected(mParent))
        {
			// && binds tighter than ||, so this passes in versus mode, or outside versus mode when
			// the owner's halfboard Id is 0.
			if (!LevelManager.Instance.HasVersus && mParent.mCurrentOwner.mHalfboard.Id == 0 || LevelManager.Instance.HasVersus)
			{
				if ((LevelManager.Instance.CurrentState as LevelManager_State_Battle).CurrentTurn == mParent.mCurrentOwner.mHalfboard.Id && !mActivationLocked)
				{
					mLockCountdown = LOCKDELAY;
					mActivationLocked = true;
	            	StartCoroutine(ActivatePowercard());
				}
			}            
        }
        else if (!LevelManager.Instance.HasVersus && (LevelManager.Instance.CurrentState as LevelManager_State_Battle).CurrentTurn == 0 || LevelManager.Instance.HasVersus)
		{
			// Outside versus mode, only turn 0 gets here. The double-click window opens only on
			// the owner's turn, while the parent's MouseUp runs either way.
			if ((LevelManager.Instance.CurrentState as LevelManager_State_Battle).CurrentTurn == mParent.mCurrentOwner.mHalfboard.Id)
			{
				TrapClicks(); 
			}
			
			mParent.MouseUp();
		}		
	}
		#endregion
	
		public void TrapClicks()
		{
			if (testDoubleClick) return;
			StartCoroutine (trapDoubleClicks(0.5f));
		}
		
		private IEnumerator trapDoubleClicks(float timer)
		{
			testDoubleClick = true;
			
			bool activateCard = false;
			
			float endTimer = Time.time + timer;
			
			// Polls once per frame until the window ends. A press that arrives with no activation
			// lock sets a 1.5 second lock and starts ActivatePowercard, so only one activation
			// begins per lock.
			while (Time.time < endTimer)
			{
				if (Input.GetMouseButtonDown(0) && !mActivationLocked)
				{
					mLockCountdown = 1.5f;
					mActivationLocked = true;
						StartCoroutine(ActivatePowercard());
						
						// The unzoom after the window happens only if the last Update left the
						// button unlocked.
						if (!locked)
					activateCard = true;
				}
				
				yield return null;
			}
			
			if (activateCard)
				BattleValue.Instance.zoomController.UnzoomPC(mParent);
			
			testDoubleClick = false;
		}

		private bool HasUseRequirement()
    {
			// Cards that are not Usable always pass. Usable cards need at least one remaining use,
			// so Usable with mUsesCount 0 fails.
			return !mParent.mPowerCardBaseRef.Usable || mParent.mUsesCount > 0;
    }

		public void Disable(bool state)
		{
			mDisabled = state;
		}

		private bool HasDoomLockException()
		{
			// True only when this card is a Runic DOOM card and its owner's character has an
			// attack whose effect comes from a Runic DOOM card. ActivatePowercard then stops
			// without a sound or tooltip.
			if (mParent.mPowerCardBaseRef.Type != PowerCardType.Runic)
				return false;
			
			if (mParent.mPowerCardBaseRef.RunicType != "DOOM")
				return false;
			
			if (mParent.mPowerCardBaseRef.Owner.mChararacter.mAttack.Count > 0)
			{
				foreach (PlayerAttack pa in mParent.mPowerCardBaseRef.Owner.mChararacter.mAttack)
				{
					if (pa.effect != null && pa.effect.Action.Card.Type == PowerCardType.Runic && pa.effect.Action.Card.RunicType == "DOOM")
						return true;
				}
			}
			
			return false;
		}
		#region Coroutines

		public IEnumerator ActivatePowercard()
		{
			// A card already selected on the halfboard is deselected and its glows updated, even
			// if activation is refused below.
			if (GameManager.Instance.isClick && Halfboard.SelectedCard != null)
				{
					Halfboard.SelectedCard.UpdateGlow(false);
					Halfboard.SelectedCard.AttackHand.Stack.UpdateGlow(true, false);
					Halfboard.SelectedCard = null;
				}
				// If any of these battle-state or card checks fails, the coroutine ends with no
				// sound or tooltip.
				if (!Manager<BattleData, BattleManager>.Instance.Current.IsSelecting && !LevelManager.Instance.HasPopUp && LevelManager.Instance.CurrentSubState.GetType() == typeof(LevelManager_SubState_Idle) && !(LevelManager.Instance.CurrentState as LevelManager_State_Battle).ShowHelper && mAction != null && !HasDoomLockException() && HasUseRequirement())
				{
					if (mAction.Cost.HasRequirements(mParent.mCurrentOwner))
					{
               
	                	if (!mAction.IsActivated)
	                	{
	                    	if (!mAction.Card.IsLocked)
	                    	{
	                        	if (!mAction.IsFull())
	                        	{
									if (mAction.GetActionType() == (int)AI_PowerCard_State.Heal)
									{
										// Heal actions are refused with a tooltip when current
										// health is at or above the maximum.
										if (mParent.mCurrentOwner.Health >= mParent.mCurrentOwner.MaxHealth)
										{
											GameManager.Instance.Tooltip.New("Health Already Full", Color.black, 1.0f);
										}
										else
										{
											// tutorial point
											if (mParent.mCurrentOwner is PlayerController)
												mParent.mCurrentOwner.OnPowerCardUsed();
											
											BattleValue.Instance.zoomController.UnzoomPC(mParent);
		                                	// The zoom is undone first, and OnActivate runs only
		                                	// after the 0.3 second wait.
		                                	yield return new WaitForSeconds(0.3f);
		                                	mAction.OnActivate(); 
										}
									}
									else
									{
										// tutorial point
										if (mParent.mCurrentOwner is PlayerController)
											mParent.mCurrentOwner.OnPowerCardUsed();
											
			                            BattleValue.Instance.zoomController.UnzoomPC(mParent);
			                            yield return new WaitForSeconds(0.3f);
			                            mAction.OnActivate(); 
									}
	                        	}
	                        	else
	                        	{
	                            	// Each refusal in this chain plays the same fumble clip at the
	                            	// world origin, unless sounds are cut.
	                            	if (!SoundManager.Instance.CUTSOUNDS)  AudioSource.PlayClipAtPoint(Resources.Load("Pokerblitz_Fumble_Activation", typeof(AudioClip)) as AudioClip, Vector3.zero);
	                        	}
	                    	}
	                    	else
	                    	{
	                        	if (!SoundManager.Instance.CUTSOUNDS) AudioSource.PlayClipAtPoint(Resources.Load("Pokerblitz_Fumble_Activation", typeof(AudioClip)) as AudioClip, Vector3.zero);
	                    	}
	                	}
	                	else
	                	{
	                    	if (!SoundManager.Instance.CUTSOUNDS) AudioSource.PlayClipAtPoint(Resources.Load("Pokerblitz_Fumble_Activation", typeof(AudioClip)) as AudioClip, Vector3.zero);
	                    	// A recharging card also shows its cooldown's CurrentDuration in the
	                    	// tooltip.
	                    	GameManager.Instance.Tooltip.New(string.Format("Card is recharging ({0} Rounds remaining)",mAction.Cooldown.CurrentDuration), Color.black, 1.0f);
	                	}
					}
					else
					{
						if (!SoundManager.Instance.CUTSOUNDS) AudioSource.PlayClipAtPoint(Resources.Load("Pokerblitz_Fumble_Activation", typeof(AudioClip)) as AudioClip, Vector3.zero);
					}
				}
			}
			#endregion
}
