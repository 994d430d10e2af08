/*
 * Scene singleton holding layout values for the nexus screen: GUI styles, location and name
 * rectangles, and texture sizes. Awake derives the computed rectangles through CalculateValue.
 * With DebugMode on, Update recomputes them every frame, and ExecuteInEditMode makes this happen
 * in the editor as well.
 */
using UnityEngine;

[ExecuteInEditMode]
public partial class NexusValue : MonoBehaviour {
    [HideInInspector]
    public static int NBLOCATION = 8;

    private static NexusValue sInstance;
    public static NexusValue Instance
    {
        get
        {
            if ( sInstance == null )
            {
                sInstance = FindObjectOfType( typeof(NexusValue) ) as NexusValue;
                if ( sInstance == null )
                {
                    // When no instance exists in the scene, the editor pauses and an
                    // UnassignedReferenceException is thrown instead of null being returned.
                    Debug.Break();
                    throw new UnassignedReferenceException( "NexusValue Instance not found" );
                }
            }
            return sInstance;
        }
    }

    public bool DebugMode = false;

    public GUIStyle LocationNameStyle;
    public GUIStyle NpcChoiceStyle;

    public Rect LocationRect;
    public float LocationBorderOffset;
    public Vector2 LocationTextureSize;

	
	[HideInInspector]
    public Rect[] LocationsRect;
    public Rect NameRect;
    [HideInInspector]
    public Rect NPCRect;
    public Rect ChoiceRect;

	private void Awake()
    {
		CalculateValue();
	}
	
    private void Update()
    {
        if ( DebugMode )
        {
			CalculateValue();
        }
    }

}
