/*
 * A scene singleton that holds inspector-set layout values for the inventory and trade GUI:
 * styles, positions, sizes, textures and rectangles. Instance finds the object the first time it
 * is needed and caches it. If none exists, it pauses the editor and throws. Because of
 * ExecuteInEditMode, Start and Update also run in the editor. Start calls InitializeValue once.
 * With DebugMode on, Update calls it every frame, so inspector edits show up at once.
 */
using UnityEngine;

[ExecuteInEditMode]
public partial class InventoryValue : MonoBehaviour
{
    private static InventoryValue sInstance;
    public static InventoryValue Instance
    {
        get
        {
            // The search runs only while the cache is null. A destroyed object also compares equal
            // to null in Unity, so it gets looked up again.
            if (InventoryValue.sInstance == null)
            {
                InventoryValue.sInstance = FindObjectOfType(typeof(InventoryValue)) as InventoryValue;
                if (sInstance == null)
                {
                    // Pauses the editor before throwing, so the failing frame can be inspected.
                    Debug.Break();
                    throw new UnassignedReferenceException("Inventory Instance not found");
                }
            }
            return InventoryValue.sInstance;
        }
    }
    #region Global
    /// <summary>
    /// When set, Update repeats InitializeValue every frame. Both OnGUI and Start do nothing extra
    /// with it.
    /// </summary>
    public bool DebugMode;

    public GUIStyle TitleStyle;
    public UnityPosition TitlePosition;
    [HideInInspector]
    public Rect TitleRect;

    #endregion

    #region CategoryVar
    public GUIStyle CategoryStyle;
    public UnityPosition CategoryPosition;
    public Vector2 CategorySize;
    [HideInInspector]
    public Rect CategoryRect;

    public Texture CategoryBackGroundTexture;
    public GUIStyle CategoryTitleStyle;
    public Texture CategoryButtonTexture;
    public Texture CategoryButtonSelectedTexture;
    public GUIStyle CategoryButtonStyle;
    [HideInInspector]
    public Rect[] CategoryButtonsRect;

    public float CategoryButtonsOffset;
    public float CategoryButtonsOffsetY;

    public int CategoryNbButtons;
    #endregion

    #region CardListVar
    public GUIStyle CardListStyle;
    public GUIStyle CardListItemNormalStyle;
    public GUIStyle CardListItemSelectedStyle;
    public Texture CardListBackGroundTexture;
    public UnityPosition CardListPosition;
    public Vector2 CardListSize;
    [HideInInspector]
    public Rect CardListRect;
    #endregion

    #region CardPreviewVar
    [HideInInspector]
    public Rect CardPreviewRect;
    public GUIStyle CardPreviewStyle;
    public UnityPosition CardPreviewPosition;
    public Vector2 CardPreviewSize;
    public Texture GUIPowerCardTexture;
    public GUIStyle CardPreviewTitleStyle;
    public Rect CardPreviewPowerTypeStyle;
    public GUIStyle CardPreviewDescriptionStyle;
    public GUIStyle CardPreviewPowerNameStyle;
    public GUIStyle CardPreviewCostRPStyle;
    public GUIStyle CardPreviewCostAPStyle;
    public Rect CardPreviewTiTleRect;
    public Rect CardPreviewPowerTypeRect;
    public Rect CardPreviewDescriptionRect;
    public Rect CardPreviewPowerNameRect;
    public Rect CardPreviewRPCostRect;
    public Rect CardPreviewAPCostRect;
    #endregion

    #region DeckVar
    public GUIStyle DeckStyle;
    public Texture DeckBackGroundTexture;
    public UnityPosition DeckPosition;
    public Vector2 DeckSize;
    public Vector2 DeckFirstCardOffset;
    public float DeckCardOffsetY;
    [HideInInspector]

    public Rect DeckRect;

    public Rect[] DecksRects;
    #endregion

    #region Trade
    public Rect TraderRect;
    public Rect CardListTraderRect;
    public Rect CardPreviewTraderRect;
    public Texture DragCardIcon;
    #endregion

    private void OnGUI()
    {
        if (DebugMode)
        {

        }
    }

    // Use this for initialization
    void Start()
    {
        if (DebugMode)
        {

        }

        // Runs once here. Without DebugMode, later inspector changes are not picked up.
        InitializeValue();
    }

    // Update is called once per frame
    void Update()
    {
        if (DebugMode)
        {
            // Called every frame, in edit mode as well as in play mode.
            InitializeValue();
        }
    }
}
