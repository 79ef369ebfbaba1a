/*
 * Puts a schema cache in front of another data access layer for table, view, column, procedure and
 * procedure-parameter metadata, and otherwise hands every call on to that layer. Each metadata
 * call opens a session on the cache database named by the connection's schema cache, runs a
 * lowercased, parameterised filter against a sys_ table, and maps the rows back into info objects
 * through a RowMapper. If the session can't be opened, the sys_ table is absent, the query fails
 * or it returns no rows, the call goes to the next layer and its answer is written into the cache.
 * Each RowMapper keeps three things in step: the cache table's column list (GetFields), the insert
 * values (ToRow) and the read ordinals (ReadObject). ExtraInfo maps travel as a small XML text
 * that SerializeExtraInfo writes and ExtraInfoDocument reads back.
 */
using System ;
using System.Data ;
using System.Data.CData.MySQL ;
using System.Reflection ;
using System.Transactions ;
using EvdeFen.Sql ;
namespace SqlFunctions {
	/// <summary>
	/// Caching layer in a chain of IDataAccess objects; only the five metadata lookups touch the
	/// cache, and GetIndexes answers on its own.
	/// </summary>
	class ChainedDataAccess : IDataAccess, IDataNode {
		/// <summary>
		/// The connection is cast to CacheDataConnection, so passing any other IDataConnection
		/// throws InvalidCastException here and in SetConnection.
		/// </summary>
		public ChainedDataAccess (IDataConnection connection, IDataAccess next) {
			this.connection = (CacheDataConnection)connection ;
			this.next = next ;
		}
		public void SetParent (IDataNode parent) {
			this.parent = parent ;
		}
		public IDataNode GetParent () {
			IDataNode result = this.parent ;
			return result ;
		}
		public DbOption GetDbOption () {
			DbOption result = connection.GetDbOption () ;
			return result ;
		}
		public void SetConnection (IDataConnection connection) {
			this.connection = (CacheDataConnection)connection ;
		}
		/// <summary>
		/// With no next layer, the pass-through members fall back to fixed answers: auto-commit
		/// true, isolation level 0, empty arrays for catalogs and schemas, null result sets, and no
		/// action for transaction and connection calls.
		/// </summary>
		public bool GetAutoCommit () {
			bool result = next != null ? next.GetAutoCommit () : true ;
			return result ;
		}
		public void SetAutoCommit (bool autoCommit) {
			if (next != null) {
				next.SetAutoCommit (autoCommit) ;
			}
		}
		public void BeginTransaction () {
			if (next != null) {
				next.BeginTransaction () ;
			}
		}
		public void CommitTransaction () {
			if (next != null) {
				next.CommitTransaction () ;
			}
		}
		public void RollbackTransaction () {
			if (next != null) {
				next.RollbackTransaction () ;
			}
		}
		public int GetIsolationLevel () {
			int result = next != null ? next.GetIsolationLevel () : 0 ;
			return result ;
		}
		public void SetIsolationLevel (int level) {
			if (next != null) {
				next.SetIsolationLevel (level) ;
			}
		}
		public string[] GetCatalogs () {
			string[] result = next != null ? next.GetCatalogs () : new string [0] ;
			return result ;
		}
		public SchemaInfo[] GetSchemas (string catalog) {
			SchemaInfo[] result = next != null ? next.GetSchemas (catalog) : new SchemaInfo [0] ;
			return result ;
		}
		/// <summary>
		/// Only catalog and schema narrow the cached rows; the table argument is passed only to the
		/// next layer. A cache hit returns every cached table for that catalog and schema. A miss,
		/// an empty cache result or a read failure all fall through to the next layer; its answer
		/// is stored only when no table name (null or empty) narrowed the lookup.
		/// </summary>
		public TableInfo[] GetTables (string catalog, string schema, string table) {
			// The schema cache is fetched once for the provider name and connection string;
			// OpenCacheSession fetches it again for the session options.
			CacheManager2 cache = connection.GetSchemaCache() ;
			// The session is null if opening failed; QueryCache and StoreRows both return early on
			// a null session, so a dead cache only sends the call straight to the next layer.
			DbSession session = OpenCacheSession (cache.GetCacheProviderName(), cache.GetCacheConnectionString()) ;
			try {
				TableInfo[] result = null ;
				TableInfoMapper mapper = new TableInfoMapper () ;
				QueryParameterCollection parameters = new QueryParameterCollection () ;
				TextBuilder filter = new TextBuilder () ;
				// Catalog and schema become filter terms only when they are non-null; with both
				// null the filter is empty and the whole sys_tables table is read.
				AddFilter (filter, parameters, "catalogname", catalog) ;
				AddFilter (filter, parameters, "schemaname", schema) ;
				if (QueryCache (session, "sys_tables", filter.ToString (), parameters)) {
					result = ReadTables (session, mapper) ;
				}
				// result stays null both when QueryCache returns false and when ReadTables finds
				// no rows or fails, so each of these cases reaches the next layer the same way.
				if (result == null) {
					result = next.GetTables (catalog, schema, table) ;
					if (string.IsNullOrEmpty (table)) {
						StoreRows (session, "sys_tables", mapper, result) ;
					}
				}
				return result ;
			} finally {
				if (session != null) {
					session.CloseAll () ;
				}
			}
		}
		/// <summary>
		/// Works like GetTables, but against sys_views and the next layer's GetViews; rows go
		/// through TableInfoMapper, so views and tables share one column layout.
		/// </summary>
		public TableInfo[] GetViews (string catalog, string schema, string view) {
			CacheManager2 cache = connection.GetSchemaCache() ;
			DbSession session = OpenCacheSession (cache.GetCacheProviderName(), cache.GetCacheConnectionString()) ;
			try {
				TableInfo[] result = null ;
				TableInfoMapper mapper = new TableInfoMapper () ;
				QueryParameterCollection parameters = new QueryParameterCollection () ;
				TextBuilder filter = new TextBuilder () ;
				AddFilter (filter, parameters, "catalogname", catalog) ;
				AddFilter (filter, parameters, "schemaname", schema) ;
				if (QueryCache (session, "sys_views", filter.ToString (), parameters)) {
					result = ReadTables (session, mapper) ;
				}
				if (result == null) {
					result = next.GetViews (catalog, schema, view) ;
					if (string.IsNullOrEmpty (view)) {
						StoreRows (session, "sys_views", mapper, result) ;
					}
				}
				return result ;
			} finally {
				if (session != null) {
					session.CloseAll () ;
				}
			}
		}
		/// <summary>
		/// Unlike tables and views, the table name is a filter term here, so a cache hit returns
		/// only the columns of the named table (matched ignoring case).
		/// </summary>
		public ColumnInfo[] GetColumns (string catalog, string schema, string table) {
			CacheManager2 cache = connection.GetSchemaCache() ;
			DbSession session = OpenCacheSession (cache.GetCacheProviderName(), cache.GetCacheConnectionString()) ;
			try {
				ColumnInfo[] result = null ;
				ColumnInfoMapper mapper = new ColumnInfoMapper () ;
				QueryParameterCollection parameters = new QueryParameterCollection () ;
				TextBuilder filter = new TextBuilder () ;
				AddFilter (filter, parameters, "catalogname", catalog) ;
				AddFilter (filter, parameters, "schemaname", schema) ;
				AddFilter (filter, parameters, "tablename", table) ;
				if (QueryCache (session, "sys_tablecolumns", filter.ToString (), parameters)) {
					result = ReadColumns (session, mapper) ;
				}
				if (result == null) {
					result = next.GetColumns (catalog, schema, table) ;
					// The next layer's columns are always stored, whatever table was asked for, so
					// sys_tablecolumns builds up one table's columns per miss.
					StoreRows (session, "sys_tablecolumns", mapper, result) ;
				}
				return result ;
			} finally {
				if (session != null) {
					session.CloseAll () ;
				}
			}
		}
		/// <summary>
		/// Returns an empty array on every call, without reading the cache or calling the next
		/// layer.
		/// </summary>
		public IndexInfo[] GetIndexes (string catalog, string schema, string table) {
			IndexInfo[] result = new IndexInfo [0] ;
			return result ;
		}
		/// <summary>
		/// Like GetTables: the procedure name doesn't narrow the cached rows, and only a lookup
		/// with a null or empty procedure name is written to sys_sps.
		/// </summary>
		public SpInfo[] GetProcedures (string catalog, string schema, string procedure) {
			CacheManager2 cache = connection.GetSchemaCache() ;
			DbSession session = OpenCacheSession (cache.GetCacheProviderName(), cache.GetCacheConnectionString()) ;
			try {
				SpInfo[] result = null ;
				SpInfoMapper mapper = new SpInfoMapper () ;
				QueryParameterCollection parameters = new QueryParameterCollection () ;
				TextBuilder filter = new TextBuilder () ;
				AddFilter (filter, parameters, "catalogname", catalog) ;
				AddFilter (filter, parameters, "schemaname", schema) ;
				if (QueryCache (session, "sys_sps", filter.ToString (), parameters)) {
					result = ReadProcedures (session, mapper) ;
				}
				if (result == null) {
					result = next.GetProcedures (catalog, schema, procedure) ;
					if (string.IsNullOrEmpty (procedure)) {
						StoreRows (session, "sys_sps", mapper, result) ;
					}
				}
				return result ;
			} finally {
				if (session != null) {
					session.CloseAll () ;
				}
			}
		}
		/// <summary>
		/// Like GetColumns: the procedure name is a filter term, and every answer from the next
		/// layer is written to sys_spparams.
		/// </summary>
		public SpParameterInfo[] GetProcedureParameters (string catalog, string schema, string procedure) {
			CacheManager2 cache = connection.GetSchemaCache() ;
			DbSession session = OpenCacheSession (cache.GetCacheProviderName(), cache.GetCacheConnectionString()) ;
			try {
				SpParameterInfo[] result = null ;
				SpParameterInfoMapper mapper = new SpParameterInfoMapper () ;
				QueryParameterCollection parameters = new QueryParameterCollection () ;
				TextBuilder filter = new TextBuilder () ;
				AddFilter (filter, parameters, "catalogname", catalog) ;
				AddFilter (filter, parameters, "schemaname", schema) ;
				AddFilter (filter, parameters, "procedurename", procedure) ;
				if (QueryCache (session, "sys_spparams", filter.ToString (), parameters)) {
					result = ReadProcedureParameters (session, mapper) ;
				}
				if (result == null) {
					result = next.GetProcedureParameters (catalog, schema, procedure) ;
					StoreRows (session, "sys_spparams", mapper, result) ;
				}
				return result ;
			} finally {
				if (session != null) {
					session.CloseAll () ;
				}
			}
		}
		/// <summary>
		/// Queries and connection control aren't cached; they go to the next layer, or give null or
		/// do nothing when there is none.
		/// </summary>
		public IResultSet PrepareQuery (SQLQuery query) {
			IResultSet result = next != null ? next.PrepareQuery (query) : null ;
			return result ;
		}
		public IResultSet ExecuteQuery (SQLQuery query, QueryParameterCollection parameters, int options) {
			IResultSet result = next != null ? next.ExecuteQuery (query, parameters, options) : null ;
			return result ;
		}
		public void TestConnection () {
			if (next != null) {
				next.TestConnection () ;
			}
		}
		public void Connect () {
			if (next != null) {
				next.Connect () ;
			}
		}
		public void Disconnect () {
			if (next != null) {
				next.Disconnect () ;
			}
		}
		public IDataAccess GetNext () {
			IDataAccess result = next ;
			return result ;
		}
		/// <summary>
		/// Any exception while creating the session is swallowed and turned into a null session,
		/// which the callers treat as a cache miss.
		/// </summary>
		private DbSession OpenCacheSession (string providerName, string connectionString) {
			try {
				CacheManager2 cache = connection.GetSchemaCache() ;
				return DbHelper.CreateSession (providerName, connectionString, cache.GetCacheOptions()) ;
			} catch (System.Exception) {
			}
			return null ;
		}
		/// <summary>
		/// Returns true only when the sys_ table exists and the select ran; the rows are then read
		/// from the same session by the Read methods.
		/// </summary>
		private bool QueryCache (DbSession session, string tableName, string filter, QueryParameterCollection parameters) {
			if (tableName == null || tableName.Length == 0 || session == null) {
				return false ;
			}
			if (filter == null) {
				filter = "" ;
			}
			// Case conversion is applied to the whole filter text, parameter names included (for
			// example @p1 becomes @P1), while the lowercased values already held in parameters are
			// left as they are.
			if (connection.GetBooleanProperty ("storesuppercaseidentifiers", false)) {
				tableName = tableName.ToUpper () ;
				filter = filter.ToUpper () ;
			} else if (connection.GetBooleanProperty ("storeslowercaseidentifiers", false)) {
				tableName = tableName.ToLower () ;
				filter = filter.ToLower () ;
			}
			EvdeFen.Sql.SqlTable table = new SqlTable (tableName) ;
			try {
				// A missing cache table gives false without an exception, so the first lookup on
				// an empty cache falls through to the next layer, which then creates the table in
				// StoreRows.
				if (DbHelper.TableExists (session, table) == true) {
					String query = null ;
					query = DbHelper.BuildSelectQuery (session, table, filter) ;
					session.PrepareCommand (query, false) ;
					// Each filter parameter is copied into a QueryParameter2 whose type comes from
					// SchemaHelper.ToDbTypeFromCode on the stored type code.
					foreach (QueryParameter parameter in parameters) {
						session.AddQueryParameter (new QueryParameter2 (parameter.GetName() , SchemaHelper.ToDbTypeFromCode (parameter.GetDataType() ) , parameter.GetOriginalValue() ) ) ;
					}
					session.ExecuteNonQuery () ;
					return true ;
				}
			} catch (System.Exception) {
				try {
					// On a failure the table is dropped only if its name doesn't start with sys_
					// (checked in lower case); sys_ tables are kept and the method just returns
					// false.
					if (tableName.ToLower ().StartsWith ("sys_") == false) {
						DbHelper.DropTable (session, table) ;
					}
				} catch (System.Exception) {
				}
			}
			return false ;
		}
		/// <summary>
		/// Rows are read until ReadRow returns false; zero rows or any exception, including a cast
		/// failure in the mapper, gives null, which makes the caller ask the next layer.
		/// </summary>
		private TableInfo[] ReadTables (DbSession session, RowMapper mapper) {
			try {
				ExpressionList<TableInfo> items = new ExpressionList<TableInfo> () ;
				while (session.ReadRow () == true) {
					TableInfo item = (TableInfo)mapper.ReadObject (session) ;
					items.Add (item) ;
				}
				return items.GetCount() > 0 ? (TableInfo[])items.ToTypedArray(typeof (TableInfo)) : null ;
			} catch (System.Exception) {
			}
			return null ;
		}
		/// <summary>
		/// Same pattern as ReadTables for ColumnInfo rows: an empty read or a failure gives null.
		/// </summary>
		private ColumnInfo[] ReadColumns (DbSession session, RowMapper mapper) {
			try {
				ExpressionList<ColumnInfo> items = new ExpressionList<ColumnInfo> () ;
				while (session.ReadRow () == true) {
					ColumnInfo item = (ColumnInfo)mapper.ReadObject (session) ;
					items.Add (item) ;
				}
				return items.GetCount() > 0 ? (ColumnInfo[])items.ToTypedArray(typeof (ColumnInfo)) : null ;
			} catch (System.Exception) {
			}
			return null ;
		}
		/// <summary>
		/// Same pattern as ReadTables for SpInfo rows.
		/// </summary>
		private SpInfo[] ReadProcedures (DbSession session, RowMapper mapper) {
			try {
				ExpressionList<SpInfo> items = new ExpressionList<SpInfo> () ;
				while (session.ReadRow () == true) {
					SpInfo item = (SpInfo)mapper.ReadObject (session) ;
					items.Add (item) ;
				}
				return items.GetCount() > 0 ? (SpInfo[])items.ToTypedArray(typeof (SpInfo)) : null ;
			} catch (System.Exception) {
			}
			return null ;
		}
		/// <summary>
		/// Same pattern as ReadTables for SpParameterInfo rows.
		/// </summary>
		private SpParameterInfo[] ReadProcedureParameters (DbSession session, RowMapper mapper) {
			try {
				ExpressionList<SpParameterInfo> items = new ExpressionList<SpParameterInfo> () ;
				while (session.ReadRow () == true) {
					SpParameterInfo item = (SpParameterInfo)mapper.ReadObject (session) ;
					items.Add (item) ;
				}
				return items.GetCount() > 0 ? (SpParameterInfo[])items.ToTypedArray(typeof (SpParameterInfo)) : null ;
			} catch (System.Exception) {
			}
			return null ;
		}
		/// <summary>
		/// A null value adds nothing, while an empty string still adds a term; the " AND "
		/// separator goes in only when filter.W() is positive.
		/// </summary>
		private void AddFilter (TextBuilder filter, QueryParameterCollection parameters, string columnName, string value) {
			if (value != null) {
				if (filter.W() > 0) {
					filter.TO(" AND ") ;
				}
				// Parameters are numbered from 1 by the count already collected: with catalog
				// "Sales" and schema "dbo", the filter becomes LOWER(catalogname) = @p1 AND
				// LOWER(schemaname) = @p2, with values "sales" and "dbo".
				int index = parameters.Size() + 1 ;
				filter.TO("LOWER(").TO(columnName).TO(") = ").TO(GetParameterName(index)) ;
				// The value is lowercased to match the LOWER() applied to the column; the
				// parameter is named without a prefix, and its type code 16 is turned into a db
				// type in QueryCache.
				parameters.Add (new QueryParameter ("p" + index , 16 , value.ToLower() ) ) ;
			}
		}
		/// <summary>
		/// Uses the cache database driver's parameter prefix when both the cache and its
		/// CacheDatabase are non-null, and "@" otherwise.
		/// </summary>
		private string GetParameterName (int index) {
			CacheManager2 cache = connection.GetSchemaCache() ;
			return cache != null && cache.CacheDatabase != null ? (cache.CacheDatabase.GetDriver().GetParameterPrefix() + "p" + index) : ("@p" + index) ;
		}
		/// <summary>
		/// Creates the cache table from the mapper's fields if it is missing, then inserts one row
		/// for each item; nothing is written for a null session, null or empty rows, or an empty
		/// table name.
		/// </summary>
		private void StoreRows (DbSession session, string tableName, RowMapper mapper, object[] rows) {
			// The same case rule as QueryCache, so writing and reading look for the table under
			// the same name.
			if (connection.GetBooleanProperty ("storesuppercaseidentifiers", false)) {
				tableName = tableName.ToUpper () ;
			} else if (connection.GetBooleanProperty ("storeslowercaseidentifiers", false)) {
				tableName = tableName.ToLower () ;
			}
			String prefix = session != null ? session.GetParameterPrefix () : null ;
			int index = 0 ;
			if (session == null || rows == null || rows.Length == 0 || tableName == null || tableName.Equals ("")) {
				return ;
			}
			EvdeFen.Sql.SqlTable table = new SqlTable (tableName) ;
			try {
				TextBuilder definitions = new TextBuilder () ;
				TextBuilder columns = new TextBuilder () ;
				TextBuilder values = new TextBuilder () ;
				ObjectList names = new ObjectList () ;
				// Field order in GetFields sets the column order of both the CREATE and the
				// INSERT, and ToRow must add its values in that same order.
				foreach (FieldDescriptor field in mapper.GetFields()) {
					if (columns.W() > 0) {
						definitions.TO (",") ;
						columns.TO (",") ;
						values.TO (",") ;
					}
					names.Add (field.Name) ;
					definitions.TO (session.QuoteName(field.Name)).TO (" ").TO (session.GetColumnTypeName(field.TypeName , field.Size)) ;
					columns.TO (session.QuoteName(field.Name)) ;
					// Insert placeholders count from 0, so the eight TableInfoMapper fields become
					// p0 to p7, while the filter parameters in AddFilter start at 1.
					values.TO (prefix + "p" + index++) ;
				}
				string insertSql = "INSERT INTO " + session.GetTableReference(table) + " (" + columns + ") VALUES (" + values + ")" ;
				string createSql = "CREATE TABLE " + session.GetTableReference(table) + " (" + definitions + ")" ;
				// Creation runs only for a missing table, so an existing cache table keeps its
				// columns even if a mapper's field list changes.
				if (!DbHelper.TableExists (session, table)) {
					DbHelper.ExecuteScript (session, createSql) ;
				}
				// Rows are inserted one at a time; a failure on any row leaves the rows already
				// inserted until the catch drops the table.
				foreach (object row in rows) {
					ObjectList rowValues = mapper.ToRow(row) ;
					DbHelper.ExecuteBatch (session, insertSql , rowValues) ;
				}
			} catch (System.Exception) {
				// Here the table is dropped on any failure, sys_ name or not, so a half-written
				// cache table isn't read later; a failing drop propagates out of this method.
				if (session != null) {
					DbHelper.DropTable (session, table) ;
				}
			}
		}
		/// <summary>
		/// Kept as CacheDataConnection because the schema cache and the case properties are read
		/// from it.
		/// </summary>
		private CacheDataConnection connection ;
		/// <summary>
		/// The layer that receives every miss and every call this class doesn't answer itself.
		/// </summary>
		private IDataAccess next ;
		/// <summary>
		/// Only stored and returned here; this class never reads it.
		/// </summary>
		private IDataNode parent ;
	}
	/// <summary>
	/// Base for the four mappers: subclasses give the field list and the two conversions, and this
	/// class supplies null-aware column readers and the ExtraInfo XML format.
	/// </summary>
	abstract class RowMapper {
		public abstract FieldDescriptor[] GetFields() ;
		public abstract ObjectList ToRow (object p0) ;
		public abstract object ReadObject (DbSession p0) ;
		/// <summary>
		/// Both null and DBNull come back as null, so the typed readers below need only one null
		/// check.
		/// </summary>
		protected internal object GetRawValue (DbSession session, int ordinal) {
			object value = session.GetColumnValue (ordinal) ;
			if (value == null || value == System.DBNull.Value) {
				value = null ;
			}
			return value ;
		}
		/// <summary>
		/// The column value is cast to string before parsing, so a non-string value throws
		/// InvalidCastException; the Read methods catch it and return null.
		/// </summary>
		protected internal int GetIntValue (DbSession session, int ordinal, int defaultValue) {
			object value = GetRawValue (session, ordinal) ;
			if (value == null) {
				return defaultValue ;
			}
			return Utilities.ParseInt ((string)value, defaultValue) ;
		}
		/// <summary>
		/// Same string cast as GetIntValue, parsed with Utilities.ParseBool and falling back to
		/// defaultValue.
		/// </summary>
		protected internal bool GetBoolValue (DbSession session, int ordinal, bool defaultValue) {
			object value = GetRawValue (session, ordinal) ;
			if (value == null) {
				return defaultValue ;
			}
			return Utilities.ParseBool ((string)value , defaultValue) ;
		}
		protected internal string GetStringValue (DbSession session, int ordinal, string defaultValue) {
			object value = GetRawValue (session, ordinal) ;
			if (value == null) {
				return defaultValue ;
			}
			return (string)value ;
		}
		/// <summary>
		/// Null or empty text gives a null map rather than an empty one.
		/// </summary>
		protected internal ExtraInfoMap ParseExtraInfo (string xml) {
			if (Utilities.IsNullOrEmpty (xml) == false) {
				ExtraInfoDocument document = new ExtraInfoDocument () ;
				// The registered path matches the element layout written by SerializeExtraInfo, so
				// stored ExtraInfo reads back into a map.
				document.RegisterPath ("/Root/Info") ;
				document.TryInitialize (xml) ;
				return document.GetDocument () ;
			}
			return null ;
		}
		/// <summary>
		/// A null table gives null; an ExtraInfoMap is used as it is, and any other ObjectHashtable
		/// is wrapped in a new ExtraInfoMap first.
		/// </summary>
		protected internal string SerializeExtraInfo (Asn1Codec.ObjectHashtable info) {
			return SerializeExtraInfo (info == null ? null : info as ExtraInfoMap ?? new ExtraInfoMap (info)) ;
		}

