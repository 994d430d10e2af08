/*
 * Runs one player's side of a battle board: seven card stacks dealt from a deck, the power cards
 * drawn from the owner's inventory, an end-turn button and the avatar. Start must run after Owner
 * and the deck are set, because it deals the stacks, builds the power cards and wires the avatar
 * to the owner. The Place and Remove coroutines animate cards in and out and raise the two
 * Distributed flags when their timed waits end. AddPowerCard checks those flags to decide whether
 * to animate a new card at once. The turn, stage and conversation hooks forward to every stack and
 * show or hide this side's objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using Object = UnityEngine.Object;

public class Halfboard
{
    QuadRenderer glow;
    QuadRenderer glowWhenZoom;
    /// <summary>
    /// Static, so both boards share one selection; end of turn and end of game clear its glow and
    /// reset it to null.
    /// </summary>
    public static Card SelectedCard;

    private GameObject mAvatar = null;
    /// <summary>
    /// Set while PlacePowerCardsDuringGame runs, so AddPowerCard does not start a second placement
    /// coroutine over it.
    /// </summary>
    private bool isPlacingCardsDuringGame = false;
    private int mId;
    private CardStack[] mStacks = null;
    public List<PowerCardObject> mPowercards = new List<PowerCardObject>();
    private Deck mDeck = null;
    private Controller mController = null;
    private GameObject mEndTurnButton = null;
    private bool mIsLoaded = false;
	
	/// <summary>
	/// Number of stacks, which also fixes the deal: stacks get 1 to 7 cards, 28 in all.
	/// </summary>
	private static int NbStacks = 7;
    /// <summary>
    /// False while power cards are being animated in or out, true once the last wait ends;
    /// AddPowerCard only animates new cards straight away when this is true.
    /// </summary>
    public bool isPowerCardDistributed = false;
    public bool isPokerblitzDistributed = false;
	
	//accessors
    public CardStack[] Stacks { get { return mStacks; } }
    public bool Loaded { get { return mIsLoaded; } set { mIsLoaded = value; } }
    public Controller Owner { get { return mController; } set { mController = value; } }
    public int Id { get { return mId; } }
    public Deck Deck { get { return mDeck; } }
    public Rules Rules { get { return Manager<BattleData, BattleManager>.Instance.Current.Rules; } }


    /// <summary>
    /// Each stack gets its index and a back-reference to this board; the deck starts empty until
    /// PreSetPokerblitzCards replaces it.
    /// </summary>
    public Halfboard(int id)
    {
        mId = id;
        mDeck = new Deck();
        mStacks = new CardStack[ NbStacks ];
        for (int i = 0; i < NbStacks; i++)
        {
            mStacks[ i ] = new CardStack( i );
            mStacks[ i ].Halfboard = this;
        }
    }
	
    public void Lock( bool isLock )
    {
        for (int i = 0; i < NbStacks; i++)
        {
            if (mStacks[ i ] != null)
                mStacks[ i ].Lock( isLock );
        }
    }

    public void SetMovable( bool movable )
    {
        for (int i = 0; i < NbStacks; i++)
        {
            if (mStacks[ i ] != null)
                mStacks[ i ].SetMovable( movable );
        }
    }
	
    /// <summary>
    /// Must be called before Start, since CreatePokerblitzCards draws every card from this deck.
    /// </summary>
    public void PreSetPokerblitzCards(Deck preSet)
	{
		mDeck = preSet;
    }
	
    /// <summary>
    /// Deals the triangular layout: pass i adds one card to every stack from i onward, so stack j
    /// receives j+1 cards. For example stack 0 gets 1 card and stack 6 gets 7, which is 28 draws in
    /// all. Cards start at this player's distributor position and are only placed visually by
    /// PlacePokerblitzCards.
    /// </summary>
    public void CreatePokerblitzCards()
    {
        Vector3 pos = (mId == 0) ? BattleValue.Instance.PokerBlitzDistributorP1.Position : BattleValue.Instance.PokerBlitzDistributorP2.Position;
        for (int i = 0; i < NbStacks; i++)
        {
            for (int j = i; j < NbStacks; j++)
            {
                Card card = mDeck.GetNextCard();
                card.SetSide( mId == 0 );
                mStacks[ j ].AddCardOnTop( card, pos );
            }
        }
    }

    /// <summary>
    /// Uses half the normal place time and staggers each card by DelayBetweenCards, going stack by
    /// stack. Within a stack it sends the attack-hand cards first, then the stack cards, both from
    /// top to bottom. The coroutine waits for the last card's delay plus its travel time before
    /// setting the flag back to true, so the flag marks that the sequence has finished.
    /// </summary>
    public IEnumerator RemovePokerblitzCards()
    {
        float time = 0.0f;
        float timeToPlace = BattleValue.Instance.TimeToPlace / 2;
        SoundManager.Instance.DelayPlaySound( "Pokerblitz_Game_End_Card_Remove_sequence", false, 0 );
        isPokerblitzDistributed = false;

        Vector3 pos = (mId == 0) ? BattleValue.Instance.PokerBlitzDistributorP1.Position : BattleValue.Instance.PokerBlitzDistributorP2.Position;
        // Player 0 uses a Y offset of +2 and the other player -2; both use Z +2.
        Vector3 playerOffset = new Vector3( 0, 0, 0 );
        if (mId == 0)
            playerOffset = new Vector3( 0, 2, 2 );
        else
            playerOffset = new Vector3( 0, -2, 2 );

        for (int i = 0; i < NbStacks; i++)
        {
            mStacks[ i ].UpdateGlow( false, false );
			
			//Rush AttackHand
            for (int j = mStacks[ i ].GetAttackHand().Count - 1; j >= 0; j--)
            {
                mStacks[ i ].AttackHand.RemoveButton();
                mStacks[ i ].GetAttackHand().Cards[ j ].UpdateGlow( false );
                mStacks[ i ].GetAttackHand().Cards[ j ].OnEndGame( timeToPlace, time, pos, playerOffset );
                time += BattleValue.Instance.DelayBetweenCards;
            }

            //Rush Stack
            for (int j = mStacks[ i ].Count - 1; j >= 0; j--)
            {
                mStacks[ i ].Cards[ j ].OnEndGame( timeToPlace, time, pos, playerOffset );
                time += BattleValue.Instance.DelayBetweenCards;
            }
        }
        yield return new WaitForSeconds(timeToPlace + time);

        isPokerblitzDistributed = true;
    }

    /// <summary>
    /// True when any stack holds a full attack hand (MaxCards) whose combination is not None;
    /// stacks with a null hand are skipped.
    /// </summary>
    public bool HasAttackHand()
    {
        foreach (CardStack stack in mStacks)
        {
            if (stack.AttackHand != null && stack.AttackHand.Count == AttackHand.MaxCards && stack.AttackHand.Combination != CardCombination.None)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Sorts the inventory first, then sends every power card back to the distributor with the same
    /// staggered timing and empties the list. With no power cards the flag is set true with no
    /// wait.
    /// </summary>
    public IEnumerator RemovePowerCards()
    {
        Debug.Log( "HBID = " + Id );
        mController.mInventory.SortDeck();
        isPowerCardDistributed = false;

        if (mPowercards.Count > 0)
        {
            float time = 0.0f;
            Vector3 pos = (mId == 0) ? BattleValue.Instance.PowerCardsDistributorP1.Position : BattleValue.Instance.PowerCardsDistributorP2.Position;
            float timeToPlace = BattleValue.Instance.TimeToPlace / 2;
            for (int i = 0; i < mPowercards.Count; i++)
            {
                mPowercards[ i ].OnEndGame( timeToPlace, time, pos );
                time += BattleValue.Instance.DelayBetweenCards;
            }
            mPowercards.Clear();
            yield return new WaitForSeconds(timeToPlace + time);
        }
        isPowerCardDistributed = true;
    }

    /// <summary>
    /// Walks the deal row by row. Row y visits stacks y to 6 and moves Cards[y], which always
    /// exists because stack x holds x+1 cards and x ≥ y. Row 0 therefore covers all 7 stacks, row 1
    /// covers stacks 1 to 6, and so on. Each of the 28 moves starts DelayBetweenCards later than
    /// the previous one, and the deal sound plays only once, from player 0.
    /// </summary>
    public IEnumerator PlacePokerblitzCards()
    {
        if (mId == 0)
        {
            SoundManager.Instance.PlaySound( "Pokerblitz_Game_Start_Card_Deal_sequence", false );
        }
        float time = 0.0f;
        float timeToPlace = BattleValue.Instance.TimeToPlace;
        Vector3 playerOffset = new Vector3( 0, 0, 0 );
        if (mId == 0)
            playerOffset = new Vector3( 0, 2, 2 );
        else
            playerOffset = new Vector3( 0, -2, 2 );
        for (int y = 0; y < NbStacks; y++)
        {
            for (int x = y; x < NbStacks; x++)
            {
                mStacks[ x ].Cards[ y ].OnBeginGame( timeToPlace, time, BattleValue.CalculatePokerBlitzCardPosition( x, y, (mId == 0) ), playerOffset );
                time += BattleValue.Instance.DelayBetweenCards;
            }
        }
        yield return new WaitForSeconds(timeToPlace + time);
        isPokerblitzDistributed = true;
    }
	
    /// <summary>
    /// Replaces the list, so any earlier power-card objects are no longer tracked here. Player 0
    /// always gets cards, and player 1 only when the battle has an enemy deck. Indices count down
    /// from the last slot and skip null slots: with 4 slots where slot 1 is null, slots 0, 2 and 3
    /// get indices 3, 2 and 1.
    /// </summary>
    public void CreatePowerCards()
    {
        mPowercards = new List<PowerCardObject>();
        Vector3 pos = (mId == 0) ? BattleValue.Instance.PowerCardsDistributorP1.Position : BattleValue.Instance.PowerCardsDistributorP2.Position;
        if ((mId == 1 && Manager<BattleData, BattleManager>.Instance.Current.EnemyDeckAvailable) || (mId == 0))
        {
            int index = Owner.mInventory.mDecks.Count - 1;
            for (int i = 0; i < Owner.mInventory.mDecks.Count; i++)
            {
                if (Owner.mInventory.mDecks[ i ] != null)
                {
                    AddPowerCard( Owner.mInventory.mDecks[ i ], index, pos );
                    index--;
                }
            }
        }
    }

    /// <summary>
    /// Waits one frame, then waits until no conversation or window is open, then waits another half
    /// second. Placement begins at list position index, and slot i starts at Count-1-index and
    /// counts down in the same way as PlacePowerCards. With 5 deck slots and index 2, the cards
    /// from position 2 onward go to slots 2, 1, 0. mPowercards.Count is read when the loop runs, so
    /// cards added during the waits are placed too.
    /// </summary>
    public IEnumerator PlacePowerCardsDuringGame(int index)
    {
        isPlacingCardsDuringGame = true;
        yield return null;

        while (LevelManager.Instance.HasConversation || LevelManager.Instance.CurrentWindow != null)
        {
            yield return null;
        }
        yield return new WaitForSeconds(0.5f);

        float time = 0.0f;
        float timeToPlace = BattleValue.Instance.TimeToPlace;
        int i = Owner.mInventory.mDecks.Count - 1 - index;
        for (int j = index; j < mPowercards.Count; j++)
        {
            mPowercards[ j ].OnBeginGame( timeToPlace, time, BattleValue.CalculatePowerCardPosition( i, mId == 0 ) );
            time += BattleValue.Instance.DelayBetweenCards;
            i--;
        }
        yield return new WaitForSeconds(timeToPlace + time);

        isPlacingCardsDuringGame = false;
    }

    /// <summary>
    /// Lays the cards out from the highest slot down: the first card goes to slot Count-1, the next
    /// to Count-2, and so on. The flag turns true only after the final card's delay plus travel
    /// time.
    /// </summary>
    public IEnumerator PlacePowerCards()
    {
        if (mPowercards.Count > 0)
        {
            float time = 0.0f;
            float timeToPlace = BattleValue.Instance.TimeToPlace;
            int i = Owner.mInventory.mDecks.Count - 1;
            for (int j = 0; j < mPowercards.Count; j++)
            {
                mPowercards[ j ].OnBeginGame( timeToPlace, time, BattleValue.CalculatePowerCardPosition( i, mId == 0 ) );
                time += BattleValue.Instance.DelayBetweenCards;
                i--;
            }
            yield return new WaitForSeconds(timeToPlace + time);
        }
        isPowerCardDistributed = true;
    }

    /// <summary>
    /// Resets both flags, then deals and builds the power cards before creating the scene objects.
    /// Owner must already be set, because this reads its inventory and links its character.
    /// </summary>
    public void Start()
    {
		isPowerCardDistributed = false;
		isPokerblitzDistributed = false;
        CreatePokerblitzCards();
        CreatePowerCards();

        // endTurnButton
        mEndTurnButton = Object.Instantiate( (mId == 0) ? BattleValue.Instance.EndTurnButton1 : BattleValue.Instance.EndTurnButton2, (mId == 0) ? BattleValue.Instance.EndTurnPlayer1.Position : BattleValue.Instance.EndTurnPlayer2.Position, Quaternion.identity ) as GameObject;
        // The button is created hidden; OnNewTurn or ShowEndTurnButton reveal it.
        mEndTurnButton.gameObject.transform.Rotate( 270, 0, 0 );
		
        mEndTurnButton.gameObject.SetActiveRecursively( false );
		
		
        // Avatar
        mAvatar = Object.Instantiate( (mId == 0) ? Resources.Load( "changeling" ) : Resources.Load( Manager<BattleData, BattleManager>.Instance.Current.Avatar.MeshID ), (mId == 0) ? BattleValue.Instance.AvatarPlayer1.Position : BattleValue.Instance.AvatarPlayer2.Position, (mId == 0) ? BattleValue.Instance.AvatarPlayer1.transform.rotation : BattleValue.Instance.AvatarPlayer2.transform.rotation) as GameObject;
		
		//Layer
        mAvatar.layer = (mId == 0) ? 17 : 18;
        // The root gets its layer above and this call repeats it down the whole child hierarchy:
        // layer 17 for player 0 and 18 otherwise.
        RecursiveAvatarLayerSetup( mAvatar );
		
		
        // Links the avatar's Character to the owner and to this board both ways; OnNewTurn relies
        // on this through Owner.mChararacter.
        Owner.mChararacter = mAvatar.GetComponent<Character>();
        Owner.mChararacter.Owner = Owner;
        Owner.mChararacter.mCHalfboard = this;
		
		//Correctif bug
        if (mId == 1)
        {
            Vector3 tmp = mAvatar.transform.localScale;
            // Negating only the X scale mirrors the second player's avatar; Y and Z keep their
            // values.
            mAvatar.transform.localScale = new Vector3(tmp.x *= -1, tmp.y *= 1, tmp.z *= 1);
        }

        (mId == 0 ? BattleValue.Instance.Player1 : BattleValue.Instance.Player2).Controller = Owner;
        Array.ForEach( mStacks, (CardStack stack) => stack.Start() );
        
		
        // done
        mIsLoaded = true;
    }
    /// <summary>
    /// Never reset in this class, so the sheen runs at most once for each board.
    /// </summary>
    bool sheened = false;
    /// <summary>
    /// After half a second, sheens the first attack-hand card of each stack that has one, with a
    /// 0.1 second pause after every stack, including empty ones.
    /// </summary>
    private IEnumerator SheenAllTopPokerblitzCards()
    {
        if (!sheened)
        {
            sheened = true;
         
            yield return new WaitForSeconds(.5f);
            CardStack[] stackList = this.mStacks;
            int cardStackLength = stackList.Length;
            for (int i = 0; i < cardStackLength; i++)
            {
                CardStack cardStack = stackList[ i ];
                if (cardStack.AttackHand.Cards.Count > 0)
                    if (cardStack.AttackHand.Cards[ 0 ].cardSheen != null)
                    {
                        cardStack.AttackHand.Cards[ 0 ].cardSheen.SetActiveRecursively( true );
                        cardStack.AttackHand.Cards[ 0 ].cardSheen.GetComponent<CardSheen>().PlaySheen();
                    }

                yield return new WaitForSeconds(.1f);
            }
        }
    }

    private void RecursiveAvatarLayerSetup( GameObject parent )
    {
        foreach (Transform child in parent.transform)
        {
            child.gameObject.layer = (mId == 0) ? 17 : 18;
            RecursiveAvatarLayerSetup( child.gameObject );
        }
    }


    /// <summary>
    /// Halfboard is not a MonoBehaviour, so both removal coroutines run on GameManager; they run
    /// side by side and each resets its own flag.
    /// </summary>
    public void OnEndGame()
    {
        if (SelectedCard != null)
        {
            SelectedCard.UpdateGlow( false );
            SelectedCard = null;
        }
        Object.Destroy( mEndTurnButton );
        GameManager.Instance.StartCoroutine( RemovePokerblitzCards() );
        GameManager.Instance.StartCoroutine( RemovePowerCards() );
    }

    /// <summary>
    /// Null items are ignored. If the power cards are already on the board and no placement
    /// coroutine is running, the new card is animated in at once, starting from its index.
    /// </summary>
    public void AddPowerCard(InventoryItems item, int index, Vector3 pos)
    {
        if (item != null)
        {
            PowerCardObject card = ((GameObject)Object.Instantiate( BattleValue.Instance.PowercardCard, pos, Quaternion.identity )).GetComponentInChildren<PowerCardObject>();
            card.index = index;
            card.mCurrentOwner = Owner;
            card.mUsesCount = item.mUses;
            card.SetPowerCard( item.card, true, false );
            // its passives apply, but those that the battle's enter switched off (no enemy deck: Secrets, type 0)
            if (card.mPowerCardRef != null && (Manager<BattleData, BattleManager>.Instance.Current.EnemyDeckAvailable || !(item.card.Type == PowerCardType.Secret || (int)item.card.Type == 0)))
                card.mPowerCardRef.OnEquip();
            mPowercards.Add( card );

            if (isPowerCardDistributed && !isPlacingCardsDuringGame)
            {
                GameManager.Instance.StartCoroutine( PlacePowerCardsDuringGame( index ) );
            }
        }
    }

    public void ShowCard(bool value)
    {
        mPowercards.ForEach(
		    delegate(PowerCardObject obj)
			{
                obj.gameObject.SetActiveRecursively( value );
            } );
    }

    public void OnEndTurn()
    {
        if (mEndTurnButton != null)
            mEndTurnButton.gameObject.SetActiveRecursively( false );
        Array.ForEach( mStacks, (CardStack stack) => stack.OnEndTurn() );
        if (SelectedCard != null)
        {
            SelectedCard.UpdateGlow( false );
            SelectedCard = null;
        }
    }

    public void OnNewTurn()
    {
        // In versus play both sides show the button; otherwise only player 0 does.
        if (mEndTurnButton != null)
            if (LevelManager.Instance.HasVersus || (!LevelManager.Instance.HasVersus && mId == 0))
                mEndTurnButton.gameObject.SetActiveRecursively( true );
			
        BattleValue.Instance.bordUserFeedback.ChangeTurn( mId );
        Array.ForEach( mStacks, (CardStack stack) => stack.OnNewTurn() );
        Owner.mChararacter.OnNewTurn();
    }

    /// <summary>
    /// Iterates PokerBlitzNbStack stacks rather than NbStacks, so that setting must not exceed the
    /// array length.
    /// </summary>
    public void OnDrawStage()
    {
        for (int i = 0; i < BattleValue.Instance.PokerBlitzNbStack; i++)
            mStacks[ i ].OnDrawStage();
    }

    public void OnFlipStage()
    {
        Array.ForEach( mStacks, (CardStack stack) => stack.OnFlipStage() );
        GameManager.Instance.StartCoroutine(SheenAllTopPokerblitzCards());
    }

    public void OnActionStage()
    {
        Array.ForEach( mStacks, (CardStack stack) => stack.OnActionStage() );
    }
    
    /// <summary>
    /// Static, so both boards share this hover state: each board writes only its own isInside flag,
    /// and lastInside is shared between them.
    /// </summary>
    static bool isInside1 = false;
    static bool isInside2 = false;
    static bool wasInside1 = false;
    static bool wasInside2 = false;
    static PowerCardAction lastInside;
    /// <summary>
    /// Immediate-mode GUI, so it must be called from an OnGUI pass every frame. It draws one button
    /// per active action of the owner's power cards inside a 160-pixel-wide column centred on this
    /// player's power-card anchor. Clicks, tooltips and hover text are all handled inside this draw
    /// pass.
    /// </summary>
    public void Render()
    {	
        Vector3 vect = Camera.mainCamera.WorldToScreenPoint( (mId == 0) ? BattleValue.Instance.PowerCardPlayer1.Position : BattleValue.Instance.PowerCardPlayer2.Position );	
        Rect bound = new Rect( vect.x - 80, vect.y - 150, 160, Screen.height );
        if (mId == 0)
            isInside1 = bound.Contains( GameManager.Instance.MousePosition );
        else
            isInside2 = bound.Contains( GameManager.Instance.MousePosition );
       
        GUILayout.BeginArea( bound );
        GUILayout.BeginVertical();
        foreach (InventoryItems invitem in mController.mInventory.mDecks)
        {
            if (invitem != null && invitem.card != null && (invitem.card as PowerCard).ActiveActions != null && (invitem.card as PowerCard).ActiveActions.Count > 0)
            {
                foreach (PowerCardAction action in (invitem.card as PowerCard).ActiveActions)
                {
                    bool isRed = false;
                    string tmp = string.Empty;

                    // The label colour follows a fixed priority: cooldown, then locked, then full,
                    // then unmet cost. Any of these turns the button red; otherwise it is white
                    // and shows the cost.
                    if (action.IsActivated)
                    {
                        isRed = true;
                        tmp = string.Format( "{0}\n{1} Rounds remaining", action.Name, action.Cooldown.CurrentDuration );
                    }
                    else if (action.Card.IsLocked)
                    {
                        isRed = true;
                        tmp = string.Format( "{0}\nLOCKED", action.Name );
                    }

                    else if (action.IsFull())
                    {
                        isRed = true;
                        tmp = string.Format( "{0}\nFULL", action.Name );
                    }
                    else if (!action.Cost.HasRequirements( mController ))
                    {
                        isRed = true;
                        tmp = string.Format( "{0}\n{1}", action.Name, action.Cost );
                    }
                    else
                    {
                        tmp = string.Format( "{0}\n{1}", action.Name, action.Cost );
                    }


                    Color color = GUI.color;
                    if (isRed)
                        GUI.color = Color.red;
                    else
                        GUI.color = Color.white;
                    // Only the action's owner can trigger it. The click then checks cost first, so
                    // an unaffordable action reports the missing resource even if it is also
                    // locked or cooling down.
                    if (GUILayout.Button( tmp ) && mController == action.Owner)
                    {
                        if (action.Cost.HasRequirements( mController ))
                        {
                            if (!action.IsActivated)
                            {
                                if (!action.Card.IsLocked)
                                {
                                    if (!action.IsFull())
                                        action.OnActivate();
                                    else
                                        GameManager.Instance.Tooltip.New( "Already full", Color.black, 1f );
                                }
                                else
                                    GameManager.Instance.Tooltip.New( "Card is locked", Color.black, 1f );
                            }
                            else
                                GameManager.Instance.Tooltip.New( "Card is recharging (" + action.Cooldown.CurrentDuration + " Rounds remaining)", Color.black, 1f );
                        }
                        else
                        {
                            // Both resources short gives one combined message; otherwise the
                            // message names whichever one is lacking.
                            if (action.Cost.Rage > action.Owner.Rage &&
                          action.Cost.ActionPoint > action.Owner.ActionPoint)
                            {
                                GameManager.Instance.Tooltip.New( "Not enough Rage and AP", Color.black, 1f );
                            }
                            else
                            {
                                if (action.Cost.Rage > action.Owner.Rage)
                                    GameManager.Instance.Tooltip.New( "Not enough Rage", Color.black, 1f );
                                else if (action.Cost.ActionPoint > action.Owner.ActionPoint)
                                    GameManager.Instance.Tooltip.New( "Not enough AP", Color.black, true );
                            }
                           
                        }
                    }
                    // Restores the colour saved before the button so later GUI drawing is not
                    // tinted.
                    GUI.color = color;
                    if ((mId == 0 && isInside1) || (mId != 0 && isInside2))
                    {
                        if (GUILayoutUtility.GetLastRect().Contains( Event.current.mousePosition ))
                        {	
                            // A description tooltip is raised only when the hovered action
                            // changes, not on every frame.
                            if (lastInside != action)
                            {
                                lastInside = action;
                                GameManager.Instance.Tooltip.New( action.Description, Color.black, false );
                            }
                        }
                    }
                   
                }
            }
        }

        // Removes the tooltip only on the frame the mouse leaves a board's area, by comparing this
        // frame's flag with the last one.
        if (wasInside1 && !isInside1)
            GameManager.Instance.Tooltip.Remove();

        if (wasInside2 && !isInside2)
            GameManager.Instance.Tooltip.Remove();

        GUILayout.EndVertical();
        GUILayout.EndArea();
        
        
        wasInside1 = isInside1;
        wasInside2 = isInside2;
    }

    public CardStack[] GetCardStack()
    {
        return mStacks;
    }

    public void HideEndTurnButton()
    {
        if (mEndTurnButton != null)
            mEndTurnButton.gameObject.SetActiveRecursively( false );
    }

    /// <summary>
    /// Hides the power cards by disabling their renderers and deactivating the objects that carry
    /// colliders, so they are neither drawn nor clickable. It also hides the over-time icons;
    /// OnEndConversation undoes each of these steps.
    /// </summary>
    public void OnBeginConversation()
    {
        Array.ForEach( mStacks, (CardStack stack) => stack.OnBeginConversation() );

        foreach (PowerCardObject obj in mPowercards)
        {
            foreach (Renderer renderer in obj.gameObject.GetComponentsInChildren<Renderer>(true))
            {
                renderer.enabled = false;
            }
            foreach (Collider collider in obj.gameObject.GetComponentsInChildren<Collider>(true))
            {
                collider.gameObject.active = false;
            }
        }
        foreach (UpdateIcon iconData in mController.ActionsOvertime.Icons)
        {
            iconData.mIconSlot.ChangeIconState( false );
        }
        (mId == 0 ? BattleValue.Instance.Player1 : BattleValue.Instance.Player2).OnBeginConversation();
    }

    public void ShowEndTurnButton()
    {
        if (mEndTurnButton != null)
            mEndTurnButton.gameObject.SetActiveRecursively( true );
    }

    public void DisableEndTurnButton()
    {
        if (mEndTurnButton != null)
            mEndTurnButton.SetActiveRecursively( false );
    }

    public void EnableEndTurnButton()
    {
        if (mEndTurnButton != null)
            mEndTurnButton.SetActiveRecursively( true );
    }

    public void OnEndConversation()
    {
        if (mEndTurnButton != null)
            mEndTurnButton.gameObject.SetActiveRecursively( (((LevelManager_State_Battle) LevelManager.Instance.CurrentState).CurrentTurn == mId && (LevelManager.Instance.HasVersus || mId == 0)) );

        Array.ForEach( mStacks, (CardStack stack) => stack.OnEndConversation() );

        foreach (PowerCardObject obj in mPowercards)
        {
            foreach (Renderer renderer in obj.gameObject.GetComponentsInChildren<Renderer>(true))
            {
                renderer.enabled = true;
            }
            foreach (Collider collider in obj.gameObject.GetComponentsInChildren<Collider>(true))
            {
                collider.gameObject.active = true;
            }
        }
        (mId == 0 ? BattleValue.Instance.Player1 : BattleValue.Instance.Player2).OnEndConversation();
        foreach (UpdateIcon iconData in mController.ActionsOvertime.Icons)
        {
            iconData.mIconSlot.ChangeIconState( true );
        }
    }
}
