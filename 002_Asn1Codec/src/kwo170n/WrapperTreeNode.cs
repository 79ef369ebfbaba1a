namespace kwo170n
{
	internal sealed class WrapperTreeNode : ValueTreeNode
	{
		/// <summary>
		/// The node starts with the single child it wraps.
		/// </summary>
		protected internal WrapperTreeNode(object value,ValueTreeNode child)
			: base(value, cD.U)
		{
			this.i(child);
		}

		private WrapperTreeNode()
		{
		}

		public override ValueTreeNode Ub()
		{
			ValueTreeNode copy = new WrapperTreeNode();
			((WrapperTreeNode)copy).L(this);
			return (ValueTreeNode)((object)copy as WrapperTreeNode);
		}
	}
}