		/// <summary>
		/// Writes each key as an Info element under Root, with key and value escaped; for example
		/// {a: "1"} becomes &lt;Root&gt;&lt;Info name="a"&gt;1&lt;/Info&gt;&lt;/Root&gt;.
		/// </summary>
		protected internal string SerializeExtraInfo (ExtraInfoMap info) {
			if (info != null) {
				TextBuilder builder = new TextBuilder () ;
				builder.TO ("<Root>") ;
				ListEnumerator keys = info.GetKeys () ;
				while (keys.HasMore ()) {
					String key = (String)keys.NextItem () ;
					// Every value is cast to String, so a map holding any other type throws
					// InvalidCastException here.
					string value = (String)info.GetValue (key) ;
					builder.TO ("<Info name=\"").TO (Utilities.EscapeXml(key)).TO ("\">") ;
					builder.TO(Utilities.EscapeXml(value)) ;
					builder.TO ("</Info>") ;
				}
				builder.TO ("</Root>") ;
				return builder.ToString() ;
			}
			return null ;
		}
	}
	/// <summary>
	/// Maps TableInfo to the eight columns of sys_tables and sys_views.
	/// </summary>
	sealed class TableInfoMapper : RowMapper {
		public static FieldDescriptor CatalogNameField = new FieldDescriptor ("CatalogName", 0) ;
		public static FieldDescriptor SchemaNameField = new FieldDescriptor ("SchemaName", 1) ;
		public static FieldDescriptor TableNameField = new FieldDescriptor ("TableName", 2) ;
		public static FieldDescriptor TableTypeField = new FieldDescriptor ("TableType", 3) ;
		public static FieldDescriptor PropertiesField = new FieldDescriptor ("Properties", 4) ;
		public static FieldDescriptor RemarkField = new FieldDescriptor ("Remark", 5) ;
		public static FieldDescriptor IsHiddenField = new FieldDescriptor ("IsHidden", 6) ;
		/// <summary>
		/// The only field given a size other than the two-argument default, because it holds the
		/// whole serialized ExtraInfo XML.
		/// </summary>
		public static FieldDescriptor ExtraInfoField = new FieldDescriptor ("ExtraInfo", 7, "string", 65535) ;
		/// <summary>
		/// Each field's Ordinal equals its position in this array; ReadObject reads by Ordinal and
		/// StoreRows inserts in array order, so both depend on this.
		/// </summary>
		public static FieldDescriptor[] AllFields = new FieldDescriptor [] { CatalogNameField , SchemaNameField , TableNameField , TableTypeField , PropertiesField , RemarkField , IsHiddenField , ExtraInfoField } ;
		public override FieldDescriptor[] GetFields () {
			return AllFields ;
		}
		/// <summary>
		/// Values go in AllFields order, with ExtraInfo turned into XML text last.
		/// </summary>
		public override ObjectList ToRow (object item) {
			TableInfo info = (TableInfo)item ;
			ObjectList row = new ObjectList () ;
			row.Add (info.GetCatalogName ()) ;
			row.Add (info.GetSchemaName ()) ;
			row.Add (info.GetTableName ()) ;
			row.Add (info.GetTableType ()) ;
			row.Add (info.GetProperties ()) ;
			row.Add (info.GetRemark ()) ;
			row.Add (info.GetIsHidden ()) ;
			row.Add(SerializeExtraInfo(info.GetExtraInfo()));
			return row ;
		}
		/// <summary>
		/// Null columns give null strings and IsHidden false; ExtraInfo is parsed back from its
		/// XML.
		/// </summary>
		public override object ReadObject (DbSession session) {
			string catalogName = GetStringValue (session, TableInfoMapper.CatalogNameField.Ordinal , null) ;
			string schemaName = GetStringValue (session, TableInfoMapper.SchemaNameField.Ordinal , null) ;
			string tableName = GetStringValue (session, TableInfoMapper.TableNameField.Ordinal , null) ;
			string tableType = GetStringValue (session, TableInfoMapper.TableTypeField.Ordinal , null) ;
			string properties = GetStringValue (session, TableInfoMapper.PropertiesField.Ordinal , null) ;
			string remark = GetStringValue (session, TableInfoMapper.RemarkField.Ordinal , null) ;
			bool isHidden = GetBoolValue (session, TableInfoMapper.IsHiddenField.Ordinal , false) ;
			ExtraInfoMap extraInfo = ParseExtraInfo (GetStringValue (session, TableInfoMapper.ExtraInfoField.Ordinal , null)) ;
			object result = new TableInfo (catalogName , schemaName , tableName , tableType , properties , remark , isHidden , extraInfo) ;
			return result ;
		}
	}
	/// <summary>
	/// Maps ColumnInfo to the 23 columns of sys_tablecolumns; the field named IsOwnedByDB keeps
	/// that spelling as the cache column name.
	/// </summary>
	sealed class ColumnInfoMapper : RowMapper {
		public static FieldDescriptor OrdinalField = new FieldDescriptor ("Ordinal", 0) ;
		public static FieldDescriptor IdField = new FieldDescriptor ("Id", 1) ;
		public static FieldDescriptor CatalogNameField = new FieldDescriptor ("CatalogName", 2) ;
		public static FieldDescriptor SchemaNameField = new FieldDescriptor ("SchemaName", 3) ;
		public static FieldDescriptor TableNameField = new FieldDescriptor ("TableName", 4) ;
		public static FieldDescriptor TableAliasField = new FieldDescriptor ("TableAlias", 5) ;
		public static FieldDescriptor ColumnNameField = new FieldDescriptor ("ColumnName", 6) ;
		public static FieldDescriptor ColumnAliasField = new FieldDescriptor ("ColumnAlias", 7) ;
		public static FieldDescriptor DataTypeField = new FieldDescriptor ("DataType", 8) ;
		public static FieldDescriptor ColumnSizeField = new FieldDescriptor ("ColumnSize", 9) ;
		public static FieldDescriptor PrecisionField = new FieldDescriptor ("Precision", 10) ;
		public static FieldDescriptor ScaleField = new FieldDescriptor ("Scale", 11) ;
		public static FieldDescriptor DataTypeNameField = new FieldDescriptor ("DataTypeName", 12) ;
		public static FieldDescriptor IsDbGeneratedField = new FieldDescriptor ("IsDbGenerated", 13) ;
		public static FieldDescriptor IsOwnedByDbField = new FieldDescriptor ("IsOwnedByDB", 14) ;
		public static FieldDescriptor IsHiddenField = new FieldDescriptor ("IsHidden", 15) ;
		public static FieldDescriptor IsNullableField = new FieldDescriptor ("IsNullable", 16) ;
		public static FieldDescriptor IsReadonlyField = new FieldDescriptor ("IsReadonly", 17) ;
		public static FieldDescriptor IsKeyField = new FieldDescriptor ("IsKey", 18) ;
		public static FieldDescriptor IsAutoIncrementField = new FieldDescriptor ("IsAutoIncrement", 19) ;
		public static FieldDescriptor DescriptionField = new FieldDescriptor ("Description", 20) ;
		public static FieldDescriptor ReferenceField = new FieldDescriptor ("Reference", 21) ;
		public static FieldDescriptor ExtraInfoField = new FieldDescriptor ("ExtraInfo", 22, "string", 65535) ;
		/// <summary>
		/// Array position and Ordinal agree for every field, from Ordinal at 0 to ExtraInfo at 22.
		/// </summary>
		public static FieldDescriptor[] AllFields = new FieldDescriptor [] { OrdinalField , IdField , CatalogNameField , SchemaNameField , TableNameField , TableAliasField , ColumnNameField , ColumnAliasField , DataTypeField , ColumnSizeField , PrecisionField , ScaleField , DataTypeNameField , IsDbGeneratedField , IsOwnedByDbField , IsHiddenField , IsNullableField , IsReadonlyField , IsKeyField , IsAutoIncrementField , DescriptionField , ReferenceField , ExtraInfoField } ;
		public override FieldDescriptor[] GetFields () {
			return AllFields ;
		}
		public override ObjectList ToRow (object item) {
			ColumnInfo info = (ColumnInfo)item ;
			ObjectList row = new ObjectList () ;
			row.Add (info.GetOrdinal()) ;
			row.Add (info.GetId()) ;
			row.Add (info.GetCatalogName()) ;
			row.Add (info.GetSchemaName()) ;
			row.Add (info.GetTableName()) ;
			row.Add (info.GetTableAlias()) ;
			row.Add (info.GetColumnName()) ;
			row.Add (info.GetColumnAlias()) ;
			row.Add (info.GetDataType()) ;
			row.Add (info.GetColumnSize()) ;
			row.Add (info.GetPrecision()) ;
			row.Add (info.GetScale()) ;
			row.Add (info.GetDataTypeName()) ;
			row.Add (info.GetIsDbGenerated()) ;
			row.Add (info.GetIsOwnedByDB()) ;
			row.Add (info.GetIsHidden()) ;
			row.Add (info.GetIsNullable()) ;
			row.Add (info.GetIsReadonly()) ;
			row.Add (info.GetIsKey()) ;
			row.Add (info.GetIsAutoIncrement()) ;
			row.Add (info.GetDescription()) ;
			row.Add (info.GetReference()) ;
			row.Add (SerializeExtraInfo(info.GetExtraInfo())) ;
			return row ;
		}
		/// <summary>
		/// Null columns fall back to the defaults written inline: 0 for ordinal and scale, 16 for
		/// data type, 255 for size and precision, true for IsNullable and false for the other
		/// flags.
		/// </summary>
		public override object ReadObject (DbSession session) {
			int ordinal = GetIntValue (session, ColumnInfoMapper.OrdinalField.Ordinal, 0) ;
			string id = GetStringValue (session, ColumnInfoMapper.IdField.Ordinal , null) ;
			string catalogName = GetStringValue (session, ColumnInfoMapper.CatalogNameField.Ordinal , null) ;
			string schemaName = GetStringValue (session, ColumnInfoMapper.SchemaNameField.Ordinal , null) ;
			string tableName = GetStringValue (session, ColumnInfoMapper.TableNameField.Ordinal , null) ;
			string tableAlias = GetStringValue (session, ColumnInfoMapper.TableAliasField.Ordinal , null) ;
			string columnName = GetStringValue (session, ColumnInfoMapper.ColumnNameField.Ordinal , null) ;
			string columnAlias = GetStringValue (session, ColumnInfoMapper.ColumnAliasField.Ordinal , null) ;
			int dataType = GetIntValue (session, ColumnInfoMapper.DataTypeField.Ordinal , 16) ;
			int columnSize = GetIntValue (session, ColumnInfoMapper.ColumnSizeField.Ordinal , 255) ;
			int precision = GetIntValue (session, ColumnInfoMapper.PrecisionField.Ordinal , 255) ;
			int scale = GetIntValue (session, ColumnInfoMapper.ScaleField.Ordinal , 0) ;
			string dataTypeName = GetStringValue (session, ColumnInfoMapper.DataTypeNameField.Ordinal , null) ;
			bool isDbGenerated = GetBoolValue (session, ColumnInfoMapper.IsDbGeneratedField.Ordinal , false) ;
			bool isOwnedByDb = GetBoolValue (session, ColumnInfoMapper.IsOwnedByDbField.Ordinal , false) ;
			bool isHidden = GetBoolValue (session, ColumnInfoMapper.IsHiddenField.Ordinal , false) ;
			bool isNullable = GetBoolValue (session, ColumnInfoMapper.IsNullableField.Ordinal , true) ;
			bool isReadonly = GetBoolValue (session, ColumnInfoMapper.IsReadonlyField.Ordinal , false) ;
			bool isKey = GetBoolValue (session, ColumnInfoMapper.IsKeyField.Ordinal , false) ;
			bool isAutoIncrement = GetBoolValue (session, ColumnInfoMapper.IsAutoIncrementField.Ordinal , false) ;
			string description = GetStringValue (session, ColumnInfoMapper.DescriptionField.Ordinal , null) ;
			string reference = GetStringValue (session, ColumnInfoMapper.ReferenceField.Ordinal , null) ;
			ExtraInfoMap extraInfo = ParseExtraInfo (GetStringValue (session, ColumnInfoMapper.ExtraInfoField.Ordinal , null)) ;
			object result = new ColumnInfo (ordinal , id , catalogName , schemaName , tableName , tableAlias , columnName , columnAlias , dataType , columnSize , precision , scale , dataTypeName , isDbGenerated , isOwnedByDb , isHidden , isNullable , isReadonly , isKey , isAutoIncrement , description , reference , extraInfo) ;
			return result ;
		}
	}
	/// <summary>
	/// Maps SpInfo to the six columns of sys_sps.
	/// </summary>
	sealed class SpInfoMapper : RowMapper {
		public static FieldDescriptor CatalogNameField = new FieldDescriptor ("CatalogName", 0) ;
		public static FieldDescriptor SchemaNameField = new FieldDescriptor ("SchemaName", 1) ;
		public static FieldDescriptor ProcedureNameField = new FieldDescriptor ("ProcedureName", 2) ;
		public static FieldDescriptor ProcedureTypeField = new FieldDescriptor ("ProcedureType", 3) ;
		public static FieldDescriptor DescriptionField = new FieldDescriptor ("Description", 4) ;
		public static FieldDescriptor ExtraInfoField = new FieldDescriptor ("ExtraInfo", 5, "string", 65535) ;
		public static FieldDescriptor[] AllFields = new FieldDescriptor [] { CatalogNameField , SchemaNameField , ProcedureNameField , ProcedureTypeField , DescriptionField , ExtraInfoField } ;
		public override FieldDescriptor[] GetFields () {
			return AllFields ;
		}
		public override ObjectList ToRow (object item) {
			SpInfo info = (SpInfo)item ;
			ObjectList row = new ObjectList () ;
			row.Add (info.GetCatalogName()) ;
			row.Add (info.GetSchemaName()) ;
			row.Add (info.GetProcedureName()) ;
			row.Add (info.GetProcedureType()) ;
			row.Add (info.GetDescription()) ;
			row.Add (SerializeExtraInfo(info.GetExtraInfo())) ;
			return row ;
		}
		/// <summary>
		/// Every string column falls back to null, and ExtraInfo is parsed back from its XML.
		/// </summary>
		public override object ReadObject (DbSession session) {
			string catalogName = GetStringValue (session, SpInfoMapper.CatalogNameField.Ordinal , null) ;
			string schemaName = GetStringValue (session, SpInfoMapper.SchemaNameField.Ordinal , null) ;
			string procedureName = GetStringValue (session, SpInfoMapper.ProcedureNameField.Ordinal , null) ;
			string procedureType = GetStringValue (session, SpInfoMapper.ProcedureTypeField.Ordinal , null) ;
			string description = GetStringValue (session, SpInfoMapper.DescriptionField.Ordinal , null) ;
			ExtraInfoMap extraInfo = ParseExtraInfo (GetStringValue (session, SpInfoMapper.ExtraInfoField.Ordinal , null)) ;
			object result = new SpInfo (catalogName , schemaName , procedureName , procedureType , description , extraInfo) ;
			return result ;
		}
	}
	/// <summary>
	/// Maps SpParameterInfo to the fifteen columns of sys_spparams, in the same pattern as
	/// ColumnInfoMapper.
	/// </summary>
	sealed class SpParameterInfoMapper : RowMapper {
		public static FieldDescriptor OrdinalField = new FieldDescriptor ("Ordinal", 0) ;
		public static FieldDescriptor IdField = new FieldDescriptor ("Id", 1) ;
		public static FieldDescriptor CatalogNameField = new FieldDescriptor ("CatalogName", 2) ;
		public static FieldDescriptor SchemaNameField = new FieldDescriptor ("SchemaName", 3) ;
		public static FieldDescriptor ProcedureNameField = new FieldDescriptor ("ProcedureName", 4) ;
		public static FieldDescriptor ParameterNameField = new FieldDescriptor ("ParameterName", 5) ;
		public static FieldDescriptor ParamTypeField = new FieldDescriptor ("ParamType", 6) ;
		public static FieldDescriptor DataTypeField = new FieldDescriptor ("DataType", 7) ;
		public static FieldDescriptor ColumnSizeField = new FieldDescriptor ("ColumnSize", 8) ;
		public static FieldDescriptor PrecisionField = new FieldDescriptor ("Precision", 9) ;
		public static FieldDescriptor ScaleField = new FieldDescriptor ("Scale", 10) ;
		public static FieldDescriptor IsNullableField = new FieldDescriptor ("IsNullable", 11) ;
		public static FieldDescriptor DataTypeNameField = new FieldDescriptor ("DataTypeName", 12) ;
		public static FieldDescriptor DescriptionField = new FieldDescriptor ("Description", 13) ;
		public static FieldDescriptor ExtraInfoField = new FieldDescriptor ("ExtraInfo", 14, "string", 65535) ;
		public static FieldDescriptor[] AllFields = new FieldDescriptor [] { OrdinalField , IdField , CatalogNameField , SchemaNameField , ProcedureNameField , ParameterNameField , ParamTypeField , DataTypeField , ColumnSizeField , PrecisionField , ScaleField , IsNullableField , DataTypeNameField , DescriptionField , ExtraInfoField } ;
		public override FieldDescriptor[] GetFields () {
			return AllFields ;
		}
		public override ObjectList ToRow (object item) {
			SpParameterInfo info = (SpParameterInfo)item ;
			ObjectList row = new ObjectList () ;
			row.Add (info.GetOrdinal()) ;
			row.Add (info.GetId()) ;
			row.Add (info.GetCatalogName()) ;
			row.Add (info.GetSchemaName()) ;
			row.Add (info.GetProcedureName()) ;
			row.Add (info.GetParameterName()) ;
			row.Add (info.GetParamType()) ;
			row.Add (info.GetDataType()) ;
			row.Add (info.GetColumnSize()) ;
			row.Add (info.GetPrecision()) ;
			row.Add (info.GetScale()) ;
			row.Add (info.GetIsNullable()) ;
			row.Add (info.GetDataTypeName()) ;
			row.Add (info.GetDescription()) ;
			row.Add (SerializeExtraInfo(info.GetExtraInfo())) ;
			return row ;
		}
		/// <summary>
		/// Null columns fall back to 0 for ordinal, ParamType and scale, 16 for data type, 255 for
		/// size and precision, and true for IsNullable.
		/// </summary>
		public override object ReadObject (DbSession session) {
			int ordinal = GetIntValue (session, SpParameterInfoMapper.OrdinalField.Ordinal , 0) ;
			string id = GetStringValue (session, SpParameterInfoMapper.IdField.Ordinal , null) ;
			string catalogName = GetStringValue (session, SpParameterInfoMapper.CatalogNameField.Ordinal , null) ;
			string schemaName = GetStringValue (session, SpParameterInfoMapper.SchemaNameField.Ordinal , null) ;
			string procedureName = GetStringValue (session, SpParameterInfoMapper.ProcedureNameField.Ordinal , null) ;
			string parameterName = GetStringValue (session, SpParameterInfoMapper.ParameterNameField.Ordinal , null) ;
			int paramType = GetIntValue (session, SpParameterInfoMapper.ParamTypeField.Ordinal , 0) ;
			int dataType = GetIntValue (session, SpParameterInfoMapper.DataTypeField.Ordinal , 16) ;
			int columnSize = GetIntValue (session, SpParameterInfoMapper.ColumnSizeField.Ordinal , 255) ;
			int precision = GetIntValue (session, SpParameterInfoMapper.PrecisionField.Ordinal , 255) ;
			int scale = GetIntValue (session, SpParameterInfoMapper.ScaleField.Ordinal , 0) ;
			bool isNullable = GetBoolValue (session, SpParameterInfoMapper.IsNullableField.Ordinal , true) ;
			string dataTypeName = GetStringValue (session, SpParameterInfoMapper.DataTypeNameField.Ordinal , null) ;
			string description = GetStringValue (session, SpParameterInfoMapper.DescriptionField.Ordinal , null) ;
			ExtraInfoMap extraInfo = ParseExtraInfo (GetStringValue (session, SpParameterInfoMapper.ExtraInfoField.Ordinal , null)) ;
			object result = new SpParameterInfo (ordinal , id , catalogName , schemaName , procedureName , parameterName , paramType , dataType , columnSize , precision , scale , isNullable , dataTypeName , description , extraInfo) ;
			return result ;
		}
	}
	/// <summary>
	/// Describes one cache column: name, position in the mapper's row, and the type name and size
	/// passed to GetColumnTypeName when StoreRows creates the table.
	/// </summary>
	sealed class FieldDescriptor {
		/// <summary>
		/// Defaults to type name "string" and size 2000; every field declared in the mappers has
		/// type name "string", which is why the readers parse numbers and flags from text.
		/// </summary>
		public FieldDescriptor (string name, int ordinal) {
			this.Name = name ;
			this.Ordinal = ordinal ;
			this.TypeName = "string" ;
			this.Size = 2000 ;
		}
		public FieldDescriptor (string name, int ordinal, string typeName, int size) {
			this.Name = name ;
			this.Ordinal = ordinal ;
			this.TypeName = typeName ;
			this.Size = size ;
		}
		public readonly string Name ;
		public readonly int Ordinal ;
		public readonly string TypeName ;
		public readonly int Size ;
	}
	/// <summary>
	/// Collects the Info elements found by ParseExtraInfo into an ExtraInfoMap, keyed by each
	/// element's name attribute.
	/// </summary>
	sealed class ExtraInfoDocument : CacheContentHandler {
		public ExtraInfoMap GetDocument () {
			return values ;
		}
		/// <summary>
		/// currentName is cleared before the base call, so an element without a matching name
		/// attribute doesn't reuse the previous element's name.
		/// </summary>
		public override void MatchPathInList (string uri, string localName, string qualifiedName, bool isEmpty) {
			currentName = null ;
			base.MatchPathInList (uri, localName, qualifiedName, isEmpty) ;
			// A name is taken only while IsCapturing and Reader.y() is positive: if Reader.m(0) is
			// non-null and StringUtil.n accepts it against "name", Reader.l(0) becomes the current
			// name.
			if (IsCapturing && Reader.y() > 0) {
				String attributeName = Reader.m(0) ;
				if (attributeName != null && StringUtil.n (attributeName, "name")) {
					currentName = Reader.l (0) ;
				}
			}
		}
		/// <summary>
		/// Stores the captured text, then calls the base method; the buffer is read before the base
		/// runs.
		/// </summary>
		public override void FlushCachedContent (string uri, string localName, string qualifiedName, bool isEmpty) {
			if (IsCapturing == true && currentName != null) {
				// Empty names and names already stored are skipped, so with a duplicate key the
				// first value wins.
				if (Utilities.IsNullOrEmpty (currentName) == false && ContentBuffer != null && values.ContainsKey (currentName) == false) {
					values.a (currentName , ContentBuffer.ToString () ) ;
				}
			}
			base.FlushCachedContent (uri, localName, qualifiedName, isEmpty) ;
		}
		/// <summary>
		/// Set by MatchPathInList and read by FlushCachedContent for the element being captured.
		/// </summary>
		private string currentName = null ;
		/// <summary>
		/// Created with the document and returned as is by GetDocument, so each instance collects
		/// the values of a single parse.
		/// </summary>
		private ExtraInfoMap values = new ExtraInfoMap () ;
	}
}
