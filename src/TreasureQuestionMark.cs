using UnityEngine;

// The question mark over a chest: its tooltip tells the rounds left and the combinations that open it
public class TreasureQuestionMark : MonoBehaviour
{
    private Chest mOwner;

    public void SetOwner(Chest owner)
    {
        mOwner = owner;
    }

    void OnMouseEnter()
    {
        // No tooltip without an owner, on an open chest, or while a popup is up.
        if (mOwner == null || mOwner.mOpen || LevelManager.Instance.HasPopUp)
            return;
        string text = mOwner.mTimer + " Rounds remaining";
        foreach (TreasureLock treasureLock in mOwner.mLocks)
            text += "\n" + treasureLock;
        GameManager.Instance.Tooltip.New(text, Color.black, false);
    }

    void OnMouseExit()
    {
        // Removes the tooltip even if OnMouseEnter returned early.
        GameManager.Instance.Tooltip.Remove();
    }
}
