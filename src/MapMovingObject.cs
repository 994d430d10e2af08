/*
 * Moves a map icon between nodes with a two-state machine. Setting Destination to a node switches
 * to the Moving state, which asks AStarOld for a path plan and follows it one segment at a time
 * along each path's Bezier curve; on arrival or on a stop condition the object snaps to a node and
 * returns to Idle. A target put in NextDestination while moving is taken up by Idle on entry, so a
 * target chosen mid-move starts from the next node reached. Render2D draws the icon at the current
 * position.
 */
using UnityEngine;

public class MapMovingObject
{
    #region Memebers

    StateMachine<MapMovingObject> mStatemachine;
    /// <summary>
    /// Loaded once for all instances and drawn at 0.375 of its size.
    /// </summary>
    static Texture2D mTexture = (Texture2D)Resources.Load("IconChangeling");
    Vector2 mPosition;
    Node mCurrentNode;
    Node mDestination;
    /// <summary>
    /// A target queued while moving; Idle.enter turns it into Destination.
    /// </summary>
    Node mNextDestination;
    /// <summary>
    /// The node at the end of the segment being walked, set by the Moving state.
    /// </summary>
    Node mNextNode;
    float mSpeed = 0;
    /// <summary>
    /// When set, the Moving state stops at the next node it reaches.
    /// </summary>
    bool mMustStop;
    bool mIsMoving;
    #endregion //Memebers

    #region Constructor
    public MapMovingObject(Node currentNode, float speed)
    {
        mCurrentNode = currentNode;
        mSpeed = speed;
        mPosition = mCurrentNode.Position;

        // Starts idle at the given node until a Destination is set.
        mStatemachine = new StateMachine<MapMovingObject>(this, typeof(MapMovingObject_State_Idle));
    }
    #endregion //Constructor

    #region Properties

    /// <summary>
    /// Gets or sets the position.
    /// </summary>
    /// <value>The position.</value>
    public Vector2 Position
    {
        get
        {
            return mPosition;
        }
        set
        {
            mPosition = value;
        }
    }
    /// <summary>
    /// Gets or sets the current node.
    /// </summary>
    /// <value>The current node.</value>
    public Node CurrentNode
    {
        get { return mCurrentNode; }
        set
        {
            mCurrentNode = value;
            // Snaps the drawn position to the new node, so assigning CurrentNode also moves the
            // icon at once.
            mPosition = mCurrentNode.Position;
        }
    }

    public Node Destination
    {
        get { return mDestination; }
        set
        {
            mDestination = value;
            // Assigning null only clears the target without changing state.
            if (mDestination != null)
            {
                Move();
            }
        }
    }
    public Node NextDestination
    {
        get { return mNextDestination; }
        set
        {
            mNextDestination = value;
        }

    }

    public Node NextNode
    {
        get
        {
            return mNextNode;
        }
        set
        {
            mNextNode = value;
        }
    }


    public float Speed
    {
        get
        {
            return mSpeed;
        }
    }

    public bool MustStop
    {
        get
        {
            return mMustStop;
        }
        set
        {
            mMustStop = value;
        }
    }

    public bool IsMoving
    {
        get
        {
            return mIsMoving;
        }
        set
        {
            mIsMoving = value;
        }
    }

    #endregion //Properties

    #region Methods

    /// <summary>
    /// Update this instance.
    /// </summary>
    public void Update()
    {
        mStatemachine.update();

    }

    /// <summary>
    /// Renders this instance in 2D.
    /// </summary>
    public void Render2D()
    {
        mStatemachine.Render2D();

        // Draws the icon at 0.375 scale centred on mPosition: a 128x128 texture gives a 48x48
        // rectangle whose corner sits 24 units left of and above the position.
        Rect rectangle = new Rect(
            mPosition.x - (mTexture.width * 0.375f) * 0.5f,
            mPosition.y - (mTexture.height * 0.375f) * 0.5f,
            (mTexture.width * 0.375f),
            (mTexture.height * 0.375f)
            );

        GUI.DrawTexture(rectangle, mTexture);
    }

    /// <summary>
    /// Stop this instance.
    /// </summary>
    public void Stop()
    {
        // Idle.enter resets MustStop and IsMoving before the destination is dropped.
        mStatemachine.changeState(typeof(MapMovingObject_State_Idle));
        mDestination = null;
    }

    /// <summary>
    /// Move this instance.
    /// </summary>
    void Move()
    {
        mStatemachine.changeState(typeof(MapMovingObject_State_Moving));
    }
    #endregion //Methods
}

#region States

#region States_Idle

/// <summary>
/// Resting state: nothing happens per frame; on entry it clears the movement flags and starts any
/// queued NextDestination.
/// </summary>
public class MapMovingObject_State_Idle : IState<MapMovingObject>
{
    #region Members

    // status of the state, used to transition between states in the main function
    protected bool m_isFinished;
    #endregion //Members

    #region Constructor

    public MapMovingObject_State_Idle()
    {
        m_isFinished = false;
    }

    #endregion //Constructor

    #region Methods

