/*
 * Runtime form of a map, built from MapData. Initialize has to run before Render, Update, GetNode,
 * CheckClick or HasNode: it fetches the nodes and paths from their managers by the stored ids,
 * loads the map texture and places the current node on the default node. Update passes the offset
 * to every node and updates every path, and Render draws the background, then the paths, then the
 * nodes, so nodes appear over the paths.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable()]
public class Map : IDrawable, IDynamicData
{
    #region Member

    Rect mRectangle;
    Texture2D mTexture;

    MapData mData;
    string mDataId;

    /// <summary>
    /// Filled only in Initialize, keyed by node id.
    /// </summary>
    FailSafeDictionary<string, Node> mNodes;
    List<Path> mPath;
    Node mCurrentNode;
    #endregion //Member

    #region Constructor

    public Map(MapData data)
    {
        mData = data;
        mDataId = data.Id;
    }


    #endregion //Constructor


    #region Static
    static Texture2D mFilltexture = UnityHelper.GetTexture("mapSpot");
    #endregion //Static

    #region Properties

    public Texture Texture
    {
        get { return mTexture; }
    }

    public string Name
    {
        get
        {
            return mData.Name;
        }
    }

    /// <summary>
    /// Resolved through NodeManager on every read rather than taken from mNodes.
    /// </summary>
    public Node DefaultNode
    {
        get
        {
            return Manager<NodeData, NodeManager>.Instance.Get(mData.DefaultNode);
        }
    }

    public Node CurrentNode
    {
        get { return mCurrentNode; }
        set { mCurrentNode = value; }
    }

    public string Id
    {
        get
        {
            return mData.Id;
        }
    }

    public Dictionary<string, Node>.ValueCollection Nodes
    {
        get
        {
            return mNodes.Values;
        }
    }


    #endregion //Properties

    #region Methods

    public void Initialize()
    {
        mNodes = new FailSafeDictionary<string, Node>();
        foreach (string id in mData.NodesId)
        {
            mNodes.Add(id, Manager<NodeData, NodeManager>.Instance.Get(id));
        }

        mPath = mData.PathsId.ConvertAll(id => Manager<PathData, PathManager>.Instance.Get(id));

        // A Texture2D resource named after the map must exist; its size sets the draw rectangle at
        // the origin.
        mTexture = Resources.Load(mData.Name, typeof(Texture2D)) as Texture2D;
        mRectangle = new Rect(0, 0, mTexture.width, mTexture.height);
        mCurrentNode = DefaultNode;
    }

    public void Render()
    {
        //Draw Map

        GUI.DrawTexture(mRectangle, mTexture, ScaleMode.ScaleToFit, true);

        mPath.ForEach(path => path.Render());

        //Draw each node
        foreach (Node node in mNodes.Values)
        {
            node.Render();
        }
    }

    public void Update(Vector2 offset)
    {
        foreach (Node n in mNodes.Values)
        {
            n.Update(offset);
        }

        foreach (Path p in mPath)
        {
            p.Update();
        }
    }

    public Node GetNode(string index)
    {
        Node node;

        // A missing id throws ArgumentOutOfRangeException instead of returning null.
        if (mNodes.TryGetValue(index, out node))
        {
            return node;
        }
        else
        {
            throw new ArgumentOutOfRangeException("GetNode()", string.Format("index not found : {0}", index));
        }
    }

    public Node CheckClick()
    {
        // Returns the first node whose CheckInput reports true, or null when none does.
        foreach (Node node in mNodes.Values)
        {
            if (node.CheckInput())
            {
                return node;
            }
        }

        return null;
    }

    public bool HasNode(Node node)
    {
        return mNodes.ContainsValue(node);
    }

    #endregion //Methods
}
