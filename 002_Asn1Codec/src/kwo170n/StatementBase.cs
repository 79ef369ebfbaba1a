/*
 * Base for query statements: it holds the connection, query text, flags and parameters, and runs a
 * fixed pipeline around the ExecuteCore that subclasses supply. Initialize must run first, since
 * Execute, Prepare and RewriteQuery all read Connection and Query. When no prepared query exists,
 * Execute calls OnBeforeExecute, OnBeforeResolve and ResolveQuery, then ExecuteCore and
 * WrapResults. ResolveQuery binds parameters, rewrites the query and rebuilds QueryInfo when the
 * query changed. Prepare reuses ResolveQuery with a flag that suppresses binding and keeps the
 * prepared cursor in PreparedQuery; Close releases it and the results.
 */
using System;
using System.Collections;
using kwo170n;

namespace kwo170n
{
	public abstract class StatementBase : nLO, IObjectTreeNode
	{
		/// <summary>
		/// Replaced wholesale by Execute and SetParameters; the constructor starts it as an empty
		/// list.
		/// </summary>
		protected internal StatementParameterList Parameters;

		protected internal nvL Connection;

		protected internal IProviderLog Logger;

		/// <summary>
		/// Starts at 0; BindParameters skips binding for modes that ColumnFlagBits.K accepts.
		/// </summary>
		protected internal int ExecuteMode;

		protected internal EFX Query;

		protected internal int QueryFlags;

		protected internal bool StatementFlag;

		protected internal IResultCursor Results;

		/// <summary>
		/// Built by CreateQueryInfo in Initialize and rebuilt only when RewriteQuery reports a
		/// change.
		/// </summary>
		protected internal StatementTable QueryInfo;

		/// <summary>
		/// Filled lazily from Connection.C by GetTableInfos and reused afterwards.
		/// </summary>
		protected internal nn<string, npw> TableInfos;

		/// <summary>
		/// A non-null value makes Execute skip the before-hooks and ResolveQuery, because Prepare
		/// already resolved the query.
		/// </summary>
		protected internal ESa PreparedQuery;

		/// <summary>
		/// True only for the duration of Prepare, so ResolveQuery does not bind parameters then.
		/// </summary>
		private bool preparing;

		private nLa processor;

		public long StartTime;

		/// <summary>
		/// Its e map is created on the first SetProperty and dropped by Close.
		/// </summary>
		private AttributeElement.o properties;

		internal nvp TargetConnection;

		internal nuF Cursor;

		internal nvp SourceConnection;

		internal nn<string, npw> Schemas;

		internal nHR Handler;

		internal njE Evaluator;

		internal IProviderLog TraceLogger;

		internal nvp JoinConnection;

		internal nvp CacheConnection;

		protected internal abstract IResultCursor ExecuteCore();

		protected internal StatementBase()
		{
			properties = new AttributeElement.o();
			Parameters = new StatementParameterList();
			ExecuteMode = 0;
		}

		public void SetParent(IObjectTreeNode parent)
		{
		}

		public IObjectTreeNode GetParent()
		{
			return null;
		}

		public virtual IResultCursor Execute(StatementParameterList parameters)
		{
			// Parameters passed here replace any set earlier through SetParameters.
			Logger = Connection.GetLogger();
			Parameters = parameters;
			// startTime stays 0 unless Connection.mt() is 2 or more, the same condition that
			// guards the timing log below.
			long startTime = 0L;
			if (Connection.mt() >= 2)
			{
				startTime = kwo170n.E.T();
				Connection.et(ProviderLogMessages.E("Executing query: [{0}].", new object[] { Query.C() }), 2);
				if (Parameters != null && Parameters.v() > 0)
				{
					var text = new EF();
					for (int i = 0; i < Parameters.v(); i++)
					{
						var parameter = (StatementParameter)Parameters.u(i);
						if (i != 0)
						{
							text.l(", ");
						}
						// A parameter without a name is logged by its index, and a null value as
						// "null".
						text.l(parameter.S() == null ? ConcatProxy.K<object, object>(i, "", 'ħ', 'Ř') : parameter.S());
						text.l(" = ");
						text.l(parameter.N() == null ? "null" : parameter.N());
					}
					Connection.et(ProviderLogMessages.E("Parameter: {0}", new object[] { nXk.Y<object>(text, 284, 'ő') }), 2);
				}
			}
			IObjectTreeNode connection = Connection.mm();
			(connection as nvp).SetParent(this);
			try
			{
				if (PreparedQuery == null)
				{
					OnBeforeExecute();
					OnBeforeResolve();
					ResolveQuery();
				}
				MarkStart();
				IResultCursor result = ExecuteCore();
				if (result == null)
				{
					throw ProviderMessages.T("ExecuteException", "The query cannot be executed: {0} is not supported.", new object[] { Query.N() });
				}
				Results = WrapResults(result);
				var summary = result as nHw;
				// Timing is logged unless the result is an nHw whose UR() returns true.
				if (!(summary != null && summary.UR()))
				{
					if (Connection.mt() >= 2)
					{
						nLj.v(Connection, Query, ExecuteMode, -1L, startTime);
					}
				}
				return Results;
			}
			catch (Exception ex)
			{
				// Every failure, including the unsupported-query one above, is logged at level 0
				// and rethrown as ua, so callers never see the original exception type.
				string queryText = Query == null ? "<NULL>" : Query.C();
				Connection.et(FL.t("Query Failed: [", queryText, "]. Error: ", vk.L(ex), 696, 'ˬ'), 0);
				throw new ua("EvdeFenStatement", vk.L(ex));
			}
		}

