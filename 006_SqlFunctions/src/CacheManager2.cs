/*
 * Manages a connection's cache database and its metadata caches, and runs the cache statements
 * that fill cache tables from query results. Connection properties such as querycache,
 * schemacacheduration, cacheprovider, cacheconnection, cachelocation, cachedbtype and cacheschema
 * drive the configuration. RebuildCacheKey builds schemaCacheHash, and ReadCacheSettings then uses
 * it, so it should run first. Metadata setters and getters go to a shared MetadataCache, found in
 * the static storesByKey by the lowercased schemaCacheHash; a zero schema cache duration also uses
 * the per-instance LocalCache. ExecuteTransactionStatement opens, commits and rolls back
 * transactions held in the static cachedConnections by upper-cased id; any other statement fills a
 * cache table through executeQueryFillCache, and every static map is guarded by SyncLock.
 */
using CacheDbType = Asn1Codec.CacheDbType;
using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using System.Data;

using EvdeFen.Sql;

namespace SqlFunctions {

  internal class CacheManager2 {
    /// <summary>
    /// Owning connection: the source of every cache property, the target of status messages sent
    /// through SetAttribute, and the connection that executes the queries whose rows are cached.
    /// </summary>
    private CacheDataConnection connection;
    /// <summary>
    /// Reset at the start of each executeQueryFillCache call; it collects, as strings, the
    /// key-column value of each row when the target table is listed as replicated per record.
    /// </summary>
    private ExpressionList<string> update_caught_rows;

    // caches
    public MetadataCache LocalCache = null;
    /// <summary>
    /// Created lazily by GetMetadataStore; CloseCaches only resets its tables and keeps the
    /// instance.
    /// </summary>
    public TableCacheAccess MetadataStore = null;
    /// <summary>
    /// Assigned by ValidateCacheConnection; executeQueryFillCache reaches it through
    /// connection.GetSchemaCache() to hang a batch writer on its Context, so it must be set before
    /// temp-table caching runs.
    /// </summary>
    public CacheDataAccess CacheDatabase = null;
    /// <summary>
    /// Only closed here, in CloseCaches; a close failure is reported and then rethrown.
    /// </summary>
    public CacheDataAccess TempDatabase = null;
    public QueryCache2 QueryCacheSettings = null;
    /// <summary>
    /// Opened over the design-time SQLite file by EnsureMetadataFile and dropped there when that
    /// file is deleted as stale.
    /// </summary>
    public CacheDataAccess DesignTimeDatabase = null;
    public CacheDataAccess PrimaryDatabase = null;

    // cache properties
    public string DatabaseFileName = "cache.db";
    /// <summary>
    /// Stays -1 until ReadCacheSettings finds a querycache property; GetQueryCacheLimit returns it
    /// unchanged, and only a positive value makes ReadCacheSettings attach QueryCacheSettings.
    /// </summary>
    private int current_querycache = -1;
    /// <summary>
    /// Built by RebuildCacheKey from the connection string and its non-string properties; it keys
    /// both the shared MetadataCache in storesByKey and QueryCache2, so managers whose connections
    /// hash alike share cached metadata.
    /// </summary>
    private string schemaCacheHash = "";
    /// <summary>
    /// Passed as the ttl of every metadata save and load; 0 switches reads to LocalCache, which is
    /// then checked against a fixed 7200, and makes saves write to LocalCache as well.
    /// </summary>
    private int current_schemacacheduration = 3600;
    /// <summary>
    /// When true, executeQueryFillCache turns off drop, truncate and schema alteration and passes
    /// the flag to CacheTable.
    /// </summary>
    private bool commitTransaction_TempCacheIndividualRecords = false;

    /// <summary>
    /// Static across all managers: open transaction connections keyed by the upper-cased
    /// transaction id, added when a transaction starts and removed on commit or rollback.
    /// </summary>
    private static TypedHashtable<string, CacheDataAccess> cachedConnections = new TypedHashtable<string, CacheDataAccess>();
    /// <summary>
    /// Shares CacheDataConnection.InstanceLock, so code here that takes this lock also excludes any
    /// code locking that same object.
    /// </summary>
    private static object SyncLock = CacheDataConnection.InstanceLock;
    /// <summary>
    /// One lock object per upper-cased name, created on first request by GetLockObject and never
    /// removed.
    /// </summary>
    public static TypedHashtable<string, object> lockObjects = new TypedHashtable<string, object>();
    /// <summary>
    /// Shared MetadataCache per lowercased cache key, created by CreateDatabase and swept by
    /// clearCache.
    /// </summary>
    public static TypedHashtable<string, MetadataCache> storesByKey = new TypedHashtable<string, MetadataCache>();

    /// <summary>
    /// Creates a new cache.
    /// </summary>
    /// <param name="conn"></param>
    public CacheManager2(CacheDataConnection conn) {
      connection = conn;
      // LocalCache exists from construction, so the zero-duration paths below use it without a
      // null check.
      LocalCache = new MetadataCache(connection);
    }

    /// <summary>
    /// Read all rows of a data reader into records. The reader is closed afterwards.
    /// </summary>
    public static ExpressionList<Binding> ReadRows(IDataReader reader, CacheDataConnection conn) {
      // The whole body sits in try/finally so the reader is closed whether reading succeeds or
      // throws; an error from Close itself is swallowed, so it cannot replace the result or the
      // original exception.
      try {
        ExpressionList<Binding> rows = new ExpressionList<Binding>();
        // Rows of the schema table line up with reader ordinals, so row i supplies BaseTableName
        // for column i in the mapping loop below.
        DataTable schemaTable = reader.GetSchemaTable();
        string[] names = new string[reader.FieldCount];
        for (int i = 0; i < names.Length; i++) {
          names[i] = reader.GetName(i);
        }
        // The internal-name mapping changes only names[], and rows are keyed by names[].
        // The mapped names therefore become the output field names.
        if (MySqlDbOptions.Config.GetConfigAsBoolean(DbOptions.UseInternalName)) {
          // Holds one column-name map per lowercased base table, so GetColumnSet runs once per
          // distinct table; three result columns from the same table cost a single lookup.
          TypedHashtable<string, TypedHashtable<string, string>> internalNames = new TypedHashtable<string, TypedHashtable<string, string>>();
          for (int i = 0; i < names.Length; i++) {
            string tableName = schemaTable.Rows[i]["BaseTableName"] as string;
            // Columns with no base table, such as computed expressions, and unnamed columns keep
            // the name the reader gave them.
            if (Utilities.IsNullOrEmpty(tableName) || Utilities.IsNullOrEmpty(names[i])) {
              continue;
            }
            tableName = tableName.ToLower();
            if (!internalNames.ContainsKey(tableName)) {
              ColumnInfoCollection columns = conn.GetColumnSet(null, null, tableName);
              TypedHashtable<string, string> columnMap = new TypedHashtable<string, string>();
              for (int j = 0; j < columns.Count(); j++) {
                string columnName = columns.GetColumnNameAt(j);
                string internalName = columns.GetColumnName3(j, "internalcolumnname");
                if (!Utilities.IsNullOrEmpty(columnName) && !Utilities.IsNullOrEmpty(internalName)) {
                  // Only pairs where both the column name and its internal name are non-empty are
                  // mapped; a later duplicate column name overwrites the earlier entry.
                  columnMap.Replace(columnName, internalName);
                }
              }
              // The map is stored even when empty, so a table without internal names is not looked
              // up again for later columns.
              internalNames.Replace(tableName, columnMap);
            }
            // A column is renamed only when its table's map has an entry for its exact reader
            // name; all others keep the reader name.
            if (internalNames.ContainsKey(tableName) && internalNames.Get(tableName).ContainsKey(names[i])) {
              names[i] = internalNames.Get(tableName).Get(names[i]);
            }
          }
        }
        while (reader.Read()) {
          // Each row becomes a new AttributeItem wrapping a fresh FeedElement, and SetOpen(true)
          // is called before any field is written.
          Asn1Codec.FeedElement item = new Asn1Codec.FeedElement();
          Binding rssItem = new Asn1Codec.AttributeItem(item);
          rssItem.SetOpen(true);
          Binding row = rssItem;
          for (int i = 0; i < names.Length; i++) {
            object value = reader.GetValue(i);
            // Null and DBNull both become the empty string, so a missing value and an empty text
            // value read the same in the output row.
            if (value == null || value == DBNull.Value) {
              value = "";
            }
            // Field names are snake-cased from the possibly remapped names, and values go through
            // ToInvariantString so numbers do not depend on the current culture.
            string fieldName = Utilities.ToSnakeCase(names[i]);
            string fieldValue = Utilities.ToInvariantString(value);
            // ReportsGMTTime defaults to true when unset, so DateTime values are normally
            // reformatted with the fixed pattern and FormatWithFlag's true flag instead of the
            // invariant string.
            if (value is DateTime && MySqlDbOptions.Config.GetConfigAsBoolean(DbOptions.ReportsGMTTime, true)) {
              DateValue date = new DateValue((DateTime)value);
              fieldValue = date.FormatWithFlag("yyyy-MM-dd HH:mm:ss", true);
            }
            row.SetStringField(fieldName, fieldValue);
          }
          rows.Add(row);
        }
        return rows;
      } finally {
        try {
          reader.Close();
        } catch (Exception) {
        }
      }
    }

