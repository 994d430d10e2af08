/*
 * Runs the numbered steps of an inventory tutorial. Around steps 1 and 3 it hides or shifts an
 * overlay and moves the inventory button in depth. Step 2 opens the inventory sub-state. The
 * tutorial starts by marking the first Blessing card as new. Afterwards, if that card is
 * unequipped, it goes into the first deck slot, through the trade window when one was set.
 */
using UnityEngine;
using System.Collections;

public class InventoryTutorial : Tutorial
{
    public GUIButton inventoryButton;

    TradeInventory mTradeInvent;

    public override IEnumerator BeforeActivation(int i)
    {
        yield return null;
        // Each translation here is undone by the opposite one in AfterActivation, so the two
        // methods must change together.
        if(i==1)
        {
            blank.gameObject.active = false;		
		    inventoryButton.transform.Translate(new Vector3(0,0,-50)); 
		}

       if(i==2)
	   {
		LevelManager.Instance.ChangeSubState(typeof(LevelManager_SubState_Inventory));
		Renderer[] renderers = list[i].gameObject.GetComponentsInChildren<Renderer>(true);
		for (int j = 0; j<renderers.Length; j++) 
		{
			Renderer childRenderer = renderers[j];
			if (childRenderer.sharedMaterial.shader.name.Contains("Additive"))
			{
				// Queue 4000 is Unity's overlay range, drawing these additive effects after
				// geometry and transparent objects.
				childRenderer.material.renderQueue = 4000;			
			}
		}
      }
		if (i == 3)
		{
			blank.transform.Translate(new Vector3(0, 0, .1f));
		}
    }	

    public override IEnumerator AfterActivation(int i)
    {
        yield return null;
		if(i==1)
		{
			blank.gameObject.active = true;		
			inventoryButton.gameObject.transform.Translate(new Vector3(0,0,50)); 
		}
		if (i == 3)
		{
			blank.transform.Translate(new Vector3(0, 0, -.1f));
		}
    }	

    public void SetTradeWindow(TradeInventory ti)
    {
        mTradeInvent = ti;
    }

    public override IEnumerator BeforeTutorial()
    {
		yield return null;
		LevelManager.Instance.Player.mInventory.mCurrentItems[PowerCardType.Blessing][0].IsNew=true;
    }

    public override IEnumerator AfterTutorial()
    {
        // Requires at least one Blessing card, since index 0 is read unchecked.
        if (!LevelManager.Instance.Player.mInventory.mCurrentItems[PowerCardType.Blessing][0].isEquipped)
		{
            if (mTradeInvent != null)
            {
                mTradeInvent.AddCard2FirstDeckSlot(LevelManager.Instance.Player.mInventory.mCurrentItems[PowerCardType.Blessing][0]);
            }
            else
            {
                LevelManager.Instance.Player.mInventory.ChangeCard(0, LevelManager.Instance.Player.mInventory.mCurrentItems[PowerCardType.Blessing][0]);
            }

        }
        yield return null;
    }
}
