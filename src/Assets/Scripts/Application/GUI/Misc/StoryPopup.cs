/*
 * Shows one drawing from mDrawingAssets at a time and hides the others.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

class StoryPopup : UserMessagePopup
{
    public List<GameObject> mDrawingAssets;

    public void SetDrawingAsset(int textureIndex)
    {        
        // An index past the list, such as 3 with three drawings, leaves the current drawings
        // unchanged.
        if(textureIndex >= mDrawingAssets.Count)
        {
            return;
        }

        foreach(GameObject go in mDrawingAssets)
        {
            go.SetActiveRecursively(false);
        }

        mDrawingAssets[textureIndex].SetActiveRecursively(true);
    }
}