    public void enter(IStateMachine<MapMovingObject> stateMachine, MapMovingObject objectInstance, System.Object message)
    {
        objectInstance.MustStop = false;
        objectInstance.IsMoving = false;
        // The queued target goes through the Destination setter, which switches straight to
        // Moving; NextDestination is then cleared so the queued target is used once.
        if (objectInstance.NextDestination != null)
        {
            objectInstance.Destination = objectInstance.NextDestination;
            objectInstance.NextDestination = null;
        }
    }


    public void execute(IStateMachine<MapMovingObject> stateMachine, MapMovingObject objectInstance)
    {

    }

    public void exit(IStateMachine<MapMovingObject> stateMachine, MapMovingObject objectInstance)
    {

    }

    public void render2D(IStateMachine<MapMovingObject> statemachine, MapMovingObject ObjectInstance)
    {

    }

    public void checkInput(IStateMachine<MapMovingObject> statemachine, MapMovingObject ObjectInstance)
    {

    }

    public bool isFinished()
    {
        return m_isFinished;
    }

    public void endState()
    {
        m_isFinished = true;
    }

    #endregion //Methods
}
#endregion //States_Idle

#region State_Move
/// <summary>
/// Walks a path plan segment by segment, where a segment is the path from the plan's current node
/// to its next node and mPercent is the progress along it.
/// </summary>
public class MapMovingObject_State_Moving : IState<MapMovingObject>
{
    #region Members

    Path mCurrentPath;
    /// <summary>
    /// Runs from 0 at the start of a segment; 1 or more means its end node is reached.
    /// </summary>
    float mPercent;
    AStarOld.PathPlan mPath;
    // status of the state, used to transition between states in the main function
    protected bool m_isFinished;
    #endregion //Members

    #region Constructor

    public MapMovingObject_State_Moving()
    {
        m_isFinished = false;
    }

    #endregion //Constructor

    #region Methods


    public void enter(IStateMachine<MapMovingObject> stateMachine, MapMovingObject objectInstance, System.Object message)
    {
        objectInstance.IsMoving = true;
        mPercent = 0f;

        // When no plan is found, the object goes back to Idle without moving.
        mPath = AStarOld.Instance.FindPath(objectInstance.CurrentNode, objectInstance.Destination);

        if (mPath != null)
        {
            // The first segment is the path linking the plan's current node to its next node.
            mCurrentPath = mPath.CurrentNode.GetPath(mPath.NextNode);
            objectInstance.NextNode = mPath.NextNode;
            objectInstance.IsMoving = true;
        }
        else
        {
            stateMachine.changeState(typeof(MapMovingObject_State_Idle));
            return;
        }
    }


    public void execute(IStateMachine<MapMovingObject> stateMachine, MapMovingObject objectInstance)
    {
        if (mPercent >= 1f)
        {
            // When the reached node's OnNode returns true, the object stops there and the queued
            // NextDestination is discarded, so Idle starts nothing afterwards.
            if (mPath.NextNode.OnNode())
            {
                Debug.Log("MapMovingObject_State_Moving = OnNode return True!");
                objectInstance.NextDestination = null;
                objectInstance.CurrentNode = mPath.NextNode;
                stateMachine.changeState(typeof(MapMovingObject_State_Idle));
                return;
            }
            else if (objectInstance.MustStop || (objectInstance.NextDestination != null && objectInstance.NextDestination != objectInstance.Destination) || mPath.Next())
            {
                // Stops at the reached node if MustStop is set, if a different target was queued
                // (Idle.enter then starts it from here), or if mPath.Next() returns true; Next()
                // is evaluated last, so the plan advances only when neither earlier condition
                // held.
                objectInstance.CurrentNode = mPath.NextNode;
                stateMachine.changeState(typeof(MapMovingObject_State_Idle));
                return;
            }

            // The plan has advanced: the reached node becomes CurrentNode and the next segment
            // begins at progress 0.
            objectInstance.CurrentNode = mPath.CurrentNode;
            mCurrentPath = mPath.CurrentNode.GetPath(mPath.NextNode);
            objectInstance.NextNode = mPath.NextNode;
            mPercent = 0f;
        }
        // Position is recomputed every frame, including the frame that starts a new segment.
        objectInstance.Position = Move(objectInstance.Speed);
    }

    public void exit(IStateMachine<MapMovingObject> stateMachine, MapMovingObject objectInstance)
    {

    }

    public void render2D(IStateMachine<MapMovingObject> statemachine, MapMovingObject ObjectInstance)
    {

    }

    public void checkInput(IStateMachine<MapMovingObject> statemachine, MapMovingObject ObjectInstance)
    {

    }

    public bool isFinished()
    {
        return m_isFinished;
    }

    public void endState()
    {
        m_isFinished = true;
    }

    public Vector2 Move(float speed)
    {
        // Progress grows by distance travelled over segment length: at speed 100, a frame of 0.02
        // s and a length of 200, mPercent rises by 0.01, so a segment takes about 100 frames.
        mPercent += speed * Time.deltaTime / mCurrentPath.Length;

        // The curve parameter is capped at 1 so an overshooting frame lands on the next node
        // rather than past it; the path's BezierPoint is the middle control point.
        return Bezier.QBlerp(mPath.CurrentNode.Position, mCurrentPath.BezierPoint, mPath.NextNode.Position, Mathf.Min(1f, mPercent));
    }
    #endregion //Methods
}
#endregion //State_Move
#endregion //States
