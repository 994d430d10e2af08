/*
 * A Unity component for a graph node whose edges are BaseUnityPath components, stored by the node
 * at the other end. Neighbor lists and step costs are both read from that map, so a path must be
 * registered with AddPath before it can be walked or priced.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine {
    /// <summary>
    /// My version of a generic node
    /// </summary>
    [Serializable]
    public class BaseUnityNode : MonoBehaviour {
        #region Fields
        /// <summary>
        /// Each key is the far end of its path, so a second AddPath towards the same neighbor
        /// throws, since Dictionary.Add rejects a duplicate key.
        /// </summary>
        public Dictionary<BaseUnityNode, BaseUnityPath> mPaths =
            new Dictionary<BaseUnityNode, BaseUnityPath>();
        #endregion

        #region Methods
        public Vector3 GetPosition() {
            return transform.position;
        }

        public float GetCostFromNode(BaseUnityNode fromNode) {
            if (fromNode == null) {
                throw new System.ArgumentNullException(
                    "GetCostFromNode()", "fromNode is null.");
            }

            BaseUnityPath path = null;
            if (mPaths.TryGetValue(fromNode, out path)) {
                return path.GetCost();
            }

            // Reached when fromNode has no registered path on this node; the lookup only uses this
            // node's map, never fromNode's.
            throw new System.ArgumentNullException(
                    "GetCostFromNode()", "path not found.");
        }

        public void GetNeighbors(List<BaseUnityNode> neighbors) {
            if (neighbors == null) {
                throw new System.ArgumentNullException(
                    "GetNeighbors()", "neighbors is null.");
            }

            // Cleared first so a reused list holds only this call's results; a neighbor is kept
            // only when both it and its connecting path report visible.
            neighbors.Clear();
            foreach (KeyValuePair<BaseUnityNode, BaseUnityPath> entry in mPaths) {
                if (entry.Key.IsVisible() && entry.Value.IsVisible()) {
                    neighbors.Add(entry.Key);
                }
            }
        }

        // Determines reachability; every node is visible by default
        public virtual bool IsVisible() {
            return true;
        }

        public virtual void AddPath(BaseUnityPath path) {
            mPaths.Add(path.GetNeighbor(this), path);
        }

        /// <summary>
        /// Gives null when no path to next is registered.
        /// </summary>
        public BaseUnityPath GetPath(BaseUnityNode next) {
            BaseUnityPath path = null;
            mPaths.TryGetValue(next, out path);
            return path;
        }
        #endregion
    }
}
