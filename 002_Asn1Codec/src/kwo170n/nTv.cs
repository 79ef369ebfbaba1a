/*
 * An abstract node in a chain of providers: each instance holds a next node Y, becomes that node's
 * parent, and passes connection and prepare calls down to it. A query enters through o, which
 * sorts the statement into a kind code and gets raw results from a reader (b) or from a
 * resolver-supplied batch (nYw). r then wraps those results into a cursor, choosing the shape from
 * the statement and the connection options. The remaining helpers build file paths (K, v), map
 * column types and sizes from connection properties (w, L, f), and build column lists from
 * returned rows (BuildColumns). Several values are read once and cached: maxPrecision, the
 * ignored-types list T, schemaInfo and the engine; SetConnection must run before any method that
 * reads j.
 */
namespace kwo170n
{
	using System;
	using System.Collections;

	using MelmeTro;

	internal abstract partial class nTv : nvp, IObjectTreeNode, nTS
	{
		internal static EHO dfp = new EHO(1, "GenerateSchemaFiles");
		public abstract bool GetAutoCommit();
		public abstract void SetAutoCommit(bool p0);
		public abstract void BeginTransaction();
		public abstract void CommitTransaction();
		public abstract void RollbackTransaction();
		public abstract int GetIsolationLevel();
		public abstract void SetIsolationLevel(int p0);
		public abstract void Reset();
		public abstract string[]  		GetCatalogs();
		public abstract SchemaDescription[]  GetSchemas(string p0);
		public abstract TableDescription[]  GetTables(string p0, string p1, string p2);
		public abstract TableDescription[]  GetViews(string p0, string p1, string p2);
		public abstract ColumnDescription[]   	GetColumns(string p0, string p1, string p2);
		public abstract ESv[] GetIndexes(string p0, string p1, string p2);
		public abstract ProcedureDescription[]  GetProcedures(string p0, string p1, string p2);
		public abstract ProcedureParameterDescription[] GetProcedureParameters(string p0, string p1, string p2);
		public abstract IResultCursor ExecuteQuery(ESa p0, StatementParameterList p1, int p2);
		public abstract void TestConnection();
		public abstract void Connect();
		public abstract void Disconnect();
		/// <summary>
		/// Same text as the column name that BuildColumns skips when it builds columns from rows.
		/// </summary>
		public const System.String  t = "rows@next";
		/// <summary>
		/// Q through dfl are the codes 0 to 4; r compares its statement type with W, and E compares
		/// its type argument with dfl.
		/// </summary>
		public const System.Int32  Q = 0;
		public const System.Int32  W = 1;
		public const System.Int32  dfk = 2;
		public const System.Int32  J = 3;
		public const System.Int32  dfl = 4;
		/// <summary>
		/// U marks maxPrecision as not yet read; the constructor starts it at this value.
		/// </summary>
		public const System.Int32  U = -1;
		/// <summary>
		/// dfm through e are successive powers of 16, so each value sets a different hex digit.
		/// </summary>
		public const System.Int32  dfm = 16;
		public const System.Int32  F = 256;
		public const System.Int32  R = 4096;
		public const System.Int32  dfn = 65536;
		public const System.Int32  n = 1048576;
		public const System.Int32  e = 16777216;
		/// <summary>
		/// -1 means the maxprecision property has not been read yet, 0 means none is set, and a
		/// positive value replaces the size of decimal, double and float columns in w.
		/// </summary>
		private int maxPrecision;
		private FOg schemaInfo;
		/// <summary>
		/// Parent in the object tree; FindQueryContext walks upward through this field.
		/// </summary>
		protected internal IObjectTreeNode G;
		/// <summary>
		/// Connection shared by the whole chain; SetConnection casts to nvL, so a connection of
		/// another type throws InvalidCastException.
		/// </summary>
		protected internal nvL j;
		/// <summary>
		/// Next node in the chain; null at the end of the chain.
		/// </summary>
		protected internal nvp Y;
		/// <summary>
		/// S holds the engine; GetEngine creates it on the first call and resets it on later calls.
		/// </summary>
		private MelmeTro.SchedulerOps.ListTasks.F engineState;
		internal bool D;

		/// <summary>
		/// Registers this node as the parent of h so FindQueryContext can climb from h through this
		/// node. T starts null so L builds the ignored-types list on its first call.
		/// </summary>
		protected internal nTv(nvp h)
		{
			maxPrecision = -1;
			T = null;
			Y = h;
			if (Y != null)
			{
				Y.SetParent(this);
			}
		}

