/*
 * Drives the player's marker on the world map through a state machine that starts in the Idle
 * state. The CurrentNode setter snaps the icon and the camera to a node and records the node id on
 * the player. The Destination setter decides whether a move may start. It queues the target in
 * NextDestination while moving, redirects through tunnels and switches the machine to the Moving
 * state. Each frame, Update counts down the short lock set by SetOnAction and consumes any
 * Player.NewDestination. It then ticks the state machine. When the Idle state is entered again, it
 * applies the queued target.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(GUIGraphic))]
public class UnityMovingIcon : MonoBehaviour
{
    /// <summary>
    /// Seconds that SetOnAction blocks new destinations; at 60 frames per second that is about 15
    /// frames.
    /// </summary>
    private const float ACTIONUNLOCKDELAY = 0.25f;
    private bool colorInit = false;
    public Color color;
    public Color FadeColor;
    private StateMachine<UnityMovingIcon> mStatemachine;
    public System.Type CurrentState { get { return mStatemachine.getCurrentStateType(); } }
    public Vector3 offset;

    private UnityNode mCurrentNode = null;
    public UnityNode CurrentNode
    {
        get { return mCurrentNode; }
        set
        {
            mCurrentNode = value;
            if (value != null && value.Node != null && LevelManager.Instance.Player != null)
            {
                LevelManager.Instance.Player.CurrentNode = value.Node.Id;
            }

            // Requires a non-null value, since the position is read from it. The camera jumps to
            // the rail point at the node's percent.
            transform.position = mCurrentNode.transform.position + offset;
            Camera.mainCamera.transform.position = (UnityMap.Instance.rail.GetPointAtTime(mCurrentNode.percent));
        }
    }
    private bool OnAction = false;
    private float OnActionDelay = 0f;

    public bool moved = false;

    private UnityNode mDestination = null;
    public UnityNode Destination
    {
        get { return mDestination; }
        set
        {
            // With no player, every check is skipped. Otherwise the target is taken only when
            // there is no popup shown or queued, the sub-state is Idle, the nexus exception does
            // not fire, no save-and-quit is running and the action lock has run out. Any other
            // assignment is silently dropped.
            if (LevelManager.Instance.Player == null || (!LevelManager.Instance.HasPopUp && !LevelManager.Instance.HasPopUpQueued && LevelManager.Instance.CurrentSubState.GetType() == typeof(LevelManager_SubState_Idle) && !HasNexusClickException(value) && !LevelManager.Instance.IsSavingAndQuitting && !OnAction))
            {
                if (IsMoving)
                {
                    // Kept until the Idle state's enter assigns it again.
                    mNextDestination = value;
                }
                else
                {
                    UnityNode destinationNode = value;
                    if (destinationNode != null)
                    {
                        // A tunnel node is not entered directly. The first neighbor of its tunnel
                        // node other than the clicked node is chosen, and the destination becomes
                        // the node that this path's GetNeighbor returns for the tunnel node. If no
                        // such neighbor exists, mDestination keeps its old value.
                        if (destinationNode.HasTunnel)
                        {
                            List<BaseUnityNode> neighbors = new List<BaseUnityNode>();
                            destinationNode.tunnelNode.GetNeighbors(neighbors);

                            foreach (BaseUnityNode bu in neighbors)
                            {
                                if (bu != destinationNode)
                                {
                                    mDestination = (UnityNode)destinationNode.tunnelNode.mPaths[bu].GetNeighbor(destinationNode.tunnelNode);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            mDestination = value;
                        }

                        if (mDestination != null)
                        {
                            // Covers the case where a destination is set before Awake has created
                            // the machine.
                            if (mStatemachine == null)
                                mStatemachine = new StateMachine<UnityMovingIcon>(this, typeof(UnityMovingIcon_State_Idle));

                            mStatemachine.changeState(typeof(UnityMovingIcon_State_Moving));
                        }
                    }
                    else
                    {
                        // A null value clears the target without changing state.
                        mDestination = value;
                    }
                }
            }
        }
    }

    private UnityNode mNextDestination = null;
    public UnityNode NextDestination { get { return mNextDestination; } set { mNextDestination = value; } }

    private UnityNode mNextNode = null;
    public UnityNode NextNode { get { return mNextNode; } set { mNextNode = value; } }

    public float speed;

    private bool mMustStop = false;
    public bool MustStop { get { return mMustStop; } set { mMustStop = value; } }

    private bool mIsMoving = false;
    public bool IsMoving { get { return mIsMoving; } set { mIsMoving = value; } }

    UnityPath mCurrentPath = null;
    public UnityPath CurrentPath { get { return mCurrentPath; } set { mCurrentPath = value; } }

    private void Awake()
    {
        IsMoving = false;
        mStatemachine = new StateMachine<UnityMovingIcon>(this, typeof(UnityMovingIcon_State_Idle));
    }

    // Use this for initialization
    private void Start()
    {
        if (!colorInit)
        {
            colorInit = true;
            // Read only once because of colorInit. FadeColor is the same color with alpha set to
            // 0.
            color = renderer.sharedMaterial.color;
            FadeColor = color;
            FadeColor.a = 0;
        }
    }

    public float fadeSpeed;
    private float percent = 0;

    private void Update()
    {
        if (OnAction)
        {
            // Counts down by frame time and releases the lock once the delay reaches zero.
            if ((OnActionDelay -= Time.deltaTime) <= 0f)
            {
                OnAction = false;
            }
        }

        if (LevelManager.Instance.Player != null && LevelManager.Instance.Player.NewDestination != null)
        {
            // The request goes through the Destination setter, so it may be rejected. It is
            // cleared either way, so each request is tried only once.
            Destination = UnityMap.Instance.nodes[LevelManager.Instance.Player.NewDestination];
            LevelManager.Instance.Player.NewDestination = null;
        }
        mStatemachine.update();
    }

    public void Stop()
    {
        // Clears only the target; the state and IsMoving are left unchanged.
        mDestination = null;
    }

    public void SetOnAction()
    {
        OnAction = true;
        OnActionDelay = ACTIONUNLOCKDELAY;
    }

    private bool HasNexusClickException(UnityNode value)
    {
        // Clicking the nexus node the icon already stands on, while still, fires its ONNODE events
        // instead of moving. Returning true blocks the destination. The call has a side effect,
        // and in the setter it only runs when all the conditions before it hold.
        if (value != null && value.Node != null && value.Node.Data.HasNodeType(NodeAction.NodeAction_Type.NEXUS) && !IsMoving && value.Node.Data.Id == LevelManager.Instance.Player.CurrentNode)
        {
            value.Node.Data.CheckEvents(Event_CheckType.ONNODE);
            return true;
        }

        return false;
    }
}
