using System;
using System.Collections;
using System.Data;
using System.IO;
using EvdeFen.Sql;
using EvdeFen.Functions;
using MelmeTro;

namespace Asn1Codec
{

	/// <summary>
	/// Provides a base implementation for wrappers around <c>IDataAccess</c>.
	/// </summary>
	public class ChainedDataAccess : EvdeFen.Sql.IDataAccess, EvdeFen.Sql.IDataNode
	{
		private EvdeFen.Sql.IDataAccess inner;
		/// <summary>
		/// The node state holds the parent and connection; the one-argument constructor leaves the
		/// connection unset until SetConnection is called, and the cache lookups need it.
		/// </summary>
		private AsyncEndHelper.NodeState state = new AsyncEndHelper.NodeState();
		public ChainedDataAccess(EvdeFen.Sql.IDataConnection connection, EvdeFen.Sql.IDataAccess inner)
		{
			state.Connection = (ApiServerConnectionBase)connection;
			this.inner = inner;
		}

		/// <summary>
		/// Construct a new instance using the specified <c>IDataAccess</c> object.
		/// </summary>
		/// <param name="inner">
		/// The base <c>IDataAccess</c> object this instance should
		/// wrap. This instance forwards its operations to the base
		/// <c>IDataAccess</c> instance.
		/// </param>
		public ChainedDataAccess(EvdeFen.Sql.IDataAccess inner)
		{
			this.inner = inner;
		}
		///<summary>
		///Sets the parent node for this node.
		///</summary>
		///<param name="parent">The parent node.</param>
		public void SetParent(EvdeFen.Sql.IDataNode parent)
		{
			state.Parent = parent;
		}

		///<summary>
		///Retrieves the parent for this node.
		///</summary>
		///<returns>The parent for this node; if this node represents the top of the chain this method returns null.</returns>
		public EvdeFen.Sql.IDataNode GetParent()
		{
			return state.Parent;
		}

		/// <summary>
		/// Returns the options available for the underlying data source.
		/// </summary>
		///<returns>An instance of a class that extends DbOption, corresponding to the underlying data source.</returns>
		///<seealso cref="EvdeFen.Sql.DbOption"/>
		public EvdeFen.Sql.DbOption GetDbOption()
		{
			return state.Connection.GetDbOption() as EvdeFen.Sql.DbOption;
		}
		public void SetConnection(EvdeFen.Sql.IDataConnection connection)
		{
			state.Connection = (ApiServerConnectionBase)connection;
		}
		/// <summary>
		/// Retrieves whether a transaction automatically commits changes.
		/// </summary>
		/// <returns>
		/// true if a transaction automatically commits
		/// changes, false otherwise.
		/// </returns>
		public bool GetAutoCommit()
		{
			if (inner != null) {
				return inner.GetAutoCommit();
			}
			// When there is no inner source, the defaults reported are auto-commit true and
			// isolation level 0.
			return true;
		}

		/// <summary>
		/// Sets whether a transaction automatically commits changes.
		/// </summary>
		/// <param name="autoCommit">
		/// true if a transaction automatically commits
		/// changes, false otherwise.
		/// </param>
		public void SetAutoCommit(bool autoCommit)
		{
			if (inner != null) {
				inner.SetAutoCommit(autoCommit);
			}
		}

		/// <summary>
		/// Begins a new transaction.
		/// </summary>
		public void BeginTransaction()
		{
			if (inner != null) {
				inner.BeginTransaction();
			}
		}

		/// <summary>
		/// Commits the current transaction.
		/// </summary>
		public void CommitTransaction()
		{
			if (inner != null) {
				inner.CommitTransaction();
			}
		}

		/// <summary>
		/// Rolls back the current transaction.
		/// </summary>
		public void RollbackTransaction()
		{
			if (inner != null) {
				inner.RollbackTransaction();
			}
		}

		/// <summary>
		/// Gets the transaction isolation level.
		/// </summary>
		/// <returns>The isolation level.</returns>
		public int GetIsolationLevel()
		{
			if (inner != null) {
				return inner.GetIsolationLevel();
			}
			return 0;
		}