		public void  SetParent(IObjectTreeNode h)
		{
			G = h;
		}

		public IObjectTreeNode  GetParent()
		{
			return (IObjectTreeNode) G;
		}

		/// <summary>
		/// Passes the connection down the chain, so every linked node uses the same connection
		/// object.
		/// </summary>
		public virtual void  SetConnection(IConnectionInfo h)
		{
			j = (nvL) h;
			if (Y != null)
			{
				Y.SetConnection(h);
			}
		}

		/// <summary>
		/// Returns null when mS() gives something other than DatabaseOptions, because of the as
		/// cast.
		/// </summary>
		public DatabaseOptions GetDbOption() {
			return j.mS() as DatabaseOptions;
		}

		public nvp GetNext()
		{
			return (nvp) Y;
		}

		/// <summary>
		/// Delegates to the next node. The result is null at the end of the chain or when the next
		/// node returns something other than IResultCursor.
		/// </summary>
		public virtual IResultCursor PrepareQuery(ESa h)
		{
			object prepared;
			if (Y != null)
			{
				prepared = Y.PrepareQuery(h);
			}
			else
			{
				prepared =  null;
			}
			return prepared as IResultCursor;
		}

		public ng<IScriptItem> f(string h, bool m)
		{
			nk options = new nk();
			options.R("@info", "1");
			System.ICloneable path = K(h, m);
			object result = C(null, null, 0, (string)path, options, 1, nTF.b);
			return (ng<IScriptItem>) result;
		}

		/// <summary>
		/// Same as f but uses h as the path with no resolution or extension.
		/// </summary>
		public ng<IScriptItem> a(string h)
		{
			System.Collections.Hashtable options = new nk();
			((nk)options).R("@info", "1");
			object result = this.C(null, null, 0, h, (nk) options, 1, nTF.b);
			return (ng<IScriptItem>) result;
		}

		/// <summary>
		/// Delegates to the object returned by the connection's mC(), which must implement nTS or
		/// the cast throws.
		/// </summary>
		public njp tF(ESa h)
		{
			object context = j.mC();
			object info = ((nTS)context).tF(h);
			return (njp) info;
		}

		public IConnectionInfo Up()
		{
			return (IConnectionInfo) j;
		}

		protected internal string K(string h, bool m)
		{
			string path;

			// A name without a dot gets an extension added, .rsd when m is true and .mirorel
			// otherwise. Names with a dot are used as given.
			if (StringIndexOfProxy.V<string>(h, '.', 'ʓ', 734) < 0)
			{
				// The base comes from v, which joins j.mR() and h with one slash. For example,
				// base "data" and name "orders" with m true give "data/orders.rsd".
				path = TwoPartConcatProxy.B<string, string>(v(j.mR(), h), m ? ".rsd" : ".mirorel", 'Ƭ', 444);
			}
			else
			{
				path = v(j.mR(), h);
			}
			return path;
		}
		
		/// <summary>
		/// With m equal to dfl, the name is taken from FN(), then FY(), and otherwise from the
		/// third part parsed out of the statement text. With any other m it comes from Q(). Returns
		/// an empty string when no source applies. For example, parsed parts ["a","b","c"] give
		/// "c", and two parts give "".
		/// </summary>
		protected internal static string E(EFX h, int m)
		{
			if (m == dfl)
			{
				if (h.FN() != null)
				{
					return h.FN().Q();
				}
				else if (h.FY() != null)
				{
					return h.FY().E();
				}
				else
				{
					EgS parser = new EgS(h.C());
					System.Array parts = Edd.P(parser);

					if (((string[])parts).Length >= 3)
					{
						return ((string[])parts)[2];
					}
					else
					{
						return (System.String)System.String.Empty;
					}
				}
			}
			else if (h.Q() != null)
			{
				return h.Q().E();
			}
			else
			{
				return (System.String)System.String.Empty;
			}
		}

