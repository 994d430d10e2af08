/*
 * Describes a path node read from XML: its id, name, position, the events attached to it and the
 * ids of paths that touch it. Outside play mode only the id and name are loaded. CheckEvents
 * passes a check type to every event, and the HasNodeType overloads look for the first event whose
 * condition is complete and whose action matches a given type. The string overload also resolves a
 * display name for battle, guardian and nexus events through the data managers and the string
 * table.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using Object = System.Object;

/// <summary>
/// The data for an event on a path node. Contains the data for its condition
/// and its action.
/// </summary>
public class NodeData : IData<Node>
{
    #region Variables

    private string mName;
    private string mId;
    private string mOwnerId;
    private Vector3 mPosition;
    private List<NodeEvent> mNodeEvents;
    /// <summary>
    /// Filled only by AddPath with path ids, not by Load.
    /// </summary>
    private List<string> mPaths;

    #endregion

    #region Constructors

    public NodeData(string ownerId)
    {
        mOwnerId = ownerId;
        mNodeEvents = new List<NodeEvent>();
        mPaths = new List<string>();
    }

    #endregion

    #region Properties

    public string Name
    {
        get { return mName; }
    }

    public string Id
    {
        get { return mId; }
    }

    public string OwnerId
    {
        get { return mOwnerId; }
    }

    public Vector3 Position
    {
        get { return mPosition; }
    }

    public List<NodeEvent> NodeEvents
    {
        get { return mNodeEvents; }
    }

    public List<string> Paths
    {
        get { return mPaths; }
    }

    #endregion

    #region Methods

    public void Load(XmlElement element)
    {
        try
        {
            mId = element.QueryAttribute("id");
            mName = element.QueryAttribute("Name");

            // Parse only the minute info when not playing.
            if (Application.isPlaying)
            {
                // A Vector2 assigned to a Vector3 gets z = 0, so the node lies in the XY plane at
                // whole-number coordinates.
                mPosition = new Vector2(element.QueryIntAttribute("x"),
                                        element.QueryIntAttribute("y"));

                XmlNodeList event_list = element.SelectNodes("events/event");
                for (int i = 0; i < event_list.Count; i++)
                {
                    NodeEvent nEvent = new NodeEvent(this);
                    nEvent.Load(event_list[i] as XmlElement);
                    mNodeEvents.Add(nEvent);
                }
            }
        }
        catch
        {
            GameManager.Instance.ShowErrorMsg(new ErrorMessage(GetType().ToString(),
                                                               "Error during XML Loading"));
        }
    }

    public Node Instantiate()
    {
        return new Node(this);
    }

    public void AddPath(PathData path)
    {
        mPaths.Add(path.Id);
    }

    public void CheckEvents(Event_CheckType type)
    {
        // Each event checks its own condition against the check type, so more than one event can
        // fire in the same call.
        foreach (NodeEvent nEvent in mNodeEvents)
        {
            nEvent.CheckAndActivate(type);
        }
    }

    public bool HasNodeType(NodeAction.NodeAction_Type type)
    {
        foreach (NodeEvent nEvent in NodeEvents)
        {
            // Only events whose condition is complete count, and the search stops at the first
            // match in list order.
            if (nEvent.mNodeCondition.isComplete() && type == nEvent.mNodeAction.Type)
            {
                return true;
            }
        }
        return false;
    }

    public bool HasNodeType(NodeAction.NodeAction_Type type, out NodeEvent nEvent)
    {
        // Stays null when no event matches.
        nEvent = null;
        foreach (NodeEvent n in NodeEvents)
        {
            if (n.mNodeCondition.isComplete() && type == n.mNodeAction.Type)
            {
                nEvent = n;
                return true;
            }
        }
        return false;
    }

    public bool HasNodeType(NodeAction.NodeAction_Type type, out string name)
    {
        // Stays empty both when nothing matches and when the match is a type with no name case
        // below, yet the method still returns true in that case.
        name = string.Empty;
        foreach (NodeEvent nEvent in NodeEvents)
        {
            if (nEvent.mNodeCondition.isComplete() && type == nEvent.mNodeAction.Type)
            {
                switch (type)
                {
                    case NodeAction.NodeAction_Type.STARTBATTLE:
                    case NodeAction.NodeAction_Type.GUARDIANMONSTER:
                        // The name comes through a chain: the event's first parameter is a battle
                        // id, that battle gives an avatar id, and that avatar's locale key is
                        // looked up in the string table.
                        name = StringTable.Instance.GetString(Manager<AvatarData, AvatarManager>.Instance.GetData((Manager<BattleData, BattleManager>.Instance.GetData(nEvent.mNodeAction.Params[0]).AvatarId)).LocaleName);                        
                        break;
                    case NodeAction.NodeAction_Type.NEXUS:
                        // For a nexus event, the first parameter is the nexus id whose locale key
                        // becomes the name.
                        name = StringTable.Instance.GetString(Manager<NexusData, NexusManager>.Instance.GetData(
                        nEvent.mNodeAction.Params[0]).LocaleName);
                        break;
                }
                return true;
            }
        }
        return false;
    }

    #endregion
}
