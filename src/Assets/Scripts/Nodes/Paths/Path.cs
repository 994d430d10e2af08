/*
 * Runtime path between two nodes, built from a PathData; serialization stores only the data id,
 * and deserializing looks the data up again by that id. Initialize must run before Render or
 * GetNeighbor: it resolves the owning map and both end nodes through the managers and registers
 * this path with each node. Update clears the hidden flag, then re-runs the data's ALWAYS events,
 * which may hide the path again.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

public class Path : IDrawable, ISerializable, IDynamicData
{
	private bool mRevealIt;
	private bool mIsHidden;

	private string mDataId;
	private PathData mData;

	private Node[] mNodes;
	private Map mOwner;
	
	public Path(PathData data)
	{
		mData = data;
		mDataId = mData.Id;
		mNodes = new Node[2];
	}
	
	protected Path(SerializationInfo info, StreamingContext context)
	{
		mDataId = info.GetString("id");
		mData = Manager<PathData, PathManager>.Instance.GetData(mDataId);
		mNodes = new Node[2];
	}
	
	void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
	{
		info.AddValue("id", mDataId);
	}

	public bool RevealIt
	{
		get { return mRevealIt; }
		set { mRevealIt = value; }
	}
	
	public bool IsHidden
	{
		get { return mIsHidden; }
		set 
		{
			if (mIsHidden == value)
				return;
			
			mIsHidden = value;
		}
	}

	public string Id
	{
		get { return mData.Id; }
	}
	
	public PathData Data
	{
		get { return mData; }
	}

	public Node[] Nodes
	{
		get { return mNodes; }
	}

	public float Length
	{
		get { return mData.Length; }
	}
	
	public Vector2 BezierPoint
	{
		get { return mData.BezierPoint; }
	}

	public Map Owner
	{
		get { return mOwner; }
		set { mOwner = value; }
	}

	public void Initialize()
	{
		mOwner = Manager<MapData, MapManager>.Instance.Get(mData.OwnerId);
		mNodes[0] = Manager<NodeData, NodeManager>.Instance.Get(mData.NodesId[0]);
		mNodes[1] = Manager<NodeData, NodeManager>.Instance.Get(mData.NodesId[1]);
		
		mNodes[0].AddPath(this);
		mNodes[1].AddPath(this);
	}

	public void Render()
	{
		// Drawn only when the path and both of its end nodes are visible.
		if (!mIsHidden && !mNodes[0].IsHidden && !mNodes[1].IsHidden)
			GUIHelper.DrawLines(mData.Points, Color.white);
	}
	
	public Node GetNeighbor(Node me)
	{
		if (me == null)
		{
			throw new ArgumentNullException("GetNeighbor()", "me is null.");
		}
		
		// Any node other than the first end, including one not on this path, gets the first end
		// back.
		return me == mNodes[0] ? mNodes[1] : mNodes[0];
	}

    public void Update()
	{
		mIsHidden = false;
		
		mData.CheckEvents (Event_CheckType.ALWAYS);
	}
}