    #region connection

    /// <summary>
    /// Requires a cache connection string for any provider other than the built-in SQLite one; for
    /// that provider an empty cacheconnection is filled in from the cache location by
    /// GetCacheConnectionString.
    /// </summary>
    public void ValidateCacheConnection() {
      string tempCacheProvider = GetCacheProviderName();
      string tempCacheConnectionString = GetCacheConnectionString();
      // The check throws only when StringUtil.n does not hold for the provider and the default
      // name and the connection string is empty.
      if (!StringUtil.n(tempCacheProvider, "Community.CsharpSqlite.SQLiteClient.SqliteConnection") && Utilities.IsNullOrEmpty(tempCacheConnectionString)) {
        throw ErrorFactory.W(
          "ConnectionException",
          "The Cache Connection property was not set.", new object[0]);
      }
      // Each call that gets a non-empty connection string assigns a newly created CacheDataAccess
      // to CacheDatabase.
      if (!Utilities.IsNullOrEmpty(tempCacheConnectionString)) {
        CacheDatabase = CreateCacheDatabase();
      }
    }

    /// <summary>
    /// Close cache connections.
    /// </summary>
    public void CloseCaches() {
      // Order: the primary database is force-closed, the cache database is released, metadata
      // tables are reset, and the temp database is closed last, so a temp close failure arrives
      // after the other three steps are done.
      if (this.PrimaryDatabase != null) {
        this.PrimaryDatabase.ForceClose();
      }
      if (CacheDatabase != null) {
        this.CacheDatabase.ReleaseConnection();
      }
      // The fields are not set to null, so a second CloseCaches call acts on the same objects
      // again.
      if (this.MetadataStore != null) {
        MetadataStore.ResetTables();
      }
      if(TempDatabase != null) {
        try {
          this.TempDatabase.ForceClose();
        } catch (Exception e) {
          // The failure is reported through SetAttribute before the wrapped exception is thrown,
          // so the message is recorded even if the caller swallows the exception.
          string errorMsg = "Temp database failed to close. Error: " + Utilities.GetMessage(e);
          connection.SetAttribute(errorMsg, 3);
          throw new Exception(ErrorFactory.f("Temp database creation failed. Error: {0}", new object[] { Utilities.GetMessage(e) }));
        }
        connection.SetAttribute("Temp database closed successfully.", 3);
      }
    }

    /// <summary>
    /// Makes sure the cache directory exists, deletes a design-time cache file left idle too long,
    /// and opens DesignTimeDatabase over that file; directory or delete failures become a
    /// CacheException carrying the original message.
    /// </summary>
    public void EnsureMetadataFile() {
      string workingDirectory = SchemaHelper.GetCacheFilePath();
      DirectoryInfo d = new DirectoryInfo(workingDirectory);
      if (!d.Exists) {
        try {
          d.Create();
        } catch (Exception e) {
          throw ErrorFactory.W(
            "CacheException",
            "The metadata used for additional design-time integration could not be loaded.",
            new object[] { e.Message });
        }
      }

      // cleanup db in case it has deserted shutdown
      String cacheDbPath = Path.Combine(workingDirectory, "cache.db");
      FileInfo fInfoCache = new FileInfo(cacheDbPath);
      // A file last accessed 45 minutes ago passes 45 > 30 and is deleted; one touched 10 minutes
      // ago is kept and reused.
      if (fInfoCache.Exists && DateTime.Now.Subtract(fInfoCache.LastAccessTime).TotalMinutes > 30) {
        // The open design-time database is force-closed and cleared before the delete, so the file
        // is not held open and a new instance is created below.
        if (this.DesignTimeDatabase != null) {
          DesignTimeDatabase.ForceClose();
          DesignTimeDatabase = null;
        }
        try {
          fInfoCache.Delete();
        } catch (Exception e) {
          throw ErrorFactory.W(
            "CacheException",
            "The metadata used for additional design-time integration could not be loaded.",
            new object[] { e.Message });
        }
      }

      if (DesignTimeDatabase == null) {
        // The path always ends in the fixed "cache.db", not DatabaseFileName, and the connection
        // uses the SQLite provider's connection name.
        DesignTimeDatabase = new CacheDataAccess(ProviderBase.SqliteCsharpProvider.GetConnectionName(), "data source=file:" + cacheDbPath);
        DesignTimeDatabase.SetConnection(connection);
      }
      // A new FileInfo is read because the earlier one describes the file as it was before any
      // delete; touching LastAccessTime keeps the next call within 30 minutes from judging it
      // stale. A file not yet created is left alone.
      fInfoCache = new FileInfo(cacheDbPath);
      if (fInfoCache.Exists) {
        fInfoCache.LastAccessTime = DateTime.Now;
      }
    }

    /// <summary>
    /// Each call builds a separate CacheDataAccess from the current properties; GetCacheDbType
    /// throws for an unknown cachedbtype before anything is created.
    /// </summary>
    public CacheDataAccess CreateCacheDatabase() {
      CacheDataAccess conn =
        new CacheDataAccess(
          this.GetCacheProviderName(),
          this.GetCacheConnectionString(),
          GetCacheDbType(),
          GetCacheOptions(),
          GetCacheSchema());
      // Both the connection link and the logger point at the owning connection, so cache messages
      // go to the same place as this manager's messages.
      conn.SetConnection(this.connection);
      conn.Logger = this.connection;
      return conn;
    }

    #endregion

    #region config
    /// <summary>
    /// The key is rebuilt only when clear is true or no key exists yet, so property changes made
    /// later are not picked up without clear.
    /// </summary>
    public void RebuildCacheKey(bool clear) {
      if (clear || String.IsNullOrEmpty(this.schemaCacheHash)) {
        // Start from the connection string, then append ";name=hash" for each non-null, non-string
        // property; a string "server=x" plus an integer property timeout of 30 gives
        // "server=x;timeout=30", since an Int32 hashes to its own value.
        string connectionHash = connection.GetConnectionString(true);
        ItemEnumerator<string> s = this.connection.ListConnectionPropertyNames().GetCursor();
        try {
          while (s.MoveNext()) {
            String propName = s.Current;

            object propValue = this.connection.GetPropertyValue(propName);
            if (propValue != null && !(propValue is string)) {
              connectionHash = connectionHash + ";" + propName + "=" + propValue.GetHashCode();
            }
          }
        } finally {
          // The property cursor is disposed in finally even if reading a property throws.
          if (s != null) 
            ((IDisposable)s).Dispose();
        }
        this.schemaCacheHash = connectionHash;
      }
    }


    /// <summary>
    /// Obtain query cache duration.
    /// </summary>
    /// <returns>Query cache duration.</returns>
    public int GetQueryCacheLimit() {
      return this.current_querycache;
    }

