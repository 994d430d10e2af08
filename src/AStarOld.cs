using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A* pathfinding over the Nodes of the 2D map (the BaseUnityNode version is AStar.AStar).
/// </summary>
public class AStarOld
{
    #region Static
    static readonly AStarOld sInstance = new AStarOld();

    public static AStarOld Instance
    {
        get { return sInstance; }
    }
    #endregion //Static

    #region Methods

    /// <summary>
    /// Returns the plan from start to goal, or null when start is goal or goal can't be reached.
    /// </summary>
    public PathPlan FindPath(Node start, Node goal)
    {
        // Returns null just as for an unreachable goal, so callers can't tell the two apart.
        if (start == goal)
        {
            return null;
        }

        Dictionary<Node, float> goals = new Dictionary<Node, float>();
        Dictionary<Node, Node> previous = new Dictionary<Node, Node>();
        List<Node> openSet = new List<Node>();
        HashSet<Node> closedSet = new HashSet<Node>();
        List<Node> neighbors = new List<Node>();

        goals[start] = 0f;
        previous[start] = null;
        openSet.Add(start);

        while (openSet.Count > 0)
        {
            // A linear scan picks the lowest cost so far plus straight-line distance to the goal,
            // and ties keep the earliest added.
            Node current = openSet[0];
            foreach (Node node in openSet)
            {
                if (goals[node] + Vector2.Distance(node.Position, goal.Position) < goals[current] + Vector2.Distance(current.Position, goal.Position))
                {
                    current = node;
                }
            }

            if (current == goal)
            {
                PathPlan path = new PathPlan();
                // Follows previous back to start, whose entry is null. AddNode inserts at the
                // front, so the plan runs from start to goal.
                for (Node node = goal; node != null; node = previous[node])
                {
                    path.AddNode(node);
                }
                return path;
            }

            openSet.Remove(current);
            closedSet.Add(current);

            current.GetNeighbors(neighbors);
            foreach (Node neighbor in neighbors)
            {
                float tempGoal = goals[current] + neighbor.GetCostFromNode(current);
                // Closed nodes are never reopened, and a neighbor is updated only on a strictly
                // cheaper cost.
                if (closedSet.Contains(neighbor) || (goals.ContainsKey(neighbor) && goals[neighbor] <= tempGoal))
                {
                    continue;
                }
                goals[neighbor] = tempGoal;
                previous[neighbor] = current;
                if (!openSet.Contains(neighbor))
                {
                    openSet.Add(neighbor);
                }
            }
        }
        return null;
    }

    #endregion //Methods

    /// <summary>
    /// The sequence of nodes of a found path.
    /// </summary>
    public class PathPlan
    {
        int mIndex;
        List<Node> mNodes = new List<Node>();

        public Node CurrentNode
        {
            get { return mNodes[mIndex]; }
        }

        public Node NextNode
        {
            get { return mNodes[mIndex + 1]; }
        }

        public void AddNode(Node node)
        {
            mNodes.Insert(0, node);
        }

        /// <summary>
        /// Increments the index, returns true when the next node is the last one, or there is none.
        /// </summary>
        public bool Next()
        {
            // With nodes A, B, C, the first Next moves to B and returns false. The second returns
            // true and stays on B, so NextNode stays valid.
            if (mIndex + 1 >= mNodes.Count - 1)
            {
                return true;
            }
            ++mIndex;
            return false;
        }
    }
}
