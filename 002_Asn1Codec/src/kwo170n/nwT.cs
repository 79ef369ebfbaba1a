/*
 * Wraps another nvp provider and caches its metadata lists in sys_ tables of a separate database,
 * opened per call through GetHandle. Connection, transaction and query calls are passed straight
 * to next, with fixed fallbacks when next is null. GetTables, GetViews, GetColumns, GetProcedures
 * and GetProcedureParameters each build a lowercase equality filter with AppendEqual and read
 * matching rows through ExecuteReader and a layout object. On a miss they ask next and store its
 * answer with CreateBuiltInTable, releasing the handle in a finally block. All of these read the
 * connection held in dataSource, so it must be set before any lookup.
 */
using kwo170n;
using System;

namespace kwo170n
{
	internal class nwT : nvp, IObjectTreeNode
	{
		/// <summary>
		/// Provider that receives every forwarded call; the null checks below let this node stand
		/// alone.
		/// </summary>
		private nvp next;
		/// <summary>
		/// Holds the connection in f, which every cache step reads, and the tree parent in l.
		/// </summary>
		private HX.e dataSource;

		public nwT(IConnectionInfo connection, nvp next)
		{
			// Throws InvalidCastException if the connection is not an nvL.
			this.dataSource.f = (nvL)connection;
			this.next = next;
		}

		/// <summary>
		/// Leaves the connection unset, so SetConnection must run before GetDbOption or any cached
		/// lookup.
		/// </summary>
		public nwT(nvp next)
		{
			this.next = next;
		}

		public void SetParent(IObjectTreeNode parent)
		{
			this.dataSource.l = parent as IObjectTreeNode;
		}

		public IObjectTreeNode GetParent()
		{
			return (IObjectTreeNode)this.dataSource.l;
		}

		public DatabaseOptions GetDbOption()
		{
			// Yields null when mS returns something other than DatabaseOptions.
			return this.dataSource.f.mS() as DatabaseOptions;
		}

		public void SetConnection(IConnectionInfo connection)
		{
			this.dataSource.f = (nvL)connection;
		}

		/// <summary>
		/// Without next, auto-commit reads as on, the isolation level as 0, and the catalog and
		/// schema lists as empty.
		/// </summary>
		public bool GetAutoCommit()
		{
			if (next != null)
				return next.GetAutoCommit();
			return true;
		}

		public void SetAutoCommit(bool value)
		{
			if (next != null)
				next.SetAutoCommit(value);
		}

		public void BeginTransaction()
		{
			if (next != null)
				next.BeginTransaction();
		}

		public void CommitTransaction()
		{
			if (next != null)
				next.CommitTransaction();
		}

		public void RollbackTransaction()
		{
			if (next != null)
				next.RollbackTransaction();
		}

		public int GetIsolationLevel()
		{
			if (next != null)
				return next.GetIsolationLevel();
			return 0;
		}

		public void SetIsolationLevel(int value)
		{
			if (next != null)
				next.SetIsolationLevel(value);
		}

		/// <summary>
		/// Not forwarded to next, unlike the other lifecycle calls.
		/// </summary>
		public void Reset()
		{
		}

		public string[] GetCatalogs()
		{
			if (next != null)
				return next.GetCatalogs() as string[];
			return new string[0];
		}

		public SchemaDescription[] GetSchemas(string catalogName)
		{
			if (next != null)
				return next.GetSchemas(catalogName) as SchemaDescription[];
			return new SchemaDescription[0];
		}