    /// <summary>
    /// Get query and schema cache connection properties.
    /// </summary>
    public void ReadCacheSettings() {
      // An empty or missing querycache leaves the current value (initially -1); any other text
      // must parse as an integer, and the field is set to 0 first, so a value such as "abc" leaves
      // 0 behind when the error is thrown.
      string cachingProp = this.connection.GetConnectionProperty("querycache");
      if(cachingProp != null && cachingProp.Length > 0) {
        this.current_querycache = 0;
        try {
          this.current_querycache = Int32.Parse(cachingProp);
        } catch (Exception) {
          throw ErrorFactory.W(
            "ConnectionException",
            "The QueryCache property requires a numeric value.", new object[0]);
        }
        // With "600" the value is positive, so QueryCacheSettings is looked up for schemaCacheHash
        // and created when absent; 0 or a negative value leaves QueryCacheSettings as it was.
        if (this.current_querycache > 0) {
          this.QueryCacheSettings = QueryCache2.Get(this.schemaCacheHash);

          // create new cache
          if (this.QueryCacheSettings == null) {
            this.QueryCacheSettings = QueryCache2.GetOrCreate(this.schemaCacheHash);
          }
        }
      }

      // A missing property keeps the current duration, 3600 by default; "0" routes metadata reads
      // to LocalCache and makes saves write it too.
      cachingProp = this.connection.GetConnectionProperty("schemacacheduration");
      if (cachingProp != null && cachingProp.Length > 0) {
        current_schemacacheduration = 0;
        try {
          current_schemacacheduration = Int32.Parse(cachingProp);
        } catch (Exception) {
          throw ErrorFactory.W(
            "ConnectionException",
            "The SchemaCacheDuration property requires an integer value.", new object[0]);
        }
      }
    }

    /// <summary>
    /// Execute a cache statement.
    /// </summary>
    public IResultSet ExecuteTransactionStatement(
      string provider,
      CacheDataAccess translationConnection,
      SqlCacheStatement cacheStatement,
      QueryParameterCollection parameters) {
      // The schema cache obtained here only serves to create the connection for a new transaction.
      CacheManager2 cache = this.connection.GetSchemaCache();

      // Transaction control statements are checked first, in the order open, commit, rollback;
      // everything else is run as a cache query.
      if (cacheStatement.IsOpenTransaction()) {
        return executeCacheStartTransaction(cache, cacheStatement);
      } else if (cacheStatement.IsCommitTransaction()) {
        return executeCacheCommitTransaction(cacheStatement);
      } else if (cacheStatement.IsRollbackTransaction()) {
        return executeCacheRollbackTransaction(cacheStatement);
      } else {
        // A statement that names a transaction runs on that transaction's connection instead of
        // the translationConnection passed in; an unknown id throws before anything runs.
        if (!Utilities.IsNullOrEmpty(cacheStatement.GetTransactionId())) {
          translationConnection = cachedConnections
              .Get(cacheStatement.GetTransactionId().ToUpper());
          if (translationConnection == null) {
            throw ErrorFactory.W(
              "ExecutionException",
              "The transaction [{0}] does not exist.",
              new object[] { cacheStatement.GetTransactionId() });
          }
        }
        // The rename is applied before the query check, so a statement that only renames returns
        // an empty reader from the null-statement check below.
        if (cacheStatement.IsRenameStatement()) {
          // renaming temp table. update cached metadata so subsequent queries work.
          update_temptable_name(translationConnection, cacheStatement);
        }
        if (cacheStatement.GetCacheStatement() == null) {
          return new EmptyDataReader(0);
        }
        return executeQueryFillCache(provider, translationConnection, cacheStatement, parameters);
      }
    }

    /// <summary>
    /// Update the rows of an existing cached table with the results of the cache statement.
    /// </summary>
    public IResultSet CacheQueryRows(
      string provider,
      CacheDataAccess translationConnection,
      SqlCacheStatement cacheStatement,
      QueryParameterCollection parameters) {
      // Updates rows of an existing cache table: the cache statement is built to SQL and run on
      // the owning connection, and each result row goes to UpdateRows on translationConnection.
      int rows = 0;
      SqlBuilder cacheBuilder = SqlBuilder.CreateBuilder();
      string cachedQuery = cacheBuilder.Build(cacheStatement.GetCacheStatement());

      SqlTable alterTable = cacheStatement.GetTable();
      IResultSet resultSet = null;
      StatementBase queryConn = new StatementFactory().CreateStatement(
        this.connection, 1, cachedQuery);
      try {
        resultSet = queryConn.Execute(parameters);

        // A missing target table ends the call with a zero row count; the query has already run
        // and its result set is still closed in finally.
        if (!translationConnection.TableExists(alterTable)) {
          return new EmptyDataReader(rows);
        }

        // Schema alteration applies only when the statement does not ask to keep the schema and
        // either the connection settings or the statement request it.
        bool forceKeepSchema =
          !cacheStatement.IsKeepSchema() && (translationConnection.GetSettings().AlterSchema || cacheStatement.IsAlterSchema());
        bool autoCommitMod = cacheStatement.IsAutoCommit() || translationConnection.GetSettings().AutoCommit;
        translationConnection.BeginCache(alterTable, queryConn.GetQuery().GetStatement(),
          resultSet.GetMetadata(), forceKeepSchema, autoCommitMod);

        int alterRows = 0;
        // Only rows for which GetRowsAffected is positive are counted, so a result row matching
        // nothing in the cache table adds nothing.
        while (resultSet.Next()) {
          translationConnection.UpdateRows(resultSet);
          if (translationConnection.GetRowsAffected() > 0) {
            alterRows++;
          }
        }
        translationConnection.EndCaching(true);
        rows = alterRows;
      } catch (Exception e) {
        // The catch covers every step from Execute on, so EndCaching(false) also runs when the
        // failure comes before BeginCache; the exception is then rethrown.
        translationConnection.EndCaching(false);
        throw e;
      } finally {
        if (resultSet != null) {
          resultSet.Close();
        }
      }
      return new EmptyDataReader(rows);
    }

    /// <summary>
    /// Names are upper-cased, so "orders" and "ORDERS" get the same lock object; the object is
    /// created once under SyncLock and callers lock on what is returned.
    /// </summary>
    public static object GetLockObject(string s) {
      string key = s.ToUpper();
      lock (SyncLock) {
        object o;
        if (lockObjects.ContainsKey(key))
          o = lockObjects.Get(key);
        else {
          o = new object();
          lockObjects.Replace(key, o);
        }
        return o;
      }
    }

    #endregion

    #region cache

    /// <summary>
    /// Save all catalogs to the cache.
    /// </summary>
    /// <param name="schemas"></param>
    public void SetCatalogs(string[] schemas) {
      // The catalog, schema, table, procedure, column, index and parameter accessors below all
      // pass schemaCacheHash and current_schemacacheduration to the private cache methods, so they
      // depend on RebuildCacheKey and ReadCacheSettings having run.
      SaveCatalogsToCache(schemaCacheHash, schemas, current_schemacacheduration);
    }

    /// <summary>
    /// Obtain list of catalogs. Null if none.
    /// </summary>
    /// <returns>List of catalogs. Null if none.</returns>
    public string[] GetCatalogs() {
      // Reads the shared store when the duration is non-zero, otherwise LocalCache.
      return GetCatalogsFromCache(schemaCacheHash, current_schemacacheduration);
    }

    /// <summary>
    /// Save schemas.
    /// </summary>
    /// <param name="catalog"></param>
    /// <param name="schemas"></param>
    public void SetSchemas(string catalog, SchemaInfo[] schemas) {
      this.SaveSchemasToCache(schemaCacheHash, catalog, schemas, current_schemacacheduration);
    }

    /// <summary>
    /// Obtain schemas of a catalog. Null if none.
    /// </summary>
    /// <param name="catalog"></param>
    /// <returns></returns>
    public SchemaInfo[] GetSchemas(string catalog) {
      // Null when nothing is cached for the catalog or the entry is older than the duration.
      SchemaInfo[] gRestoredSchemas = GetSchemasFromCache(schemaCacheHash, catalog, current_schemacacheduration);

      return gRestoredSchemas;
    }

    public void SetTables(string catalog, string schema, String pattern, TableInfo[] tableInfos, ObjectKind type) {
      // Only ObjectKind.Table and ObjectKind.View are stored; other kinds are ignored.
      this.SaveTablesToCache(schemaCacheHash, catalog, schema, pattern, tableInfos, type, current_schemacacheduration);
    }