		/// <summary>
		/// Returns the size text for a column. When aR.h on h is not positive and m matches
		/// "string", the result becomes j.mn() as text. Errors in that first step are ignored and h
		/// is kept.
		/// </summary>
		protected internal string w(string h, string m)
		{
			System.IConvertible result = h;
			int length;
			try
			{
				length =  0;

				if (h != null && aR.h<string>(h, 'ǜ', 'ƹ') > 0)
				{
					length = aR.h<string>(result as string, '¬', 'Ê');
				}

				if (length <= 0 && Ek.p(m,  "string"))
				{
					result = ConcatProxy.K<object, object>((System.String)System.String.Empty, (object)j.mn(), '\u008B', 'ô');
				}
			}
			catch (System.Exception)
			{
			}
			// maxPrecision is set to 0 before parsing, so a missing or empty property is read only
			// once. If parsing throws, the value stays 0 and the property is not read again.
			if (maxPrecision == U)
			{
				object setting = j.GetConnectionProperty("maxprecision");
				maxPrecision = 0;

				if (setting is string && !StringEqualsProxy.Q((string)setting, (System.String)System.String.Empty, 678, 668))
				{
					try
					{
						maxPrecision = InputValueParser.y(setting as string);
					}
					catch (System.Exception)
					{
						throw ProviderMessages.T("InvalidConnectionProperty", "Incorrect value for the connection property Max Precision. It requires an integer. The following value was provided: {0}.", (System.Object[])new System.Object[]{(System.String)setting});
					}
				}
			}
			// For example, maxprecision "18" with type "decimal" returns "18", whatever h was.
			if (maxPrecision > 0)
			{
				m = Http2ConnectionState.T(m, 136, '¯');

				if (StringEqualsProxy.Q(m, "decimal", 299, 273) || StringEqualsProxy.Q(m, "double", 815, 789) || m.Equals("float"))
				{
					result = (System.String)System.String.Empty + maxPrecision;
				}
			}
			return (System.String) result;
		}

		/// <summary>
		/// Returns the column type to use. T is built from the comma-separated ignoretypes property
		/// on the first call only; an empty property leaves T empty but not null, so the property
		/// is not read again.
		/// </summary>
		protected internal string L(string h)
		{
			System.IComparable<string> type = h;

			if (T == null)
			{
				T = new ng<System.String>();
				string ignoreTypes = j.GetConnectionProperty("ignoretypes");

				if (ignoreTypes != null && !StringEqualsProxy.Q(ignoreTypes, (System.String)System.String.Empty, 477, 487))
				{
					ignoreTypes =  Http2ConnectionState.T(ignoreTypes, 50, '\u0015');
					try
					{
						System.Array parts = StringTools.RN(ignoreTypes, ',');

						for (int i = 0; i < ((string[])parts).Length; i++)
						{
							T.Add(((System.String[])parts)[i]);
						}
					}
					catch (System.Exception)
					{
						throw ProviderMessages.T("InvalidConnectionProperty", "Incorrect value for the connection property Ignore Types. It must be a comma-separated string of types. The following value was provided: [{0}].", new object[]{ignoreTypes});
					}
				}
			}
			// A "*" entry sends every type to "string"; otherwise only the listed types are
			// replaced.
			if (T.h() > 0 && (T.Contains("*") || T.Contains(Http2ConnectionState.T(h, 450, 'ǥ'))))
			{
				type = "string";
			}
			if ((System.String)type == null)
			{
				type = "string";
			}
			return (System.String) type;
		}

		/// <summary>
		/// The schema info is built once. It falls back to "APIServer" when the OptionKey.QR option is
		/// set or no schema name is configured.
		/// </summary>
		protected internal FOg a()
		{
			  System.Object name;
			if (schemaInfo == null)
			{
				if (ProcessOptions.A.i(OptionKey.QR))
				{
					name = "APIServer";
				}
				else
				{
					name = j.GetSchemaName();

					if (StringTools.jd((System.String) name))
					{
						name = "APIServer";
					}
				}
				schemaInfo = FOg.L((System.String) name);
			}
			return schemaInfo;
		}