		/// <summary>
		/// Sets the transaction isolation level.
		/// </summary>
		/// <param name="level">The isolation level.</param>
		public void SetIsolationLevel(int level)
		{
			if (inner != null) {
				inner.SetIsolationLevel(level);
			}
		}
		public void Reset()
		{
		}

		/// <summary>
		/// Retrieve the list of catalog names available in the current connection.
		/// </summary>
		/// <returns>A <c>string[]</c> object containing the results.</returns>
		public string[] GetCatalogs()
		{
			if (inner != null) {
				return inner.GetCatalogs();
			}
			return new string[0];
		}

		/// <summary>
		/// Retrieve the list of schemas available in the current connection.
		/// </summary>
		/// <param name="catalog">the catalog to retrieve the schemas from. If this is left null then the current catalog is used.</param>
		/// <returns>A <c>SchemaInfo[]</c> object containing the results.</returns>
		/// <seealso cref="EvdeFen.Sql.SchemaInfo"/>
		public EvdeFen.Sql.SchemaInfo[] GetSchemas(string catalog)
		{
			if (inner != null) {
				return inner.GetSchemas(catalog);
			}
			return new EvdeFen.Sql.SchemaInfo[0];
		}

		/// <summary>
		/// Retrieve the list of tables available in the current connection.
		/// </summary>
		/// <param name="catalog">the catalog to retrieve the tables from. If this is left null then the current catalog is used.</param>
		/// <param name="schema">the schema to retrieve the tables from. If this is left null then the current schema is used.</param>
		/// <param name="table">the name of the table to retrieve.</param>
		/// <returns>A <c>TableInfo[]</c> object containing the results.</returns>
		/// <seealso cref="EvdeFen.Sql.TableInfo"/>
		public EvdeFen.Sql.TableInfo[] GetTables(string catalog, string schema, string table)
		{
			// Each lookup opens its own cache connection and disposes it in the finally block,
			// including when the inner call throws.
			SqlCacheManager cache = state.Connection.GetSchemaCache();
			QueryConnection connection = OpenCacheConnection(cache.GetCacheProvider(), cache.GetCacheConnectionString());
			EvdeFen.Sql.TableInfo[] tables = null;
			try {
				RecordMapper mapper = new TableInfoSerializer();
				EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection();
				TextBuilder where = new TextBuilder();
				AppendCondition(where, parameters, "catalogname", catalog);
				AppendCondition(where, parameters, "schemaname", schema);
				// A true result only means the cache table exists and the select ran; an empty
				// match still leaves tables null, so the call falls through to the inner source.
				if (QueryCache(connection, "sys_tables", ValueHelper2.ConvertToString<object>(where, 'Ϥ', 967), parameters)) {
					tables = ReadTables(connection, mapper);
				}
				// Null means either a cache miss, an empty cached result or a read failure; in
				// every case the inner source is asked. Its answer is written back to the cache
				// only when no table name narrows the lookup.
				if (tables == null) {
					// This line assumes inner is set; unlike the forwarding methods, the cache
					// path has no null check for it.
					tables = inner.GetTables(catalog, schema, table);
					if (string.IsNullOrEmpty(table)) {
						SaveToCache(connection, "sys_tables", mapper, tables);
					}
				}
			} finally {
				if (connection != null) {
					connection.Dispose();
				}
			}
			return tables;
		}