    public void SetProcedures(string catalog, string schema, String pattern, SpInfo[] tableInfos) {
      SaveProceduresToCache(schemaCacheHash, catalog, schema, pattern, tableInfos, current_schemacacheduration);
    }

    /// <summary>
    /// Obtain tables. Null if none.
    /// </summary>
    /// <returns>Tables. Null if none.</returns>
    public TableInfo[] GetTables(SchemaInfo schema, String pattern, ObjectKind type) {
      // Returns null for a null schema or for a kind other than table or view.
      TableInfo[] restoredTables = this.GetTablesFromCache(schemaCacheHash, schema, pattern, type, current_schemacacheduration);
      return restoredTables;
    }

    /// <summary>
    /// Obtain procedures. Null if none.
    /// </summary>
    /// <returns>Procedures. Null if none.</returns>
    public SpInfo[] GetProcedures(SchemaInfo schema, String pattern) {
      SpInfo[] restoredSps = GetProcFromCache(schema, pattern,
        schemaCacheHash, current_schemacacheduration);
      return restoredSps;
    }


    // column caching
    public void SetColumns(SqlTable table, ColumnInfo[] cachedTables) {
      // Columns are keyed by the table's upper-cased full name, so lookups are case-insensitive on
      // that name.
      SaveColumnsToCache(schemaCacheHash, table, cachedTables, current_schemacacheduration);
    }

    public void SetIndexes(SqlTable table, IndexInfo[] cachedTables) {
      this.SaveIndexesToCache(schemaCacheHash, table, cachedTables, current_schemacacheduration);
    }

    public void SetProcedureParameters(SqlTable table, SpParameterInfo[] cachedTables) {
      SaveParametersToCache(schemaCacheHash, table, cachedTables, current_schemacacheduration);
    }

    /// <summary>
    /// Obtain table column metadata. Null if none.
    /// </summary>
    /// <param name="table"></param>
    /// <returns>Table column metadata. Null if none.</returns>
    public ColumnInfo[] GetColumns(SqlTable table) {
      ColumnInfo[] restoredTable = this.GetColumnsFromCache(table, schemaCacheHash, current_schemacacheduration);

      return restoredTable;
    }

    /// <summary>
    /// Obtain table index metadata. Null if none.
    /// </summary>
    /// <param name="table"></param>
    /// <returns>Table index metadata. Null if none.</returns>
    public IndexInfo[] GetIndexes(SqlTable table) {
      IndexInfo[] restoredTable = this.GetIndexesFromCache(table, schemaCacheHash, current_schemacacheduration);

      return restoredTable;
    }

    /// <summary>
    /// Obtain procedure parameter metadata. Null if none.
    /// </summary>
    /// <param name="table"></param>
    /// <returns>Procedure parameter metadata. Null if none.</returns>
    public SpParameterInfo[] GetProcedureParameters(SqlTable table) {
      SpParameterInfo[] restoredTable = GetParametersFromCache(table,
        schemaCacheHash, current_schemacacheduration);

      return restoredTable;
    }

    #endregion

    #region metadata
    public TableCacheAccess GetMetadataStore() {
      // Created lazily with a null argument and linked to the owning connection; later calls
      // return the same instance.
      if (this.MetadataStore == null) {
        MetadataStore = new TableCacheAccess(null);
        // initialize
        MetadataStore.SetConnection(this.connection);
      }
      return MetadataStore;
    }


    /// <summary>
    /// Remove expired schema cache entries.
    /// </summary>
    public void ExpireCachedMetadata() {
      // Evicts entries older than 7200 from every shared store and from LocalCache.
      clearCache(7200);
    }

    /// <summary>
    /// Obtain cache database full path.
    /// </summary>
    /// <returns>Cache database path.</returns>
    public string ResolveCacheFilePath() {
      // Resolution order: the configured location, made a full path, plus DatabaseFileName;
      // otherwise a file named after the executing assembly, next to it when writable, else in a
      // folder under the user's application data; "" when all of these fail.
      connection.ValidateLocation();
      string dbPath = "";
      string location = this.connection.GetLocation();
      string fullLocation = Utilities.GetFullPathSafe(location);
      string resolvedLocation = this.connection.ResolveFilePath(this.connection.GetLocation(), false);

      // When the configured location resolves to a full path, the result is that path combined
      // with DatabaseFileName, for example "cache.db" in that folder.
      if (!Utilities.IsNullOrEmpty(fullLocation)) {
        return Utilities.CombinePath(fullLocation, DatabaseFileName);
      }
      if (!Utilities.IsNullOrEmpty(resolvedLocation)) {
        Utilities.CombinePath(resolvedLocation, DatabaseFileName);
      }

      // the database is named after the assembly, next to it if that folder is writable
      string fileName = "cache.db";
      // The writability probe runs under SyncLock, so two managers never probe and delete the same
      // file at once.
      bool writable = false;
      FileStream testStream = null;
      lock (SyncLock) {
        try {
          Assembly assembly = Assembly.GetExecutingAssembly();
          fileName = assembly.GetName().Name + ".db";
          // Assemblies loaded from the global assembly cache skip the probe and fall through to
          // the application data folder.
          if (!assembly.GlobalAssemblyCache) {
            dbPath = this.connection.ResolveFilePath(fileName, true);
            // Opening with OpenOrCreate and ReadWrite either succeeds, so the folder is writable,
            // or throws into the empty catch, which leaves writable false; an assembly named "Foo"
            // probes "Foo.db".
            testStream = File.Open(dbPath, FileMode.OpenOrCreate, FileAccess.ReadWrite);
            writable = true;
          }
        } catch (Exception) {
        } finally {
          // The probe file is closed and deleted after the check, so the returned path names a
          // file that does not exist yet.
          if (testStream != null) {
            testStream.Close();
            try {
              File.Delete(dbPath);
            } catch {
            }
          }
        }
      }
      // The fallback keeps the assembly-based file name inside the application data folder and
      // creates that folder when needed.
      if (!writable) {
        try {
          string appDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EvdeFen");
          dbPath = Path.Combine(appDataFolder, fileName);
          if (!Directory.Exists(appDataFolder)) {
            Directory.CreateDirectory(appDataFolder);
          }
        } catch (Exception) {
          // Any failure to build or create the fallback folder gives an empty path.
          dbPath = "";
        }
      }
      return dbPath;
    }

    /// <summary>
    /// A non-empty cacheprovider property wins; otherwise the built-in SQLite provider name is
    /// used.
    /// </summary>
    public string GetCacheProviderName() {
      string cacheProvider = null;
      cacheProvider = connection.GetConnectionProperty("cacheprovider");
      if (cacheProvider != null && cacheProvider.Length > 0) {
        return cacheProvider;
      }
      return "Community.CsharpSqlite.SQLiteClient.SqliteConnection";
    }

    /// <summary>
    /// For a non-SQLite provider the cacheconnection property is returned as is, possibly empty,
    /// which ValidateCacheConnection rejects.
    /// </summary>
    public string GetCacheConnectionString() {
      string cacheProvider = GetCacheProviderName();
      string cacheConnection = connection.GetConnectionProperty("cacheconnection");
      // The provider comparison ignores case; only the SQLite provider with no cacheconnection
      // gets a generated connection string.
      if (Utilities.IsNullOrEmpty(cacheConnection) &&
        cacheProvider.ToLower().Equals("Community.CsharpSqlite.SQLiteClient.SqliteConnection".ToLower())) {
        cacheConnection = GetCacheLocation();
        if (Utilities.IsNullOrEmpty(cacheConnection)) {
          // The resolved path is written back to cachelocation, so later calls take it from
          // GetCacheLocation and skip the probing.
          cacheConnection = ResolveCacheFilePath();
          connection.SetProperty("cachelocation", cacheConnection);
        }
        // A directory gets DatabaseFileName appended: cachelocation "C:\cache" that exists as a
        // folder gives "data source=file:C:\cache\cache.db".
        if (Directory.Exists(cacheConnection)) {
          cacheConnection = cacheConnection + FileHandle.DirectorySeparator() + DatabaseFileName;
        }
        cacheConnection = "data source=file:" + cacheConnection;
      }
      return cacheConnection;
    }

