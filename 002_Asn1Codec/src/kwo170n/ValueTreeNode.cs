/*
 * A tree node holding a value, a ColumnDescription and a kind, with its children kept in Q. The
 * static factories build plain, named, list and wrapper nodes. N builds a list node with no
 * prototype and a count of -1, then adds each given child through i, so its count and indexing
 * come from Q. Ub clones through L, which copies the fields and shares the source's child list
 * rather than copying it.
 */
namespace kwo170n
{
	internal partial class ValueTreeNode
	{
		protected internal object t;

		private cD kind;

		/// <summary>
		/// Element count read by ListTreeNode. A value of -1 makes the list node use its real
		/// children in Q instead of cloning a prototype.
		/// </summary>
		internal int K;

		/// <summary>The child nodes.</summary>
		internal ng<ValueTreeNode> Q;

		protected internal ValueTreeNode(object value,ColumnDescription column)
		{
			columnHolder = new EQv.R();
			t = value;
			columnHolder.G = (ColumnDescription)(object)column;
			// Every node built with an explicit column has kind cD.t, the kind that u() tests for.
			kind = cD.t;
			Q = new ng<ValueTreeNode>();
		}

		internal ValueTreeNode(object value,cD nodeKind)
		{
			columnHolder = new EQv.R();
			t = value;
			kind = nodeKind;
			// The ColumnDescription is derived from the value itself, which is passed twice
			// through ConcatProxy.K, instead of being supplied by the caller.
			columnHolder.G = new ColumnDescription(ConcatProxy.K<object, object>(value, "", 'ŧ', 'Ę'), ConcatProxy.K<object, object>(value, "", 'Ȉ', 'ɷ'));
			Q = new ng<ValueTreeNode>();
		}

		private EQv.R columnHolder = new EQv.R();

		internal ValueTreeNode()
			: base()
		{
		}

		public static ValueTreeNode m(object value,ColumnDescription column)
		{
			return (new ValueTreeNode(value, column));
		}

		public static ValueTreeNode O(string name)
		{
			return (ValueTreeNode)(new NamedTreeNode(name));
		}

		public static ValueTreeNode L(string name,ValueTreeNode element,int count)
		{
			return (ValueTreeNode)(new ListTreeNode(name, element, count));
		}

		public static ValueTreeNode N(string name,ValueTreeNode[] children)
		{
			// A null prototype with count -1 keeps ListTreeNode on Q, since it only consults the
			// prototype when K > -1.
			ListTreeNode node = new ListTreeNode(name, null, -1);
			for (int index = 0; index < children.Length; index++)
			{
				node.i(children[index]);
			}
			return node as ValueTreeNode;
		}

		public static ValueTreeNode u(object value,ValueTreeNode child)
		{
			return (ValueTreeNode)(new WrapperTreeNode(value, child));
		}

		/// <summary>
		/// Returns the number of children of this node.
		/// </summary>
		public virtual int Uj()
		{
			return Q.h();
		}

		/// <summary>
		/// Returns the child at the specified index.
		/// </summary>
		public virtual ValueTreeNode tV(int index)
		{
			return Q.Get(index);
		}

		/// <summary>
		/// Adds the specified child to the receiver's array of children.
		/// </summary>
		public virtual void i(ValueTreeNode child)
		{
			Q.Add(child);
		}

		public object y()
		{
			return t;
		}

		public bool u()
		{
			return kind == cD.t;
		}

		public bool B()
		{
			return kind == cD.v;
		}

		public bool E()
		{
			return kind == cD.P;
		}

		public bool P()
		{
			return kind == cD.U;
		}

		public ColumnDescription g()
		{
			return columnHolder.G;
		}

		/// <summary>
		/// clone method.
		/// </summary>
		public virtual ValueTreeNode Ub()
		{
			object copy = new ValueTreeNode();
			(copy as ValueTreeNode).L(this);
			return (ValueTreeNode)copy;
		}

		/// <summary>
		/// Q is assigned by reference, so the copy and the source share one child list, and a child
		/// added to either shows up in both.
		/// </summary>
		protected internal void L(ValueTreeNode source)
		{
			t = source.t;
			columnHolder.G = source.columnHolder.G;
			kind = source.kind;
			t = source.t;
			Q = source.Q;
		}

		internal enum cD
		{
			t,
			v,
			P,
			U
		}
	}
}
