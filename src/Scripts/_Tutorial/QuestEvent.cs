/*
 * Shows this object and its children, waits frame by frame until next is set elsewhere, then hides
 * them again.
 */
using System.Collections;
using UnityEngine;

public class QuestEvent : TutorialEvent
{
    public override IEnumerator Activate()
    {
        next = false;
        gameObject.SetActiveRecursively(true);
        while (!next)
            yield return null;
        gameObject.SetActiveRecursively(false);
        yield return null;
    }
}
