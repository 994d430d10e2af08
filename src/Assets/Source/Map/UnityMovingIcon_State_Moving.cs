/*
 * Drives a map icon along an A* path as one state of a state machine. enter plans a route from the
 * icon's current node to its destination, and OnNewNode prepares each segment and picks a
 * per-frame mover. execute either calls that mover or, once the segment's progress reaches 1,
 * decides whether to stop on the reached node or start the next segment. mPercent is the progress
 * shared by all of these: OnNewNode resets it and OnPath advances it. Every stop hands control
 * back to the idle state, and the tunnel movers reuse OnPath while fading the icon's colour by the
 * same progress.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AStar;

public class UnityMovingIcon_State_Moving : IState<UnityMovingIcon>
{
	#region helper variables
	//PathAction//
	delegate void PathAction(UnityMovingIcon objectInstance);

	const int MAXPATHLENGTH = 8;
	static bool isYield;
	#endregion

	#region member variables
	protected bool m_isFinished;
	private UnityPath mCurrentPath;
	/// <summary>
	/// Progress from 0 to 1 along the current segment; execute treats a value of 1 or more as
	/// arrival at the next node.
	/// </summary>
	private float mPercent;
	private PathPlan mPath;
	/// <summary>
	/// Per-frame mover for the current segment, picked by OnNewNode as OnPath, OnEnterTunnel or
	/// OnExitTunnel.
	/// </summary>
	PathAction mFunction;
	#endregion

	#region constructor
	public UnityMovingIcon_State_Moving()
	{
		m_isFinished = false;
	}
	#endregion
	public void enter( IStateMachine<UnityMovingIcon> stateMachine, UnityMovingIcon objectInstance, object message )
	{	
		mPath = AStar.AStar.FindPath( objectInstance.CurrentNode, objectInstance.Destination );
		
		// A null plan means no route was found, so the icon goes straight back to idle without
		// moving.
		if ( mPath != null )
		{
			mCurrentPath = mPath.CurrentNode.GetPath( mPath.NextNode ) as UnityPath;
			objectInstance.IsMoving = true;
			objectInstance.moved = true;
			OnNewNode( objectInstance );
		}
		else
		{
			stateMachine.changeState( typeof( UnityMovingIcon_State_Idle ) );			
		}
	}
	
	/// <summary>
	/// Tunnel segments are never animated: the plan is advanced and this method recurses until it
	/// finds a segment that is not a tunnel. A segment leaving a tunnel node fades the colour back
	/// in, one entering a tunnel node fades it out, and any other segment moves plainly.
	/// </summary>
	public void OnNewNode( UnityMovingIcon objectInstance )
	{
		mPercent = 0;
		objectInstance.CurrentNode = mPath.CurrentNode as UnityNode;
		objectInstance.NextNode = mPath.NextNode as UnityNode;
		mCurrentPath = mPath.CurrentNode.GetPath( objectInstance.NextNode ) as UnityPath;

		if ( mCurrentPath.type == PathType.Tunnel )
		{
			mPath.Next();
			OnNewNode( objectInstance );
		}
		else if ( objectInstance.CurrentNode.HasTunnel )
		{
			mFunction = OnExitTunnel;
		}
		else if ( objectInstance.NextNode.HasTunnel )
		{
			mFunction = OnEnterTunnel;
		}
		else
		{
			mFunction = OnPath;		
		}

		// gambiarra para tentar arrumar o rotation
		Vector3 currentNodePosition = (objectInstance.CurrentNode as UnityNode).transform.position;
		Vector3 nextNodePosition = mCurrentPath.GetNextPointAtTime (Mathf.Clamp01(0.001f), objectInstance.CurrentNode, objectInstance.NextNode);
		float dx = nextNodePosition.x - currentNodePosition.x;
		if (dx < 0) {
			Quaternion rotation = objectInstance.gameObject.transform.rotation;
			Vector3 euler = rotation.eulerAngles;
			if (euler.y != 180 && objectInstance.gameObject.GetComponent<iTween>() == null)
			{
				iTween.rotateTo(objectInstance.gameObject, 0.1f, null, null, 180f, null);
				if (LevelManager.Instance.Player != null)
				{
					LevelManager.Instance.Player.iconRotation = 180f;
				}
			}

		}
		else if (dx > 0)
		{
			if (objectInstance.gameObject.transform.rotation.eulerAngles.y != 0 && objectInstance.gameObject.GetComponent<iTween>() == null)
			{
				iTween.rotateTo(objectInstance.gameObject, 0.1f, null, null, 0f, null);
				if (LevelManager.Instance.Player != null)
				{
					LevelManager.Instance.Player.iconRotation = 0f;
				}
			}
		}


	}
	#region FSM Methods
	/////////////////
	// FSM Methods //
	/////////////////
	public void execute(IStateMachine<UnityMovingIcon>  stateMachine, UnityMovingIcon objectInstance)
	{
		// On arrival, the move stops if the reached node's data reports OnNode. Otherwise it also
		// stops on MustStop, on a pending destination that differs from the current one, or when
		// Next returns true. Because of short-circuiting, Next is called only when the earlier
		// checks fail, and only if it returns false does the next segment begin.
		if ( mPercent >= 1 )
		{
			if ( (mPath.NextNode as UnityNode).Node != null && (mPath.NextNode as UnityNode).Node.OnNode() )
			{
				// For this one node id, the CloseUp coroutine eases the camera over and sets
				// CurrentNode once it finishes, so it is not set here.
				if ( (mPath.NextNode as UnityNode).dataId == "7c4b73bb60f10c04936cfde5cc3c041b" )
				{
					objectInstance.NextDestination = null;
					stateMachine.changeState( typeof( UnityMovingIcon_State_Idle ) );
					UnityMap.Instance.StartCoroutine( CloseUp( objectInstance, objectInstance.CurrentNode, mPath.NextNode as UnityNode ) );
				}
				else
				{
					objectInstance.NextDestination = null;
					objectInstance.CurrentNode = mPath.NextNode as UnityNode;
					stateMachine.changeState( typeof( UnityMovingIcon_State_Idle ) );
				}
				objectInstance.SetOnAction();
			}
			else if ( objectInstance.MustStop || 
			          ( objectInstance.NextDestination != null && objectInstance.NextDestination != objectInstance.Destination ) || // it shouldn't move on the path -> just stay on the node and wait
			           mPath.Next() )  
			{
								
				objectInstance.CurrentNode = mPath.NextNode as UnityNode;
				stateMachine.changeState( typeof( UnityMovingIcon_State_Idle ) );
			}
			else
			{
				OnNewNode( objectInstance );
			}			
		}
		else
		{
			// Still between nodes, so the mover chosen in OnNewNode runs for this frame.
			mFunction( objectInstance );
		}
	}
	
	public void exit( IStateMachine<UnityMovingIcon> stateMachine, UnityMovingIcon objectInstance )
	{
	}
	
	public void render2D( IStateMachine<UnityMovingIcon> statemachine, UnityMovingIcon ObjectInstance )
	{
	}
	
	public void checkInput( IStateMachine<UnityMovingIcon> statemachine, UnityMovingIcon ObjectInstance )
	{
	}
	
	/// <summary>
	/// m_isFinished becomes true only through endState.
	/// </summary>
	public bool isFinished()
	{
		return m_isFinished;
	}
	
	public void endState()
	{
		m_isFinished = true;
	}
	#endregion
	
	#region Private Methods
	private void OnPath( UnityMovingIcon objectInstance )
	{
		// GoTo advances mPercent by reference using the icon's speed and returns the new point.
		// The camera then follows the rail by lerping the two nodes' rail percents: for example,
		// percents 0.2 and 0.4 at mPercent 0.5 give rail time 0.3. The camera is left alone when
		// heading to the node id that CloseUp handles.
		Vector3 pos = mCurrentPath.GoTo( ref mPercent, objectInstance.speed, objectInstance.CurrentNode, objectInstance.NextNode );
		objectInstance.transform.position = pos + objectInstance.offset;
		
		if ( objectInstance.NextNode.dataId != "7c4b73bb60f10c04936cfde5cc3c041b" )
		{
			// Move Camera
			Camera.mainCamera.transform.position = UnityMap.Instance.rail.GetPointAtTime( Mathf.Lerp( objectInstance.CurrentNode.percent, objectInstance.NextNode.percent, mPercent ) );	
		}		
	}
	
	private void OnEnterTunnel( UnityMovingIcon objectInstance )
	{
		OnPath( objectInstance );
		objectInstance.renderer.material.color = Color.Lerp( objectInstance.color, objectInstance.FadeColor, mPercent );
	}
	
	private void OnExitTunnel( UnityMovingIcon objectInstance )
	{
		OnPath( objectInstance );
		objectInstance.renderer.material.color = Color.Lerp( objectInstance.FadeColor, objectInstance.color, mPercent );
	}
	
	/// <summary>
	/// Slides the camera along the rail from n1's percent to n2's, stepping by camDamping times the
	/// frame time. For example, 2 × 0.02 = 0.04 per frame takes about 26 frames. Only after that is
	/// the icon placed on n2.
	/// </summary>
	public IEnumerator CloseUp( UnityMovingIcon objectInstance, UnityNode n1, UnityNode n2 )
	{
		for( float i = 0; i <= 1; i += UnityMap.Instance.camDamping * Time.deltaTime )
		{
			Camera.mainCamera.transform.position = UnityMap.Instance.rail.GetPointAtTime( Mathf.Lerp( n1.percent, n2.percent, i ) );
			yield return null;
		}
		objectInstance.CurrentNode = n2;
		yield return null;
	}
	#endregion
}
