/*
 * Keeps a node's children in a list. AddChildren creates a child, sets its parent to this node and
 * returns it so callers can keep adding below it.
 */
using System.Collections.Generic;

// A tree node with any number of children
public class NTreeNode<T> : AbstractTreeNode<T>
{
	#region declarations
	public List<NTreeNode<T>> m_Children = new List<NTreeNode<T>>();
	#endregion

	#region Custom Methods
	public NTreeNode(T value) : base(value)
	{
	}

	public NTreeNode<T> AddChildren(T value)
	{
		NTreeNode<T> child = new NTreeNode<T>(value);
		child.m_Parent = this;
		m_Children.Add(child);
		return child;
	}

	public void RemoveAllChildren()
	{
		// Only the list is cleared; the removed children still point to this node as their parent.
		m_Children.Clear();
	}
	#endregion
}
