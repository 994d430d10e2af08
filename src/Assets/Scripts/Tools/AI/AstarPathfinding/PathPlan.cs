using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace AStar {
    /// <summary>
    /// Provides a sequence of nodes that form the found path.
    /// </summary>
    public class PathPlan {
        #region Fields
        /// <summary>
        /// Index of the node the follower is on. Only Next() advances it, and it stops at Count -
        /// 2.
        /// </summary>
        private int mIndex;
        public List<BaseUnityNode> mNodes;
        #endregion

        #region Constructor
        public PathPlan() {
            mIndex = 0;
            mNodes = new List<BaseUnityNode>();
        }
        #endregion

        #region Properties
        public BaseUnityNode CurrentNode {
            get { return mNodes[mIndex]; }
        }

        /// <summary>
        /// Reads the node after the current one. CheckForEnd keeps the index below the last node,
        /// so this stays in range while Count is at least 2.
        /// </summary>
        public BaseUnityNode NextNode {
            get { return mNodes[mIndex + 1]; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Each node is inserted at the front, so the node added last becomes index 0. Adding from
        /// goal back to start gives a start-to-goal list.
        /// </summary>
        public void AddNode(BaseUnityNode node) {
            if (node == null) {
                throw new System.ArgumentNullException(
                    "AddNode()", "node is null.");
            }

            mNodes.Insert(0, node);
        }

        public Vector2 GetCurrentNodePosition() {
            if (mIndex == -1) {
                throw new System.ArgumentNullException(
                    "GetCurrentNodePosition()", "mIndex is null.");
            }
            return mNodes[mIndex].GetPosition();
        }

        /// <summary>
        /// Increments the index, returns true when the end is reached.
        /// </summary>
        /// <returns></returns>
        public bool Next() {
            if (CheckForEnd()) {
                return true;
            }
            ++mIndex;

            return false;
        }

        /// <summary>
        /// Returns true if the next node is the last one, or there is none.
        /// </summary>
        /// <returns>True if at the end of the list.</returns>
        public bool CheckForEnd() {
            // Reports the end one node early. With 3 nodes, index 1 gives 2 >= 2, so Next() never
            // moves onto the last node. An empty list yields true at once.
            if (mIndex + 1 >= (mNodes.Count - 1)) {
                return true;
            }
            return false;
        }

        public override string ToString() {
            StringBuilder path = new StringBuilder();
            for (int index = 0; index < mNodes.Count; ++index) {
                path.Append(mNodes[index].GetPosition());
                path.Append(" / ");
            }
            return path.ToString();
        }
        #endregion
    }
}