    public string GetCacheLocation() {
      string cachedirect = null;
      // The raw property goes through CacheDataConnection.ResolvePath before use.
      cachedirect = connection.GetConnectionProperty("cachelocation");
      cachedirect = CacheDataConnection.ResolvePath(cachedirect);
      return cachedirect;
    }

    public ProviderOptions GetCacheOptions() {
      ProviderOptions options;
      // Options are parsed from the connection string; a parse failure falls back to default
      // ProviderOptions instead of failing the cache operation.
      try {
        options = ProviderOptions.FromConnectionString(connection.GetConnectionString(false));
      } catch (Exception) {
        options = new ProviderOptions();
      }
      return options;
    }

    #endregion
    #region impl

    private void SaveCatalogsToCache(string schemaName, string[] schemas, int expiredAt) {
      // Null or empty lists are not stored. The last parameter is the duration; the shared store
      // is always written, and LocalCache too when it is 0.
      if (schemas == null || (schemas.Length == 0))
        return;
      MetadataCache cache = CreateDatabase(schemaName, this.connection);
      cache.StoreNames(schemas);

      if (expiredAt == 0) {
        this.LocalCache.StoreNames(schemas);
      }
      connection.SetAttribute(
        "Caching " + schemas.Length + " catalogs.", 2);
    }

    private string[] GetCatalogsFromCache(string schemaName, int expriredAt) {
      string[] schemaList;
      // With a zero duration the shared store is skipped for reads even though saves still write
      // it, and LocalCache is read with a fixed 7200.
      if (expriredAt != 0) {
        schemaList = CreateDatabase(schemaName, this.connection).LoadNames(expriredAt);
      } else {
        schemaList = this.LocalCache.LoadNames(7200);
      }

      if (schemaList != null) {
        connection.SetAttribute(
          "Retrieved " + schemaList.Length + " cached catalog.", 2);
      }

      return schemaList;
    }

    private void SaveSchemasToCache(
      string schemaName, string catalog, SchemaInfo[] schemas, int current_schemacacheduration) {
      // Nothing is stored without schemas or without a non-empty catalog name.
      if (schemas == null || (schemas.Length == 0) || (catalog == null) || (catalog.Length == 0))
        return;
      MetadataCache cache = CreateDatabase(schemaName, this.connection);
      cache.StoreSchemas(catalog, schemas);

      if (current_schemacacheduration == 0) {
        this.LocalCache.StoreSchemas(catalog, schemas);
      }
      connection.SetAttribute(
        "Caching " + schemas.Length + " schemas of the catalog " + (catalog == null ? "NULL" : catalog) + ".",
        2);
    }

    private SchemaInfo[] GetSchemasFromCache(
      string schemaName, string catalog,
      int current_schemacacheduration) {
      String c = (catalog == null) ? null : catalog;

      SchemaInfo[] schemaList;
      if (current_schemacacheduration != 0) {
        // A null catalog is passed through as null to the store lookup.
        schemaList = CreateDatabase(schemaName, this.connection).GetSchemas(c,
          current_schemacacheduration);
      } else {
        schemaList = this.LocalCache.GetSchemas(c, 7200);
      }

      if (schemaList != null) {
        // Cached schemas pass through SqlMetadataHelper.CloneSchemas before they are logged and
        // returned.
        schemaList = SqlMetadataHelper.CloneSchemas(schemaList);
        connection.SetAttribute(
          "Retrieved " + schemaList.Length + " cached schema of the catalog " + (catalog == null ? "NULL" : catalog) +
          ".", 2);
      }

      return schemaList;
    }

    /// <summary>
    /// Multiple key values may be null.
    /// </summary>
    private void SaveTablesToCache(
      string schemaName, string catalog, string schema, String pattern, TableInfo[] tableInfos, ObjectKind type, int ttl) {
      // Only a null array is skipped; an empty array is stored, so an empty result can be served
      // from the cache.
      if (tableInfos == null) {
        return;
      }

      MetadataCache cache = CreateDatabase(schemaName, this.connection);

      // Tables and views are stored under separate calls; any other kind is neither stored nor
      // reported.
      if (type == ObjectKind.Table) {
        cache.StoreTables(catalog, schema, pattern, tableInfos);

        if (ttl == 0) {
          this.LocalCache.StoreTables(catalog, schema, pattern, tableInfos);
        }
        connection.SetAttribute(
          "Caching " + (tableInfos.Length) + " tables for " + (catalog == null ? "NULL" : catalog) + "." + (schema == null ? "NULL" : schema),
          2);
      } else if (type == ObjectKind.View) {
        cache.StoreViews(catalog, schema, pattern, tableInfos);

        if (ttl == 0) {
          this.LocalCache.StoreViews(catalog, schema, pattern, tableInfos);
        }
        connection.SetAttribute(
          "Caching " + (tableInfos.Length) + " views for " + (catalog == null ? "NULL" : catalog) + "." + (schema == null ? "NULL" : schema),
          2);
      }
    }

    private void SaveProceduresToCache(string connCacheDbExpiration, string catalog, String schema, String pattern, SpInfo[] tableInfos,
      int ttl) {
      // Procedures follow the same rules as tables, with no kind to choose.
      if (tableInfos == null) {
        return;
      }

      MetadataCache cache = CreateDatabase(connCacheDbExpiration, this.connection);

      cache.StoreProcedures(catalog, schema, pattern, tableInfos);

      if (ttl == 0) {
        this.LocalCache.StoreProcedures(catalog, schema, pattern, tableInfos);
      }
      connection.SetAttribute(
        "Caching " + (tableInfos.Length) + " procedure for " + (catalog == null ? "NULL" : catalog) + "." + (schema == null ? "NULL" : schema),
        2);
    }

    // column caching

    /// <summary>
    /// Save Table column metadata to cache.
    /// </summary>
    /// <param name="table"></param>
    /// <param name="cachedTables"></param>
    /// <param name="current_schemacacheduration"></param>
    private void SaveColumnsToCache(string connCacheDbExpiration,
      SqlTable table, ColumnInfo[] cachedTables, int current_schemacacheduration) {
      // Skips null or empty column lists and a null or unnamed table, so empty column lists are
      // never cached.
      if ((cachedTables == null) || (cachedTables.Length == 0) || (table == null) ||
          (table.GetName().Length == 0)) {
        return;
      }

      MetadataCache cache = CreateDatabase(connCacheDbExpiration, this.connection);

      // The shared store and LocalCache use the same upper-cased full-name key that
      // GetColumnsFromCache reads.
      cache.SetColumns(table.GetFullName().ToUpper(), cachedTables);
      if (current_schemacacheduration == 0) {
        this.LocalCache.SetColumns(table.GetFullName().ToUpper(), cachedTables);
      }
      connection.SetAttribute(
        "Caching " + cachedTables.Length + " columns of the table " + table.GetName() + ".", 5);
    }

    private void SaveIndexesToCache(
      string connCacheDbExpiration,
      SqlTable table, IndexInfo[] cachedTables, int current_schemacacheduration) {
      if ((cachedTables == null) || (cachedTables.Length == 0) || (table == null) ||
          (table.GetName().Length == 0)) {
        return;
      }

      MetadataCache cache = CreateDatabase(connCacheDbExpiration, this.connection);

      cache.SetIndexes(table.GetFullName().ToUpper(), cachedTables);
      if (current_schemacacheduration == 0) {
        this.LocalCache.SetIndexes(table.GetFullName().ToUpper(), cachedTables);
      }
      connection.SetAttribute(
        "Caching " + cachedTables.Length + " indexes of the table " + table.GetName() + ".", 5);
    }