        protected virtual IResultCursor o(ESa h, StatementParameterList m, int q, string s, nk z)
		{
			// kind stays 0 when the type is 4 or u() is true. Otherwise EgZ.n maps to 2, EgZ.s and
			// EgZ.P to 1, EgZ.F to 3 and EgZ.a to 4.
			int kind = 0;
			int type = h.P();
			ICopyable statement = h.y();

			if (type != 4 && !((EFX)statement).u())
			{
				if (((EFX)statement).N() == EgZ.n)
				{
					kind = 2;
				}
				else if (((EFX)statement).N() == EgZ.s || ((EFX)statement).N() == EgZ.P)
				{
					kind = 1;
				}
				else if (((EFX)statement).N() == EgZ.F)
				{
					kind = 3;
				}
				else if (((EFX)statement).N() == EgZ.a)
				{
					kind = 4;
				}
			}
			object context = FindQueryContext();

			// Logs at level 2 only when the statement text differs, per StringTools.Fb, from the
			// text held by the enclosing nLX context.
			if (context is nLX && statement as EFX != null && !StringTools.Fb(((nLX)context).tY().C(), ((EFX)statement).C()))
			{
				j.et(ProviderLogMessages.E("Executing query: [{0}].", new System.Object[]{((EFX)statement).C()}), 2);
			}
			// When a resolver is set and returns at least one query, nYw runs them all. Otherwise
			// a single reader comes from b.
			njO resolver = (njO)ProcessOptions.A.L(OptionKey.FO);
			object results;

			if (resolver == null)
			{
				results = b(h, m, q, kind, s, z);
			}
			else
			{
				System.Array queries = resolver.W(j, h);

				if ((ESa[]) queries != null && ((ESa[]) queries).Length > 0)
				{
					results = new nYw(this, (ESa[]) queries, m, q, kind, s, z);
				}
				else
				{
					results = b(h, m, q, kind, s, z);
				}
			}
			// r calls Wp() on the results, so they must be an njB.
			object result = r((nLX)context, (EFX)h.y(), type, q, results as njB);
			return result as IResultCursor;
		}

