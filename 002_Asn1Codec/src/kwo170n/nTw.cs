/*
 * Base for SQL dialects. Each holds an njv T and an Edg dgg built with a reference back to the
 * dialect. Most public members forward to dgg, either handing it statement parts or asking it for
 * the SQL text of one part. Dialects are looked up by name in Edg.Y, and each lookup returns a new
 * instance made by the registered dialect's Ud. Subclasses set the emitter on dgg in their
 * constructors.
 */
using System.Collections;
using kwo170n;

namespace kwo170n
{
	public abstract class nTw
	{
		/// <summary>
		/// These match the UG values of the SQLite, MySQL and Oracle dialects and serve as keys for
		/// K.
		/// </summary>
		public const string dge = "Sqlite";

		public const string Q = "MySQL";

		public const string dgf = "Oracle";

		protected njv T;

		protected Edg dgg;

		public abstract nTw Ud();

		/// <summary>
		/// Subclasses that don't override this report the SQLite name.
		/// </summary>
		public virtual string UG()
		{
			object name = "Sqlite";
			return name as string;
		}

		public static nTw P()
		{
			// The default dialect is SQLite.
			object dialect = nTw.K("Sqlite");
			return dialect as nTw;
		}

		public static nTw K(string name)
		{
			string key = (name == null) ? "" : ResultColumn.F<string>(name, 434, 'Ə');
			// The name passes through ResultColumn.F before lookup, and null becomes an empty key.
			// An unknown key falls back to "Sqlite", so K("Foo") returns what K("Sqlite") does. A
			// hit returns the registered dialect's Ud result rather than the registered object
			// itself.
			return (!OrdinalKeyList.b<object, Hashtable>(Edg.Y, key, 825, '̽')) ? nTw.K("Sqlite") : (Edg.Y.e(key) as nTw).Ud();
		}

		public static nTw m(njv dialect)
		{
			if (dialect == null)
			{
				// A null njv is replaced by EFX.w() before the ERF dialect is built around it.
				dialect = EFX.w();
			}
			object result = new ERF(dialect);
			return result as nTw;
		}

		public void f(Edg value)
		{
			// Replaces the statement builder; every forwarding member below then acts on the new
			// one.
			dgg = value;
		}

		public void C(CloneableList<StatementTable> value)
		{
			dgg.C(value);
		}

		public void S(ERE value)
		{
			dgg.D(value);
		}

		public void v(EFj value)
		{
			dgg.H(value);
		}

		public void O(EFp value)
		{
			dgg.O(value);
		}

		public void L(EFw value)
		{
			dgg.u(value);
		}

		public void i(EFn value)
		{
			dgg.w(value);
		}

		public void g(ERd value)
		{
			dgg.J(value);
		}

		public void B(EFd value)
		{
			dgg.B(value);
		}

		public void u(ERg value)
		{
			dgg.a(value);
		}

		public void D(EFk value)
		{
			dgg.m(value);
		}

		public void J(ERu value)
		{
			dgg.K(value);
		}

		public void w(EgL value)
		{
			dgg.Dy(value);
		}

		public void Z(ERZ value)
		{
			dgg.DD(value);
		}

		public void xK(EFS value)
		{
			dgg.DX(value);
		}

		public void xm(ERE value)
		{
			dgg.Df(value);
		}

		public void xf(EFC value)
		{
			dgg.DH(value);
		}

		public void f(bool first,bool second)
		{
			dgg.J(first, second);
		}

		public void K(SqlExpressionNode first,SqlExpressionNode second)
		{
			dgg.i(first, second);
		}

		public void xC(CloneableList<SqlExpressionNode> value)
		{
			dgg.De(value);
		}

		public void xS(ERQ value)
		{
			dgg.DI(value);
		}

		public void xv(CloneableList<EFB> value)
		{
			dgg.DR(value);
		}

		public void xO(ERQ value)
		{
			dgg.Du(value);
		}

		public void xL(CloneableList<ERj> value)
		{
			dgg.Dw(value);
		}

		public void xi(CloneableList<ERj> value)
		{
			dgg.DJ(value);
		}

		public void xg(CloneableList<ColumnDeclaration> value)
		{
			dgg.Da(value);
		}

		public void xB(CloneableList<ERj> value)
		{
			dgg.Dn(value);
		}

		public void xu(CloneableList<StatementTable> value)
		{
			dgg.Dm(value);
		}

		public void xD(StatementTable value)
		{
			dgg.DG(value);
		}

		public void xJ(CloneableList<EFL> value)
		{
			dgg.DK(value);
		}

		public void xw(EEi value)
		{
			dgg.Ds(value);
		}

		public EEi u()
		{
			// Reads from dgg.N() the EEi, the type that subclasses pass to dgg.Ds when they are
			// constructed.
			object emitter = dgg.N();
			return (EEi)emitter;
		}

		public string xZ(CloneableList<ERj> value)
		{
			return (string)(dgg.Xl(value) as string);
		}

		public string qK(ERQ value)
		{
			return (string)dgg.CH(value);
		}

		public string qx(SqlExpressionNode value)
		{
			return (string)(dgg.XG(value) as string);
		}

		public string qq(StatementTable value)
		{
			return (string)dgg.CX(value);
		}

		public string qh(CloneableList<EFB> value)
		{
			return (string)dgg.XO(value);
		}

		public string qm(CloneableList<SqlExpressionNode> value)
		{
			return (string)(dgg.Xf(value) as string);
		}

		public string L()
		{
			// Asks dgg for its text with no argument, unlike the q-prefixed members, which each
			// render one passed part.
			return (string)dgg.u();
		}

		public string qf(ERE value)
		{
			return (string)(dgg.Dt(value) as string);
		}

		public njv i()
		{
			object dialect = this.T;
			return (njv)dialect;
		}

		protected nTw(njv dialect)
		{
			// Subclasses pass their njv here (the SQLite dialect passes none) and then set the
			// emitter on dgg.
			dgg = new Edg(this);
			T = dialect;
		}
	}
}
