namespace kwo170n
{
	internal sealed class NamedTreeNode : ValueTreeNode
	{
		protected internal NamedTreeNode(object value)
			: base(value, cD.v)
		{
		}

		private NamedTreeNode()
		{
		}

		public override ValueTreeNode Ub()
		{
			ValueTreeNode copy = new NamedTreeNode();
			((NamedTreeNode)copy).L(this);
			return (ValueTreeNode)((NamedTreeNode)copy);
		}

		internal sealed class R
		{
			internal IRsaEvents t;
		}
	}
}