		/// <summary>
		/// Wraps the raw results z into a cursor. The table name comes from m.Q(). For statement
		/// type 4 it is the third part parsed from the statement text, and in every other case
		/// "DUMMY" is used.
		/// </summary>
		protected internal nHj r(nLX h, EFX m, int q, int s, njB z)
		{
			object table = null;

			if (m.Q() != null)
			{
				table = m.Q().nk();
			}
			else if (q == 4)
			{
				EgS parser = new EgS(m.C());
				System.Array parts =  Edd.P(parser);

				if (((string[])parts).Length >= 3)
				{
					table = new StatementTable(((System.String[])parts)[2]);
				}
			}
			if (table as StatementTable == null)
			{
				table = new StatementTable("DUMMY");
			}
			object rows = z.Wp();
			// fullSchema can only be true when q equals W and the ConnectionSettingNames.Uy connection property is
			// true.
			bool fullSchema = q == W && StringTools.FV((System.String) j.GetConnectionProperty(ConnectionSettingNames.Uy), false);
			// fromRows means the columns must come from the returned rows, because the statement
			// has FY or FN or no Q.
			bool fromRows = !fullSchema && (m.FY() != null || m.FN() != null || m.Q() == null);
			object result;

			// The plain path: no a(), Fj() or Fx(), and neither rows nor full-schema mode is
			// needed.
			if (m.a() == null && m.Fj() == null && m.Fx() == null && !fromRows && !fullSchema)
			{
				// affected defaults to 1. When the first row carries "@isnonquery", its
				// affectedrows value is used instead, again with 1 as the fallback.
				int affected = 1;

				if (rows is ng<IScriptItem> && ((ng<IScriptItem>)rows).h() > 0)
				{
					if (((ng<IScriptItem>)rows).Get(0).YY("@isnonquery") != null)
					{
						affected = StringTools.FK(((ng<IScriptItem>)rows).Get(0).YY("affectedrows"), 1);
					}
					object statement = nwu.r(((ng<IScriptItem>)rows).Get(0), table as StatementTable);
					object columns = j.C(((EFX)statement).Q());
					object handler = new nwu(j, (nHT)null, ((StatementTable)table).y(), ((StatementTable)table).v(), ((StatementTable)table).f(), (nn<string, npw>)columns);
					((EFX)statement).Q().WG(handler as nwu);
					result = new nau(rows as ng<IScriptItem>, ((EFX)statement).Q(), j, h, affected, ColumnFlagBits.X(s), false, true);
				}
				else
				{
					// With no rows, the result only carries the affected count.
					result = new nBB(affected);
				}
			}
			else
			{
				object handler = null;
				object extra = z.Wn();
				string mode = GetDbOption().i() as string;
				object statement;

				// Entered when mode is set or fullSchema is true. mode is kept only when Wn()
				// returned a row list, and it becomes "FullSchema" when fullSchema is true. With
				// no such list, mode is cleared and the default path below runs.
				if (!(StringTools.jd(mode) && !fullSchema))
				{
					if (extra as ng<IScriptItem> != null)
					{
						if (fullSchema)
						{
							mode = "FullSchema";
						}
					}
					else
					{
						mode = null;
					}
				}

				if (StringTools.jd(mode))
				{
					object columns;

					if (fromRows)
					{
						object rowColumns = z.Wo();

						// No columns in the rows means an empty result with 0 affected.
						if (((npw)rowColumns).y() == 0)
						{
							object empty = new nBB(0);
							return empty as nHj;
						}
						columns = new nn<string, npw>();
						((nn<string, npw>)columns).t(Http2ConnectionState.T<string>(((StatementTable)table).f(), 270, 'ĩ'), (npw)rowColumns);
						statement = nwu.y((npw)rowColumns, ((StatementTable)table).f(), false);
					}
					else
					{
						columns = j.C(m.Q());

						if (m.a() != null && m.a().Q())
						{
							statement = nLw.i(m, columns as nn<string, npw>, null);
						}
						else if (m.Fj() != null)
						{
							// Each key in the first row's DELETEBY value is wrapped in brackets
							// and joined with ", ". For example, "id,code" with table orders gives
							// "SELECT [id], [code] FROM [orders]". With no keys, nwu.O builds the
							// statement from the table's columns.
							EF keyList = new EF();

							if (((ng<IScriptItem>)rows).h() > 0)
							{
								object deleteBy = ((ng<IScriptItem>)rows).Get(0).YY("DELETEBY");

								if (!StringTools.jd(deleteBy as string))
								{
									object keys = Asn1Codec.StringUtil.SplitTrimmed(deleteBy as string, true, ',');

									for (int i = 0; i < (keys as string[]).Length; i++)
									{
										if (keyList.x > 0)
										{
											keyList.l(", ");
										}
										keyList.l("[").l((keys as string[])[i]).l("]");
									}
								}
							}
							string tableName = ((StatementTable)table).f();

							if (keyList.x > 0)
							{
								statement = EFX.m(EkR.f(new string[] { "SELECT ", nXk.Y<object>(keyList, 236, '¡'), " FROM [", tableName, "]" }, 'ä', 194));
							}
							else
							{
								statement = nwu.O(((nn<string, npw>)columns).e(Http2ConnectionState.T<string>(tableName, 304, 'ė')), tableName, true, m.Q());
							}
						}
						else
						{
							statement = m;
						}
					}
					nHT provider = new njE(j);
					((njE)provider).v(m, null);
					handler = new nwu(j, provider, ((StatementTable)table).y(), ((StatementTable)table).v(), ((StatementTable)table).f(), columns as nn<string, npw>);
				}
				else if (Ek.p(mode, "FullSchema"))
				{
					handler = new nHB(j, ((StatementTable)table).f(), (ng<IScriptItem>)rows, extra as ng<IScriptItem>);
					statement = nwu.O(((nHB)handler).J(), ((StatementTable)table).f(), false, m.Q());
				}
				else
				{
					// Any mode other than empty or "FullSchema" is rejected.
					throw new ua("", ProviderMessages.f("Keyword not supported: '{0}'", new object[] { mode }));
				}

				if (((EFX)statement).a() != null)
				{
					((EFX)statement).a().WG(handler as nSg);
				}
				// Option w defaults to false and option F to true; -1 passes no affected count to
				// the cursor.
				bool useOption = ProcessOptions.A.f(OptionKey.w, false);
				bool useDefault = ProcessOptions.A.f(OptionKey.F, true);
				result = new nau(z, ((EFX)statement).Q(), j, h, -1, ColumnFlagBits.X(s), useOption, useDefault);
			}
			return result as nHj;
		}

		/// <summary>
		/// Builds the query through x, runs it with nQB, and rethrows only the first collected
		/// error. Note that ab goes into x's third parameter and q into its fourth.
		/// </summary>
		protected internal ng<IScriptItem> C(ESa h, StatementParameterList m, int q, object s, nk z, int ab, nTF ac)
		{
			nQO query = x(h, m, ab, q, s, z, ac);
			nQB runner = new nQB(query.L(), query);
			runner.WA();
			object errors = runner.N();

			if (((ng<EHM>)errors).h() > 0)
			{
				throw ((ng<EHM>)errors).Get(0);
			}

			return (ng<IScriptItem>) query.Wl();
		}

