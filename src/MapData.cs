/*
 * Reads a map definition from XML: its name and id, then every node and link under it. Each
 * becomes a NodeData or PathData that is registered with its manager and remembered here by id,
 * and Map.Initialize later turns those id lists into runtime nodes and paths. Any exception during
 * loading is caught and reported through GameManager's error message, keeping whatever was read
 * before it.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using SmartXLS;

public class MapData : IData<Map>
{
    #region Static
    public static string STARTINGMAP;
    #endregion //Static

    #region Members

    string mName;
    string mId;
    public string mDefaultNode;

    List<string> mPathsId;
    List<string> mNodesId;

    #endregion //Members

    #region Constructor

    public MapData()
    {
        mPathsId = new List<string>();
        mNodesId = new List<string>();
    }
    #endregion //Constructor

    #region Properties

    public string Name
    {
        get { return mName; }
    }

    public string Id
    {
        get { return mId; }
    }

    public string DefaultNode
    {
        get { return mDefaultNode; }
    }
    public List<string> PathsId
    {
        get
        {
            return mPathsId;
        }
    }

    public List<string> NodesId
    {
        get
        {
            return mNodesId;
        }
    }

    #endregion //Properties

    #region Methods

    public void Load(XmlElement element)
    {
        try
        {
            mName = XMLHelper.QueryAttribute(element, "Name");
            // Each loaded map also overwrites the static STARTINGMAP with its id, so the last map
            // loaded is the one stored there.
            mId = XMLHelper.QueryAttribute(element, "id");

            //Change Starting Map
            STARTINGMAP = mId;

            //Import Nodes
            XmlNodeList fNodeList = element.SelectNodes("Nodes/Node");
            for (int i = 0; i < fNodeList.Count; ++i)
            {
                // Each node and path is built with the map id and registered in its manager under
                // its own id before that id is kept in this map's list.
                NodeData nodeData = new NodeData(mId);
                nodeData.Load(fNodeList[i] as XmlElement);
                Manager<NodeData, NodeManager>.Instance.Add(nodeData.Id, nodeData);
                //Add nodeId to mNodes
                mNodesId.Add(nodeData.Id);
            }

            //Imports Links
            fNodeList = element.SelectNodes("links/link");
            for (int i = 0; i < fNodeList.Count; ++i)
            {
                PathData pathData = new PathData(mId);
                pathData.Load(fNodeList[i] as XmlElement);
                mPathsId.Add(pathData.Id);
                Manager<PathData, PathManager>.Instance.Add(pathData.Id, pathData);
            }


            // mDefaultNode is not read from the XML here, so it falls back to the first node; with
            // no Node elements the index throws and the catch reports the load error.
            if (mDefaultNode == null)
            {
                mDefaultNode = mNodesId[0];
            }
        }
        catch
        {
            GameManager.Instance.ShowErrorMsg(new ErrorMessage(this.GetType().ToString(), "Error during XML Loading"));
        }

    }

    public Map Instantiate()
    {
        return new Map(this);
    }

    #endregion //Methods
}
