/*
 * Relays OnAnimationFinished to mOwner's OnAnimationFinishHandler, so mOwner must be assigned.
 */
using UnityEngine;

public class TradeInventoryAnimLink : MonoBehaviour
{
	public TradeInventory mOwner;
	public void OnAnimationFinished()
	{
		mOwner.OnAnimationFinishHandler();
	}
}
