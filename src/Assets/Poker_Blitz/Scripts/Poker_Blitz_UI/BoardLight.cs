/*
 * Switches one scene light between two looks: on a new turn or at the end of a turn, it copies
 * range, spot angle, color and intensity from a reference light and applies the matching culling
 * mask.
 */
using UnityEngine;

public class BoardLight : MonoBehaviour {

    public Light mCurrentLight;

    public Light mNewTurnLight;
    public Light mEndTurnLight;

    public LayerMask mNewTurnMask;
    public LayerMask mEndTurnMask;

    public void OnNewTurn()
    {
        // The reference lights only supply values; mCurrentLight is the only light that changes.
        mCurrentLight.range = this.mNewTurnLight.range;
        mCurrentLight.spotAngle = this.mNewTurnLight.spotAngle;
        mCurrentLight.color = this.mNewTurnLight.color;
        mCurrentLight.intensity = this.mNewTurnLight.intensity;
        mCurrentLight.cullingMask = this.mNewTurnMask;
    }

    public void OnEndTurn()
    {
        mCurrentLight.range = this.mEndTurnLight.range;
        mCurrentLight.spotAngle = this.mEndTurnLight.spotAngle;
        mCurrentLight.color = this.mEndTurnLight.color;
        mCurrentLight.intensity = this.mEndTurnLight.intensity;
        mCurrentLight.cullingMask = this.mEndTurnMask;
    }
}