		public void Prepare()
		{
			preparing = true;
			try
			{
				IObjectTreeNode connection = Connection.mm();
				var query = new ESa(Query, QueryFlags);
				IResultCursor prepared = null;
				// Preparing happens only when the "AllowPreparedStatement" property reads true
				// through StringTools.FV, default false; otherwise PreparedQuery stays null and
				// Execute resolves normally.
				if (StringTools.FV(Connection.GetConnectionProperty("AllowPreparedStatement"), false))
				{
					prepared = (connection as nvp).PrepareQuery(query) as IResultCursor;
				}
				if (prepared == null)
				{
					PreparedQuery = null;
				}
				else
				{
					// Runs while preparing is true, so rewriting and pre-evaluation happen but
					// parameter binding does not.
					ResolveQuery();
					PreparedQuery = query;
					// Maps each table name to its column list so the prepared query can describe
					// its tables.
					var tableColumns = new nn<string, ng<ColumnDescription>>();
					if (TableInfos == null)
					{
						TableInfos = GetTableInfos();
					}
					if (TableInfos != null)
					{
						var tableNames = (a)TableInfos.c();
						while (tableNames.l())
						{
							string tableName = (string)tableNames.A();
							var tableInfo = TableInfos.e(tableName) as npw;
							tableColumns.t(tableName, tableInfo.C());
						}
					}
					PreparedQuery.y(prepared, tableColumns);
				}
			}
			finally
			{
				// The flag is reset even when preparing throws, so later binding is not blocked.
				preparing = false;
			}
		}

		public nvL GetConnection()
		{
			return Connection;
		}

		public EFX GetQuery()
		{
			return Query;
		}

		public int GetQueryFlags()
		{
			return QueryFlags;
		}

		public int GetExecuteMode()
		{
			return ExecuteMode;
		}

		public void SetExecuteMode(int executeMode)
		{
			ExecuteMode = executeMode;
		}

		public void SetStatementFlag(bool value)
		{
			StatementFlag = value;
		}

		public StatementParameterList GetParameters()
		{
			return Parameters;
		}

