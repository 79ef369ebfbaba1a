/*
 * Runs a query either directly on a connection or, when R.a() is set, through a cache path. That
 * path loads column lists for each referenced table, parses the query against them, rewrites it in
 * three steps, executes it, and rebuilds a result query that maps the returned columns back. cx is
 * the function filter shared by parsing and rebuilding; its ep returns false only for the six
 * JSON_* names. ct gathers converters for those JSON function columns so the evaluator in
 * BuildResultQuery can compute them. tn must run before execution to read limits and to open an
 * own connection when none was given through O; tW disconnects that own connection.
 */
using System;
using System.Collections;

namespace kwo170n
{
	internal class nHH : nLX
	{
		internal sealed class cx : nHp
		{
			public nvO tI(string name)
			{
				return null;
			}

			public nvO tR(string name)
			{
				return null;
			}

			public void tY(nvO item)
			{
			}

			/// <summary>
			/// Returns false for any of the six JSON names matched by StringTools.Fb and true for
			/// every other function; BuildResultQuery turns functions answered true into plain
			/// columns taken from the result metadata.
			/// </summary>
			public bool ep(string schema, string functionName)
			{
				int index = 0;
				while (index < nHH.JsonFunctions.Length)
				{
					if (StringTools.Fb(functionName, nHH.JsonFunctions[index]))
					{
						return false;
					}
					index++;
				}
				return true;
			}
		}

		internal sealed class ct : nHT
		{
			private nvL connection;

			private RME.ajq functionColumns;

			public ct(nvL connection)
			{
				this.connection = connection;
				this.functionColumns.R = new nn<string, IColumnValueConverter>();
			}

			public void w(EFZ query)
			{
				// The map is cleared first so converters from an earlier query are dropped; each
				// JSON function column then gets an njn.x converter stored under StringTools.Kb of
				// its P(), the same transform tk uses on lookup.
				FLS.K<Hashtable>(this.functionColumns.R, 300, 347);
				CloneableList<ERj> columns = query.nt();
				int index = 0;
				int count = columns.v();
				while (index < count)
				{
					if ((object)columns.u(index) is EFR)
					{
						EFR function = (EFR)(object)columns.u(index);
						string functionName = function.f() as string;
						int functionIndex = 0;
						while (functionIndex < nHH.JsonFunctions.Length)
						{
							if (StringTools.Fb(functionName, nHH.JsonFunctions[functionIndex]))
							{
								string key = StringTools.Kb(function.P()) as string;
								njn column = (njn)njn.x(this.connection, query, function, ((ERE)query).E(), null, null);
								this.functionColumns.R.t(key, column);
							}
							functionIndex++;
						}
					}
					index++;
				}
			}

			public IColumnValueConverter tk(string name)
			{
				string key = StringTools.Kb(name) as string;
				if (OrdinalKeyList.b<object, Hashtable>(this.functionColumns.R, key, 987, '\u03DF'))
				{
					return (IColumnValueConverter)this.functionColumns.R.e(key);
				}
				// Any name without a JSON converter, which includes every non-JSON column, yields
				// null.
				return null;
			}

			public SqlLiteral tt(string name)
			{
				return null;
			}
		}

		private static readonly string[] JsonFunctions;

		private niL queryLimits;

		private nvp connection;

		private EFX parsedQuery;

		/// <summary>
		/// One filter instance serves both ApplyFunctionFilter and BuildResultQuery, so both use
		/// the same JSON name list.
		/// </summary>
		private readonly nHp functionFilter = new nHH.cx();

		public nHH()
		{
		}

		public void O(nvp connection)
		{
			this.connection = connection;
		}

		public override void tW()
		{
			// Only the connection opened by tn is disconnected; one given through O is left open.
			if (this.ddf != null)
			{
				this.ddf.Disconnect();
			}
			this.ddf = null;
			base.tW();
		}

