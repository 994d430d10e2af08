/*
 * Gives one cached runtime Node per id, built from the loaded node data the first time that id is
 * requested.
 */
using System.Collections.Generic;

public class NodeManager : Manager<NodeData, NodeManager>
{
    private Dictionary<string, Node> mNodes = new Dictionary<string, Node>();

    public new Node Get(string id)
    {
        return GetInstance(id, mNodes);
    }
}