		/// <summary>
		/// A cache hit returns the stored rows. On a miss, or when the cache handle cannot be
		/// opened, the list comes from the next provider and is written to the cache only when no
		/// mask is given, so later cached reads for the same catalog and schema return every cached
		/// row, whatever the mask.
		/// </summary>
		public TableDescription[] GetTables(string catalogName, string schemaName, string mask)
		{
			var connection = (nHk)dataSource.f.mE();
			// If opening fails this is null. ExecuteReader then returns false and
			// CreateBuiltInTable returns early, so the list comes from next uncached.
			var handle = GetHandle(connection.wF(), connection.ww());

			TableDescription[] result = null;
			try
			{
				// The nww layout is used both to read sys_tables rows and to create and fill that
				// table.
				var sysQuery = new nww();
				var sysParameters = new StatementParameterList();
				var sysTablesQuery = new EF();

				// A null filter adds no condition, so with catalog and schema both null the query
				// text stays empty.
				AppendEqual(sysTablesQuery, sysParameters, "catalogname", catalogName);
				AppendEqual(sysTablesQuery, sysParameters, "schemaname", schemaName);

				if (ExecuteReader(handle, "sys_tables", sysTablesQuery.ToString(), sysParameters))
				{
					result = ReadTables(handle, sysQuery);
				}
				// Null also covers an existing cache table with no matching rows, because
				// ReadTables returns null rather than an empty array; the rows from next are then
				// inserted into that table. An empty list from next is never stored, so it is
				// fetched again on every call.
				if (result == null)
				{
					result = next.GetTables(catalogName, schemaName, mask);
					if (string.IsNullOrEmpty(mask))
						CreateBuiltInTable(handle, "sys_tables", sysQuery, result as TableDescription[]);
				}
				return result as TableDescription[];
			}
			finally
			{
				if (handle != null)
				{
					handle.un();
				}
			}
		}


		/// <summary>
		/// Same cache path as GetTables, using sys_views and caching only when mask is null or
		/// empty.
		/// </summary>
		public TableDescription[] GetViews(string catalogName, string schemaName, string mask)
		{
			var connection = (nHk)dataSource.f.mE();
			var handle = GetHandle(connection.wF(), connection.ww());

			TableDescription[] result = null;
			try
			{
				var sysQuery = new nww();
				var sysParameters = new StatementParameterList();
				var sysViewsQuery = new EF();

				AppendEqual(sysViewsQuery, sysParameters, "catalogname", catalogName);
				AppendEqual(sysViewsQuery, sysParameters, "schemaname", schemaName);

				if (ExecuteReader(handle, "sys_views", sysViewsQuery.ToString(), sysParameters))
				{
					result = ReadTables(handle, sysQuery);
				}
				if (result == null)
				{
					result = next.GetViews(catalogName, schemaName, mask);
					if (string.IsNullOrEmpty(mask))
						CreateBuiltInTable(handle, "sys_views", sysQuery, result);
				}
				return result as TableDescription[];
			}
			finally
			{
				if (handle != null)
				{
					handle.un();
				}
			}
		}

		/// <summary>
		/// Filters on table name as well, and caches every non-empty answer from next since there
		/// is no mask.
		/// </summary>
		public ColumnDescription[] GetColumns(string catalogName, string schemaName, string tableName)
		{
			var connection = (nHk)dataSource.f.mE();
			var handle = GetHandle(connection.wF(), connection.ww());

			ColumnDescription[] result = null;
			try
			{
				var sysQuery = new nwY();
				var sysParameters = new StatementParameterList();
				var sysTablesQuery = new EF();

				AppendEqual(sysTablesQuery, sysParameters, "catalogname", catalogName);
				AppendEqual(sysTablesQuery, sysParameters, "schemaname", schemaName);
				AppendEqual(sysTablesQuery, sysParameters, "tablename", tableName);

				if (ExecuteReader(handle, "sys_tablecolumns", sysTablesQuery.ToString(), sysParameters))
				{
					result = ReadColumns(handle, sysQuery);
				}
				if (result == null)
				{
					result = next.GetColumns(catalogName, schemaName, tableName);
					CreateBuiltInTable(handle, "sys_tablecolumns", sysQuery, result as ColumnDescription[]);
				}
				return result as ColumnDescription[];
			}
			finally
			{
				if (handle != null)
				{
					handle.un();
				}
			}
		}

