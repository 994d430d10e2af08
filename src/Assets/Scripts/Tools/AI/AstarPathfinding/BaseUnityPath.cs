/*
 * A Unity component for an edge between two nodes held in Nodes, whose cost defaults to Length, a
 * value only subclasses can set.
 */
using System;
using UnityEngine;

namespace UnityEngine {
    [Serializable]
    public class BaseUnityPath : MonoBehaviour {
        #region Fields
        public BaseUnityNode[] mNodes;

        protected float mLength;
        #endregion

        #region Properties
        public BaseUnityNode[] Nodes {
            get { return mNodes; }
            set { mNodes = value; }
        }

        public float Length {
            get { return mLength; }
            protected set { mLength = value; }
        }
        #endregion

        #region Methods
        public virtual bool IsVisible() {
            return true;
        }

        // Allows different costs for different paths
        public virtual float GetCost() {
            return Length;
        }

        // Grab the neighbor not including this action
        public BaseUnityNode GetNeighbor(BaseUnityNode me) {
            // Error check
            if (me == null) {
                throw new ArgumentNullException("GetNeighbor()", "me is null.");
            }

            // Needs at least two entries in Nodes; any me other than Nodes[0] gets Nodes[0] back,
            // so a node not on this path still receives one.
            return me == Nodes[0] ? Nodes[1] : Nodes[0];
        }
        #endregion
    }
}