		/// <summary>
		/// Retrieve the list of views available in the current connection.
		/// </summary>
		/// <param name="catalog">the catalog to retrieve the views from. If this is left null then the current catalog is used.</param>
		/// <param name="schema">the schema to retrieve the views from. If this is left null then the current schema is used.</param>
		/// <param name="view">the name of the view to retrieve.</param>
		/// <returns>A <c>TableInfo[]</c> object containing the results.</returns>
		/// <seealso cref="EvdeFen.Sql.TableInfo"/>
		public EvdeFen.Sql.TableInfo[] GetViews(string catalog, string schema, string view)
		{
			SqlCacheManager cache = state.Connection.GetSchemaCache();
			QueryConnection connection = OpenCacheConnection(cache.GetCacheProvider(), cache.GetCacheConnectionString());
			EvdeFen.Sql.TableInfo[] views = null;
			try {
				RecordMapper mapper = new TableInfoSerializer();
				EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection();
				TextBuilder where = new TextBuilder();
				AppendCondition(where, parameters, "catalogname", catalog);
				AppendCondition(where, parameters, "schemaname", schema);
				if (QueryCache(connection, "sys_views", ValueHelper2.ConvertToString<object>(where, 'Ψ', 907), parameters)) {
					views = ReadTables(connection, mapper);
				}
				if (views == null) {
					views = inner.GetViews(catalog, schema, view);
					if (string.IsNullOrEmpty(view)) {
						SaveToCache(connection, "sys_views", mapper, views);
					}
				}
			} finally {
				if (connection != null) {
					connection.Dispose();
				}
			}
			return views;
		}
		public EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schema, string table)
		{
			SqlCacheManager cache = state.Connection.GetSchemaCache();
			QueryConnection connection = OpenCacheConnection(cache.GetCacheProvider(), cache.GetCacheConnectionString());
			EvdeFen.Sql.ColumnInfo[] columns = null;
			try {
				RecordMapper mapper = new ColumnInfoSerializer();
				EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection();
				TextBuilder where = new TextBuilder();
				AppendCondition(where, parameters, "catalogname", catalog);
				AppendCondition(where, parameters, "schemaname", schema);
				// Columns are also filtered by table name, so each table's columns are looked up
				// separately within a shared cache table.
				AppendCondition(where, parameters, "tablename", table);
				if (QueryCache(connection, "sys_tablecolumns", ValueHelper2.ConvertToString<object>(where, 'ϋ', 1000), parameters)) {
					columns = ReadColumns(connection, mapper);
				}
				if (columns == null) {
					columns = inner.GetColumns(catalog, schema, table);
					SaveToCache(connection, "sys_tablecolumns", mapper, columns);
				}
			} finally {
				if (connection != null) {
					connection.Dispose();
				}
			}
			return columns;
		}
		/// <summary>
		/// Indexes are never cached or forwarded; this always returns an empty array.
		/// </summary>
		public EvdeFen.Sql.IndexInfo[] GetIndexes(string catalog, string schema, string table)
		{
			return new EvdeFen.Sql.IndexInfo[0];
		}

		/// <summary>
		/// Retrieve the list of stored procedures available in the current connection.
		/// </summary>
		/// <param name="catalog">the catalog to retrieve the procedures from. If this is left null then the current catalog is used.</param>
		/// <param name="schema">the schema to retrieve the procedures from. If this is left null then the current schema is used.</param>
		/// <param name="procedure">the name of the procedure to retrieve.</param>
		/// <returns>A <c>SpInfo[]</c> object containing the results.</returns>
		/// <seealso cref="EvdeFen.Sql.SpInfo"/>
		public EvdeFen.Sql.SpInfo[] GetProcedures(string catalog, string schema, string procedure)
		{
			SqlCacheManager cache = state.Connection.GetSchemaCache();
			QueryConnection connection = OpenCacheConnection(cache.GetCacheProvider(), cache.GetCacheConnectionString());
			EvdeFen.Sql.SpInfo[] procedures = null;
			try {
				RecordMapper mapper = new SpInfoSerializer();
				EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection();
				TextBuilder where = new TextBuilder();
				AppendCondition(where, parameters, "catalogname", catalog);
				AppendCondition(where, parameters, "schemaname", schema);
				if (QueryCache(connection, "sys_sps", ValueHelper2.ConvertToString<object>(where, 'ȵ', 534), parameters)) {
					procedures = ReadProcedures(connection, mapper);
				}
				if (procedures == null) {
					procedures = inner.GetProcedures(catalog, schema, procedure);
					if (string.IsNullOrEmpty(procedure)) {
						SaveToCache(connection, "sys_sps", mapper, procedures);
					}
				}
			} finally {
				if (connection != null) {
					connection.Dispose();
				}
			}
			return procedures;
		}