    /// <summary>
    /// Save procedure parameter metadata to cache.
    /// </summary>
    /// <param name="table"></param>
    /// <param name="cachedTables"></param>
    /// <param name="current_schemacacheduration"></param>
    private void SaveParametersToCache(
      string connCacheDbExpiration,
      SqlTable table, SpParameterInfo[] cachedTables, int current_schemacacheduration) {
      // Parameters are keyed by the procedure's upper-cased full name; the name is read before the
      // empty checks, so table must not be null.
      string tableName = table.GetFullName();
      if ((cachedTables == null) || (cachedTables.Length == 0) || (tableName == null) || (tableName.Length == 0)) {
        return;
      }

      MetadataCache cache = CreateDatabase(connCacheDbExpiration, this.connection);

      // The same upper-cased key is used by GetParametersFromCache.
      cache.SetParameters(tableName.ToUpper(), cachedTables);
      if (current_schemacacheduration == 0) {
        this.LocalCache.SetParameters(tableName.ToUpper(), cachedTables);
      }
      connection.SetAttribute(
        "Caching " + cachedTables.Length + " parameters of the procedure " + tableName + ".", 5);
    }

    /// <summary>
    /// Multiple key values may be null.
    /// </summary>
    private TableInfo[] GetTablesFromCache(
      string connCacheDbExpiration,
      SchemaInfo schema, string pattern, ObjectKind type,
      int ttl) {
      // A null schema returns null, so callers cannot tell it from a cache miss.
      if (schema == null) {
        return null;
      }

      TableInfo[] returnTable = null;

      if (type == ObjectKind.Table) {
        // Non-zero ttl reads the shared store with that ttl; zero reads LocalCache with 7200, and
        // the same split applies to views and to every getter below.
        if (ttl != 0) {
          returnTable = CreateDatabase(connCacheDbExpiration, this.connection).GetTables(schema.GetCatalogName(),
            schema.GetSchemaName(), pattern, ttl);
        } else {
          returnTable = this.LocalCache.GetTables(schema.GetCatalogName(),
            schema.GetSchemaName(), pattern, 7200);
        }
      } else if (type == ObjectKind.View) {
        if (ttl != 0) {
          returnTable = CreateDatabase(connCacheDbExpiration, this.connection).GetViews(schema.GetCatalogName(),
            schema.GetSchemaName(), pattern, ttl);
        } else {
          returnTable = this.LocalCache.GetViews(schema.GetCatalogName(),
            schema.GetSchemaName(), pattern, 7200);
        }
      }
      if (returnTable != null) {
        connection.SetAttribute(
          "Retrieved " + returnTable.Length + " cached table of " + (schema.GetCatalogName() == null ? "NULL" : schema.GetCatalogName()) + "." + (schema.GetSchemaName() == null ? "NULL" : schema.GetSchemaName()),
          2);
      }

      return returnTable;
    }

    private SpInfo[] GetProcFromCache(
      SchemaInfo schema, string pattern,
      string connCacheDbExpiration,
      int ttl) {
      if (schema == null) {
        return null;
      }

      SpInfo[] returnTable = null;
      // Procedures read the catalog and schema names from the SchemaInfo and search with the given
      // pattern.
      if (ttl != 0) {
        returnTable = CreateDatabase(connCacheDbExpiration, this.connection).GetProcedures(
          schema.GetCatalogName(), schema.GetSchemaName(), pattern, ttl);
      } else {
        returnTable = this.LocalCache.GetProcedures(
          schema.GetCatalogName(), schema.GetSchemaName(), pattern,
          7200);
      }
      if (returnTable != null) {
        connection.SetAttribute(
          "Retrieved " + returnTable.Length + " cached procedure of " + (schema.GetCatalogName() == null ? "NULL" : schema.GetCatalogName()) + "." + (schema.GetSchemaName() == null ? "NULL" : schema.GetSchemaName()),
          2);
      }
      return returnTable;
    }

    /// <summary>
    /// Obtain (not-null) table column metadata from cache. Null if none.
    /// </summary>
    /// <param name="connCacheDbExpiration"></param>
    /// <param name="table"></param>
    /// <param name="current_schemacacheduration"></param>
    /// <returns>Table column metadata. Null if none.</returns>
    private ColumnInfo[] GetColumnsFromCache(
      SqlTable table,
      string connCacheDbExpiration,
      int current_schemacacheduration) {
      // table must not be null, since its full name is read on both branches.
      ColumnInfo[] retTables = null;
      if (current_schemacacheduration != 0) {
        retTables = CreateDatabase(connCacheDbExpiration, this.connection).GetColumns(table.GetFullName().ToUpper(), current_schemacacheduration);
      } else {
        retTables = this.LocalCache.GetColumns(
          table.GetFullName().ToUpper(),
          7200);
      }
      if (retTables != null) {
        // Cached columns pass through SqlMetadataHelper.CloneColumns before they are logged and
        // returned.
        retTables = SqlMetadataHelper.CloneColumns(retTables);
        connection.SetAttribute(
          "Retrieved " + retTables.Length + " cached columns of the table " + table.GetName() + ".",
          5);
      }
      return retTables;
    }

    /// <summary>
    /// Obtain (not-null) table index metadata from cache. Null if none.
    /// </summary>
    /// <param name="connCacheDbExpiration"></param>
    /// <param name="table"></param>
    /// <param name="current_schemacacheduration"></param>
    /// <returns>Table index metadata. Null if none.</returns>
    private IndexInfo[] GetIndexesFromCache(
      SqlTable table,
      string connCacheDbExpiration,
      int current_schemacacheduration) {
      IndexInfo[] retTables = null;
      if (current_schemacacheduration != 0) {
        retTables = CreateDatabase(connCacheDbExpiration, this.connection).GetIndexes(table.GetFullName().ToUpper(), current_schemacacheduration);
      } else {
        retTables = this.LocalCache.GetIndexes(
          table.GetFullName().ToUpper(),
          7200);
      }
      if (retTables != null) {
        retTables = SqlMetadataHelper.CloneIndexes(retTables);
        connection.SetAttribute(
          "Retrieved " + retTables.Length + " cached indexes of the table " + table.GetName() + ".",
          5);
      }
      return retTables;
    }

    /// <summary>
    /// Obtain (not-null) procedure parameter metadata from cache. Null if none.
    /// </summary>
    /// <param name="connCacheDbExpiration"></param>
    /// <param name="table"></param>
    /// <param name="current_schemacacheduration"></param>
    /// <returns>Procedure parameter metadata. Null if none.</returns>
    private SpParameterInfo[] GetParametersFromCache(
      SqlTable table,
      string connCacheDbExpiration, int current_schemacacheduration) {

      // The procedure's full name is read before any check, so table must not be null.
      string tableName = table.GetFullName();
      SpParameterInfo[] retTables = null;
      if (current_schemacacheduration != 0) {
        retTables = CreateDatabase(connCacheDbExpiration, this.connection).GetParameters(tableName.ToUpper(), current_schemacacheduration);
      } else {
        retTables = this.LocalCache.GetParameters(tableName.ToUpper(),
          7200);
      }
      if (retTables != null) {
        retTables = SqlMetadataHelper.CloneSpParameters(retTables);
        connection.SetAttribute(
          "Retrieved " + retTables.Length + " cached parameters of the procedure " + tableName + ".",
          5);
      }
      return retTables;
    }

    private void clearCache(int ttl) {
      lock (SyncLock) {
        // A ttl of 0 or less skips the shared stores entirely; LocalCache is always swept with
        // 7200 whatever ttl is passed.
        if (ttl > 0) {
          IEnumerator<string> keys = storesByKey.GetKeys().GetEnumerator();
          try {
            while (keys.MoveNext()) {
              string schemaName = keys.Current;

              storesByKey.Get(schemaName).EvictStale(ttl);
            }
          } finally {
            if (keys != null) 
              keys.Dispose();
          }
        }
        // Runs inside the same lock as the shared stores, so eviction cannot interleave with
        // CreateDatabase.
        LocalCache.EvictStale(7200);
      }
    }
    