		/// <summary>
		/// Always returns a new empty array without consulting the cache or next.
		/// </summary>
		public ESv[] GetIndexes(string catalogName, string schemaName, string tableName)
		{
			ESv[] result = new ESv[0];
			return result;
		}

		/// <summary>
		/// Same cache path as GetTables with the nwa layout and sys_sps, again caching only
		/// unmasked results.
		/// </summary>
		public ProcedureDescription[] GetProcedures(string catalogName, string schemaName, string mask)
		{
			var connection = (nHk)dataSource.f.mE();
			var handle = GetHandle(connection.wF(), connection.ww());

			ProcedureDescription[] result = null;
			try
			{
				var sysQuery = new nwa();
				var sysParameters = new StatementParameterList();
				var sysSpsQuery = new EF();

				AppendEqual(sysSpsQuery, sysParameters, "catalogname", catalogName);
				AppendEqual(sysSpsQuery, sysParameters, "schemaname", schemaName);

				if (ExecuteReader(handle, "sys_sps", sysSpsQuery.ToString(), sysParameters))
				{
					result = ReadProcedures(handle, sysQuery);
				}
				if (result == null)
				{
					result = next.GetProcedures(catalogName, schemaName, mask);
					if (string.IsNullOrEmpty(mask))
						CreateBuiltInTable(handle, "sys_sps", sysQuery, result as ProcedureDescription[]);
				}
				return result as ProcedureDescription[];
			}
			finally
			{
				if (handle != null)
				{
					handle.un();
				}
			}
		}

		public ProcedureParameterDescription[] GetProcedureParameters(string catalogName, string schemaName, string name)
		{
			var connection = (nHk)dataSource.f.mE();
			var handle = GetHandle(connection.wF(), connection.ww());

			ProcedureParameterDescription[] result = null;
			try
			{
				// The nwQ layout defines the sys_spparams columns and how its rows map to
				// descriptions.
				var sysQuery = new nwQ();
				var sysParameters = new StatementParameterList();
				var sysSpparamsQuery = new EF();

				// Catalog, schema and procedure name filter the cached parameters.
				AppendEqual(sysSpparamsQuery, sysParameters, "catalogname", catalogName);
				AppendEqual(sysSpparamsQuery, sysParameters, "schemaname", schemaName);
				AppendEqual(sysSpparamsQuery, sysParameters, "procedurename", name);

				if (ExecuteReader(handle, "sys_spparams", sysSpparamsQuery.ToString(), sysParameters))
				{
					result = ReadProcedureParameters(handle, sysQuery);
				}
				if (result == null)
				{
					result = next.GetProcedureParameters(catalogName, schemaName, name);
					// Stored without a mask check, as in GetColumns.
					CreateBuiltInTable(handle, "sys_spparams", sysQuery, result as ProcedureParameterDescription[]);
				}
				return result as ProcedureParameterDescription[];
			}
			finally
			{
				if (handle != null)
				{
					handle.un();
				}
			}
		}

		/// <summary>
		/// Returns null when there is no next provider.
		/// </summary>
		public IResultCursor PrepareQuery(ESa command)
		{
			if (next != null)
				return next.PrepareQuery(command) as IResultCursor;
			return null;
		}

		public IResultCursor ExecuteQuery(ESa command, StatementParameterList param, int buffCount)
		{
			if (next != null)
				return next.ExecuteQuery(command,  param,  buffCount)  as IResultCursor;
			return null;
		}

		public void TestConnection()
		{
			if (next != null)
				next.TestConnection();
		}

		public void Connect()
		{
			if (next != null)
				next.Connect();
		}

		public void Disconnect()
		{
			if (next != null)
				next.Disconnect();
		}

		public nvp GetNext()
		{
			return next;
		}


