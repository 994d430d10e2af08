using System;
using System.Collections.Generic;
using UnityEngine;

namespace AStar {
    /// <summary>
    /// Provides extendable A* pathfinding methods.
    /// </summary>
    public static class AStar {
        #region Fields
        private static BaseUnityNode mStartNode = null;
        private static BaseUnityNode mGoalNode = null;

        // Node collections
        private static Dictionary<BaseUnityNode, PathPlanNode> mNodes = new Dictionary<BaseUnityNode, PathPlanNode>();
        private static List<PathPlanNode> mOpenSet = new List<PathPlanNode>();
        #endregion

        #region Methods
        // Adds a new node to the open set
        private static PathPlanNode AddToOpenSet(BaseUnityNode node, PathPlanNode prevNode) {
            if (node == null) {
                throw new ArgumentNullException("AddToOpenSet()", "node is null.");
            }
            PathPlanNode newNode = null;

            //if it doesnt already exists in node list, add it
            if (!mNodes.TryGetValue(node, out newNode)) {
                newNode = new PathPlanNode(node, prevNode, mGoalNode);
                mNodes.Add(node, newNode);
            }
            else {
                newNode.Closed = false;
            }
            InsertNode(newNode);
            return newNode;
        }

        // Adds a node to the closed set
        private static void AddToClosedSet(PathPlanNode node) {
            if (node == null) {
                throw new ArgumentNullException("AddToClosedSet()", "node is null.");
            }
            node.Closed = true;
        }

        // Inserts a node into the open set
        private static void InsertNode(PathPlanNode node) {
            // Error Check
            if (node == null) {
                throw new ArgumentNullException("InsertNode()", "node is null.");
            }

            // If the node is the first in the open set, it's automatically
            // inserted
            if (mOpenSet.Count == 0) {
                mOpenSet.Add(node);
                return;
            }

            // Finds the location where the new node has a fitness that is less
            // than or equal to the node currently in the indix position
            int index = 0;
            for (; index < mOpenSet.Count; ++index) {
                if (mOpenSet[index].Fitness >= node.Fitness) {
                    break;
                }
            }
            mOpenSet.Insert(index, node);
        }

        // Rebuilds the path from the goal node to the start node
        private static PathPlan RebuildPath(PathPlanNode goalNode) {
            // Error Check
            if (goalNode == null) {
                throw new ArgumentNullException("RebuildPath()", "goalNode is null.");
            }

            // Follow the path from the current node back to the parent until
            // the next parent node is null
            PathPlan path = new PathPlan();
            for (PathPlanNode node = goalNode; node != null; node = node.Previous) {
                path.AddNode(node.Node);
            }
            return path;
        }

        // Removes and inserts the node into the open set
        private static void ReinsertNode(PathPlanNode node) {
            // Error Check
            if (node == null) {
                throw new ArgumentNullException("ReinsertNode()", "node is null.");
            }

            // Removes the node before being reinserted so it is in the correct
            // location
            mOpenSet.Remove(node);
            InsertNode(node);
        }
        #endregion

        #region A* Method
        public static PathPlan FindPath(BaseUnityNode start, BaseUnityNode goal) {
            // Reset static variables
            mStartNode = null;
            mGoalNode = null;
            mNodes = new Dictionary<BaseUnityNode, PathPlanNode>();
            mOpenSet = new List<PathPlanNode>();

            // If the start node is the goal node it returns a null path plan
            if (start == goal) {
                return null;
            }

            // Setup
            mStartNode = start;
            mGoalNode = goal;
            AddToOpenSet(mStartNode, null);
            List<BaseUnityNode> neighbors = new List<BaseUnityNode>();

            // Begin A*
            while (mOpenSet.Count > 0) {
                // Remove node from open list
                PathPlanNode currentNode = mOpenSet[0];
                if (currentNode.Node == mGoalNode) {
                    // If the current is the goal node, rebuilds the path
                    return RebuildPath(currentNode);
                }
                mOpenSet.RemoveAt(0);
                AddToClosedSet(currentNode);

                // Gets the current node's neighbors
                currentNode.Node.GetNeighbors(neighbors);

                // Check each of the neighbors
                for (int index = 0; index < neighbors.Count; ++index) {
                    var neighbor = neighbors[index];
                    PathPlanNode neighborNode = null;
                    if (mNodes.TryGetValue(neighbors[index], out neighborNode) && neighborNode.Closed) {
                        continue;
                    }

                    float tempGoal = currentNode.Goal + neighbor.GetCostFromNode(currentNode.Node);
                    bool tempBetter = false;

                    // Adds the neighbor node to the open set
                    if (neighborNode == null) {
                        AddToOpenSet(neighbor, currentNode);
                    }
                    else if (tempGoal < neighborNode.Goal) {
                        tempBetter = true;
                    }

                    if (tempBetter) {
                        neighborNode.UpdatePreviousNode(currentNode);
                        ReinsertNode(neighborNode);
                    }
                }
            }
            return null;
        }
        #endregion

        #region Internal A* class
        // Private class for creating new astar nodes based on an existing node
        internal class PathPlanNode {
            #region Fields
            private PathPlanNode mPrevious;
            private BaseUnityNode mNode;
            private BaseUnityNode mGoalNode;

            private bool mClosed;

            private float mGoal;
            private float mHeuristics;
            private float mFitness;
            #endregion

            #region Constructor
            public PathPlanNode(BaseUnityNode node, PathPlanNode prevNode, BaseUnityNode goalNode) {
                Node = node;
                Previous = prevNode;
                mGoalNode = goalNode;

                Closed = false;

                UpdateHeuristics();
            }
            #endregion

            #region Properties
            public PathPlanNode Previous {
                get { return mPrevious; }
                private set { mPrevious = value; }
            }

            public BaseUnityNode Node {
                get { return mNode; }
                private set { mNode = value; }
            }

            public bool Closed {
                get { return mClosed; }
                set { mClosed = value; }
            }

            public float Goal {
                get { return mGoal; }
                private set { mGoal = value; }
            }

            public float Heuristics {
                get { return mHeuristics; }
                private set { mHeuristics = value; }
            }

            public float Fitness {
                get { return mFitness; }
                private set { mFitness = value; }
            }
            #endregion

            #region Methods
            // Called whenever the Goal or node is updated
            public void UpdateHeuristics() {
                Goal = Previous == null ?
                    0f : Previous.Goal + Node.GetCostFromNode(Previous.Node);
                Heuristics = Vector2.Distance(
                    Node.GetPosition(), mGoalNode.GetPosition());
                Fitness = Goal + Heuristics;
            }

            public void UpdatePreviousNode(PathPlanNode prev) {
                if (prev == null) {
                    throw new ArgumentNullException("UpdatePreviousNode()", "prev is null.");
                }
                Previous = prev;
                UpdateHeuristics();
            }
            #endregion
        }
        #endregion
    }
}