    /// <summary>
    /// Execute temp statement: check transaction id.
    /// </summary>
    /// <param name="database"></param>
    /// <param name="cacheStatement"></param>
    /// <returns></returns>
    private IResultSet executeCacheStartTransaction(CacheManager2 database,
      SqlCacheStatement cacheStatement) {
      // A transaction needs a non-empty id; ids are compared upper-cased, so "t1" and "T1" are the
      // same transaction.
      if ((cacheStatement.GetTransactionId() == null) || (cacheStatement.GetTransactionId().Length <= 0)) {
        throw ErrorFactory.W(
          "ExecutionException",
          "Transaction Id was missing.", new object[0]);
      }
      if (cachedConnections.ContainsKey(cacheStatement.GetTransactionId().ToUpper())) {
        throw ErrorFactory.W(
          "ExecutionException",
          "Transaction [{0}] is already open.", new object[] { cacheStatement.GetTransactionId() });
      }
      // The connection comes from the manager passed in, is registered under the upper-cased id
      // before it is opened, and then runs read-only with auto-commit off until commit or
      // rollback.
      CacheDataAccess conn = database.CreateCacheDatabase();
      cachedConnections.Replace(cacheStatement.GetTransactionId().ToUpper(), conn);
      conn.isReadOnly = true;
      conn.OpenConnection();
      conn.GetDriver().SetAutoCommit(false);
      return new EmptyDataReader(0);
    }

    private IResultSet executeCacheCommitTransaction(SqlCacheStatement cacheStatement) {
      // Commit and rollback both need the id of a transaction that is still registered.
      if (cacheStatement.GetTransactionId() == null || cacheStatement.GetTransactionId().Length == 0) {
        throw ErrorFactory.W(
          "ExecutionException",
          "Transaction Id was missing.", new object[0]);
      }
      CacheDataAccess conn = cachedConnections.Get(cacheStatement.GetTransactionId().ToUpper());
      if (conn == null) {
        throw ErrorFactory.W(
          "ExecutionException",
          "The transaction [{0}] does not exist.",
          new object[] { cacheStatement.GetTransactionId() });
      }
      // The connection is committed, force-closed, then removed, so the id can be reused for a new
      // transaction afterwards.
      conn.CommitTransaction();
      conn.ForceClose();
      cachedConnections.Take(cacheStatement.GetTransactionId().ToUpper());
      return new EmptyDataReader(0);
    }

    private IResultSet executeCacheRollbackTransaction(SqlCacheStatement cacheStatement) {
      if (cacheStatement.GetTransactionId() == null || cacheStatement.GetTransactionId().Length == 0) {
        throw ErrorFactory.W(
          "ExecutionException",
          "Transaction Id was missing.", new object[0]);
      }
      CacheDataAccess conn = cachedConnections.Get(cacheStatement.GetTransactionId().ToUpper());
      if (conn == null) {
        throw ErrorFactory.W(
          "ExecutionException",
          "The transaction [{0}] does not exist.",
          new object[] { cacheStatement.GetTransactionId() });
      }
      // Rollback mirrors commit: roll back, force-close, then remove the registration.
      conn.RollbackTransaction();
      conn.ForceClose();
      cachedConnections.Take(cacheStatement.GetTransactionId().ToUpper());
      return new EmptyDataReader(0);
    }

    private void update_temptable_name(CacheDataAccess translationConnection, SqlCacheStatement cachedStmt) {
      SqlTable oldTable = cachedStmt.GetTable();
      string newTableName = cachedStmt.GetNewTableName();
      // The renamed table keeps the old catalog and schema and takes the new name for both name
      // arguments of SqlTable.
      SqlTable newTable = new SqlTable(
        oldTable.GetCatalog(), oldTable.GetSchema(), newTableName, newTableName);
      translationConnection.RenameTable(oldTable, newTable);
    }

    /// <summary>
    /// Run the cache statement's query and store its rows in the cache table.
    /// </summary>
    private IResultSet executeQueryFillCache(
      string provider,
      CacheDataAccess translationConnection,
      SqlCacheStatement cacheStatement,
      QueryParameterCollection parameters) {
      int row_cnt = 0;

      // Runs the cache statement's query on the owning connection and writes its rows into
      // cacheTable through translationConnection, either directly or through a temp-table batch
      // writer; returns the number of rows written on success.
      SqlTable cacheTable = cacheStatement.GetTable();

      SqlBuilder cacheBuilder = SqlBuilder.CreateBuilder();
      cacheBuilder.SetBuildOptions(this.connection.GetRebuildOptions());
      cacheBuilder.SetStatement(cacheStatement.GetCacheStatement());
      string cachedQuery = cacheBuilder.Build();

      // Schema-only statements run with behavior 2, all others with 0.
      IResultSet resultSet = this.executeQuery(cachedQuery, parameters,
        cacheStatement.IsSchemaOnly() ? 2 : 0);
      ProviderOptions options = GetCacheOptions();

      // Each flag is on when either the statement or the connection-string options ask for it.
      bool truncateExisting = (cacheStatement.IsTruncate() || options.WithTruncate);
      bool removeTable = (cacheStatement.IsDropExisting() || options.DropExisting);
      bool autoCommitMod = cacheStatement.IsAutoCommit() || options.AutoCommit;

      // Dropping the table rules out schema alteration; with no drop, no keep-schema flag and
      // AlterSchema on, forceKeepSchema is true.
      bool forceKeepSchema =
          !removeTable && (!cacheStatement.IsKeepSchema() && (options.AlterSchema || cacheStatement.IsAlterSchema()));
      bool continueOnError = cacheStatement.IsContinueOnError() || options.ContinueOnError;

      bool commitTransaction = false;
      int rows = 0;

      // Per-record temp caching overrides drop, truncate and schema alteration before any table
      // work starts.
      if (commitTransaction_TempCacheIndividualRecords) {
        removeTable = false;
        truncateExisting = false;
        forceKeepSchema = false;
      }

      // The batch writer is used only for temp-table statements that fetch rows, not for
      // schema-only ones.
      bool use_cachedTempTable = cacheStatement.IsUseTempTable() && !cacheStatement.IsSchemaOnly();
      update_caught_rows = new ExpressionList<string>();
      try {
        try {
          // The drop comes before CacheTable, so the table is then created again from the
          // statement and result metadata.
          if (removeTable) {
            translationConnection.DropTable(cacheTable);
          }
          // create a table for the provider
          SqlStatement statement = GetSqlStatementFromResultSet(cachedQuery, resultSet);
          // The batch writer is stored on the owning connection's schema cache CacheDatabase, not
          // on translationConnection, and the finally block looks for it there.
          if (use_cachedTempTable) {
            this.connection.GetSchemaCache().CacheDatabase.Context = new CacheBatchWriter(translationConnection, resultSet.GetMetadata(), cacheStatement);
            this.connection.GetSchemaCache().CacheDatabase.Context.StartBatch(cacheStatement);
            this.connection.GetSchemaCache().CacheDatabase.isReadOnly = true;
          }
          translationConnection.CacheTable(cacheTable, statement,
            resultSet.GetMetadata(), forceKeepSchema,
            autoCommitMod, commitTransaction_TempCacheIndividualRecords);
          // Truncation runs after CacheTable, so it clears the table that CacheTable prepared.
          if (truncateExisting) {
            translationConnection.ClearTable();
          }
          TextBuilder errors = new TextBuilder();
          int index_of_col = -1;
          // For tables listed as replicated per record, the first key column found is remembered;
          // -1 means no values are collected.
          if (IsReplicatedQuery(cacheTable.GetName(), this.connection.GetConnectionProperty("ReplicateQueryIndividualRecords"))) {
            for (int i = 0; i < ResultSetHelper.GetColumnCount(resultSet); i++) {
              if (ResultSetHelper.IsKeyColumn(translationConnection, resultSet, i)) {
                index_of_col = i;
                break;
              }
            }
          }

          // The first row is fetched before the loop; afterwards either the batch writer or the
          // explicit Next call advances.
          bool found = resultSet.Next();
          while (found) {
            // Each row checks whether the provider's query cache is still enabled and aborts the
            // whole fill when it is not.
            if (provider != null && !QueryCache.IsEnabled(provider)) {
              throw new Exception("Operation interrupted.");
            }

            if (index_of_col != -1) {
              update_caught_rows.Add(ResultSetHelper.GetColumnValue(resultSet, index_of_col).ToString());
            }
            // ProcessRow's return value decides whether another row follows, so this branch never
            // calls Next itself.
            if (use_cachedTempTable) {
              found = this.connection.GetSchemaCache().CacheDatabase.Context.ProcessRow(resultSet, true);
            } else {
              try {
                // After a truncate or drop the table starts empty, so rows are inserted; otherwise
                // SaveResult decides how each row is stored.
                if (truncateExisting || removeTable) {
                  translationConnection.InsertRows(resultSet);
                } else {
                  translationConnection.SaveResult(resultSet);
                }
              }
              catch (Exception rowError) {
                // Failed rows are numbered from 1; if rows 3 and 7 fail, two lines are collected
                // and the loop keeps going.
                if (continueOnError) {
                  errors.TO("Failed to cache row [").TO(rows + 1).TO("] ").TO(
                    Utilities.GetMessage(rowError)).TO(Environment.NewLine);
                } else {
                  throw rowError;
                }
              }
              found = resultSet.Next();
            }
            // The count includes rows that failed under continueOnError, and each row adds 1 to
            // the provider's counter.
            rows++;
            QueryCache.AddToCounter(provider, 1L);
          }
          // Collected row errors are thrown together after the loop when errors.W() is positive,
          // so the fill fails even though other rows were written.
          if (errors.W() > 0) {
            throw new Exception(errors.ToString());
          }
          commitTransaction = false;
          row_cnt = rows;
        }
        catch (Exception e) {
          // With auto-commit the message records how many rows were processed, for example "...
          // Cache update affected: 42.", since those rows may already be stored.
          if (0 < rows && cacheStatement.IsAutoCommit()) {
            e = new Exception(Utilities.GetMessage(e) +
                              " Cache update affected: " + rows + ".");
          }
          this.connection.SetAttribute("Cache failed: " + Utilities.GetMessage(e), 0);
          // commitTransaction is set only on this failure path and tells the finally block to roll
          // back.
          commitTransaction = true;
          throw e;
        }
      }
      finally {
        try {
          // On failure a started batch is rolled back, its temp table dropped when batching was
          // enabled, its resources released and the writer cleared.
          if (commitTransaction) {
            if (this.connection.GetSchemaCache().CacheDatabase.Context != null &&
              this.connection.GetSchemaCache().CacheDatabase.Context.isStarted) {
              this.connection.GetSchemaCache().CacheDatabase.Context.RollbackTransaction();
              if (this.connection.GetSchemaCache().CacheDatabase.Context.batchEnabled) {
                this.connection.GetSchemaCache().CacheDatabase.Context.DropTempTable(this.connection.GetSchemaCache().CacheDatabase.Context.TempTable);
              }
              this.connection.GetSchemaCache().CacheDatabase.Context.ReleaseResources();
              this.connection.GetSchemaCache().CacheDatabase.Context = null;
            }
          } else {
            // On success any pending batch writer merges into the target table and is cleared, so
            // the next fill starts without it.
            if (this.connection.GetSchemaCache().CacheDatabase.Context != null) {
              this.connection.GetSchemaCache().CacheDatabase.Context.MergeToTarget(false);
              this.connection.GetSchemaCache().CacheDatabase.Context = null;
            }
          }
        }
        finally {
          // EndCaching runs even when batch cleanup throws, with true only on success.
          translationConnection.EndCaching(!commitTransaction);
        }
        // cleanup
        resultSet.Close();
      }
      return new EmptyDataReader(row_cnt);
    }