		/// <summary>
		/// Any exception while opening becomes null, so a cache failure turns a lookup into a plain
		/// call to next.
		/// </summary>
		nug GetHandle(string databaseFile, string databaseName)
		{
			try
			{
				var connection = (nHk)dataSource.f.mE();
				var handle = nuS.C(databaseFile, databaseName, connection.wI());
				return handle as nug;
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Returns true only when the select has been set up with its parameters and handle.uE has
		/// been called without an exception. An empty name, a null handle, a false result from
		/// nuS.T or any exception gives false.
		/// </summary>
		bool ExecuteReader(nug handle, string tableName, string query, StatementParameterList parameters)
		{
			if (tableName == null || tableName.Length == 0 || handle == null)
			{
				return false;
			}
			if (query == null)
			{
				query = "";
			}

			// The upper-case option wins when both are set. Table name and query text are recased
			// together so identifiers match how the database stores them, while parameter values
			// keep the lower case AppendEqual gave them.
			if (dataSource.f.m("storesuppercaseidentifiers", false))
			{
				tableName = tableName.ToUpperInvariant();
				query = query.ToUpperInvariant();
			}
			else if (dataSource.f.m("storeslowercaseidentifiers", false))
			{
				tableName = tableName.ToLowerInvariant();
				query = query.ToLowerInvariant();
			}

			var localHandle = new StatementTable(tableName);
			try
			{
				if (nuS.T(handle, localHandle))
				{
					string selectCommand = nuS.N(handle, localHandle, query);
					handle.f(selectCommand, false);
					using (CloneableListEnumerator<StatementParameter> enumerator = parameters.g())
					{
						while (enumerator.MoveNext())
						{
							StatementParameter parameter = enumerator.i;
							// Each parameter is rewrapped as nud, with its type value passed
							// through nLj.vA.
							handle.H(new nud(parameter.S(), nLj.vA(parameter.B()), parameter.N()));
						}
					}
					handle.uE();
					return true;
				}
			}
			catch (Exception)
			{
				try
				{
					// Every table name this class passes begins with sys_, so for those names the
					// catch only swallows the error and the method returns false.
					if (!tableName.ToLowerInvariant().StartsWith("sys_"))
					{
						nuS.J(handle, localHandle);
					}
				}
				catch (Exception)
				{
				}
			}
			return false;
		}

		/// <summary>
		/// Converts rows through query.Ub while handle.ur() is true, and returns null for zero rows
		/// or any exception, which callers treat as a miss. Rows that are not TableDescription
		/// become null entries here, whereas the other readers throw and so return null.
		/// </summary>
		TableDescription[] ReadTables(nug handle, nwj query)
		{
			try
			{
				ng<TableDescription> resultSet = new ng<TableDescription>();
				while (handle.ur())
				{
					object values = query.Ub(handle);
					resultSet.Add(values as TableDescription);
				}

				if (resultSet.h() > 0)
				{
					System.Array result = resultSet.p(typeof(TableDescription));
					return result as TableDescription[];
				}
				return null;
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Same as ReadTables for ColumnDescription rows.
		/// </summary>
		ColumnDescription[] ReadColumns(nug handle, nwj query)
		{
			try
			{
				ng<ColumnDescription> resultSet = new ng<ColumnDescription>();
				while (handle.ur())
				{
					object values = query.Ub(handle);
					resultSet.Add((ColumnDescription)values);
				}
				if (resultSet.h() > 0)
				{
					ColumnDescription[] result = resultSet.p(typeof(ColumnDescription)) as ColumnDescription[];
					return result;
				}
				return null;
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Same as ReadTables for ProcedureDescription rows.
		/// </summary>
		ProcedureDescription[] ReadProcedures(nug handle, nwj query)
		{
			try
			{
				ng<ProcedureDescription> resultSet = new ng<ProcedureDescription>();
				while (handle.ur())
				{
					object values = query.Ub(handle);
					resultSet.Add((ProcedureDescription) values);
				}

				if (resultSet.h() > 0)
				{
					ProcedureDescription[] result = resultSet.p(typeof(ProcedureDescription)) as ProcedureDescription[];
					return result;
				}
				return null;
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Same as ReadTables for ProcedureParameterDescription rows.
		/// </summary>
		ProcedureParameterDescription[] ReadProcedureParameters(nug handle, nwj query)
		{
			try
			{
				ng<ProcedureParameterDescription> resultSet = new ng<ProcedureParameterDescription>();
				while (handle.ur())
				{
					object values = query.Ub(handle);
					resultSet.Add((ProcedureParameterDescription) values);
				}

				if (resultSet.h() > 0)
				{
					ProcedureParameterDescription[] result = resultSet.p(typeof(ProcedureParameterDescription)) as ProcedureParameterDescription[];
					return result;
				}
				return null;
			}
			catch (Exception)
			{
				return null;
			}
		}

		void AppendEqual(EF sb, StatementParameterList param, string column, string maskValue)
		{
			if (maskValue != null)
			{
				if (sb.x > 0)
				{
					sb.l(" AND ");
				}
				int paramPos = param.v() + 1;
				sb.l("LOWER(")
				.l(column)
				.l(") = ")
				.l(GetParameterName(paramPos));
				param.Add(new StatementParameter("p" + paramPos, 16, maskValue.ToLowerInvariant()));
			}
		}

		string GetParameterName(int paramPosition)
		{
			var connection = dataSource.f.mE() as nHk;
			if (connection != null && connection.ddt != null)
			{
				return string.Concat(connection.ddt.S().ua(), "p", paramPosition);
			}
			return "@p" + paramPosition;
		}


		/// <summary>
		/// Returns silently for a null handle, a null or empty value list, or an empty table name.
		/// Column definitions, the column list and placeholders are built from sysQuery.Wq() in
		/// order. The CREATE TABLE runs through nuS.w only when nuS.T returns false, and each value
		/// becomes one inserted row via Uj. Any exception hands the table to nuS.J.
		/// </summary>
		void CreateBuiltInTable(nug handle, string tableName, nwj sysQuery, object[] sysValues)
		{
			// Table name casing follows the same rule as ExecuteReader, so later reads find this
			// table.
			if (dataSource.f.m("storesuppercaseidentifiers", false))
			{
				tableName = tableName.ToUpperInvariant();
			}
			else if (dataSource.f.m("storeslowercaseidentifiers", false))
			{
				tableName = tableName.ToLowerInvariant();
			}

			string paramPrefix = handle != null ? handle.ua() : null;
			int paramIndex = 0;

			if (handle == null)
				return;
			if (sysValues == null)
				return;
			if (sysValues.Length == 0)
				return;
			if (tableName == null)
				return;
			if (tableName == "")
				return;

			var localHandle = new StatementTable(tableName);
			try
			{
				var createParameters = new EF();
				var createColumns = new EF();
				var createValues = new EF();

				foreach (CacheTableColumn column in sysQuery.Wq())
				{
					if (createParameters.x > 0)
					{
						createParameters.l(",");
						createColumns.l(",");
						createValues.l(",");
					}
					createParameters.l(handle.DF(column.Name)).l(" ").l(handle.g(column.DataType, column.Size));
					createColumns.l(handle.DF(column.Name));
					// Placeholders count from zero: the fifteen nwQ columns give p0 to p14, each
					// after the handle's prefix.
					createValues.l(string.Concat(paramPrefix, "p", paramIndex++));
				}
				string insertCommand = string.Concat(new string[] {
					"INSERT INTO ", handle.Du(localHandle),
					" (", createColumns.ToString(),
					") VALUES (", createValues.ToString(),
					")" });
				string createCommand = string.Concat(new string[] {
					"CREATE TABLE ", handle.Du(localHandle),
					" (", createParameters.ToString(),
					")" });

				if (!nuS.T(handle, localHandle))
					nuS.w(handle, createCommand);
				foreach (object c in sysValues)
				{
					p values = sysQuery.Uj(c);
					nuS.i(handle, insertCommand, values);
				}
			}
			catch (Exception)
			{
				if (handle != null)
					nuS.J(handle, localHandle);
			}
		}
	}
}