		public void SetParameters(StatementParameterList parameters)
		{
			if (parameters != null)
			{
				var enumerator = parameters.g() as CloneableListEnumerator<StatementParameter>;
				try
				{
					while (enumerator.MoveNext())
					{
						StatementParameter parameter = enumerator.i;
						// Parameters of kind 5 or 6 holding a DateTime are replaced by text. UTC
						// values, as reported by EwY.j, are converted through QE.A first; others
						// use date.ToString() directly.
						if ((parameter.B() == 6 || parameter.B() == 5) && parameter.N() is DateTime)
						{
							try
							{
								var date = (DateTime)parameter.N();
								string text;
								if (EwY.j(ref date, 'Ť', 349) == DateTimeKind.Utc)
								{
									text = QE.A(ref date, 'č', 'Ā').ToString();
								}
								else
								{
									text = date.ToString();
								}
								parameter.H(text);
							}
							catch (Exception)
							{
								// Any conversion failure becomes a ua naming the parameter. A null
								// list skips the loop and simply clears Parameters.
								throw new ua("Error", ProviderMessages.f("Error parsing date value in parameter [{0}]", new object[] { parameter.S() }));
							}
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
			}
			Parameters = parameters;
		}

		public virtual void Close()
		{
			if (Results != null)
			{
				Results.Close();
				Results = null;
			}
			if (PreparedQuery != null)
			{
				var prepared = PreparedQuery.a() as IResultCursor;
				if (prepared != null)
				{
					// Errors while closing the prepared cursor are swallowed, so Close still
					// clears PreparedQuery and the properties.
					try
					{
						prepared.Close();
					}
					catch (Exception)
					{
					}
				}
			}
			PreparedQuery = null;
			if (properties.e != null)
			{
				properties.e = null;
			}
		}

		public virtual void Initialize(nvL connection, EFX query, int queryFlags)
		{
			Connection = connection;
			Query = query;
			QueryFlags = queryFlags;
			// QueryInfo is computed at once, which is why Connection and Query must be assigned
			// first.
			QueryInfo = BuildQueryInfo();
		}

		public void SetProperty(string name, object value)
		{
			// Names that StringTools.jd rejects are ignored. Keys are normalised through
			// Http2ConnectionState.T, and GetProperty uses the same normalisation so lookups
			// match.
			if (!StringTools.jd(name))
			{
				if (properties.e == null)
				{
					properties.e = new nn<string, object>();
				}
				string key = Http2ConnectionState.T<string>(name, 225, 'Æ');
				if (OrdinalKeyList.b<object, Hashtable>(properties.e, key, 397, 'Ɖ'))
				{
					// A null value removes an existing key, but a null for a key not yet present
					// is stored as given.
					if (value == null)
					{
						properties.e.K(key);
					}
					else
					{
						properties.e.t(key, value);
					}
				}
				else
				{
					properties.e.t(key, value);
				}
			}
		}

		public object GetProperty(string name)
		{
			if (StringTools.jd(name) || properties.e == null)
			{
				return null;
			}
			string key = Http2ConnectionState.T<string>(name, 191, '\u0098');
			return properties.e.e(key);
		}

		public ESa GetPreparedQuery()
		{
			return PreparedQuery;
		}

		internal nLa GetProcessor()
		{
			// The processor is created once from the type in OptionKey.a. When the option is
			// absent it stays null, and the lookup is retried on each call.
			if (processor == null)
			{
				object processorType = ProcessOptions.A.L(OptionKey.a);
				if (processorType != null)
				{
					processor = (nLa)Hj.S<Type>((Type)processorType, 1009, 953);
				}
			}
			return processor;
		}

		public static StatementTable CreateQueryInfo(nvL connection, EFX query, int queryFlags)
		{
			object info;
			// A null parse tree gives an empty table. Otherwise the tree's nk() is used when
			// connection.w() is true, when queryFlags is 1 or FY() exists (reduced through E()
			// when it is a StatementTable), or when FN() exists; any other case gives an empty
			// table.
			if (query.Q() == null)
			{
				info = new StatementTable("");
			}
			else if (connection.w())
			{
				if (query.Q() != null)
				{
					info = query.Q().nk();
				}
				else
				{
					info = new StatementTable("");
				}
			}
			else if (queryFlags == 1 || query.FY() != null)
			{
				info = query.Q().nk();
				if (info is StatementTable)
				{
					info = ((StatementTable)info).E();
				}
			}
			else if (query.FN() != null)
			{
				info = query.Q().nk();
			}
			else
			{
				info = new StatementTable("");
			}
			return (StatementTable)info;
		}

		public nvp CreateConnection(ESF source)
		{
			// The new connection's parent is this statement, as with the connection used in
			// Execute.
			var connection = Connection.Pk(source) as nvp;
			connection.SetParent(this);
			return connection;
		}

		protected internal static nTw CreateDialect()
		{
			try
			{
				// The dialect name comes from OptionKey.FQ, defaulting to "Sqlite"; failures are
				// wrapped in ua.
				return nTw.K(ProcessOptions.A.L(OptionKey.FQ, "Sqlite")) as nTw;
			}
			catch (Exception ex)
			{
				throw new ua("", vk.L(ex));
			}
		}

		private static EEX LoadExtensions()
		{
			// With no FD option, an empty name array is passed to EEX.y.
			var names = ProcessOptions.A.i(OptionKey.FD, new string[0]) as string[];
			return EEX.y(names) as EEX;
		}

		protected internal virtual void MarkStart()
		{
			StartTime = kwo170n.E.T();
		}

		protected internal virtual IResultCursor WrapResults(IResultCursor results)
		{
			return results;
		}

		protected internal virtual void ResolveQuery()
		{
			// Binding runs before rewriting, and QueryInfo is rebuilt only when the rewrite
			// reports a change.
			BindParameters();
			if (RewriteQuery())
			{
				QueryInfo = BuildQueryInfo();
			}
		}

		protected internal virtual void OnBeforeResolve()
		{
		}

		protected internal virtual void OnBeforeExecute()
		{
		}

		public virtual bool RewriteQuery()
		{
			bool changed = false;
			// Rewriting is skipped when connection.w() is true or the query has no parse tree.
			if (!Connection.w() && Query.Q() != null)
			{
				var rewriter = nYB.X((nYB)ProcessOptions.A.L(OptionKey.l)) as nYB;
				if (rewriter == null)
				{
					rewriter = new nYB();
				}
				rewriter.L(Connection);
				changed |= rewriter.O(Query);
				// When OptionKey.h is set, the SQL text is regenerated by the dialect and SetQuery
				// rebinds parameters into the new query.
				if (ProcessOptions.A.f(OptionKey.h, false))
				{
					string sql = CreateDialect().qf(Query.Q()) as string;
					SetQuery(EFX.m(sql));
					changed = true;
				}
			}
			if (Query.Q() != null)
			{
				// Pre-evaluation runs whenever a parse tree exists, and its result is OR-ed into
				// changed.
				changed |= PreEvaluate();
			}
			return changed;
		}

		public virtual void ApplyExtensions(EFX query)
		{
			try
			{
				var extensions = LoadExtensions();
				if (extensions != null)
				{
					query.X(extensions);
				}
			}
			catch (Exception ex)
			{
				// Extension failures are logged as warnings at level 2 and never stop the
				// statement.
				Connection.et(ProviderLogMessages.E("Warning: {0}", new object[] { StringTools.FK(ex) }), 2);
			}
		}

		public void BindParameters()
		{
			// Binding is skipped while preparing and for execute modes that ColumnFlagBits.K accepts.
			if (!preparing && !ColumnFlagBits.K(ExecuteMode))
			{
				// The OptionKey.Rx option, defaulting to "yyyy-MM-dd'T'HH:mm:ss.fffzzz", is the
				// format handed to nLj.D, the same default BulkRowsAPIServer.Insert uses.
				nLj.D(Query, Parameters, ProcessOptions.A.L(OptionKey.Rx, "yyyy-MM-dd'T'HH:mm:ss.fffzzz"));
			}
		}

		protected internal StatementTable BuildQueryInfo()
		{
			return CreateQueryInfo(Connection, Query, QueryFlags);
		}

		protected internal virtual nn<string, npw> GetTableInfos()
		{
			// Stays null while QueryInfo is null, so Prepare then records no table columns.
			if (TableInfos == null && QueryInfo != null)
			{
				TableInfos = Connection.C(Query.Q());
			}
			return TableInfos;
		}

		protected internal void SetQuery(EFX query)
		{
			Query = query;
			// Rebinding keeps parameters attached to the replacement query.
			BindParameters();
		}

		protected internal static void CheckColumnWritable(nvL connection, ERj column, npw table)
		{
			bool allowReadOnly = connection.m("allowreadonlycolumnsinupdate", false);
			// A column counts as read-only only when both table.v and table.jZ return true for its
			// name. It is rejected unless the connection option "allowreadonlycolumnsinupdate" is
			// true.
			bool readOnly = table.v(column.f()) && table.jZ(column.f());
			if (readOnly && !allowReadOnly)
			{
				throw ProviderMessages.T("ReadOnlyException", "Column [{0}] could not be updated. This column is read-only.", new object[] { column.f() });
			}
		}

		protected internal bool PreEvaluate()
		{
			var evaluator = new nYa(GetConnection());
			try
			{
				// Returns whether nYa changed the query; any failure is wrapped in ua with the
				// message from StringTools.FK.
				return evaluator.O(Query);
			}
			catch (Exception ex)
			{
				throw new ua("preEvaluate", StringTools.FK(ex));
			}
		}
	}
}