    private IResultSet executeQuery(
      string query,
      QueryParameterCollection parameters,
      int cursorType) {
      StatementBase queryConn = new StatementFactory().CreateStatement(
        this.connection, 1, query);
      // CacheCommand statements are switched to cache mode 1 before the behavior value is applied.
      if (queryConn is CacheCommand)
        ((CacheCommand) (object) queryConn).SetCacheMode(1);
      queryConn.SetBehavior(cursorType);
      return queryConn.Execute(parameters);
    }

    private SqlStatement GetSqlStatementFromResultSet(string cachedQuery, IResultSet resultSet) {
      SqlStatement statement;
      // A ResultSetBase carries its own statement; other result sets need the SQL parsed again.
      if (resultSet is ResultSetBase) {
        statement = ((ResultSetBase)resultSet).GetStatement();
      } else {
        SqlParser parser = SqlParser.Parse(cachedQuery);
        // SELECT * is expanded to the result set's actual columns before column metadata from the
        // result set is attached by the visitor.
        if (parser.GetSelect() != null && parser.GetSelect().IsAsteriskQuery()) {
          parser = WildcardExpander.ExpandWildcardColumns(parser, resultSet);
        }
        ColumnMetadataVisitor wild =
          new ColumnMetadataVisitor(this.connection, null, new ColumnInfoCollection(resultSet.GetMetadata()));
        parser.GetStatement().Accept(wild);
        statement = parser.GetStatement();
      }
      return statement;
    }

    private CacheDbType GetCacheDbType() {
      string cacheDbType = this.connection.GetConnectionProperty("cachedbtype");
      CacheDbType dbType = CacheDbType.Other;
      // A missing or empty cachedbtype means CacheDbType.Other.
      if ((cacheDbType == null) || (cacheDbType.Length <= 0)) {
        return dbType;
      }
      if (StringUtil.n(cacheDbType, "MySQL")) {
        return CacheDbType.MySql;
      }
      if (StringUtil.n(cacheDbType, "SQLServer")) {
        return CacheDbType.SqlServer;
      }
      if (StringUtil.n(cacheDbType, "Oracle")) {
        return CacheDbType.Oracle;
      }
      if (StringUtil.n(cacheDbType, "PostgreSQL")) {
        return CacheDbType.PostgreSql;
      }
      // The checks run in order and the first one StringUtil.n accepts decides; "Generic" also
      // maps to Other.
      if (StringUtil.n(cacheDbType, "Generic")) {
        return CacheDbType.Other;
      }
      // Any other value fails connection setup with the rejected text in the message.
      throw ErrorFactory.W(
        "ConnectionException",
        "The value for Cache DB Type was not recognized: [{0}]. Possible values are 'MySQL', 'SQLServer', 'Oracle', and 'Generic'.",
        new object[] { cacheDbType });
    }

    private static MetadataCache CreateDatabase(
      string schema,
      IDataConnection conn) {
      MetadataCache result;
      // Keys are lowercased, so hashes that differ only by case share one store.
      String key = schema.ToLower();
      lock (SyncLock) {
        MetadataCache db = storesByKey.Get(key);
        // Get-or-create runs under SyncLock so concurrent callers get the same instance; the first
        // caller's connection is the one the store is built with.
        if (db == null) {
          db = new MetadataCache(conn);
          storesByKey.Replace(key, db);
        }
        result = db;
      }
      return result;
    }

    /// <summary>
    /// Determines whether a table's query is replicated per record.
    /// </summary>
    /// <param name="tableName">Table to check.</param>
    /// <param name="tableFilterList">
    /// Table name(s) to check against. Multiple table
    /// names must be comma-separated.
    /// </param>
    /// <returns>true if tableName is in list.</returns>
    public static bool IsReplicatedQuery(String tableName, String tableFilterList) {
      string replRecords = MySqlDbOptions.Config.GetConfigAsString(DbOptions.ReplicateQueryIndividualRecords);
      // Table names from the connection property are appended to the configured list with a comma;
      // config "orders" plus filter "items" gives "orders,items", and a null config with "items"
      // gives "items".
      if (!(tableFilterList == null || "".Equals(tableFilterList))) {
        if (replRecords != null && !replRecords.EndsWith(",")) {
          replRecords += ",";
        }
        replRecords += tableFilterList;
      }
      bool result = false;
      if (replRecords == null || "".Equals(replRecords)) {
        result = false;
      } else {
        // Matching ignores case, so table "Items" matches list entry "items"; with nothing
        // configured or passed, the result is false.
        string[] tableNames = Utilities.SplitString(replRecords, true, ",");
        foreach (string name in tableNames) {
          if (name.ToLower().Equals(tableName.ToLower())) {
            result = true;
          }
        }
      }
      return result;
    }

    public string GetCacheSchema() {
      // Null when the cacheschema property is not set.
      string schema = this.connection.GetConnectionProperty("cacheschema");
      return schema;
    }

    #endregion
  }
}
