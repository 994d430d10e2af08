/// <summary>
/// Generic tree base that only holds a root node passed in by constructors.
/// </summary>
public abstract class AbstractTree<T> {
    #region declarations
    protected AbstractTreeNode<T> m_Root;
	#endregion

	#region Custom Methods
    public AbstractTree(AbstractTreeNode<T> root) {
        m_Root = root;
    }
	#endregion
}