		/// <summary>
		/// The engine path is the configured root when it holds DLLs, otherwise its bin subfolder
		/// when that exists and holds DLLs. Any exception, or no match, leaves the path null.
		/// </summary>
		public static MelmeTro.MIRORELEngine i(nvL h)
		{
			System.IComparable<string> appPath =  null;
			try
			{
				System.ICloneable root = StringTools.Kv(h.mV());

				if (!StringTools.jd((System.String)root))
				{
					System.IComparable binPath = StringTools.T((System.String)root, "bin");

					if (StringTools.FC((System.String)root, "*.dll").Length > 0)
					{
						appPath = (System.String)root;
					}
					else if (StringTools.Kh((System.String)binPath) && StringTools.FC((System.String)binPath, "*.dll").Length > 0)
					{
						appPath = (System.String)binPath;
					}
				}
			}
			catch (System.Exception)
			{
			}
			return new MIRORELEngine((string)null, (System.String) appPath, GetLicense());
		}

		/// <summary>
		/// Only null falls back to the connection's catalog; an empty string is returned as given.
		/// </summary>
		protected internal string f(string h)
		{
			if (h == null)
			{
				h = j.GetCatalogName();
			}
			System.IComparable<string> catalog = h;
			return (System.String) catalog;
		}
		/// <summary>
		/// Only null falls back to the connection's schema name.
		/// </summary>
		protected internal string v(string h)
		{
			if (h == null)
			{
				h = j.GetSchemaName();
			}
			object schema = h;
			return (System.String) schema;
		}
		/// <summary>
		/// Before joining, a trailing "/" or "db.rsc" is cut from h. m is appended directly when it
		/// matches "/" per Fwa.K, with a slash between when h is not empty, and used alone when h
		/// is empty.
		/// </summary>
		protected internal static string v(string h, string m)
		{
			System.IConvertible path;

			if (FRC.F<string, string>(h, "/", 852, 878))
			{
				h = Ek.M(h, 0, aR.h<string>(h, '̲', '͗') - 1);
			}

			if (FRC.F<string, string>(h, "db.rsc", 293, 287))
			{
				h = Ek.M(h, 0, aR.h<string>(h, '\u000F', 'j') - aR.h<string>("db.rsc", 'Ǉ', 'Ƣ'));
			}

			if (Fwa.K<string, string>(m, "/", 'Π', 995))
			{
				path = (System.String)TwoPartConcatProxy.B<string, string>(h, m, '̍', 797);
			}
			else if (!StringTools.jd(h))
			{
				path = (System.String) (h + "/" + m);
			}
			else
			{
				path = (System.String) m;
			}
			return (System.String) path;
		}
		/// <summary>
		/// Gives the scale text for decimal, double and float, and null for other types or when
		/// size or scale is null or empty. A scale above the size is cut to size minus one. For
		/// example, size "10" with scale "12" gives "9", and scale "2" gives "2". Non-numeric text
		/// throws.
		/// </summary>
		protected internal static string f(string h, string m, string q)
		{
			if (m == null || StringEqualsProxy.Q(m, (System.String)System.String.Empty, 436, 398) || h == null || StringEqualsProxy.Q(h, (System.String)System.String.Empty, 863, 869))
			{
				return (System.String)null;
			}
			else
			{
				q = Http2ConnectionState.T(q, 954, 'Ν');
				if (StringEqualsProxy.Q(q, "decimal", 688, 650) || StringEqualsProxy.Q(q, "double", 490, 464) || StringEqualsProxy.Q(q, "float", 216, 226))
				{
					try
					{
						int scale = InputValueParser.y(m);
						int size =  InputValueParser.y(h);

						if (scale > size)
						{
							return (System.String) ConcatProxy.K<object, object>((System.String)System.String.Empty, (object)(size - 1), 'ɟ', 'Ƞ');
						}
						else
						{
							return (System.String) ((System.String)System.String.Empty + m);
						}
					}
					catch (System.Exception)
					{
						throw ProviderMessages.T("InvalidConnectionProperty", "Invalid schema configuration: The scale and size (precision) must be numeric.", new object[0]);
					}
				}
				else
				{
					return (System.String) null;
				}
			}
		}

