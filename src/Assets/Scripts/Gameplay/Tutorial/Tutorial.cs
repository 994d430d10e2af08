/*
 * Runs a scripted tutorial as a chain of coroutines: the TutorialEvent components under this
 * object play one after another, each wrapped in overridable hooks, while a blocking object is
 * shown and the LevelManager tutorial flag is set. Outside input reaches the running event through
 * Next and Escape, which go to the event at currentAction. Subclasses use the protected helpers to
 * drive a battle: passing turns, clearing and setting glow, and locking both half boards so only
 * chosen stacks respond. The battle overload of StartTutorial must run before those helpers, since
 * they read the board and owners it stores.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class Tutorial : MonoBehaviour
{
	protected LevelManager_State_Battle mOuter;
	protected Controller mPlayer;
	protected AIController mEnemy;

	public List<TutorialEvent> list;

	/// <summary>
	/// The gameObject blanck used to stop the player from interacting with any gameObject during a tutorial.
	/// </summary>
	public GameObject blank;

	/// <summary>
	/// Index of the event now running; Next and Escape use it, and after the loop it stays on the
	/// last event reached.
	/// </summary>
	protected int currentAction;

	void Awake()
	{
		Init();
	}
  
	protected virtual void Init ()
	{
		// GetComponentsInChildren returns components in hierarchy order, which is the order
		// DoActions plays them.
		list = new List<TutorialEvent>(GetComponentsInChildren<TutorialEvent>());
	}

	public virtual Coroutine StartTutorial(LevelManager_State_Battle outer)
	{
		mOuter = outer;
		mPlayer = mOuter.HalfBoards[0].Owner;
		// The cast throws if the second half board's owner is not an AIController.
		mEnemy = (AIController)mOuter.HalfBoards[1].Owner;
		// Only stores references; returning null means nothing runs here.
		return null;
	}

	/// <summary>
	/// Starts the tutorial process, running every tutorial event in order.
	/// </summary>
	public Coroutine StartTutorial()
	{
		return StartCoroutine(DoActions(list));
	}

	IEnumerator DoActions(List<TutorialEvent> actions)
	{
		

		currentAction = 0;
		LevelManager.Instance.isInTutorial = true;
		if (blank != null)
			blank.SetActiveRecursively(true);

		// With a null list the hooks are skipped, but the blank and the flag are still switched on
		// and then off.
		if (actions != null)
		{
			yield return StartCoroutine(BeforeTutorial());

			for (int i = 0; i < actions.Count; i++)
			{
				currentAction = i;
				// Each step yields on a nested coroutine, so for index i the event's Activate
				// finishes before AfterActivation(i) starts.
				yield return StartCoroutine(BeforeActivation(i));
				yield return StartCoroutine(actions[i].Activate());
				yield return StartCoroutine(AfterActivation(i));

				// An escaped event ends the loop early, but AfterTutorial and the cleanup below
				// still run.
				if (actions[i].escClicked)
					break;
			}

			yield return StartCoroutine(AfterTutorial());
			
		}

		if (blank != null)
			blank.SetActiveRecursively(false);
		LevelManager.Instance.isInTutorial = false;
	}


	public void Next()
	{
         // Sends the call to whichever event DoActions last made current.
         list[currentAction].Next();
     }

	 public void Escape()
	 {
		list[currentAction].Escape();
	 }

    protected void UpdatePlayerGlow(bool light)
    {
        // Stacks 0 to 6; these helpers and ResetFlow all assume seven stacks per half board.
        mOuter.HalfBoards[0].GetCardStack()[0].UpdateGlow(light, false);
        mOuter.HalfBoards[0].GetCardStack()[1].UpdateGlow(light, false);
        mOuter.HalfBoards[0].GetCardStack()[2].UpdateGlow(light, false);
        mOuter.HalfBoards[0].GetCardStack()[3].UpdateGlow(light, false);
        mOuter.HalfBoards[0].GetCardStack()[4].UpdateGlow(light, false);
        mOuter.HalfBoards[0].GetCardStack()[5].UpdateGlow(light, false);
        mOuter.HalfBoards[0].GetCardStack()[6].UpdateGlow(light, false); 
    }

    protected void UpdateEnnemyGlow(bool light)
    {
        mOuter.HalfBoards[1].GetCardStack()[0].UpdateGlow(light, false);
        mOuter.HalfBoards[1].GetCardStack()[1].UpdateGlow(light, false);
        mOuter.HalfBoards[1].GetCardStack()[2].UpdateGlow(light, false);
        mOuter.HalfBoards[1].GetCardStack()[3].UpdateGlow(light, false);
        mOuter.HalfBoards[1].GetCardStack()[4].UpdateGlow(light, false);
        mOuter.HalfBoards[1].GetCardStack()[5].UpdateGlow(light, false);
        mOuter.HalfBoards[1].GetCardStack()[6].UpdateGlow(light, false); 
    }
 
    protected void PlayerTurn()
    {
        // Player 1 starts its turn and player 2 ends it, in the battle values, then the
        // controllers, then the boards; EnnemyTurn is the mirror.
        BattleValue.Instance.Player1.OnNewTurn(true);
        BattleValue.Instance.Player2.OnEndTurn(true);
 
        mPlayer.OnNewTurn();
        mEnemy.OnEndTurn();
 
        mOuter.HalfBoards[0].OnNewTurn();
        mOuter.HalfBoards[1].OnEndTurn();
    }
 
    protected void EnnemyTurn()
    {
        BattleValue.Instance.Player1.OnEndTurn(true);
        BattleValue.Instance.Player2.OnNewTurn(true);
 
        mPlayer.OnEndTurn();
        mEnemy.OnNewTurn();
 
        mOuter.HalfBoards[0].OnEndTurn();
        mOuter.HalfBoards[1].OnNewTurn();
    }
 
    protected void Highlight(object[] allParams)
    {
        // The array must hold a bool then a CardStack, as built in SetupDirectedFlow.
        bool glow = (bool) allParams[0];
        CardStack cs = (CardStack)allParams[1];
        cs.UpdateGlow(glow, false);
    }
 
    protected void SetCard(params object[] allParams)
    {
        CardValue value = (CardValue) allParams[0];
        CardStack cs = (CardStack) allParams[1];
        cs.SetNextCard(value);
    }
    /**
     * Setup an attack path for the user in the battle at the moment, with specified start and end stacks, all other being locked
     */
    protected void SetupDirectedFlow(CardStack from, CardStack to)
    {
        // Disable player board and ennemy board
        mOuter.HalfBoards[0].Lock(true);
        // Whole boards are locked first so the per-stack unlocks below take effect over them.
        mOuter.HalfBoards[0].SetMovable(true);
        mOuter.HalfBoards[1].Lock(true);
        
        // No more glow
        UpdatePlayerGlow(false);
        UpdateEnnemyGlow(false);
 
        // Except on from stack
        from.Lock(false);
        from.UpdateGlow(true, false);
 
        // And only allow flow to to
        to.Lock(false);
        to.SetMovable(false);
        
        // Reset flow
        ResetFlow();
        
        // Set the drag delegate
        from.GetAttackHand().GetCards()[from.GetAttackHand().Count - 1].mouseDragDelegate.Set(new Card.ClickDelegate(Highlight), new object[] { true, to });
        from.GetAttackHand().GetCards()[from.GetAttackHand().Count - 1].mouseUpDelegate.Set(new Card.ClickDelegate(Highlight), new object[] { false, to });
    }
    protected void SetupSuggestedFlow(CardValue flipCard, params CardStack[] cs) 
    {
        // Same lockdown as SetupDirectedFlow, but any number of stacks are opened, null entries
        // skipped, and each gets flipCard as its next card; ResetFlow runs before the loop because
        // it sets next cards to null.
        mOuter.HalfBoards[0].Lock(true);
        mOuter.HalfBoards[0].SetMovable(true);
        mOuter.HalfBoards[1].Lock(true);
        
        // No more glow
        UpdatePlayerGlow(false);
        UpdateEnnemyGlow(false);
 
        // Reset flow
        ResetFlow();
 
         // Except on the suggested stacks
        for (int i = 0; i < cs.Length; i++)
        {
            if (cs[i] != null)
            {
               cs[i].Lock(false);
               cs[i].UpdateGlow(true, false); 
               cs[i].SetNextCard(flipCard);
           }
        }
    }
    
    protected virtual void ResetFlow()
    {
        for (int j = 0; j < 7; ++j)
        {
            // SetNextCard(null) runs once per attack-hand card, so a stack with an empty attack
            // hand keeps its next card.
            for (int i = 0; i < mOuter.HalfBoards[0].GetCardStack()[j].GetAttackHand().Count; ++i)
            {
                mOuter.HalfBoards[0].GetCardStack()[j].GetAttackHand().GetCards()[i].mouseDragDelegate.Reset();
                mOuter.HalfBoards[0].GetCardStack()[j].GetAttackHand().GetCards()[i].mouseUpDelegate.Reset();
                mOuter.HalfBoards[0].GetCardStack()[j].SetNextCard(null);
            }
            
            for (int i = 0; i < mOuter.HalfBoards[1].GetCardStack()[j].GetAttackHand().Count; ++i)
            {
                mOuter.HalfBoards[1].GetCardStack()[j].GetAttackHand().GetCards()[i].mouseDragDelegate.Reset();
                mOuter.HalfBoards[1].GetCardStack()[j].GetAttackHand().GetCards()[i].mouseUpDelegate.Reset();
                mOuter.HalfBoards[1].GetCardStack()[j].SetNextCard(null);
            }
        }
    }

	public virtual IEnumerator BeforeActivation(int i)
	{
		// Default hooks only wait one frame; subclasses override them.
		yield return null;
	}

	public virtual IEnumerator AfterActivation(int i)
	{
		yield return null;
	}

	public virtual IEnumerator BeforeTutorial()
	{
		yield return null;
	}
	
	public virtual IEnumerator AfterTutorial()
	{
		yield return null;
	}
}
