namespace kwo170n
{
	internal partial class nTC
	{
		protected internal object t;

		private cD kind;

		internal int K;

		/// <summary>The child nodes.</summary>
		internal ng<nTC> Q;

		protected internal nTC(object value,ESn column)
		{
			columnHolder = new EQv.R();
			t = value;
			columnHolder.G = (ESn)(object)column;
			kind = cD.t;
			Q = new ng<nTC>();
		}

		internal nTC(object value,cD nodeKind)
		{
			columnHolder = new EQv.R();
			t = value;
			kind = nodeKind;
			// Builds the column from the value, e.g. for names created by the subclasses.
			columnHolder.G = new ESn(Ega.K<object, object>(value, "", 'ŧ', 'Ę'), Ega.K<object, object>(value, "", 'Ȉ', 'ɷ'));
			Q = new ng<nTC>();
		}

		private EQv.R columnHolder = new EQv.R();

		internal nTC()
			: base()
		{
		}

		public static nTC m(object value,ESn column)
		{
			return (nTC)(new nTC(value, column));
		}

		public static nTC O(string name)
		{
			return (nTC)(new nTi(name));
		}

		public static nTC L(string name,nTC element,int count)
		{
			return (nTC)(new nTu(name, element, count));
		}

		/// <summary>
		/// Builds a node with the given children; -1 marks it as not repeating a prototype.
		/// </summary>
		public static nTC N(string name,nTC[] children)
		{
			nTu node = new nTu(name, null, -1);
			for (int index = 0; index < children.Length; index++)
			{
				node.i(children[index]);
			}
			return node as nTC;
		}

		public static nTC u(object value,nTC child)
		{
			return (nTC)(new nTZ(value, child));
		}

		/// <summary>
		/// Returns the number of children of this node.
		/// </summary>
		public virtual int Uj()
		{
			return (int)Q.h();
		}

		/// <summary>
		/// Returns the child at the specified index.
		/// </summary>
		public virtual nTC tV(int index)
		{
			return Q.Get(index) as nTC;
		}

		/// <summary>
		/// Adds the specified child to the receiver's array of children.
		/// </summary>
		public virtual void i(nTC child)
		{
			Q.Add(child);
		}

		public object y()
		{
			return t;
		}

		public bool u()
		{
			bool matches = kind == cD.t;
			return matches;
		}

		public bool B()
		{
			bool matches = kind == cD.v;
			return matches;
		}

		public bool E()
		{
			bool matches = kind == cD.P;
			return matches;
		}

		public bool P()
		{
			bool matches = kind == cD.U;
			return matches;
		}

		public ESn g()
		{
			return (ESn)columnHolder.G;
		}

		/// <summary>
		/// clone method.
		/// </summary>
		public virtual nTC Ub()
		{
			object copy = new nTC();
			(copy as nTC).L(this);
			return (nTC)copy;
		}

		/// <summary>
		/// Q is shared, not copied, so adding a child to a clone also changes the source.
		/// </summary>
		protected internal void L(nTC source)
		{
			t = source.t;
			columnHolder.G = (ESn)source.columnHolder.G;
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