        /// <summary>
        /// Null when nji.K() returns something other than nRB.
        /// </summary>
        private static nRB GetLicense()
		{
			object license = nji.K();
			return license as nRB;
		}

        /// <summary>
        /// Each call goes through GetEngine, which resets the single shared engine, so building a
        /// new query resets the engine used by any earlier one.
        /// </summary>
        public virtual nQO x(ESa h, StatementParameterList m, int q, int s, object z, nk ab, nTF ac)
		{
			object query = new nQX(GetEngine(), j, FindQueryContext(), a(), h, m, s, z, q, ac, ab, this);
			return (nQO) query;
		}

		internal virtual nQO y(ESa h, StatementParameterList m, int q, int s, object z, nk ab, nTF ac, iu ae)
		{
			object query = new nQM(GetEngine(), j, FindQueryContext(), a(), h, m, s, z, q, ac, ab, ae, this);
			return (nQO) query;
		}

		/// <summary>
		/// With option Fx on, MaxThreads defaults to 5 and is raised to at least 1. nYT is used
		/// only with more than one thread and no HTTPTestFile property. Every other case uses nYj.
		/// </summary>
		internal nYp b(ESa h, StatementParameterList m, int q, int s, string z, nk ab)
		{
			object reader;

			if (ProcessOptions.A.f(OptionKey.Fx, false))
			{
				int threads = j.N("MaxThreads", 5);
				if (threads <= 0)
				{
					threads =  1;
				}
				if (threads == 1 || !StringTools.jd(j.GetConnectionProperty("HTTPTestFile")))
				{
					reader = new nYj(this, j, FindQueryContext(), h, m, q, z, s, nTF.c, ab);
				}
				else
				{
					reader = new nYT(this, j, FindQueryContext(), h, m, q, z, s, nTF.c, ab);
				}
			}
			else
			{
				reader = new nYj(this, j, FindQueryContext(), h, m, q, z, s, nTF.c, ab);
			}
			return reader as nYp;
		}

		/// <summary>
		/// Returns the nearest nLX ancestor. The search starts at the parent, so this node is never
		/// returned itself. Returns null at the root.
		/// </summary>
		private nLX FindQueryContext()
		{
			IObjectTreeNode node = this;

			while (node.GetParent() != null)
			{
				node = node.GetParent();

				if (node is nLX)
				{
					return (nLX) node;
				}
			}
			return null;
		}

