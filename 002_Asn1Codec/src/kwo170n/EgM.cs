/*
 * Holds an optional name and an optional SqlLiteral value, which is stored in the base field x.
 * Every constructor chains to the (name, value) constructor. The accessors return fallbacks when
 * no value is set. Cloning goes through nY, which builds a node with the same name and then lets
 * WF copy the value.
 */
namespace kwo170n
{
	public sealed class EgM : SqlExpressionNode
	{
		private readonly string name;

		public EgM (SqlLiteralKind kind, string text) : this (null, new SqlLiteral(kind, text))
		{
		}

		public EgM (SqlLiteralKind kind, string text, System.Globalization.CultureInfo culture)  : this (null, new SqlLiteral(kind, text, culture))
		{
		}

		/// <summary>
		/// The value stays null here, so np() returns false until B sets one.
		/// </summary>
		public EgM (string name) : this (name, (SqlLiteral) null)
		{
		}

		public EgM (SqlLiteral value) : this (null, value)
		{
		}

		public EgM (string name, SqlLiteral value)
		{
			base.x = value;
			this.name = name;
		}

		/// <summary>
		/// When no value is set, this returns SqlLiteral.L() instead of null.
		/// </summary>
		public override SqlLiteral nn()
		{
			var _ = base.x == null ? (ICopyable) SqlLiteral.L() : base.x;
			return (SqlLiteral) _;
		}

		public override bool np()
		{
			var _ = base.x != null;
			return _;
		}

		public bool f()
		{
			var _ = name != null && !StringEqualsProxy.Q<string, string>(name, "", 729, 739);
			return _;
		}

		public string Q()
		{
			return (object) name as string;
		}

		public object v()
		{
			object _ = base.x == null ? null : (object) base.x.v();
			return _;
		}

		public string N()
		{
			// The result of T(null) goes through an as-cast, so a non-string result comes back as
			// null.
			return base.x == null ? null : (object) base.x.T(null) as string;
		}

		public int m()
		{
			// -99 is returned in place of base.x.Q() when no value is set.
			int _ = base.x == null ? -99 : base.x.Q();
			return _;
		}

		public string S (EEi provider)
		{
			var format = StringTools.FI(provider.L(), "@{0}");
			System.IComparable suffix = "";
			// The suffix stays empty when name is null or aR.h returns zero or less. Otherwise it
			// is Ek.n(name, 1), passed to RO along with the provider-derived format.
			bool isEmpty = name == null || !(aR.h<string>(name, 'ě', 'ž') > 0);
			if (!isEmpty)
			{
				suffix = Ek.n(name, 1);
			}

			var _2 = StringTools.RO((string) (object) format, new string[] { (string) suffix });
			return (string) (object) _2;
		}

		public void B (SqlLiteral value)
		{
			base.x = value;
		}

		public override object nY()
		{
			// The value is left null here and filled in by WF on the next line.
			object _ = new EgM (name, null);
			((EgM) _).WF(this);
			return _ as EgM;
		}

		protected override void WF (SqlExpressionNode source)
		{
			EgM _ = (EgM) source;
			// The literal is cloned through its own nY, so the copy does not share it with the
			// source. A null value stays null.
			base.x = _.x == null ? null : (SqlLiteral) _.x.nY();
		}

		internal sealed class State
		{
			internal int Step;

			internal string Label;

			internal string Key;

			internal string Entry;
		}
	}
}
