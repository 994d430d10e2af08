using UnityEngine;

public partial class NexusValue : MonoBehaviour {
    /// <summary>
    /// Lays the locations in a row from LocationRect, LocationBorderOffset apart; the NPC texture is centred at the top of each.
    /// </summary>
    private void CalculateValue()
    {
        LocationsRect = new Rect[NBLOCATION];
        for ( int i = 0; i < NBLOCATION; ++i )
        {
            // Example: x 10, width 100, offset 5 puts location 2 at x = 10 + 2 * 105 = 220.
            LocationsRect[i] = new Rect( LocationRect.x + i * ( LocationRect.width + LocationBorderOffset ), LocationRect.y, LocationRect.width, LocationRect.height );
        }
        // Relative to its location area: width 100 and texture width 64 give x = (100 - 64) / 2 =
        // 18.
        NPCRect = new Rect( ( LocationRect.width - LocationTextureSize.x ) * 0.5f, 0f, LocationTextureSize.x, LocationTextureSize.y );
    }
}
