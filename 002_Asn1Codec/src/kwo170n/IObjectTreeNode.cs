namespace kwo170n
{
	/// <summary>
	/// A node of the data provider's object tree with its parent.
	/// </summary>
	internal interface IObjectTreeNode
	{
		IObjectTreeNode GetParent();

		void SetParent(IObjectTreeNode nvHVarinitParent);
	}
}
