/*
 * Walks the player through power-card tutorial steps 6 and 7 of a battle. For each step,
 * BeforeActivation disables every card on the first half board except one with a fixed id,
 * subscribes to that card's zoom events, shows a ring over its slot and locks the board;
 * AfterActivation undoes each of these. Zooming swaps the ring for the activate marker, and using
 * a power card hides all markers and calls Next.
 */
using System.Collections;
using UnityEngine;

public class PowerCardTutorial : Tutorial
{
    public GameObject powercardSlot1;
    public GameObject powercardSlot2;
    public GameObject powercardSlot3;
    public GameObject powercardActivate;

    /// <summary>
    /// Calls the base overload with the battle state first, then returns the coroutine from the
    /// parameterless StartTutorial.
    /// </summary>
    public override Coroutine StartTutorial(LevelManager_State_Battle outer)
    {
		base.StartTutorial(outer);
        return StartTutorial();
    }
	
    public override IEnumerator AfterTutorial()
    {
        yield return null;
        mOuter.HalfBoards[0].ShowEndTurnButton();
        // Clears the LevelManager flag InBerendurException once the tutorial ends.
        LevelManager.Instance.InBerendurException = false;
    }


    public override IEnumerator BeforeActivation(int i)
    {
        yield return null;
        mOuter.HalfBoards[0].HideEndTurnButton();

        // Any step other than 6 or 7 only hides the end-turn button.
        if (i == 6)
        {
			foreach (PowerCardObject pc in mOuter.HalfBoards[0].mPowercards)
            {
						
				// Only the card with this id stays enabled and gets zoom handlers; AfterActivation
				// must remove the same pair for the same id.
				if (pc.mPowerCardBaseRef.Id == "6463d4ac33ddaa1b8e9a17358cc185ad")
				{
					pc.OnZoom += this.OnCardSelected;
					pc.OnUnZoom += this.OnCardUnSelected;
				}
				else
				{
					pc.Disable(true);
				}					
            }
            ShowRingAtPosition(true);
            
            BattleValue.Instance.pokerHelp.Disable(true);
            mOuter.HalfBoards[0].HideEndTurnButton();
            mOuter.HalfBoards[0].Lock(true);
            // Subscribed per step and removed in AfterActivation, so Next is called when the
            // player uses a power card.
            mPlayer.PowerCardUsed += this.PowerCardUsed;
            blank.gameObject.active = false;
        }
        else if (i == 7)
        {
            foreach (PowerCardObject pc in mOuter.HalfBoards[0].mPowercards)
            {
				if (pc.mPowerCardBaseRef.Id == "8a7e65cee84a744dc7b567bf701b0d0b")
				{
					pc.OnZoom += this.OnCardSelected;
					pc.OnUnZoom += this.OnCardUnSelected;
				}
				else
				{
					pc.Disable(true);
				}
            }
            ShowRingAtPosition(true);
            
            BattleValue.Instance.pokerHelp.Disable(true);
            mOuter.HalfBoards[0].HideEndTurnButton();
            mOuter.HalfBoards[0].Lock(true);
            mPlayer.PowerCardUsed += this.PowerCardUsed;
            blank.gameObject.active = false;
        }
    }

    public override IEnumerator AfterActivation(int i)
    {
        yield return null;
        if (i == 6)
        {
            foreach (PowerCardObject pc in mOuter.HalfBoards[0].mPowercards)
            {
                // Re-enables every card, including ones that were never disabled.
                pc.Disable(false);
				if (pc.mPowerCardBaseRef.Id == "6463d4ac33ddaa1b8e9a17358cc185ad")
				{
					pc.OnZoom-= this.OnCardSelected;
					pc.OnUnZoom-= this.OnCardUnSelected;
				}
            }
            ShowRingAtPosition(false);
            
            BattleValue.Instance.pokerHelp.Disable(false);
            mOuter.HalfBoards[0].Lock(false);
            mPlayer.PowerCardUsed -= this.PowerCardUsed;
            blank.gameObject.active = true;
        }
        else if (i == 7)
        {
            foreach (PowerCardObject pc in mOuter.HalfBoards[0].mPowercards)
            {
                pc.Disable(false);
				if (pc.mPowerCardBaseRef.Id == "8a7e65cee84a744dc7b567bf701b0d0b")
				{
					pc.OnZoom-= this.OnCardSelected;
					pc.OnUnZoom-= this.OnCardUnSelected;
				}
            }
            ShowRingAtPosition(false);
            
            BattleValue.Instance.pokerHelp.Disable(false);
            // Unlike step 6, step 7 shows the end-turn button again here.
            mOuter.HalfBoards[0].ShowEndTurnButton();
            mOuter.HalfBoards[0].Lock(false);
            mPlayer.PowerCardUsed -= this.PowerCardUsed;
            blank.gameObject.active = true;
        }
    }

    /// <summary>
    /// Picks the ring slot from currentAction rather than the activation argument. With three
    /// cards, step 6 rings slot 3 and step 7 rings slot 2; with any other count, each ring moves
    /// one slot lower.
    /// </summary>
    void ShowRingAtPosition(bool state)
    {
        if (currentAction == 6)
        {
            if (mOuter.HalfBoards[0].mPowercards.Count == 3)
                powercardSlot3.gameObject.SetActiveRecursively(state);
            else
                powercardSlot2.gameObject.SetActiveRecursively(state);
        }
        else if (currentAction == 7)
        {
            if (mOuter.HalfBoards[0].mPowercards.Count == 3)
                powercardSlot2.gameObject.SetActiveRecursively(state);
            else
                powercardSlot1.gameObject.SetActiveRecursively(state);
        }
    }

    /// <summary>
    /// Zooming the allowed card swaps its ring for the activate marker; unzooming reverses this.
    /// </summary>
    void OnCardSelected(object sender, System.EventArgs e)
    {
        ShowRingAtPosition(false);
        powercardActivate.gameObject.SetActiveRecursively(true);
    }

    void OnCardUnSelected(object sender, System.EventArgs e)
    {
        ShowRingAtPosition(true);
        powercardActivate.gameObject.SetActiveRecursively(false);
    }

    /// <summary>
    /// Hides every marker, whatever the step, before calling Next.
    /// </summary>
    void PowerCardUsed(object sender, System.EventArgs e)
    {
        powercardSlot1.gameObject.SetActiveRecursively(false);
        powercardSlot2.gameObject.SetActiveRecursively(false);
        powercardSlot3.gameObject.SetActiveRecursively(false);
        powercardActivate.gameObject.SetActiveRecursively(false);

        Next();
    }

}
