/// <summary>
/// A tree node holding a value and a parent link; the parent stays null until a subclass or caller
/// sets it.
/// </summary>
public abstract class AbstractTreeNode<T>
{
	#region declarations
	public T m_Value;
	public AbstractTreeNode<T> m_Parent;
	#endregion

	#region Custom Methods
	public AbstractTreeNode(T value)
	{
		m_Value = value;
	}
	#endregion
}