		/// <summary>
		/// Retrieve the list of stored procedure parameters available in the current connection.
		/// </summary>
		/// <param name="catalog">the catalog to retrieve the procedure parameters from. If this is left null then the current catalog is used.</param>
		/// <param name="schema">the schema to retrieve the procedure parameters from. If this is left null then the current schema is used.</param>
		/// <param name="procedure">the name of the procedure to retrieve the parameters from.</param>
		/// <returns>A <c>SpParameterInfo[]</c> object containing the results.</returns>
		/// <seealso cref="EvdeFen.Sql.SpParameterInfo"/>
		public EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
		{
			SqlCacheManager cache = state.Connection.GetSchemaCache();
			QueryConnection connection = OpenCacheConnection(cache.GetCacheProvider(), cache.GetCacheConnectionString());
			EvdeFen.Sql.SpParameterInfo[] procedureParameters = null;
			try {
				RecordMapper mapper = new SpParameterInfoSerializer();
				EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection();
				TextBuilder where = new TextBuilder();
				// Catalog, schema and procedure name filter the cached parameters.
				AppendCondition(where, parameters, "catalogname", catalog);
				AppendCondition(where, parameters, "schemaname", schema);
				AppendCondition(where, parameters, "procedurename", procedure);
				if (QueryCache(connection, "sys_spparams", ValueHelper2.ConvertToString<object>(where, 'ɷ', 596), parameters)) {
					procedureParameters = ReadProcedureParameters(connection, mapper);
				}
				if (procedureParameters == null) {
					procedureParameters = inner.GetProcedureParameters(catalog, schema, procedure);
					SaveToCache(connection, "sys_spparams", mapper, procedureParameters);
				}
			} finally {
				if (connection != null) {
					connection.Dispose();
				}
			}
			return procedureParameters;
		}

		/// <summary>
		/// Prepares a query for execution.
		/// </summary>
		/// <param name="query">the SQLQuery to prepare</param>
		/// <returns>an IResultSet of the query result</returns>
		public EvdeFen.Sql.IResultSet PrepareQuery(EvdeFen.Sql.SQLQuery query)
		{
			if (inner != null) {
				return inner.PrepareQuery(query);
			}
			return null;
		}

		/// <summary>
		/// Executes a query.
		/// </summary>
		/// <param name="query">the SQLQuery to execute</param>
		/// <param name="parameters">a collection of query parameters.</param>
		/// <param name="size">the maximum number of rows to return.</param>
		/// <returns>an IResultSet of the query result</returns>
		public EvdeFen.Sql.IResultSet ExecuteQuery(EvdeFen.Sql.SQLQuery query, EvdeFen.Sql.QueryParameterCollection parameters, int size)
		{
			if (inner != null) {
				return inner.ExecuteQuery(query, parameters, size);
			}
			return null;
		}
		/// <summary>
		/// Tests whether a connection to the underlying data source may be successfully established.
		/// </summary>
		public void TestConnection()
		{
			if (inner != null) {
				inner.TestConnection();
			}
		}
		public void Connect()
		{
			if (inner != null) {
				inner.Connect();
			}
		}
		public void Disconnect()
		{
			if (inner != null) {
				inner.Disconnect();
			}
		}