		protected internal override nn<string, npw> tj()
		{
			// The map is built once and kept in w; a later call returns it unchanged, even if it
			// stayed empty.
			if (this.w == null)
			{
				nn<string, npw> columns = new nn<string, npw>();
				CloneableList<StatementTable> tables = (CloneableList<StatementTable>)Egp.g(this.R.Q());
				CloneableListEnumerator<StatementTable> enumerator = tables.g();
				try
				{
					while (enumerator.MoveNext())
					{
						StatementTable table = (StatementTable)(object)enumerator.i;
						string catalog = table.y();
						string schema = table.v();
						string name = table.f();
						// A table without a catalog or schema falls back to the cachecatalog and
						// cacheschema connection properties.
						if (catalog == null)
						{
							catalog = this.A.GetConnectionProperty("cachecatalog");
						}
						if (schema == null)
						{
							schema = this.A.GetConnectionProperty("cacheschema");
						}
						object result = this.GetConnection().GetColumns(catalog, schema, name);
						// Tables whose lookup gave no array or an empty one are left out, so an
						// empty map means no table resolved, which ExecuteCached rejects.
						if (result is ColumnDescription[] && ((ColumnDescription[])result).Length > 0)
						{
							columns.t(Http2ConnectionState.T<string>(table.f(), 400, '\u01B7'), new npw(result as ColumnDescription[]));
						}
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
				this.w = columns;
			}
			return this.w;
		}

		protected internal override void tq()
		{
			if (this.R == null)
			{
				throw ProviderMessages.T("ExecutionException", "Invalid query [{0}].", new object[]
				{
					"<NULL>"
				});
			}
			if (this.R.Q() == null)
			{
				throw ProviderMessages.T("ExecutionException", "Invalid query [{0}].", new object[]
				{
					this.R.C()
				});
			}
		}

		protected internal override void tn()
		{
			this.queryLimits = this.A.BF();
			// An own connection is opened only when O supplied none and no earlier tn call already
			// opened one.
			if (this.connection == null && this.ddf == null)
			{
				this.ddf = this.A.N(true);
				this.ddf.Connect();
			}
		}

		protected internal override IResultCursor td()
		{
			// A non-null R.a() selects the cache path; otherwise the query is sent as it is.
			if (this.R.a() != null)
			{
				return this.ExecuteCached();
			}
			return this.ExecuteDirect();
		}

		protected internal override IResultCursor tl(IResultCursor result)
		{
			result = base.tl(result);
			nju entry = new nju(this.A, this.g(), this.R);
			entry.D(result);
			this.A.PM(entry);
			return result;
		}

		private IResultCursor ExecuteDirect()
		{
			object result = this.GetConnection().ExecuteQuery(new ESa(this.R, this.dcy), base.l, this.F);
			return (IResultCursor)result;
		}

		private IResultCursor ExecuteCached()
		{
			this.tj();
			if (this.w == null || this.w.K() == 0)
			{
				throw ProviderMessages.T("ExecutionException", "Unable to get schema.", new object[0]);
			}
			// parsedQuery keeps the parsed form before the rewrites; BuildResultQuery later maps
			// the result columns back through its Q().
			this.parsedQuery = nLw.i(this.R, this.w, null);
			// Each rewrite takes the previous output: function filtering first, then the limit
			// from queryLimits, then the cacheschema name.
			EFX query = nHH.ApplyFunctionFilter(this.parsedQuery, this.functionFilter);
			query = nHH.ApplyLimit(query, this.queryLimits.T, this.queryLimits.D);
			query = nHH.ApplySchema(query, this.A.GetConnectionProperty("cacheschema"));
			IResultCursor result = (IResultCursor)this.GetConnection().ExecuteQuery(new ESa(query, 1), base.l, this.F);
			ERE resultQuery = this.BuildResultQuery((EFZ)(object)this.parsedQuery.Q(), result.GetMetadata());
			return new nHa(result, resultQuery, this.A);
		}

		private ERE BuildResultQuery(EFZ source, ColumnDescription[] metadata)
		{
			// Example: a three-column query must come back with three metadata entries, else this
			// throws, because both passes below read metadata by column position.
			if (metadata != null && source != null && source.nt() != null && metadata.Length != source.nt().v())
			{
				throw ProviderMessages.T("ExecutionException", "Invalid query [{0}].", new object[]
				{
					this.R.C()
				});
			}
			EFZ result = new EFZ((njv)null);
			result.f(source.r());
			result.Wd(new CloneableList<ERj>());
			CloneableList<ERj> sourceColumns = source.nt();
			CloneableList<ERj> resultColumns = result.nt();
			int index = 0;
			int count = source.nt().v();
			while (index < count)
			{
				ColumnDescription column = metadata[index];
				object item = sourceColumns.u(index);
				if (item is EFg)
				{
					// A table column keeps its own names but gets a table whose name and alias are
					// both source.Q of the original table name.
					StatementTable table = (StatementTable)(object)((ERj)item).no();
					if (table != null)
					{
						string tableName = source.Q(table.f()) as string;
						table = new StatementTable(table.y(), table.v(), tableName, tableName);
					}
					item = new EFg(table, ((ERj)item).f(), ((ERj)item).P());
				}
				else if (item is ERi || item is EFY)
				{
					// Items of type ERi or EFY become table-less columns named from the metadata's
					// P() and r().
					item = new EFg((StatementTable)null, column.P(), column.r());
				}
				else if (item is EgE)
				{
					item = new EFg(column.r());
				}
				else if (item is EFR)
				{
					// Functions for which the filter returns true become plain columns from
					// metadata; JSON functions stay, with their first argument rebound to the
					// table named through source.Q.
					if (this.functionFilter.ep(null, ((ERj)item).f()))
					{
						item = new EFg((StatementTable)null, column.P(), column.r());
					}
					else
					{
						CloneableList<SqlExpressionNode> arguments = ((EFR)item).K();
						if (arguments.v() > 0)
						{
							EFg argument = (EFg)(object)arguments.u(0);
							string catalog = null;
							string schema = null;
							string tableName = null;
							object table = argument.no();
							if (table is StatementTable)
							{
								catalog = ((StatementTable)table).y();
								schema = ((StatementTable)table).v();
								tableName = source.Q(((StatementTable)table).f()) as string;
							}
							arguments.D(0, new EFg(new StatementTable(catalog, schema, tableName), ((ERj)argument).f(), argument.P()));
						}
					}
				}
				resultColumns.Add((ERj)item);
				index++;
			}
			// The evaluator is built once, on the first JSON function, from a ct holding
			// converters for every JSON column of result; all other columns are bound to a copy of
			// their metadata that carries the item's own f() and P().
			nwu evaluator = null;
			index = 0;
			count = resultColumns.v();
			while (index < count)
			{
				ColumnDescription column = metadata[index];
				object item = resultColumns.u(index);
				if (item is EFR)
				{
					if (evaluator == null)
					{
						nHH.ct functions = new nHH.ct(this.A);
						functions.w(result);
						evaluator = new nwu(this.A, (nHT)functions, (string)null, (string)null, (string)null, (nn<string, npw>)null);
						evaluator.kt((ERE)result);
					}
					evaluator.kt((ERj)item);
				}
				else
				{
					((ERj)item).K(new BoundColumnInfo(new ColumnDescription(column.a(), column.L(), column.i(), column.f(), column.v(), column.y(), ((ERj)item).f(), ((ERj)item).P(), column.m(), column.Q(), column.O(), column.X(), column.ab(), column.aa(), column.aL(), column.ah(), column.ai(), column.aW(), column.af(), column.av(), column.ae(), column.ay(), column.an())));
				}
				index++;
			}
			return result;
		}

		private nvp GetConnection()
		{
			// A connection set through O takes precedence over the one tn opened.
			IObjectTreeNode active = (this.connection == null) ? this.ddf : this.connection;
			return active as nvp;
		}

		private static EFX ApplyFunctionFilter(EFX query, nHp filter)
		{
			query = (EFX)query.nY();
			OptionSet options = new OptionSet();
			options.a(OptionKey.Rs, (object)true);
			options.a(OptionKey.RV, (object)true);
			options.a(OptionKey.QI, (object)true);
			object settings = options.v();
			njF visitor = new njF(query, filter, settings as DatabaseOptions);
			visitor.O(query);
			return query;
		}

		private static EFX ApplyLimit(EFX query, int limit, bool flag)
		{
			// Example: limit 0 with flag true leaves the query as it is; limit 100 with flag true
			// runs nHQ with T(100) and f(false).
			if (limit > 0 || !flag)
			{
				query = (EFX)query.nY();
				nHQ limiter = new nHQ();
				limiter.T(limit);
				limiter.f(!flag);
				limiter.O(query);
			}
			return query;
		}

		private static EFX ApplySchema(EFX query, string schema)
		{
			// Only a schema for which StringTools.jd returns false triggers the Edv rewrite.
			if (!StringTools.jd(schema))
			{
				query = (EFX)query.nY();
				Edv rewriter = new Edv();
				rewriter.E(7);
				rewriter.O(null);
				rewriter.v(schema);
				rewriter.O(query);
			}
			return query;
		}

		static nHH()
		{
			// cx.ep and ct.w both match against these names, so a change here affects both which
			// functions are kept and which get converters.
			string[] names = new string[6];
			names[0] = "JSON_EXTRACT";
			names[1] = "JSON_AVG";
			names[2] = "JSON_COUNT";
			names[3] = "JSON_MAX";
			names[4] = "JSON_MIN";
			names[5] = "JSON_SUM";
			nHH.JsonFunctions = names;
		}
	}
}