        /// <summary>
        /// Builds column descriptions in two passes. First come the metadata entries whose bC code
        /// is 4, which keep their own ordinals. Then come names taken from the rows s, each typed
        /// "string" with size "2000". ContainsName skips any name already added.
        /// </summary>
        private npw BuildColumns(string h, string m, string q, ng<IScriptItem> s)
		{
			object metadata = j.C(h, m, q);
			object columns = new ng<ColumnDescription>();
			object names = new ng<string>();

			if (((nBS)metadata).y() > 0)
			{
				for (int i = 0; i < ((nBS)metadata).y(); i++)
				{
					if ((metadata as nBS).bC(i) == 4)
					{
						System.IConvertible catalog = (metadata as nBS).S(i);
						System.IEquatable<string> schema = ((nBS)metadata).N(i);
						System.IComparable<string> table = ((nBS)metadata).K(i);
						System.Collections.IEnumerable name = (metadata as nBS).P(i);
						int size = (metadata as nBS).bm(i);
						int ordinal = (metadata as nBS).bS(i);
						System.IComparable type = nwZ.T(((nBS)metadata).r(i));

						((ng<ColumnDescription>)columns).Add(nwZ.A(catalog as string, (string)schema, table as string, (string)name,
							ConcatProxy.K<object, object>((object)size, System.String.Empty, 'Ɨ', 'Ǩ'),
							ordinal, type as string, false, true,  null, "", "", "", false,  null, false));

                        (names as ng<string>).Add((System.String) name);
					}
				}
			}

			System.IConvertible catalogName = h;

			if ((System.String)catalogName == null)
			{
				catalogName = j.GetCatalogName();
			}

			System.IEquatable<string> schemaName = m;

			if ((System.String)schemaName == null)
			{
				schemaName = j.GetSchemaName();
			}

			int position = 0;

			System.Collections.IEnumerable fieldMap = null;

			// When the first row reports Yk(), its Yt() map supplies the column names, sorted, in
			// place of scanning every row.
			if (s != null && s.h() > 0 && ((nnQ)(object)s.Get(0)).Yk())
			{
				fieldMap = ((nnQ)(object)s.Get(0)).Yt();
			}

			if (fieldMap as System.Collections.Hashtable != null)
			{
				OrdinalKeyList keys = new OrdinalKeyList((Hashtable)fieldMap);
				keys.Sort();

				for (int i = 0; i < keys.Count(); i++)
				{
					((ng<ColumnDescription>)columns).Add(nwZ.A((string)catalogName, (string)schemaName, q, keys.GetAt(i), "2000", position++, "string", false, true,  null, "", "", "", false,  null, false));
				}
			}
			else
			{
				object enumerator = s.x();

				try
				{
					while ((enumerator as nS<IScriptItem>).MoveNext())
					{
						object row = ((nS<IScriptItem>)enumerator).i;
						object fields = ((IScriptItem)row).YY();

						for (int i = 0; i < (fields as string[]).Length; i++)
						{
							object field = (fields as string[])[i];
							int count = (Hashtable)fieldMap == null ? (row as IScriptItem).Yk(field as string) : 1;

							// When j.H() is true, repeated fields are treated as single ones.
							if (j.H())
							{
								count = count > 0 ? 1 : 0;
							}

							// A field seen more than once adds one "field#" column, then numbered
							// columns built from the field, "#" and k+1. For example, a count of 3
							// gives three numbered names, for 1, 2 and 3.
							if (count > 1)
							{
								object parent = TwoPartConcatProxy.B<string, string>((string)field, "#", '͕', 837);

								if (!ContainsName(names as ng<string>, parent as string))
								{
									((ng<ColumnDescription>)columns).Add(nwZ.A((string)catalogName, (string)schemaName, q, parent as string, "2000", position++, "string", false, true,  null, "", "", "", false,  null, false));
                                    (names as ng<string>).Add((string) parent);
								}
							}

							for (int k = 0; k < count; k++)
							{
								System.IComparable columnName;

								if (count > 1)
								{
									columnName = RvB.J<string, string, string>(field as string, "#", StringTools.KZ(k + 1), 'h', 94);
								}
								else
								{
									columnName = (string)field;
								}
								if (StringTools.Fb((System.String)columnName, "rows@next"))
								{
									continue;
								}

								if (!ContainsName(names as ng<string>, (System.String) columnName))
								{
                                    ((ng<ColumnDescription>)columns).Add(nwZ.A((string)catalogName, (string)schemaName, q, (string) columnName, "2000", position++, "string", false, true,  null, "", "", "", false,  null, false));
                                    (names as ng<string>).Add((string) columnName);
								}
							}
						}
					}
				}
				finally
				{
					if (enumerator as nS<IScriptItem> != null)
					{
						((System.IDisposable)(nS<IScriptItem>)enumerator).Dispose();
					}
				}
			}
			return new npw(((ng<ColumnDescription>)columns).p(typeof(ColumnDescription)));
		}

		/// <summary>
		/// Linear scan using StringTools.Fb as the match test; the enumerator is disposed even when
		/// the method returns early.
		/// </summary>
		private bool ContainsName(ng<System.String> h, string m)
		{
			object enumerator = h.x();

			try
			{
				while ((enumerator as nS<string>).MoveNext())
				{
					System.ICloneable name = ((nS<string>)enumerator).i;

					if (StringTools.Fb((System.String)name, m))
					{
						return true;
					}
				}
			}
			finally
			{
				if ((nS<string>)enumerator != null)
				{
					((System.IDisposable)(nS<string>)enumerator).Dispose();
				}
			}
			return false;
		}

		private bool IsSchemaResult(ng<IScriptItem> h)
		{
			if (h != null && h.h() > 0)
			{
				object first = h.Get(0);

				try
				{
					if (((IScriptItem)first).YY("@isschema") != null)
					{
						return  true;
					}
				}
				catch (ua)
				{
				}
			}
			return  false;
		}

		/// <summary>
		/// The first call creates the engine from the connection j, so SetConnection must come
		/// first. Later calls reset the same instance instead of creating a new one.
		/// </summary>
		private MelmeTro.MIRORELEngine GetEngine()
		{
			if (engineState.S == null)
			{
				this.engineState.S = i(j);
			}
			else
			{
				engineState.S.Reset();
			}

			return (MIRORELEngine) engineState.S;
		}
	}
}