		/// <summary>
		/// Returns the next node.
		/// </summary>
		public EvdeFen.Sql.IDataAccess GetNext()
		{
			return inner;
		}
		/// <summary>
		/// Returns null if the cache database cannot be opened; QueryCache and SaveToCache then
		/// skip the cache and the inner source is used directly.
		/// </summary>
		private QueryConnection OpenCacheConnection(string provider, string connectionString)
		{
			try {
				SqlCacheManager cache = state.Connection.GetSchemaCache();
				return CacheDatabaseHelper.OpenConnection(provider, connectionString, cache.GetCacheOptions());
			} catch (System.Exception) {
				return null;
			}
		}
		private bool QueryCache(QueryConnection connection, string tableName, string where, EvdeFen.Sql.QueryParameterCollection parameters)
		{
			// A missing table name or a connection that could not be opened counts as a cache miss
			// rather than an error.
			if (tableName == null || ValueHelper.MeasureStringLength<string>(tableName, 975, 986) == 0 || connection == null) {
				return false;
			}
			if (where == null) {
				where = "";
			}
			// The table name and where text are case-adjusted the same way as in SaveToCache, so
			// reads look in the table that writes created.
			if (state.Connection.GetConnectionBool("storesuppercaseidentifiers", false)) {
				tableName = MelmeTro.unauth_rst.NormalizeName<string>(tableName, 611, 565);
				where = MelmeTro.unauth_rst.NormalizeName<string>(where, 488, 446);
			} else if (state.Connection.GetConnectionBool("storeslowercaseidentifiers", false)) {
				tableName = MelmeTro.includes.infoModal_rst.GetPathPart<string>(tableName, 688, 647);
				where = MelmeTro.includes.infoModal_rst.GetPathPart<string>(where, 890, 845);
			}
			EvdeFen.Sql.SqlTable table = new EvdeFen.Sql.SqlTable(tableName);
			try {
				if (CacheDatabaseHelper.TableExists(connection, table)) {
					string query = CacheDatabaseHelper.BuildSelectQuery(connection, table, where);
					connection.PrepareCommand(query, false);
					// Parameters are bound in the order AppendCondition added them, which matches
					// the p1, p2, ... names placed in the where text.
					foreach (EvdeFen.Sql.QueryParameter parameter in parameters) {
						connection.AddParameterItem(new QueryParameter2(parameter.GetName(), ParameterBinder.ToDbType(parameter.GetDataType()), parameter.GetOriginalValue()));
					}
					// Success leaves the reader open on the connection; the caller reads the rows
					// with ReadRow before disposing the connection.
					connection.ExecuteReader();
					return true;
				}
			} catch (System.Exception) {
				// Errors while dropping are swallowed so that a broken cache only costs a miss,
				// never an exception to the caller.
				try {
					// A failed read of a non-"sys_" table drops that table so it is rebuilt on the
					// next save; metadata tables whose lowered name starts with "sys_" are kept.
					if (!MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(tableName, 55, 0), "sys_", 595, 635)) {
						CacheDatabaseHelper.DropTable(connection, table);
					}
				} catch (System.Exception) {
				}
			}
			return false;
		}
		private EvdeFen.Sql.TableInfo[] ReadTables(QueryConnection connection, RecordMapper mapper)
		{
			try {
				TypedList<EvdeFen.Sql.TableInfo> tables = new TypedList<EvdeFen.Sql.TableInfo>();
				while (connection.ReadRow()) {
					tables.Add((EvdeFen.Sql.TableInfo)mapper.ReadRecord(connection));
				}
				// An empty read returns null instead of an empty array, so the caller treats it as
				// a miss.
				if (tables.GetCount() > 0) {
					return tables.ToArrayOf(typeof(EvdeFen.Sql.TableInfo)) as EvdeFen.Sql.TableInfo[];
				}
				return null;
			} catch (System.Exception) {
				return null;
			}
		}
		private EvdeFen.Sql.ColumnInfo[] ReadColumns(QueryConnection connection, RecordMapper mapper)
		{
			try {
				TypedList<EvdeFen.Sql.ColumnInfo> columns = new TypedList<EvdeFen.Sql.ColumnInfo>();
				while (connection.ReadRow()) {
					columns.Add((EvdeFen.Sql.ColumnInfo)mapper.ReadRecord(connection));
				}
				if (columns.GetCount() > 0) {
					return columns.ToArrayOf(typeof(EvdeFen.Sql.ColumnInfo));
				}
				return null;
			} catch (System.Exception) {
				return null;
			}
		}

		/// <summary>
		/// Utility method to collect the stored procedure metadata from the current rows of a cache connection.
		/// </summary>
		/// <param name="connection">the cache connection to read the results from</param>
		/// <param name="mapper">the mapper that turns a row into an <c>SpInfo</c></param>
		/// <returns>A <c>SpInfo[]</c> object containing the results.</returns>
		/// <seealso cref="EvdeFen.Sql.SpInfo"/>
		private EvdeFen.Sql.SpInfo[] ReadProcedures(QueryConnection connection, RecordMapper mapper)
		{
			try {
				TypedList<EvdeFen.Sql.SpInfo> procedures = new TypedList<EvdeFen.Sql.SpInfo>();
				while (connection.ReadRow()) {
					procedures.Add(mapper.ReadRecord(connection) as EvdeFen.Sql.SpInfo);
				}
				if (procedures.GetCount() > 0) {
					return procedures.ToArrayOf(typeof(EvdeFen.Sql.SpInfo));
				}
				return null;
			} catch (System.Exception) {
				return null;
			}
		}
		private EvdeFen.Sql.SpParameterInfo[] ReadProcedureParameters(QueryConnection connection, RecordMapper mapper)
		{
			try {
				TypedList<EvdeFen.Sql.SpParameterInfo> procedureParameters = new TypedList<EvdeFen.Sql.SpParameterInfo>();
				while (connection.ReadRow()) {
					procedureParameters.Add((EvdeFen.Sql.SpParameterInfo)mapper.ReadRecord(connection));
				}
				if (procedureParameters.GetCount() > 0) {
					return procedureParameters.ToArrayOf(typeof(EvdeFen.Sql.SpParameterInfo));
				}
				return null;
			} catch (System.Exception) {
				return null;
			}
		}
		private void AppendCondition(TextBuilder where, EvdeFen.Sql.QueryParameterCollection parameters, string column, string value)
		{
			// A null value adds no condition, so a null catalog or schema matches every cached row
			// for that column.
			if (value != null) {
				if (where.Length > 0) {
					where.Append(" AND ");
				}
				// Parameter numbers start at 1 and follow the collection size, so catalog then
				// schema become p1 and p2, or only p1 when catalog is null.
				int index = parameters.Size() + 1;
				where.Append("LOWER(").Append(column).Append(") = ").Append(this.GetParameterName(index));
				// The value is passed through the same case conversion that is applied to the
				// column inside LOWER(), so the comparison does not depend on case.
				parameters.Add(new EvdeFen.Sql.QueryParameter(ColumnVisitor.ConcatToString<object, object>("p", (object)index, 585, 517), 16, (object)MelmeTro.includes.infoModal_rst.GetPathPart<string>(value, 1006, 985)));
			}
		}
		private string GetParameterName(int index)
		{
			SqlCacheManager cache = state.Connection.GetSchemaCache();
			if (cache != null && cache.cacheAccess != null) {
				return MessageFormatter2.ConcatValues<object, object, object>(cache.cacheAccess.GetConnection().GetParameterPrefix(), "p", (object)index, 'Ǐ', 'ǆ');
			}
			// Without a cache access object the name falls back to the "@" prefix, for example
			// "@p2" for index 2.
			return ColumnVisitor.ConcatToString<object, object>("@p", (object)index, 828, 880);
		}
		private void SaveToCache(QueryConnection connection, string tableName, RecordMapper mapper, object[] records)
		{
			if (state.Connection.GetConnectionBool("storesuppercaseidentifiers", false)) {
				tableName = MelmeTro.unauth_rst.NormalizeName<string>(tableName, 250, 172);
			} else if (state.Connection.GetConnectionBool("storeslowercaseidentifiers", false)) {
				tableName = MelmeTro.includes.infoModal_rst.GetPathPart<string>(tableName, 40, 31);
			}
			string prefix = connection != null ? connection.GetParameterPrefix() : null;
			int index = 0;
			// Nothing is written for a null or empty result, so an empty answer from the inner
			// source is never cached and is fetched again on every call.
			if (connection != null && records != null && records.Length != 0 && tableName != null && !MelmeTro.unauth_rst.StringsEqual<string, string>(tableName, "", 869, 792)) {
				EvdeFen.Sql.SqlTable table = new EvdeFen.Sql.SqlTable(tableName);
				try {
					TextBuilder definitions = new TextBuilder();
					TextBuilder columns = new TextBuilder();
					TextBuilder values = new TextBuilder();
					// Column definitions, column names and value placeholders are built in one
					// pass so the three lists stay aligned field by field; placeholders start at
					// p0.
					foreach (FieldDescriptor field in mapper.GetFields()) {
						if (columns.Length > 0) {
							definitions.Append(",");
							columns.Append(",");
							values.Append(",");
						}
						definitions.Append(connection.QuoteIdentifier2(field.Name)).Append(" ").Append(connection.FormatValue(field.TypeName, field.MaxLength));
						columns.Append(connection.QuoteIdentifier2(field.Name));
						values.Append(MessageFormatter2.ConcatValues<object, object, object>(prefix, "p", (object)index++, 'φ', 'Ϗ'));
					}
					string insertStatement = MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(new string[] {
						"INSERT INTO ",
						connection.GetTableName(table),
						" (",
						ValueHelper2.ConvertToString<object>(columns, 'ǋ', 488),
						") VALUES (",
						ValueHelper2.ConvertToString<object>(values, '̌', 815),
						")"
					}, 237, 240);
					string createStatement = MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(new string[] {
						"CREATE TABLE ",
						connection.GetTableName(table),
						" (",
						ValueHelper2.ConvertToString<object>(definitions, '̻', 792),
						")"
					}, 448, 477);
					// The table is created only when it is missing; rows are added to an existing
					// table and are not replaced.
					if (!CacheDatabaseHelper.TableExists(connection, table)) {
						CacheDatabaseHelper.ExecuteStatement(connection, createStatement);
					}
					foreach (object record in records) {
						CacheDatabaseHelper.InsertRecord(connection, insertStatement, mapper.GetValues(record));
					}
				} catch (System.Exception) {
					if (connection != null) {
						CacheDatabaseHelper.DropTable(connection, table);
					}
				}
			}
		}
	}

	/// <summary>
	/// Represents a class that retrieves data for resultset metadata methods.
	/// </summary>
	internal abstract partial class RecordMapper
	{
		public abstract FieldDescriptor[] GetFields();
		public abstract ObjectStack2 GetValues(object record);
		public abstract object ReadRecord(QueryConnection connection);
		protected internal object GetRawValue(QueryConnection connection, int index)
		{
			object value = connection.GetValue(index);
			// DBNull is mapped to null so the typed getters return their default for missing
			// cells.
			if (value == null || value == (object)System.DBNull.Value) {
				value = null;
			}
			return value;
		}
		protected internal int GetIntValue(QueryConnection connection, int index, int defaultValue)
		{
			object value = GetRawValue(connection, index);
			if (value == null) {
				return defaultValue;
			}
			// Non-null cells are expected to hold strings; any other type makes this cast throw.
			return StringUtil.ToInt((string)value, defaultValue);
		}
		protected internal bool GetBoolValue(QueryConnection connection, int index, bool defaultValue)
		{
			object value = GetRawValue(connection, index);
			if (value == null) {
				return defaultValue;
			}
			return StringUtil.ToBool((string)value, defaultValue);
		}
		protected internal string GetStringValue(QueryConnection connection, int index, string defaultValue)
		{
			object value = GetRawValue(connection, index);
			if (value == null) {
				return defaultValue;
			}
			return (string)value;
		}
		protected internal ObjectHashtable LoadInfoDocument(string document)
		{
			// An empty document yields null, which mirrors SerializeInfo returning null for a null
			// table.
			if (StringUtil.IsNullOrEmpty(document)) {
				return null;
			}
			ResultSetReader reader = new ResultSetReader();
			reader.AddItem("/Root/Info");
			reader.Connect(document);
			return reader.GetNames();
		}
		protected internal string SerializeInfo(ObjectHashtable info)
		{
			if (info == null) {
				return null;
			}
			TextBuilder xml = new TextBuilder();
			xml.Append("<Root>");
			// Each entry is written as <Info name="...">value</Info> under <Root>, the same
			// "/Root/Info" path that LoadInfoDocument reads.
			ArrayListEnumerator keys = info.GetKeyList() as ArrayListEnumerator;
			while (keys.HasNext()) {
				string name = (string)keys.Next();
				string value = (string)info.Get(name);
				xml.Append("<Info name=\"").Append(StringUtil.XmlEncode(name)).Append("\">");
				xml.Append(StringUtil.XmlEncode(value));
				xml.Append("</Info>");
			}
			xml.Append("</Root>");
			return ValueHelper2.ConvertToString<object>(xml, 'ē', 304);
		}

		internal sealed class MapperOptions
		{
			internal EvdeFen.Sql.WinFrameOption frameOption;
		}
	}
}
