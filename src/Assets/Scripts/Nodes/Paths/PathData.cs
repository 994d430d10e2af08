/*
 * Static description of a path read from XML: ids of its two end nodes and its owning map, plus
 * data filled only while the application is playing. That data is a midpoint control point, the
 * straight-line length, sampled curve points and the path events. Load registers the path with
 * both end nodes' data, so those nodes must already be loaded. Instantiate creates a Path, and
 * CheckEvents passes a check to each loaded event in order.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;

public class PathData : IData<Path>
{
	private string mId;
	private List<PathEvent> mPathEvents;
	private string[] mNodesId;
	private string mOwnerId;

	private float mLength;
	private Vector3 mBezierPoint;
	private Vector3 mBezierPoint3D;
	private List<Vector3> mPoints;

	public string Id
	{
		get { return mId; }
	}

	public string[] NodesId
	{
		get { return mNodesId; }
	}

	public string OwnerId
	{
		get { return mOwnerId; }
	}

	public float Length
	{
		get { return mLength; }
	}


	public Vector3 BezierPoint
	{
		get { return mBezierPoint; }
	}

	public Vector3 BezierPoint3D
	{
		get { return mBezierPoint; }
	}

	public List<Vector3> Points
	{
		get { return mPoints; }
	}

	public PathData(string ownerId)
	{
		mOwnerId = ownerId;
		mPoints = new List<Vector3>();
		mNodesId = new string[2];
		mPathEvents = new List<PathEvent>();
	}

	public void Load(XmlElement element)
	{
		try
		{
			mId = XMLHelper.QueryAttribute(element, "id");
			// An empty id falls back to the object's hash code, so every path still has an id.
			if (mId.Length == 0)
				mId = GetHashCode().ToString();

			mNodesId[0] = XMLHelper.QueryAttribute(element, "startNode");
			mNodesId[1] = XMLHelper.QueryAttribute(element, "endNode");

			Manager<NodeData, NodeManager>.Instance.GetData(mNodesId[0]).AddPath(this);
			Manager<NodeData, NodeManager>.Instance.GetData(mNodesId[1]).AddPath(this);

			if (Application.isPlaying)
			{
				// The control point is the midpoint of the two node positions.
				mBezierPoint = Manager<NodeData, NodeManager>.Instance.GetData(mNodesId[0]).Position + (Manager<NodeData, NodeManager>.Instance.GetData(mNodesId[1]).Position - Manager<NodeData, NodeManager>.Instance.GetData(mNodesId[0]).Position) / 2;

				mLength = Vector2.Distance(Manager<NodeData, NodeManager>.Instance.GetData(mNodesId[0]).Position, Manager<NodeData, NodeManager>.Instance.GetData(mNodesId[1]).Position);

				Vector3 KPoint;
				// Samples the curve in steps of 1/20. The bound 1 + interval lets the sample near
				// t = 1 be taken despite float drift, giving about 21 points with x and y rounded
				// to whole units.
				float numKPoints = 20;
				float interval = 1f / numKPoints;
				float increment = 0;

				while (increment < 1 + interval)
				{
					KPoint = Bezier.QBlerp(Manager<NodeData, NodeManager>.Instance.GetData(mNodesId[0]).Position, mBezierPoint, Manager<NodeData, NodeManager>.Instance.GetData(mNodesId[1]).Position, increment);
					KPoint.x = Mathf.Round(KPoint.x);
					KPoint.y = Mathf.Round(KPoint.y);

					mPoints.Add(KPoint);

					increment += interval;
				}

				// Events are loaded only while playing; otherwise mPathEvents stays empty and
				// CheckEvents does nothing.
				XmlNodeList events = element.SelectNodes("events/event");
				for (int i = 0; i < events.Count; i++)
				{
					PathEvent pathEvent = new PathEvent(this);

					pathEvent.Load(events[i] as XmlElement);
					mPathEvents.Add(pathEvent);
				}
			}
		}
		catch (Exception)
		{
			GameManager.Instance.ShowErrorMsg(new ErrorMessage(GetType().ToString(), "Error during XML Loading"));
		}
	}

	public Path Instantiate()
	{
		return new Path(this);
	}

	public void CheckEvents (Event_CheckType type)
	{	
		mPathEvents.ForEach (pathEvent => pathEvent.CheckAndActivate (type));
	}
}
