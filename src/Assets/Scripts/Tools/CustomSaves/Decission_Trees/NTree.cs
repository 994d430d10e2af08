/// <summary>
/// A tree whose root is an NTreeNode made from the given value; Root casts the stored base root
/// back to that type.
/// </summary>
public class NTree<T> : AbstractTree<T>
{
	#region Custom Methods
	public NTree(T rootValue) : base(new NTreeNode<T>(rootValue))
	{
	}

	public NTreeNode<T> Root { get { return (NTreeNode<T>)m_Root; } }
	#endregion
}
