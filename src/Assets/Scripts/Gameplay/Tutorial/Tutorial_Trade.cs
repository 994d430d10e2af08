/*
 * Adapts the tutorial to the trade screen: events start disabled, and during the first event the
 * trade window's runic button is moved 4 units along negative z and its click advances the
 * tutorial. After that event both changes are undone.
 */
using System.Collections;
using UnityEngine;

public class TradeTutorial : Tutorial
{
	public TradeInventory mTradeWindow;
	Vector3 mButtonPosition;

	 public TradeTutorial() {}

	protected override void Init()
	{
		base.Init();

		// Every collected event is deactivated as soon as the list is built.
		foreach (TutorialEvent te in list)
			te.gameObject.SetActiveRecursively(false);
	}
	
	public virtual Coroutine StartTutorial(TradeInventory ti)
	{
		mTradeWindow = ti;
		// Calls the parameterless base StartTutorial, so mOuter and the battle helpers stay unset
		// here.
		return StartTutorial();
	}

	public override IEnumerator BeforeActivation(int i)
	{
		if (i == 0)
		{
			// bring the runic button forward
			mTradeWindow.GetComponentInChildren<TradeWindow>().mRunic.transform.Translate(new Vector3(0, 0, -4));
			mTradeWindow.GetComponentInChildren<TradeWindow>().mRunic.onButtonClicked += OnNext;
		}

		yield return null;
	}

	public override IEnumerator AfterActivation(int i)
	{
		if (i == 0)
		{
			// put the runic button back to it's place
			mTradeWindow.GetComponentInChildren<TradeWindow>().mRunic.transform.Translate(new Vector3(0, 0, 4));
			// Unsubscribing after the first event stops later button clicks from calling Next.
			mTradeWindow.GetComponentInChildren<TradeWindow>().mRunic.onButtonClicked -= OnNext;
		}

		yield return null;
	}

	void OnNext(object sender, System.EventArgs e)
	{
		Next();
	}
}
