/*
 * Controls the world map scene. It is a lazily found singleton that starts the map music on Awake.
 * Start links the player to the moving icon and places it on the saved node or on startingNode.
 * CheckInput turns arrow keys into a Direction, picks a neighbor node and hands it to the icon's
 * Destination. It also opens the inventory, quest log or quit popup when the icon is idle. Update
 * copies the icon's node id back into the player's CurrentNode. nodes maps each Node to the scene
 * object that stands for it.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnityMap : MonoBehaviour
{
    private static UnityMap sInstance;
    public static UnityMap Instance
    {
        get
        {
            if (sInstance == null)
            {
                // Unlike InventoryValue, nothing is thrown when no map exists; callers get null.
                sInstance = FindObjectOfType(typeof(UnityMap)) as UnityMap;
            }

            return sInstance;
        }
    }

    [HideInInspector]
    public string dataId;
    public UnityNode startingNode;
    public UnityMovingIcon icon;

    /// <summary>
    /// The indexer lookups in Start and in UnityMovingIcon.Update throw if a node has no entry
    /// here.
    /// </summary>
    public Dictionary<Node, UnityNode> nodes = new Dictionary<Node, UnityNode>();

    public CameraRail rail;

    public Texture2D nodeIcon;
    public Texture2D guardianIcon;
    public Texture2D enemyIcon;

    public GameObject questIconNode;
    public GameObject questIconNexus;
    public GameObject mapGo;
    public UnityMapMenu menu;

    public float camDamping = 0f;

    private void Awake()
    {
        SoundManager.Instance.PlayMusic(MusicTrack.WORLDMAP, 3.5f);
    }

    private void Start()
    {
        // Update reads Player.Icon, so this link has to be set before Update runs with a player.
        if (LevelManager.Instance.Player != null) LevelManager.Instance.Player.Icon = icon;
        if (LevelManager.Instance.Player != null && !string.IsNullOrEmpty(LevelManager.Instance.Player.CurrentNode))
        {
            // The saved id goes through NodeManager to a Node, then through nodes to the scene
            // node. The CurrentNode setter also moves the icon and the camera there.
            icon.CurrentNode = nodes[Manager<NodeData, NodeManager>.Instance.Get(LevelManager.Instance.Player.CurrentNode)];
            // Restores only the saved yaw; the x and z angles stay as they are.
            icon.transform.rotation = Quaternion.Euler(icon.transform.rotation.eulerAngles.x, LevelManager.Instance.Player.iconRotation, icon.transform.rotation.eulerAngles.z);
        }
        else
        {
            // Used when there is no player or no saved node.
            icon.CurrentNode = startingNode;
        }
    }

    public void CheckInput()
    {
        // Held keys are ORed together, so Up plus Left gives one combined value. The fallback
        // switch below matches only single directions.
        Direction dir = Direction.None;
        if (Input.GetKey(KeyCode.UpArrow))
        {
            dir |= Direction.Up;
        }

        if (Input.GetKey(KeyCode.DownArrow))
        {
            dir |= Direction.Down;
        }

        if (Input.GetKey(KeyCode.LeftArrow))
        {
            dir |= Direction.Left;
        }

        if (Input.GetKey(KeyCode.RightArrow))
        {
            dir |= Direction.Right;
        }

        if (dir != Direction.None)
        {
            if (!icon.IsMoving)
            {
                // Tries the exact direction first.
                BaseUnityNode next = icon.CurrentNode.GoToDirection(dir);
                if (next == null)
                {
                    BaseUnityNode next1 = null;
                    BaseUnityNode next2 = null;
                    // If the exact direction has no neighbor, the two diagonals on that side are
                    // tried. The move happens only if exactly one of them exists. For example, Up
                    // with only an Up_Left neighbor goes there; with both diagonals or neither,
                    // next stays null and nothing moves.
                    switch (dir)
                    {
                        case Direction.Up:
                            next1 = icon.CurrentNode.GoToDirection(Direction.Up_Left);
                            next2 = icon.CurrentNode.GoToDirection(Direction.Up_Right);
                            if (next1 != null)
                            {
                                if (next2 == null)
                                {
                                    next = next1;
                                }
                            }
                            else if (next2 != null)
                            {
                                next = next2;
                            }
                            break;
                        case Direction.Down:
                            next1 = icon.CurrentNode.GoToDirection(Direction.Down_Left);
                            next2 = icon.CurrentNode.GoToDirection(Direction.Down_Right);
                            if (next1 != null)
                            {
                                if (next2 == null)
                                {
                                    next = next1;
                                }
                            }
                            else if (next2 != null)
                            {
                                next = next2;
                            }
                            break;
                        case Direction.Left:
                            // Left and Right check both vertical diagonals on that side, Down
                            // before Up.
                            next1 = icon.CurrentNode.GoToDirection(Direction.Down_Left);
                            next2 = icon.CurrentNode.GoToDirection(Direction.Up_Left);
                            if (next1 != null)
                            {
                                if (next2 == null)
                                {
                                    next = next1;
                                }
                            }
                            else if (next2 != null)
                            {
                                next = next2;
                            }
                            break;
                        case Direction.Right:
                            next1 = icon.CurrentNode.GoToDirection(Direction.Down_Right);
                            next2 = icon.CurrentNode.GoToDirection(Direction.Up_Right);
                            if (next1 != null)
                            {
                                if (next2 == null)
                                {
                                    next = next1;
                                }
                            }
                            else if (next2 != null)
                            {
                                next = next2;
                            }
                            break;
                    }
                }

                if (next != null)
                {
                    // The Destination setter can still reject this target, or queue it if the icon
                    // starts moving.
                    icon.Destination = (UnityNode)next;
                }
            }
        }

        // The inventory opens only while the icon is still, the transition is done, the node has
        // no pending action and no save-and-quit is running. The return skips the Escape check for
        // that frame.
        if (Input.GetKeyUp(KeyCode.I) && !icon.IsMoving && TransitionManager.Instance.isDone && !icon.CurrentNode.HasActionToActivate() && !LevelManager.Instance.IsSavingAndQuitting)
        {
            LevelManager.Instance.ChangeSubState(typeof(LevelManager_SubState_Inventory));
            return;
        }
        else if (Input.GetKeyUp(KeyCode.Q) || Input.GetKeyUp(KeyCode.J))
        {
            if (!icon.IsMoving && TransitionManager.Instance.isDone && !icon.CurrentNode.HasActionToActivate() && !LevelManager.Instance.IsSavingAndQuitting)
            {
                // Opens a quest log popup filled with the player's quest logs, under the same idle
                // conditions as the inventory.
                IPopUp.Create<QuestLogPopup>().SetQuestLog(LevelManager.Instance.Player.QuestLogs);
            }
        }

        if (Input.GetKeyUp(KeyCode.Escape))
        {
            // During the tutorial, Escape is ignored unless the player is on the tutorial map.
            if (GameManager.Instance.isTutorial && !LevelManager.Instance.Player.isTutorialMap)
                return;
            if (!icon.IsMoving && TransitionManager.Instance.isDone && !icon.CurrentNode.HasActionToActivate() && !LevelManager.Instance.IsSavingAndQuitting)
            {
                IPopUp.Create<QuitPopup>();
            }
        }
    }

    public void Update()
    {
        // Only writes when the ids differ and no transition is running, so the player's saved node
        // follows the icon.
        if (LevelManager.Instance.Player != null && TransitionManager.Instance.isDone && LevelManager.Instance.Player.Icon.CurrentNode.Node != null
            && LevelManager.Instance.Player.CurrentNode != LevelManager.Instance.Player.Icon.CurrentNode.Node.Id)
        {
            LevelManager.Instance.Player.CurrentNode = LevelManager.Instance.Player.Icon.CurrentNode.Node.Id;
        }
    }

    private void AddNode(Node node, UnityNode uNode)
    {
        // Dictionary.Add throws if the same Node is registered twice.
        nodes.Add(node, uNode);
    }
}
