/*
 * Caches database metadata and replicates query results into a separate cache database for one
 * connection, with every setting read from connection properties through state.Source. Metadata
 * arrays go into MetadataCache instances held in the static cacheRegistry, keyed by cacheKey. When
 * the schema duration is zero they also go into the per-instance catalogCache, read back with the
 * fixed SchemaCacheDuration. Result replication runs through CacheDataAccess objects, and explicit
 * transactions are kept in a static table keyed by transaction id. BuildConnectionString sets
 * cacheKey, which LoadCacheSettings and all metadata Save/Get methods use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;

using EvdeFen.Sql;
using MelmeTro;

/*
 * Caches metadata (catalogs, schemas, tables, views, columns, indexes,
 * procedures, procedure parameters) and the results of cache statements.
 */
namespace Asn1Codec
{
  public partial class SqlCacheManager
  {
    /// <summary>
    /// ReplicateResults replaces state.Items with a new list on each run and fills it with
    /// key-column values, so this returns the keys from the most recent replication, or an empty
    /// list when none has run.
    /// </summary>
    public TypedList<string> GetPendingKeys()
    {
      var d = state.Items;
      if (d == null)
        return new TypedList<string>();
      else
        return d;
    }

    /// <summary>
    /// Sets defaults before any properties are read. schemaDuration starts at 3600 seconds until
    /// LoadCacheSettings overrides it, and cacheFileName starts as "cache.db".
    /// </summary>
    public SqlCacheManager(ApiServerConnectionBase connection)
      : base()
    {
      this.catalogCache = null;
      this.metadataCache = null;
      this.cacheAccess = null;
      this.tempAccess = null;
      this.schemaCache = null;
      this.fileAccess = null;
      this.activeAccess = null;
      this.cacheFileName = "cache.db";
      this.state.Position = -1; /* -1 == not initialized */
      this.cacheKey = "";
      this.schemaDuration = 3600;
      this.keepExisting = false;

      // Source must be assigned first, because catalogCache is built from it on the next line.
      this.state.Source = connection;
      this.catalogCache = new MetadataCache(state.Source);
    }
    /// <summary>
    /// Default cache provider, used whenever the cacheprovider property is missing or empty.
    /// GetCacheConnectionString compares against it to decide whether to derive a file-based
    /// connection string.
    /// </summary>
    private const string SqliteProviderName = "Community.CsharpSqlite.SQLiteClient.SqliteConnection";
    /// <summary>
    /// Per-instance metadata store. The Cache* methods write to it, and the Load* methods read from
    /// it, only when schemaDuration is 0, and it is always expired with SchemaCacheDuration.
    /// </summary>
    public MetadataCache catalogCache;
    /// <summary>
    /// Created lazily by GetMetadataCache and reset, not discarded, by CloseCaches.
    /// </summary>
    public DelegatingDataAccess2 metadataCache;
    /// <summary>
    /// Nested cache created by InitializeCache only when a cache connection string is present.
    /// ReplicateResults reaches it through the schema cache manager to hold its batch processor in
    /// ConfigOverride.
    /// </summary>
    public CacheDataAccess cacheAccess;
    /// <summary>
    /// Set by CreateTempDatabase and force-closed by CloseCaches.
    /// </summary>
    public CacheDataAccess tempAccess;
    /// <summary>
    /// Query cache looked up by cacheKey. It is non-null only while the query cache size is above
    /// zero.
    /// </summary>
    public CacheManager schemaCache;
    /// <summary>
    /// Connection to the cache.db file handled by EnsureCacheFile. It is dropped and recreated when
    /// that file is deleted as stale.
    /// </summary>
    public CacheDataAccess fileAccess;

    /// <summary>
    /// Open transactions keyed by the normalized transaction id. The table is static, so an id
    /// opened through one manager can be committed or rolled back through another.
    /// </summary>
    private static TypedHashtable<string, CacheDataAccess> transactions = new TypedHashtable<string, CacheDataAccess>();
    /// <summary>
    /// Shares the lock object of ApiServerConnectionBase, so the registry and shared-value sections
    /// below also exclude any code locking that object.
    /// </summary>
    private static object syncRoot = ApiServerConnectionBase.SyncLock;
    /// <summary>
    /// One object per normalized key, created on first request by GetSharedValue.
    /// </summary>
    public static TypedHashtable<string, object> sharedValues = new TypedHashtable<string, object>();
    /// <summary>
    /// Metadata caches keyed by the GetPathPart form of a cacheKey, so every manager built with an
    /// equal key shares one MetadataCache.
    /// </summary>
    public static TypedHashtable<string, MetadataCache> cacheRegistry = new TypedHashtable<string, MetadataCache>();
    public CacheDataAccess activeAccess;
    /// <summary>
    /// File name appended to directory-style cache locations in GetCacheFilePath and
    /// GetCacheConnectionString.
    /// </summary>
    public string cacheFileName;

    /// <summary>
    /// Connection string plus hashes of non-string connection properties, built by
    /// BuildConnectionString. It selects the shared metadata cache and the CacheManager.
    /// </summary>
    private string cacheKey;
    /// <summary>
    /// Lifetime in seconds passed to the metadata cache. The value 0 switches every Save/Get to
    /// catalogCache, which is read with SchemaCacheDuration instead.
    /// </summary>
    private int schemaDuration;
    /// <summary>
    /// Set through SetAllowSchemaChanges. When true, ReplicateResults turns off drop, truncate and
    /// key-column matching whatever the statement or config asks for.
    /// </summary>
    private bool keepExisting;
    /// <summary>
    /// Source is the owning connection, Position holds the query cache size (-1 until set), and
    /// Items holds the keys collected by ReplicateResults.
    /// </summary>
    private ProviderEventsBase.ParseSlot state;

    /// <summary>
    /// The cache item life cycle time, in seconds.
    /// </summary>
    private const int SchemaCacheDuration = 7200;

    /// <summary>
    /// Reads all rows of the reader into a list of items.
    /// </summary>
    public static TypedList<MIRORELItem> ReadRecords(IDataReader reader, ApiServerConnectionBase connection)
    {
      // The finally block closes the reader whether reading succeeds or throws. Errors from Close
      // are discarded so they cannot hide the original exception.
      try
      {
        var t = new TypedList<MIRORELItem>();
        // Row i of the schema table is read as the description of column i, to find its
        // BaseTableName.
        var k = reader.GetSchemaTable();

        // name holds the attribute name written for each column. tp starts as a copy of the
        // reader's column names.
        var name = new string[reader.FieldCount];
        var tp = new string[reader.FieldCount];
        for (var i = 0; i < name.Length; i++)
        {
          name[i] = reader.GetName(i);
          tp[i] = name[i];
        }

        // Column renaming runs only when UseInternalName is configured. Each base table's column
        // list is fetched once through FindColumns and kept in aliases, so a result with five
        // columns from one table makes a single lookup.
        if (AppConfig.ConfigReader.GetConfigAsBoolean(DbOptions.UseInternalName))
        {
          var aliases = new TypedHashtable<string, TypedHashtable<string, string>>();
          for (var i = 0; i < name.Length; i++)
          {
            string table = k.Rows[i]["BaseTableName"] as string;
            if (!(StringUtil.aR(table) || StringUtil.aR(name[i])))
            {
              // The table name is passed through GetPathPart before it is used as the aliases key,
              // so lookups and stores use the same form.
              table = MelmeTro.includes.infoModal_rst.GetPathPart<string>(table, 458, 509);
              if (!MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(aliases, table, 860, 867))
              {
                LookupCollection<ColumnInfo> columns = connection.FindColumns(null, null, table);
                TypedHashtable<string, string> la = new TypedHashtable<string, string>();
                for (var ia = 0; ia < columns.Count(); ia++)
                {
                  string cl = (columns as ColumnInfoCollection).ColumnNameAt(ia);
                  string ic = (columns as ColumnInfoCollection).GetKeyName(ia, "internalcolumnname");
                  if (!(StringUtil.aR(cl) || StringUtil.aR(ic)))
                  {
                    la.Put(cl, ic);
                  }
                }
                // The map is stored even when no column produced a pair, so later columns of the
                // same table skip FindColumns.
                aliases.Put(table, la);
              }
              // A column is renamed only when both its table and its own name are present in the
              // alias map. Otherwise the reader's name is kept.
              if (MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(aliases, table, 487, 472) && MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(aliases.Get2(table), name[i], 771, 828))
              {
                tp[i] = name[i];
                name[i] = aliases.Get2(table).Get2(name[i]);
              }
            }
          }
        }

        // Each database row becomes a writable AttributeItem with one attribute per column, added
        // in reader order.
        while (reader.Read())
        {
          MIRORELItem result = new AttributeItem(new FeedElement());
          ((AttributeItem)result).SetWritable(true);

          for (var i = 0; i < name.Length; i++)
          {
            object v = reader.GetValue(i);
            // Null and DBNull both become an empty string before conversion, so a missing value is
            // stored as "" rather than being omitted.
            if (v == null || v == System.DBNull.Value)
            {
              v = "";
            }

            // Attribute names are taken from name, which holds the mapped column names.
            String nj = StringUtil.aF(name[i]);

            object value = StringUtil.RQ(v);
            // DateTime values are reformatted through FlexDate as "yyyy-MM-dd HH:mm:ss" only when
            // ReportsGMTTime is on, which is the default. Otherwise the StringUtil.RQ result is
            // kept.
            if (v is DateTime)
            {
              DateTime dv = (DateTime)v;
              if (AppConfig.ConfigReader.GetConfigAsBoolean(DbOptions.ReportsGMTTime, true))
              {
                var tz = new FlexDate(dv);
                value = tz.FormatLocal("yyyy-MM-dd HH:mm:ss", true);
              }
            }

            result.SetAttr(nj, value as string);
          }

          t.Add(result);
        }
        return t;
      }
      finally
      {
        try
        {
          reader.Close();
        }
        catch (Exception)
        {
        }
      }
    }

    /// <summary>
    /// Must run before the nested cache is used, because it alone assigns cacheAccess.
    /// </summary>
    public void InitializeCache()
    {
      var provider = GetCacheProvider();
      var cs = GetCacheConnectionString();
      // Throws only when the provider differs from the SQLite provider name (ordinal, ignoring
      // case) and StringUtil.aR holds for the connection string. The SQLite provider gets its own
      // derived file connection string instead.
      if (!(ByteConverter.EqualsOrdinalIgnoreCase(provider, SqliteProviderName) || !StringUtil.aR(cs)))
      {
        throw ErrorFactory2.Y("ConnectionException", "The Cache Connection property was not set.", new object[0]);
      }

      /* nested cache */
      if (!StringUtil.aR(cs))
      {
        // A new data access is created from the current properties on every call, replacing any
        // earlier cacheAccess reference.
        cacheAccess = CreateDataAccess();
      }
    }

    /// <summary>
    /// Closes in a fixed order: the active access, the nested cache, the metadata cache reset, and
    /// then the temp database, whose failure is the only one logged and rethrown.
    /// </summary>
    public void CloseCaches()
    {
      if (activeAccess != null)
        activeAccess.ForceClose();

      /* close nested cache */
      if (cacheAccess != null)
        cacheAccess.CloseConnection();

      if (metadataCache != null)
        metadataCache.ResetCache();

      if (tempAccess != null)
      {
        try
        {
          tempAccess.ForceClose();
        }
        catch (Exception fx)
        {
          // The failure is logged at level 3 and then rethrown as a plain Exception, so the caller
          // sees the close as failed.
          state.Source.LogMessage("Temp database failed to close. Error: " + StringUtil.cP(fx), 3);
          throw new Exception(ErrorFactory2.a("Temp database creation failed. Error: {0}", new object[] { StringUtil.cP(fx) }));
        }
        state.Source.LogMessage("Temp database closed successfully.", 3);
      }
    }

    public void EnsureCacheFile()
    {
      // The cache directory is created when missing. A failure to create it is reported as a
      // CacheException with the underlying message.
      String rootPath = ParameterBinder.Y();
      DirectoryInfo directory = new DirectoryInfo(rootPath);
      if (!directory.Exists)
      {
        try
        {
          directory.Create();
        }
        catch (Exception fx)
        {
          throw ErrorFactory2.Y("CacheException", "The metadata used for additional design-time integration could not be loaded.", new object[] { fx.Message });
        }
      }

      // The file name here is always "cache.db", not cacheFileName.
      string fileName = System.IO.Path.Combine(rootPath, "cache.db");
      FileInfo file = new FileInfo(fileName);

      // A cache file not accessed for more than 30 seconds is treated as stale. For example, a
      // last access 45 seconds ago causes the open connection to be closed and the file deleted,
      // while 10 seconds leaves it in place.
      if (file.Exists && (DateTime.Now - file.LastAccessTime).TotalSeconds > 30)
      {
        if (fileAccess != null)
        {
          // The connection is closed before the delete so the file is not held open. Clearing the
          // field makes the next block open a fresh connection.
          fileAccess.ForceClose();
          fileAccess = null;
        }
        try
        {
          file.Delete();
        }
        catch (Exception fx)
        {
          throw ErrorFactory2.Y("CacheException", "The metadata used for additional design-time integration could not be loaded.", new object[] { fx.Message });
        }
      }

      if (fileAccess == null)
      {
        // Always uses the SQLite provider against the file path, whatever the cacheprovider
        // property says.
        fileAccess = new CacheDataAccess(ConnectionProvider.CsharpSqlite.GetProviderNameCached(), "data source=file:" + fileName);
        fileAccess.SetConnection(state.Source);
      }
      file = new FileInfo(fileName);
      if (file.Exists)
      {
        // Touching the access time restarts the 30-second window, so frequent calls keep the file
        // alive.
        file.LastAccessTime = System.DateTime.Now;
      }
    }

    /// <summary>
    /// Unless force is set, returns early when StringUtil.aR(cacheKey) holds.
    /// </summary>
    public void BuildConnectionString(bool force)
    {
      if (!force && StringUtil.aR(cacheKey))
      {
        return;
      }

      // The key starts as the connection string from GetConnectionString(true). For each property
      // whose raw value is not a string, ";name=hash" is appended; for example "a=1" with one such
      // property X becomes "a=1;X=" followed by its GetHashCodeOf result.
      String sql = state.Source.GetConnectionString(true);
      using (var names = state.Source.ListConnectionPropertyNames().GetTypedEnumerator())
      {
        while (names.MoveNext())
        {
          String c = names.Current;
          object gen = state.Source.GetRawConnectionProperty(c);
          if (!(gen is String))
          {
            sql = sql + ";" + c + "=" + RdnSequenceElement.GetHashCodeOf<object>(gen, 532, 584);
          }
        }
      }

      // Changing cacheKey changes which shared MetadataCache and CacheManager later calls reach.
      cacheKey = sql;
    }

    public int GetQueryCacheSize()
    {
      // Returns -1 until LoadCacheSettings or SetQueryCacheSize assigns a size.
      return this.state.Position;
    }

    /// <summary>
    /// Reads querycache and schemacacheduration. A property that is missing or an empty string
    /// leaves the current value untouched.
    /// </summary>
    public void LoadCacheSettings()
    {
      object value = state.Source.GetConnectionProperty("querycache");
      if ((value is string) && ((value as string).Length > 0))
      {
        try
        {
          // Position is set to 0 first, so a parse failure leaves the size at 0 before the
          // ConnectionException is thrown.
          state.Position = 0;
          state.Position = IntParser.A<string>(value as string, '\u021B', 548);
        }
        catch (Exception)
        {
          throw ErrorFactory2.Y("ConnectionException", "The QueryCache property requires a numeric value.", new object[] { });
        }
        // A positive size attaches this manager to the CacheManager for cacheKey, creating one
        // when none exists yet.
        if (state.Position > 0)
        {
          schemaCache = CacheManager.Find(cacheKey);
          if (schemaCache == null)
            schemaCache = CacheManager.GetOrCreate(cacheKey);
        }
      }

      value = state.Source.GetConnectionProperty("schemacacheduration");
      if ((value is string) && ((value as string).Length > 0))
      {
        // Reset to 0 before parsing, so an unparsable value leaves 0 and later metadata calls go
        // to catalogCache.
        schemaDuration = 0;
        try
        {
          schemaDuration = IntParser.A<string>((string)value, '\u0178', 327);
        }
        catch (Exception)
        {
          throw ErrorFactory2.Y("ConnectionException", "The SchemaCacheDuration property requires an integer value.", new object[] { });
        }
      }
    }

    /// <summary>
    /// Transaction control statements are handled first and never run a cache query. Other
    /// statements may switch to a transaction's access, then rename a table, then replicate.
    /// </summary>
    public IResultSet ExecuteCacheStatement(String key, CacheDataAccess access, SqlCacheStatement statement, QueryParameterCollection parameters)
    {
      // The source connection's schema cache manager supplies the options for any new transaction
      // access.
      SqlCacheManager connection = state.Source.GetSchemaCache();
      if (statement.IsOpenTransaction())
      {
        return OpenTransaction(connection, statement);
      }
      else if (statement.IsCommitTransaction())
      {
        return CommitTransaction(statement);
      }
      else if (statement.IsRollbackTransaction())
      {
        return RollbackTransaction(statement);
      }
      else
      {

        // When the statement names a transaction, its registered access replaces the access
        // argument. An unknown id throws instead of falling back to the argument.
        if (!StringUtil.aR(statement.GetTransactionId())) {
          access = transactions.Get2(MelmeTro.unauth_rst.NormalizeName<string>(statement.GetTransactionId(), 636, 554));
          if (access == null)
          {
            throw ErrorFactory2.Y("ExecutionException", "The transaction [{0}] does not exist.", new object[] { statement.GetTransactionId() });
          }
        }

        // The rename runs before the replication check, so a rename with no cache statement
        // returns an empty result with count 0.
        if (statement.IsRenameStatement())
        {
          RenameTable(access, statement);
        }
        if (statement.GetCacheStatement() == null)
        {
          return new EmptyResultSet(0);
        }
        else
        {
          return ReplicateResults(key, access, statement, parameters);
        }
      }
    }

    /// <summary>
    /// Runs the cache statement and applies each returned row as an update to the cached table. It
    /// returns an EmptyResultSet carrying the number of rows that reported at least one affected
    /// row.
    /// </summary>
    public IResultSet CacheAndCountRows(String key, CacheDataAccess access, SqlCacheStatement statement, QueryParameterCollection parameters)
    {
      int n = 0;

      SqlBuilder a = SqlBuilder.CreateBuilder();
      String sql = a.Build(statement.GetCacheStatement());
      SqlTable table = statement.GetTable();


      BaseDataStatement cached = new CacheStatementFactory().CreateStatement(state.Source, 1, sql);
      IResultSet rs = null;
      try
      {
        rs = cached.ExecuteQuery2(parameters);
        // When the target table is missing in the cache, the result is 0 and no change set is
        // started or finished. The finally block still closes the result set.
        if (!access.TableExists(table))
        {
          return new EmptyResultSet(n);
        }

        // Key-column matching is on unless the statement keeps its schema, and then only when
        // either the cache options or the statement allow schema changes.
        var keyColumnMatch = (!statement.IsKeepSchema() && (access.GetOptions().AlterSchemaEnabled || statement.IsAlterSchema()));
        var ema = (statement.IsAutoCommit() || (access.GetOptions().AutoCommitEnabled));
        access.CacheStatement(table, cached.GetQuery().GetStatement(), rs.GetMetadata(), keyColumnMatch, ema);


        // For example, 5 returned rows of which 3 report GetRowsAffected above 0 give a result
        // count of 3.
        for (var i = 0; rs.Next(); i++)
        {
          access.ApplyUpdate(rs);
          if (access.GetRowsAffected() > 0)
          {
            n++;
          }
        }
        access.FinishChangeSet(true);
      }
      catch (System.Exception nx)
      {
        // The change set is finished as failed before the exception is rethrown, so partial
        // updates are not committed as a success.
        access.FinishChangeSet(false);
        throw nx;
      }
      finally
      {
        if (rs != null)
        {
          rs.Close();
        }
      }

      return new EmptyResultSet(n);
    }

    /// <summary>
    /// Returns a nested cache based on the same options
    /// as this connection.
    /// </summary>
    /// <returns></returns>
    public CacheDataAccess CreateDataAccess()
    {
      // Every call builds a new, independent access from the current cache properties. The caller
      // owns it and must close it, as CommitTransaction and RollbackTransaction do with
      // ForceClose.
      CacheDataAccess result = new CacheDataAccess(GetCacheProvider(), GetCacheConnectionString(), GetCacheDbType(), GetCacheOptions(), GetCacheSchema());
      result.SetConnection(state.Source);
      result.Logger = state.Source;
      return result;
    }

    /// <summary>
    /// Changes the value of QueryCache for the current
    /// cache.
    /// </summary>
    /// <param name="size"></param>
    public void SetQueryCacheSize(int size)
    {
      // The QueryCache property is rewritten only when the size changes. It is stored as a string
      // for sizes above 0 and cleared with null otherwise.
      if (state.Position != size)
      {
        state.Position = size;
        state.Source.StoreConnectionProperty("QueryCache", state.Position > 0 ? (object)(size + "") : null);
      }
      // For example, size 10 attaches or creates the CacheManager for cacheKey, while size 0 or
      // below drops the reference.
      if (state.Position > 0) {
        if (schemaCache == null)
        {
          schemaCache = CacheManager.Find(cacheKey);
          if (schemaCache == null)
            schemaCache = CacheManager.GetOrCreate(cacheKey);
        }
      }
      else {
        schemaCache = null;
      }
    }

    /// <summary>
    /// Returns the object shared for the given key, creating it if needed.
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public static Object GetSharedValue(String key)
    {
      // Creation and lookup happen inside the lock, so two callers with equal normalized keys
      // always receive the same object instance.
      lock (syncRoot)
      {
        String name = MelmeTro.unauth_rst.NormalizeName<String>(key, 275, 325);
        if (MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(sharedValues, name, 536, 551))
        {
          return sharedValues.Get2(name);
        }
        else
        {
          object result = new object();
          sharedValues.Put(name, result);
          return result;
        }
      }
    }

    /// <summary>
    /// Replaces the cached rows of the table; returns true on success.
    /// </summary>
    /// <param name="cc"></param>
    /// <param name="table"></param>
    /// <param name="rows"></param>
    /// <returns></returns>
    public bool ReplaceCachedRows(QueryConnection cc, SqlTable table, TypedList<MIRORELItem> rows, String tableName)
    {
      // Returns false at once for a missing connection, table or rows, an empty row list, or a
      // table equal to "" under ValuesEqual.
      bool result = false;

      if (cc == null || rows == null || rows.GetCount() == 0 || table == null || MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>(table, "", 672, 735))
      {
        return result;
      }

      // Both case options are checked independently, so when both are set GetPathPart runs on the
      // output of NormalizeName.
      if (GetCacheOptions().StoresUpperCaseIdentifiersEnabled) {
        tableName = MelmeTro.unauth_rst.NormalizeName<String>(tableName, 246, 160);
      }
      if (GetCacheOptions().StoresLowerCaseIdentifiersEnabled)
      {
        tableName = MelmeTro.includes.infoModal_rst.GetPathPart<String>(tableName, 122, 77);
      }
      try
      {
        if (CacheDatabaseHelper.U(cc, table, GetCacheSchema()))
        { /* table exists in result, delete contents (not whole table) */
          // Without a tableName the whole table is emptied. With one, tableName is reused as a
          // filter on the tablename column with quotes doubled, so O'Brien becomes tablename =
          // 'O''Brien'.
          String deleteQuery = "DELETE FROM {0}";
          if (tableName != null && tableName.Length > 0) {
            tableName = "tablename = '" + tableName.Replace("'", "''") + "'";
            deleteQuery = "DELETE FROM {0} WHERE ({1})";
          }

          object deleteSql = StringUtil.FM(deleteQuery, new string[] { cc.GetTableName(table), tableName });
          // Only the matching rows are deleted, and the table structure is kept. An empty filter
          // deletes every row.
          CacheDatabaseHelper.J(cc, deleteSql as string);
        }

        // Rows are then written by WriteCachedRecords, which creates the table first if it did not
        // exist.
        result = WriteCachedRecords(cc, table, rows);

      }
      catch (Exception)
      {
        // Any exception from the delete or the write is reported only as false.
        result = false;
      }
      return result;
    }

    /// <summary>
    /// These public Save/Get methods forward to the private Cache/Load methods with cacheKey and
    /// schemaDuration. Their storage and expiry therefore follow BuildConnectionString and
    /// LoadCacheSettings.
    /// </summary>
    public void SaveCatalogs(string[] catalogs)
    {
      CacheCatalogs(cacheKey, catalogs, schemaDuration);
    }

    public string[] GetCatalogs()
    {
      // The double cast returns null whenever the stored value is not a string array, including
      // when nothing is cached.
      return LoadCatalogs(cacheKey, schemaDuration) as Array as string[];
    }

    public void SaveSchemas(String catalog, SchemaInfo[] schemas)
    {
      CacheSchemas(cacheKey, catalog, schemas, schemaDuration);
    }

    public SchemaInfo[] GetSchemas(String catalog)
    {
      return LoadSchemas(cacheKey, catalog, schemaDuration) as Array as SchemaInfo[];
    }

    public void SaveTables(String catalog, String schema, String like, TableInfo[] tables, CacheObjectKind kind)
    {
      CacheTables(cacheKey, catalog, schema, like, tables, kind, schemaDuration);
    }

    public void SaveProcedures(String catalog, String schema, String like, SpInfo[] procedures)
    {
      CacheProcedures(cacheKey, catalog, schema, like, procedures, schemaDuration);
    }

    /// <summary>
    /// The version argument is passed on as the object kind that selects the table or view lookup
    /// in LoadTables.
    /// </summary>
    public TableInfo[] GetTables(SchemaInfo schema, String like, CacheObjectKind version)
    {
      return LoadTables(cacheKey, schema, like, version, schemaDuration);
    }

    public SpInfo[] GetProcedures(SchemaInfo schema, String like)
    {
      // LoadProcedures takes its arguments in a different order (schema, like, key, duration) from
      // the other Load methods.
      return LoadProcedures(schema, like, cacheKey, schemaDuration) as Array as SpInfo[];
    }

    public void SaveColumns(SqlTable table, ColumnInfo[] columns)
    {
      CacheColumns(cacheKey, table, columns, schemaDuration);
    }

    public void SaveIndexes(SqlTable table, IndexInfo[] indexes)
    {
      CacheIndexes(cacheKey, table, indexes, schemaDuration);
    }

    public void SaveProcedureParameters(SqlTable table, SpParameterInfo[] parameters)
    {
      CacheProcedureParameters(cacheKey, table, parameters, schemaDuration);
    }

    public ColumnInfo[] GetColumns(SqlTable table)
    {
      return LoadColumns(cacheKey, table, schemaDuration) as Array as ColumnInfo[];
    }

    public IndexInfo[] GetIndexes(SqlTable table)
    {
      return LoadIndexes(cacheKey, table, schemaDuration) as Array as IndexInfo[];
    }

    public SpParameterInfo[] GetProcedureParameters(SqlTable table)
    {
      return LoadProcedureParameters(cacheKey, table, schemaDuration) as Array as SpParameterInfo[];
    }

    /// <summary>
    /// Created on first request with no inner access and bound to the source connection. Later
    /// calls return the same instance until the manager is discarded.
    /// </summary>
    public DelegatingDataAccess2 GetMetadataCache()
    {
      if (metadataCache == null)
      {
        metadataCache = new DelegatingDataAccess2(null);
        metadataCache.SetConnection(state.Source);
      }
      return metadataCache;
    }

    /// <summary>
    /// Creates the temporary SQLite database.
    /// </summary>
    /// <returns></returns>
    public CacheDataAccess CreateTempDatabase()
    {
      // A missing or empty tempdblocation property gives an in-memory SQLite database through
      // ":memory:", so nothing is written to disk.
      object tdblocation = state.Source.GetConnectionProperty("tempdblocation");
      try
      {
        if (!(tdblocation is String) || ((tdblocation as string).Length == 0))
        {
          tdblocation = ":memory:";
        }

        tempAccess = new CacheDataAccess(SqliteProviderName, "data source=file:" + (tdblocation as string));
        tempAccess.SetConnection(state.Source);
        // Primary keys are not enforced in the temp database, so duplicate keys can be inserted
        // there.
        object options = new CacheConfig();
        (options as CacheConfig).EnforcePrimaryKeysEnabled = false;
        tempAccess.ApplyOptions(options as CacheConfig);
        tempAccess.OpenConnection();
      }
      catch (Exception fx)
      {
        // Failures are logged at level 3 and rethrown as a ConnectionException carrying the
        // message. The success message is logged only after the connection has opened.
        state.Source.LogMessage("Temp database creation failed. Error: " + StringUtil.cP(fx), 3);
        throw ErrorFactory2.Y("ConnectionException", "Temp database creation failed. Error: {0}", new object[] { StringUtil.cP(fx) });
      }
      state.Source.LogMessage("Temp database created successfully.", 3);
      return tempAccess;
    }

    /// <summary>
    /// Returns null when opening throws or when the helper returns something other than a
    /// QueryConnection, so callers must check for null.
    /// </summary>
    public QueryConnection OpenCacheDatabase(String provider, String connectionString)
    {
      object connection = null;
      try
      {
        connection = CacheDatabaseHelper.c(provider, connectionString, GetCacheOptions());
      }
      catch (Exception)
      {
        connection = null;
      }

      return (connection as QueryConnection);
    }

    public void DisposeCacheDatabase(QueryConnection connection)
    {
      if (connection != null)
      {
        connection.Dispose();
      }
    }

    /// <summary>
    /// Returns null for bad arguments: no table, a schema with length 0, or no connection. It
    /// returns an empty list when the table is missing or reading fails.
    /// </summary>
    public TypedList<MIRORELItem> ReadCachedRecords(QueryConnection connection, SqlTable table, String filter)
    {
      TypedList<MIRORELItem> t = new TypedList<MIRORELItem>(); /* returned */
      if (table == null || ValueHelper.MeasureStringLength<string>(table.GetSchema(), 160, 181) == 0 || connection == null)
      {
        return null;
      }
      if (filter == null)
      {
        filter = "";
      }

      String tableName = table.GetName();
      // Unlike ReplaceCachedRows, only one case option applies here, upper case first. The filter
      // value gets the same treatment as the table name so it matches stored tablename values.
      if (GetCacheOptions().StoresUpperCaseIdentifiersEnabled)
      {
        tableName = MelmeTro.unauth_rst.NormalizeName<String>(tableName, 237, 187);
        filter = MelmeTro.unauth_rst.NormalizeName<String>(filter, 684, 762);
      }
      else
      if (GetCacheOptions().StoresLowerCaseIdentifiersEnabled)
      {
        tableName = MelmeTro.includes.infoModal_rst.GetPathPart<String>(tableName, 937, 926);
        filter = MelmeTro.includes.infoModal_rst.GetPathPart<String>(filter, 961, 1014);
      }
      // The table is rebuilt with the adjusted name in both name positions, keeping catalog and
      // schema.
      table = new SqlTable(table.GetCatalog(), table.GetSchema(), tableName, tableName);

      try
      {
        if (CacheDatabaseHelper.U(connection, table, GetCacheSchema()))
        { /* table exists in result */
          if (filter != null && filter.Length > 0)
          {
            // The filter value is wrapped as a comparison on the quoted tablename column, with
            // quotes doubled, and an empty filter selects all rows.
            filter = connection.QuoteIdentifier2("tablename") + "= '" + filter.Replace("'", "''") + "'";
          }

          System.IComparable query = null;
          query = CacheDatabaseHelper.S(connection, table, filter);

          connection.PrepareCommand(query as string, false);
          connection.ExecuteReader();

          while (connection.ReadRow())
          { /* extract rows */
            MIRORELItem newRow = new AttributeItem(new FeedElement());
            ((AttributeItem)newRow).SetWritable(true);
            var fieldLen = connection.GetFieldCount();
            for (var i = 0; i < fieldLen; i++)
            {
              // Null and DBNull are stored as an empty string, and every value is converted to
              // text before SetAttr.
              object v = connection.GetValue(i);
              if (v == null || v == System.DBNull.Value)
              {
                v = "";
              }
              newRow.SetAttr(connection.GetString(i), ValueHelper2.ConvertToString<object>(v, '\u0304', 807));
            }
            t.Add(newRow);
          }
        }
      }
      catch (Exception)
      { /* no data */
        // On any failure the partial list is cleared and CacheDatabaseHelper.S is called for the
        // table, ignoring its own errors. The caller then sees an empty list.
        t.Clear();
        try
        {
          CacheDatabaseHelper.S(connection, table); /* clean-up */
        }
        catch (Exception)
        {
        }
      }

      return t;
    }

    /// <summary>
    /// Creates the table when missing and inserts every row as parameterized text. It returns true
    /// only when all inserts succeed.
    /// </summary>
    public bool WriteCachedRecords(QueryConnection connection, SqlTable table, TypedList<MIRORELItem> rows)
    {
      String tableName = table.GetName();
      if (GetCacheOptions().StoresUpperCaseIdentifiersEnabled)
      {
        tableName = MelmeTro.unauth_rst.NormalizeName<String>(tableName, 208, 134);
      } else
      if (GetCacheOptions().StoresLowerCaseIdentifiersEnabled) {
        tableName = MelmeTro.includes.infoModal_rst.GetPathPart<String>(tableName, 237, 218);
      }
      // The table is rebuilt with the case-adjusted name, matching what ReadCachedRecords looks
      // up.
      table = new SqlTable(table.GetCatalog(), table.GetSchema(), tableName, tableName);
      bool result = false;
      object prefix = connection.GetParameterPrefix();
      int suffix = 1;

      if (connection != null && rows != null && rows.GetCount() != 0 && table != null && !MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>(table, "", 140, 243))
      {
        try
        {
          String fullCreateTable = "";
          String fullInsertColumns = "";
          String fullInsertValues = "";
          {
            ObjectStack2 columns = new ObjectStack2();
            // The column set comes only from the first row's attribute names, and every row is
            // read in that order. For columns A and B with prefix "@" the insert is INSERT INTO t
            // (A, B) VALUES (@p1, @p2), with the names quoted by QuoteIdentifier2.
            foreach (String column in rows.Get(0).ListAttrs())
            {
              if (fullCreateTable.Length > 0)
              {
                fullCreateTable += ",";
                fullInsertColumns += ",";
                fullInsertValues += ",";
              }

              columns.Add(column);
              // Every column is declared with the connection's "string" type of size 2000,
              // whatever the source type was.
              fullCreateTable += connection.QuoteIdentifier2(column) + " " + connection.FormatValue("string", 2000);
              fullInsertColumns += connection.QuoteIdentifier2(column);
              fullInsertValues += prefix + "p" + suffix++;
            }

            String insertQuery = "INSERT INTO " + connection.GetTableName(table) + " (" + fullInsertColumns + ") VALUES (" + fullInsertValues + ")";
            String createQuery = "CREATE TABLE " + connection.GetTableName(table) + " (" + fullCreateTable + ")";
            // An existing table is reused as is, so its columns must match the first row's
            // attributes for the inserts to succeed.
            if (!CacheDatabaseHelper.U(connection, table, GetCacheSchema()))
            {
              CacheDatabaseHelper.J(connection, createQuery);
            }

            using (var enm = rows.GetTypedEnumerator())
            {
              while (enm.MoveNext())
              {
                MIRORELItem row = enm.Current;
                ObjectStack2 values = new ObjectStack2();
                for (var i = 0; i < columns.GetCount(); i++)
                {
                  string column = (string)columns.ReadAt(i);
                  string value = row.GetAttr(column);
                  values.Add(value);
                }
                CacheDatabaseHelper.i(connection, insertQuery, values);
              }
            }
          }
          result = true;
        }
        catch (Exception)
        {
          // On failure CacheDatabaseHelper.S is called for the table and false is returned. Rows
          // inserted before the error are not counted as success.
          if (connection != null)
          {
            CacheDatabaseHelper.S(connection, table);
          }
        }
      }

      return result;
    }


    /// <summary>
    /// Clears the expired items of all caches.
    /// </summary>
    public void ResetCache()
    {
      // Uses the fixed 7200-second lifetime, not schemaDuration.
      ClearExpired(SqlCacheManager.SchemaCacheDuration);
    }

    /// <summary>
    /// Returns the path of the cache file.
    /// </summary>
    /// <returns></returns>
    public String GetCacheFilePath()
    {
      // ValidateLocation runs before any path is computed.
      state.Source.ValidateLocation();

      object value = "";
      String name = state.Source.GetLocation();

      String n = StringUtil.Ru(name);
      Object v = state.Source.ResolveFilePath(state.Source.GetLocation(), false);
      if (!StringUtil.aR(n))
      {
        // When StringUtil.aR is false for the derived location, the path is that location combined
        // with cacheFileName and no probing happens.
        value = StringUtil.P(n, cacheFileName);
      }
      else
      {
        if (!StringUtil.aR(v as string))
        {
          StringUtil.P(v as string, cacheFileName);
        }

        // "cache.db" is the name used by the fallback when reading the assembly name fails before
        // name is reassigned.
        name = "cache.db";
        var useCache = false;
        FileStream stream = null;
        // The probe runs under the shared lock. It opens or creates the assembly-named file to
        // prove the location is writable, then the finally block closes and deletes it, so the
        // path returned refers to a file that does not exist yet.
        lock (syncRoot)
        {
          try
          {
            try
            {
              Assembly assembly = JsonDocumentWriter.GetCallerAssembly(150, 246);
              name = EvdeFen.Sql.SqlOperationColumn.h<AssemblyName>(EcCurve.GetAssemblyName<Assembly>(assembly, 506, 479), '\u02B3', 707) + ".db";
              // Assemblies loaded from the global assembly cache skip the probe, so they always
              // use the ApplicationData fallback with the assembly-based name.
              if (!assembly.GlobalAssemblyCache)
              {
                value = state.Source.ResolveFilePath(name, true);
                stream = File.Open(value as string, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                useCache = true;
              }
            }
            catch (Exception)
            {
            }
          }
          finally
          {
            if (stream != null)
            {
              stream.Close();
              try
              {
                File.Delete(value as string);
              }
              catch
              {
              }
            }
          }
        }
        // Fallback when the probe failed. The file goes under ApplicationData\EvdeFen, and the
        // folder is created if needed. On failure an empty string is returned.
        if (!useCache)
        {
          try
          {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EvdeFen");
            value = Path.Combine(folder, name);
            if (!Directory.Exists(folder))
            {
              Directory.CreateDirectory(folder);
            }
          }
          catch (Exception)
          {
            value = "";
          }
        }
      }
      return value as string;
    }

    /// <summary>
    /// A non-string or empty cacheprovider property falls back to the SQLite provider name.
    /// </summary>
    public String GetCacheProvider()
    {
      object t = null;
      t = state.Source.GetConnectionProperty("cacheprovider");
      if (!(t is string) || ((t as string).Length <= 0))
      {
        return SqliteProviderName;
      }
      else
      {
        return (t as string);
      }
    }

    /// <summary>
    /// An explicit cacheconnection is returned as given. Only when StringUtil.aR holds for it and
    /// the provider matches the SQLite name after GetPathPart is a "data source=file:" string
    /// built.
    /// </summary>
    public String GetCacheConnectionString()
    {
      String provider = GetCacheProvider();
      object cacheConnection = state.Source.GetConnectionProperty("cacheconnection");

      if (StringUtil.aR(cacheConnection as string))
      {
        if (MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(provider, 755, 708), MelmeTro.includes.infoModal_rst.GetPathPart<string>(SqliteProviderName, 623, 600), 69, 56))
        {
          // The cachelocation property is used first. Otherwise the computed file path is stored
          // back as cachelocation so later calls reuse it instead of probing again.
          cacheConnection = GetCacheLocation();
          if (StringUtil.aR(cacheConnection as string))
          {
            cacheConnection = GetCacheFilePath();
            state.Source.StoreConnectionProperty("cachelocation", cacheConnection as string);
          }

          // When NameValidator.N accepts the location, cacheFileName is appended with
          // FileItem.Separator to form a file path.
          if (NameValidator.N<String>((cacheConnection as string), 531, '\u0228'))
          {
            cacheConnection = (cacheConnection as string) + FileItem.Separator + cacheFileName;
          }

          cacheConnection = "data source=file:" + (cacheConnection as string);
        }
      }

      return cacheConnection as string;
    }

    public string GetCacheLocation()
    {
      // The raw property is passed through ResolveLocationPath before being returned.
      object location = state.Source.GetConnectionProperty("cachelocation");
      location = ApiServerConnectionBase.ResolveLocationPath(location as string);

      return (string)location;
    }

    /// <summary>
    /// Parses the current connection string on every call, so changed properties take effect at
    /// once. A parse failure yields a default CacheConfig instead of an exception.
    /// </summary>
    public CacheConfig GetCacheOptions()
    {
      CacheConfig users = null;
      try
      {
        users = CacheConfig.ParseConfig(state.Source.GetConnectionString(false));
      }
      catch (Exception)
      {
        users = new CacheConfig();
      }
      return users;
    }

    private void CacheCatalogs(String key, String[] catalogs, int duration)
    {
      // Null or empty arrays are ignored. Each Cache method always writes to the shared cache for
      // the key and also writes to catalogCache when duration is 0, mirroring how the Load methods
      // choose their source.
      if (catalogs == null || catalogs.Length == 0)
      {
        return;
      }
      var t = GetMetadataCacheFor(key, state.Source);
      t.RemoveTableNames(catalogs);

      // The catalogs are passed to RemoveTableNames on both stores.
      if (duration == 0) {
        catalogCache.RemoveTableNames(catalogs);
      }

      state.Source.LogMessage("Caching " + catalogs.Length + " catalogs.", 2);
    }

    private string[] LoadCatalogs(String key, int duration)
    {
      object c;
      // A nonzero duration reads the shared cache with that duration. The value 0 reads
      // catalogCache with the fixed 7200 seconds, and a non-array result returns null.
      if (duration != 0)
      {
        c = GetMetadataCacheFor(key, state.Source).GetTableNames(duration);
      }
      else
      {
        c = catalogCache.GetTableNames(SqlCacheManager.SchemaCacheDuration);
      }
      if (c is string[])
      {
        state.Source.LogMessage("Retrieved " + ((string[])c).Length + " cached catalog.", 2);
      }
      return c as string[];
    }

    /// <summary>
    /// The placeholder texts in these two helpers are used only in log messages.
    /// </summary>
    private string CatalogLabel(String catalog)
    {
      return (catalog == null) ? "(NoCatalogSpecified)" : catalog;
    }

    private string SchemaLabel(String schema)
    {
      return (schema == null) ? "(NoSchemaSpecified)" : schema;
    }

    private void CacheSchemas(String key, String catalog, SchemaInfo[] schemas, int duration)
    {
      // Nothing is stored when the schema array or the catalog is null or empty.
      if (schemas == null || schemas.Length == 0 || catalog == null || catalog.Length == 0)
      {
        return;
      }

      var q = GetMetadataCacheFor(key, state.Source);
      q.RegisterSchemas(catalog, schemas);

      if (duration == 0)
      {
        catalogCache.RegisterSchemas(catalog, schemas);
      }

      state.Source.LogMessage("Caching " + schemas.Length + " schemas of the catalog " + CatalogLabel(catalog) + ".", 2);
    }

    private SchemaInfo[] LoadSchemas(String key, String catalog, int duration)
    {
      object s = catalog == null ? null : catalog;
      object t;
      if (duration != 0)
      {
        t = GetMetadataCacheFor(key, state.Source).GetSchemas(s as string, duration);
      }
      else
      {
        t = catalogCache.GetSchemas(s as string, SqlCacheManager.SchemaCacheDuration);
      }

      // Found arrays pass through SqlMetadataHelper.CloneSchemas before being logged and returned.
      if (t is SchemaInfo[])
      {
        t = SqlMetadataHelper.CloneSchemas(t as SchemaInfo[]);
        state.Source.LogMessage("Retrieved " + (t as SchemaInfo[]).Length + " cached schema of the catalog " + CatalogLabel(catalog) + ".", 2);
      }
      return t as SchemaInfo[];
    }

    /// <summary>
    /// Caches tables and views
    /// </summary>
    private void CacheTables(String key, String catalog, String schema, String like, TableInfo[] tables, CacheObjectKind kind, int duration)
    {
      // Only a null array is skipped. An empty array is still registered, so an empty lookup
      // result is cached.
      if (tables == null)
      {
        return;
      }

      var cache = GetMetadataCacheFor(key, state.Source);
      // Kind n registers the array and logs it as tables. Kind v passes it to RemoveTables and
      // logs it as views. Any other kind stores and logs nothing.
      if (kind == CacheObjectKind.n)
      {
        cache.RegisterTables(catalog, schema, like, tables);
        if (duration == 0)
        {
          catalogCache.RegisterTables(catalog, schema, like, tables);
        }
        state.Source.LogMessage(ValueHelper2.ConvertToString<object>(new TextBuilder().Append("Caching ").Append(tables.Length).Append(" tables for ").Append(CatalogLabel(catalog)).Append(".").Append(SchemaLabel(schema)), '\u03A9', 906), 2);
      }
      else if (kind == CacheObjectKind.v)
      {
        cache.RemoveTables(catalog, schema, like, tables);
        if (duration == 0)
        {
          catalogCache.RemoveTables(catalog, schema, like, tables);
        }
        state.Source.LogMessage(ValueHelper2.ConvertToString<object>(new TextBuilder().Append("Caching ").Append(tables.Length).Append(" views for ").Append(CatalogLabel(catalog)).Append(".").Append(SchemaLabel(schema)), 'o', 76), 2);
      }
    }

    private void CacheProcedures(String key, String catalog, String schema, String like, SpInfo[] procedures, int duration)
    {
      // Only a null array is skipped, so an empty procedure list is still cached.
      if (procedures == null)
      {
        return;
      }

      var t = GetMetadataCacheFor(key, state.Source);
      t.RegisterProcedures(catalog, schema, like, procedures);
      if (duration == 0) {
        catalogCache.RegisterProcedures(catalog, schema, like, procedures);
      }

      state.Source.LogMessage(ValueHelper2.ConvertToString<object>(new TextBuilder().Append("Caching ").Append(procedures.Length).Append(" procedure for ").Append(CatalogLabel(catalog)).Append(".").Append(SchemaLabel(schema)), '\u0203', 544), 2);
    }

    private void CacheColumns(String key, SqlTable table, ColumnInfo[] columns, int duration)
    {
      // The entry key is the full table name after NormalizeName. LoadColumns applies the same
      // normalization, so lookups match what was stored.
      if (columns == null || columns.Length == 0 || table == null || ValueHelper.MeasureStringLength<string>(table.GetName(), 902, 915) == 0)
      {
        return;
      }

      var q = GetMetadataCacheFor(key, state.Source);
      q.SetColumns(MelmeTro.unauth_rst.NormalizeName<String>(table.GetFullName(), 404, 450), columns);
      if (duration == 0) {
        catalogCache.SetColumns(MelmeTro.unauth_rst.NormalizeName<String>(table.GetFullName(), 145, 199), columns);
      }
      state.Source.LogMessage("Caching " + columns.Length + " columns of the table " + table.GetName() + ".", 5);
    }

    private void CacheIndexes(String key, SqlTable table, IndexInfo[] indexes, int duration)
    {
      // Same keying as columns: the full table name after NormalizeName, with nothing stored for
      // empty input.
      if (indexes == null || indexes.Length == 0 || table == null || ValueHelper.MeasureStringLength<string>(table.GetName(), 988, 969) == 0)
      {
        return;
      }

      var q = GetMetadataCacheFor(key, state.Source);
      q.SetIndexes(MelmeTro.unauth_rst.NormalizeName<String>(table.GetFullName(), 214, 128), indexes);
      if (duration == 0) {
        catalogCache.SetIndexes(MelmeTro.unauth_rst.NormalizeName<String>(table.GetFullName(), 956, 1002), indexes);
      }
      state.Source.LogMessage("Caching " + indexes.Length + " indexes of the table " + table.GetName() + ".", 5);
    }

    private void CacheProcedureParameters(String key, SqlTable table, SpParameterInfo[] parameters, int duration)
    {
      // The procedure's full name is the key. A non-string or empty name, or no parameters, stores
      // nothing.
      object parentName = table.GetFullName();
      if (parameters == null || parameters.Length == 0 || !(parentName is string) || (parentName as string).Length == 0)
      {
        return;
      }

      var q = GetMetadataCacheFor(key, state.Source);
      q.SetProcedureParameters(MelmeTro.unauth_rst.NormalizeName<String>(parentName as string, 801, 887), parameters);
      if (duration == 0)
      {
        catalogCache.SetProcedureParameters(MelmeTro.unauth_rst.NormalizeName<String>(parentName as string, 656, 710), parameters);
      }
      state.Source.LogMessage("Caching " + parameters.Length + " parameters of the procedure " + (parentName as string) + ".", 5);
    }

    private TableInfo[] LoadTables(String key, SchemaInfo schema, String like, CacheObjectKind kind, int duration)
    {
      // A null schema returns null without a lookup. A kind other than n or v also returns null.
      if (schema == null)
      {
        return null;
      }

      object x = null;
      if (kind == CacheObjectKind.n)
      {
        if (duration != 0)
        {
          x = GetMetadataCacheFor(key, state.Source).GetTables(schema.GetCatalogName(), schema.GetSchemaName(), like, duration) as Array;
        }
        else
        {
          x = catalogCache.GetTables(schema.GetCatalogName(), schema.GetSchemaName(), like, SqlCacheManager.SchemaCacheDuration) as Array;
        }
      }
      else if (kind == CacheObjectKind.v)
      {

        if (duration != 0)
        {
          x = GetMetadataCacheFor(key, state.Source).GetViews(schema.GetCatalogName(), schema.GetSchemaName(), like, duration) as Array;
        }
        else
        {
          x = catalogCache.GetViews(schema.GetCatalogName(), schema.GetSchemaName(), like, SqlCacheManager.SchemaCacheDuration) as Array;
        }
      }
      if (x is TableInfo[])
      {
        state.Source.LogMessage("Retrieved " + (x as TableInfo[]).Length + " cached table of " + (schema.GetCatalogName() == null ? "NULL" : schema.GetCatalogName())
          + "." + (schema.GetSchemaName() == null ? "NULL" : schema.GetSchemaName()), 2);
      }
      return x as TableInfo[];
    }

    private SpInfo[] LoadProcedures(SchemaInfo schema, String like, String key, int duration)
    {
      // A null schema returns null. Otherwise the source is chosen by duration as in the other
      // Load methods.
      if (schema == null)
      {
        return null;
      }

      object c = null;
      if (duration != 0)
      {
        c = GetMetadataCacheFor(key, state.Source).GetProcedures(schema.GetCatalogName(), schema.GetSchemaName(), like, duration) as Array;
      }
      else
      {
        c = catalogCache.GetProcedures(schema.GetCatalogName(), schema.GetSchemaName(), like, SqlCacheManager.SchemaCacheDuration) as Array;
      }
      if (c is SpInfo[])
      {
        state.Source.LogMessage("Retrieved " + (c as SpInfo[]).Length + " cached procedure of " + (schema.GetCatalogName() == null ? "NULL" : schema.GetCatalogName())
          + "." + (schema.GetSchemaName() == null ? "NULL" : schema.GetSchemaName()), 2);
      }

      return c as SpInfo[];
    }

    private ColumnInfo[] LoadColumns(String key, SqlTable table, int duration)
    {
      Array a = null;
      if (duration != 0)
      {
        a = GetMetadataCacheFor(key, state.Source).GetColumns(MelmeTro.unauth_rst.NormalizeName<String>(table.GetFullName(), 19, 69), duration) as Array;
      }
      else
      {
        a = catalogCache.GetColumns(MelmeTro.unauth_rst.NormalizeName<String>(table.GetFullName(), 835, 789), SqlCacheManager.SchemaCacheDuration) as Array;
      }

      if (a is ColumnInfo[])
      {
        // Found columns pass through SqlMetadataHelper.CloneColumns before being logged and
        // returned. A miss returns null.
        a = SqlMetadataHelper.CloneColumns(a as ColumnInfo[]);
        state.Source.LogMessage("Retrieved " + (a as ColumnInfo[]).Length + " cached columns of the table " + table.GetName() + ".", 5);
      }

      object v = a;
      return v as Array as ColumnInfo[];
    }

    private IndexInfo[] LoadIndexes(String key, SqlTable table, int duration)
    {
      Array a = null;
      if (duration != 0)
      {
        a = GetMetadataCacheFor(key, state.Source).GetIndexes(MelmeTro.unauth_rst.NormalizeName<String>(table.GetFullName(), 441, 495), duration) as Array;
      }
      else
      {
        a = catalogCache.GetIndexes(MelmeTro.unauth_rst.NormalizeName<String>(table.GetFullName(), 339, 261), SqlCacheManager.SchemaCacheDuration) as Array;
      }
      if (a is IndexInfo[])
      {
        // Found indexes pass through SqlMetadataHelper.CloneIndexes. A miss returns null.
        a = SqlMetadataHelper.CloneIndexes(a as IndexInfo[]);
        state.Source.LogMessage("Retrieved " + (a as IndexInfo[]).Length + " cached indexes of the table " + table.GetName() + ".", 5);
      }

      object v = a;
      return v as Array as IndexInfo[];
    }

    private SpParameterInfo[] LoadProcedureParameters(String key, SqlTable table, int duration)
    {
      object l = table.GetFullName();
      Array a = null;
      if (duration != 0)
      {
        a = GetMetadataCacheFor(key, state.Source).GetProcedureParameters(MelmeTro.unauth_rst.NormalizeName<String>(l as string, 100, 50), duration) as Array;
      }
      else
      {
        a = catalogCache.GetProcedureParameters(MelmeTro.unauth_rst.NormalizeName<String>(l as string, 197, 147), SqlCacheManager.SchemaCacheDuration) as Array;
      }
      if (a is SpParameterInfo[])
      {
        // Found parameters pass through SqlMetadataHelper.CloneParameters. The direct cast at the
        // end passes null through for a miss.
        a = SqlMetadataHelper.CloneParameters(a as SpParameterInfo[]);
        state.Source.LogMessage("Retrieved " + (a as SpParameterInfo[]).Length + " cached parameters of the procedure " + (l as string) + ".", 5);
      }

      var p = a;
      return (SpParameterInfo[])p;
    }

    /// <summary>
    /// Clears all of the cache items in this and all children buffers that are
    /// older than a specified age in seconds.
    /// </summary>
    /// <param name="age">AGE, in seconds, of oldest cached resource.</param>
    private void ClearExpired(int age)
    {
      // Runs under the shared lock so no cache can be registered while the registry is walked.
      lock (syncRoot)
      {
        // Every registered MetadataCache is expired by age only when age is above 0. catalogCache
        // is always expired with 7200 seconds, so age 0 touches only catalogCache.
        if (age > 0)
        {
          using (var enm = (IEnumerator<string>)cacheRegistry.GetKeyCollection().GetEnumerator())
          {
            while (enm.MoveNext())
            {
              String key = enm.Current;
              cacheRegistry.Get2(key).ResetCaches(age);
            }
          }
        }
        catalogCache.ResetCaches(SqlCacheManager.SchemaCacheDuration);
      }
    }

    /// <summary>
    /// Requires a transaction id and rejects an id already open after normalization. It then
    /// registers a new detached access, opens it and starts a transaction on its connection.
    /// </summary>
    private IResultSet OpenTransaction(SqlCacheManager manager, SqlCacheStatement statement)
    {

      if (statement.GetTransactionId() == null || statement.GetTransactionId().Length <= 0)
      {
        throw ErrorFactory2.Y("ExecutionException", "Transaction Id was missing.", new object[] { });
      }
      if (MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(transactions, MelmeTro.unauth_rst.NormalizeName<string>(statement.GetTransactionId(), 987, 909), 896, 959))
      {
        throw ErrorFactory2.Y("ExecutionException", "Transaction [{0}] is already open.", new object[] { statement.GetTransactionId() });
      }

      // The access is built from the given manager's cache options, not this instance's.
      CacheDataAccess cache = manager.CreateDataAccess();
      transactions.Put(MelmeTro.unauth_rst.NormalizeName<string>(statement.GetTransactionId(), 987, 909), cache);
      cache.Detached = true;
      cache.OpenConnection(); // begin

      cache.GetConnection().EnsureTransaction(false);

      return new EmptyResultSet(0);
    }

    private IResultSet CommitTransaction(SqlCacheStatement statement)
    {
      if (statement.GetTransactionId() == null || statement.GetTransactionId().Length <= 0)
      {
        throw ErrorFactory2.Y("ExecutionException", "Transaction Id was missing.", new object[] { });
      }
      // Looks up by the normalized id, so the id may differ in whatever NormalizeName changes from
      // the one used to open it.
      CacheDataAccess cache = transactions.Get2(MelmeTro.unauth_rst.NormalizeName<string>(statement.GetTransactionId(), 632, 558));
      if (cache == null)
      {
        throw ErrorFactory2.Y("ExecutionException", "The transaction [{0}] does not exist.", new object[] { statement.GetTransactionId() });
      }

      // Commit, close and removal happen in that order, so a second commit or rollback on the same
      // id reports that the transaction does not exist.
      cache.CommitTransaction();
      cache.ForceClose();
      transactions.RemoveAndReturn(MelmeTro.unauth_rst.NormalizeName<string>(statement.GetTransactionId(), 608, 566)); /* can only rollback/commit once */

      return new EmptyResultSet(0);
    }

    private IResultSet RollbackTransaction(SqlCacheStatement statement)
    {
      if (statement.GetTransactionId() == null || statement.GetTransactionId().Length <= 0)
      {
        throw ErrorFactory2.Y("ExecutionException", "Transaction Id was missing.", new object[] { });
      }
      CacheDataAccess cache = transactions.Get2(MelmeTro.unauth_rst.NormalizeName<string>(statement.GetTransactionId(), 843, 797));
      if (cache == null)
      {
        throw ErrorFactory2.Y("ExecutionException", "The transaction [{0}] does not exist.", new object[] { statement.GetTransactionId() });
      }

      // Rollback follows the same commit, close and remove order, freeing the id for reuse.
      cache.RollbackTransaction();
      cache.ForceClose();
      transactions.RemoveAndReturn(MelmeTro.unauth_rst.NormalizeName<string>(statement.GetTransactionId(), 656, 710)); /* can only rollback/commit once */

      return new EmptyResultSet(0);
    }

    private void RenameTable(CacheDataAccess access, SqlCacheStatement statement)
    {
      // The renamed table keeps the original catalog and schema, and the new name is used in both
      // name positions.
      SqlTable table = statement.GetTable();
      String newName = statement.GetNewTableName();
      access.RenameTable(table, new SqlTable(table.GetCatalog(), table.GetSchema(), newName, newName));
    }

    /// <summary>
    /// Replicate contents of result set to cache.
    /// </summary>
    private IResultSet ReplicateResults(String key, CacheDataAccess access, SqlCacheStatement statement, QueryParameterCollection parameters)
    {
      // x counts rows processed, including rows that failed under continue-on-error. It becomes
      // the count of the returned result.
      int x = 0;
      bool failed = false;

      SqlTable parent = statement.GetTable();

      SqlBuilder bu = SqlBuilder.CreateBuilder();
      // The cache statement is rebuilt into SQL with the connection's rebuild options, then run
      // with behavior 2 for schema-only statements and 0 otherwise.
      bu.SetBuildOptions(state.Source.GetRebuildOptions());
      bu.SetStatement(statement.GetCacheStatement());
      String sql = bu.Build();

      IResultSet resultSet = ExecuteQuery(sql, parameters, statement.IsSchemaOnly() ? 2 : 0);
      /* get a fresh data source that conforms to the most current cache config */
      CacheConfig users = GetCacheOptions();

      // Each option is on when either the statement or the current cache config enables it.
      // Key-column matching is also forced off when the table is dropped.
      var truncateTable = (statement.IsTruncate() || users.WithTruncateEnabled);
      var dropTable = (statement.IsDropExisting() || users.DropExistingEnabled);
      var autoCommit = (statement.IsAutoCommit() || users.AutoCommitEnabled);
      var keyColumnMatch = !dropTable && (!statement.IsKeepSchema() && (users.AlterSchemaEnabled || statement.IsAlterSchema()));
      var continueOnError = (statement.IsContinueOnError() || users.ContinueOnErrorEnabled);

      {
        // keepExisting overrides the flags above, so an existing cached table is neither dropped,
        // truncated nor altered.
        if (keepExisting)
        {
          dropTable = false;
          truncateTable = false;
          keyColumnMatch = false;
        }
      }

      // Batch replication through a temp table applies only when the statement asks for it and is
      // not schema-only.
      var replicateIndividualRows = ((statement.IsUseTempTable() && !statement.IsSchemaOnly()));
      // Pending keys are reset here, so GetPendingKeys reflects only this run.
      state.Items = new TypedList<string>();

      TextBuilder errs = new TextBuilder();

      try
      {
        // The table is dropped before the insert statement is built and caching starts, so
        // StartCaching recreates it from the result metadata.
        if (dropTable)
        {
          access.DropTable(parent);
        }

        SqlStatement insert = BuildInsertStatement(sql, resultSet);

        if (replicateIndividualRows)
        {
          // The batch processor is installed on the schema cache manager's nested cacheAccess, so
          // InitializeCache must have created that access.
          state.Source.GetSchemaCache().cacheAccess.ConfigOverride = new BatchProcessor(access, resultSet.GetMetadata(), statement);
          state.Source.GetSchemaCache().cacheAccess.ConfigOverride.ProcessStatement((SqlStatement)statement);
          state.Source.GetSchemaCache().cacheAccess.Detached = true;
        }

        access.StartCaching(parent, insert, resultSet.GetMetadata(), keyColumnMatch, autoCommit, keepExisting);
        if (truncateTable)
        { /* clears cache items */
          // Truncation happens after StartCaching, so the table already exists when its rows are
          // deleted.
          access.DeleteAllRows();
        }

        var bb = -1;
        // The first key column index is recorded only when the table is named in the
        // ReplicateQueryIndividualRecords list, from config or the connection property. Otherwise
        // bb stays -1 and no keys are collected.
        if (SqlCacheManager.ShouldReplicateIndividually(parent.GetName(), state.Source.GetConnectionProperty("ReplicateQueryIndividualRecords")))
        {
          for (var i = 0; i < ResultSetHelper.GetColumnCount(resultSet); i++)
          {
            if (ResultSetHelper.IsKeyColumn(access, resultSet, i))
            {
              bb = i;
              break;
            }
          }
        }

        var hasRow = resultSet.Next();
        while (hasRow)
        {
          // A cleared flag for this key stops replication with an exception, which routes through
          // the failure path and rolls back.
          if (key != null && !ResultCacheManager.GetFlag(key))
          {
            throw new System.Exception("Operation interrupted.");
          }
          if (bb != -1)
          {
            state.Items.Add(ValueHelper2.ConvertToString<object>(ResultSetHelper.GetConvertedValue(resultSet, bb), '\u008E', 173));
          }
          if (replicateIndividualRows)
          {
            // In batch mode AddRow both stores the row and advances the result set, returning
            // whether another row exists.
            hasRow = state.Source.GetSchemaCache().cacheAccess.ConfigOverride.AddRow(resultSet, true);
          }
          else
          {
            try
            {
              // After a drop or truncate the table is known to be empty, so rows are inserted
              // directly. Otherwise ApplyResultSet handles rows that may already exist.
              if (truncateTable || dropTable)
              { /* data removed via truncate */
                access.ApplyInsert(resultSet);
              }
              else
              {
                access.ApplyResultSet(resultSet);
              }
            }
            catch (System.Exception ex)
            {
              // With continue-on-error, each failure is recorded with its 1-based row number and
              // the loop goes on. For example, failures on rows 2 and 5 produce two entries.
              if (continueOnError)
              {
                errs.Append("Failed to cache row [").Append(x + 1).Append("] ")
                  .Append(StringUtil.cP(ex)).Append(MelmeTro.src.listSchemaColumns_mirorel.GetHostInfo(169, '\u0088'));
              }
              else
              {
                throw ex;
              }
            }

            hasRow = resultSet.Next();
          }

          x++;

          ResultCacheManager.IncrementCount(key, 1); /* report progress with 1 record cached */

        }
        // Collected row errors are raised as one exception after the loop, so the run still counts
        // as failed and the change set is not committed.
        if (errs.Length > 0)
        {
          throw new System.Exception(ValueHelper2.ConvertToString<object>(errs, '\u0378', 859));
        }
        failed = false;

      }
      catch (System.Exception ex)
      {
        System.Exception cex = ex;
        // The affected-row count is added to the message only when the statement itself requests
        // auto-commit, not when the config alone enables it.
        if (x > 0 && statement.IsAutoCommit())
        {
          cex = new System.Exception(StringUtil.cP(ex) + " Cache update affected: " + x + ".");
        }
        state.Source.LogMessage("Cache failed: " + StringUtil.cP(cex), 0);
        failed = true;
        throw cex;
      }
      finally
      {
        /* either commit or rollback of future row additions */
        try
        {
          // On failure, a prepared batch processor releases its transaction, drops its temp table
          // when IsOk, and is cleaned up and detached. On success any processor merges its results
          // before being detached.
          if (failed)
          {
            /* close replication table */
            if (state.Source.GetSchemaCache().cacheAccess.ConfigOverride != null && state.Source.GetSchemaCache().cacheAccess.ConfigOverride.IsPrepared)
            {
              state.Source.GetSchemaCache().cacheAccess.ConfigOverride.ReleaseTransaction();
              if (state.Source.GetSchemaCache().cacheAccess.ConfigOverride.IsOk)
              {
                state.Source.GetSchemaCache().cacheAccess.ConfigOverride.DropTempTable(state.Source.GetSchemaCache().cacheAccess.ConfigOverride.TempTable);
              }

              state.Source.GetSchemaCache().cacheAccess.ConfigOverride.Cleanup();
              state.Source.GetSchemaCache().cacheAccess.ConfigOverride = null;
            }
          }
          else
          {
            if (state.Source.GetSchemaCache().cacheAccess.ConfigOverride != null)
            {
              /* closes temporary tables */
              state.Source.GetSchemaCache().cacheAccess.ConfigOverride.CommitMerge(false);
              state.Source.GetSchemaCache().cacheAccess.ConfigOverride = null;
            }
          }
        }
        finally
        {
          // Runs even when the batch cleanup throws, so the change set is always finished,
          // committed only when nothing failed.
          access.FinishChangeSet(!failed);
        }

        resultSet.Close();
      }

      return new EmptyResultSet(x);
    }

    /// <summary>
    /// Cacheable statements are put into cache mode 1 before running.
    /// </summary>
    private IResultSet ExecuteQuery(String sql, QueryParameterCollection parameters, int behavior)
    {
      BaseDataStatement statement = new CacheStatementFactory().CreateStatement(state.Source, 1, sql);
      if (statement is CacheableStatement)
      {
        ((CacheableStatement)statement).SetCacheMode(1);
      }
      statement.SetBehavior(behavior);
      return statement.ExecuteQuery2(parameters);
    }


    /// <summary>
    /// Returns the SqlStatement that describes the rows of the
    /// result set.
    /// </summary>
    /// <param name="sql"></param>
    /// <param name="resultSet"></param>
    /// <returns></returns>
    private SqlStatement BuildInsertStatement(String sql, IResultSet resultSet)
    {

      // A result set that carries its own statement supplies it directly. Otherwise the SQL is
      // parsed, any asterisk select is expanded against the result, and columns are resolved from
      // the result metadata.
      if (resultSet is ResultSetBase)
      {
        return ((ResultSetBase)resultSet).GetStatement() as SqlStatement;
      }
      SqlParser parser = SqlParser.Parse(sql);
      if (parser.GetSelect() != null && parser.GetSelect().IsAsteriskQuery())
      {
        parser = AsteriskExpander.ExpandWildcards(parser, resultSet);
      }

      ISqlQueryVisitor m = new ColumnMetadataResolver(state.Source, (FormulaLookup)null, new ColumnInfoCollection(resultSet.GetMetadata()));
      parser.GetStatement().Accept((ColumnMetadataResolver)m);
      return parser.GetStatement();
    }

    /// <summary>
    /// Returns the database type to use for caching.
    /// </summary>
    /// <returns></returns>
    private CacheDbType GetCacheDbType()
    {
      // A missing or empty cachedbtype returns CacheDbType.a. Names compare ordinally, ignoring
      // case, and an unrecognized name throws a ConnectionException.
      object s = state.Source.GetConnectionProperty("cachedbtype");
      CacheDbType result = CacheDbType.a;
      if (!(s is string) || ((s as string).Length <= 0))
      {
        return result;
      }

      if (ByteConverter.EqualsOrdinalIgnoreCase(s as string, "MySQL"))
      {
        return CacheDbType.w;
      }
      else
      if (ByteConverter.EqualsOrdinalIgnoreCase(s as string, "SQLServer"))
      {
        return CacheDbType.v;
      }
      else
      if (ByteConverter.EqualsOrdinalIgnoreCase(s as string, "Oracle"))
      {
        return CacheDbType.o;
      }
      else
      if (ByteConverter.EqualsOrdinalIgnoreCase(s as string, "PostgreSQL"))
      {
        return CacheDbType.l;
      }
      else
      if (ByteConverter.EqualsOrdinalIgnoreCase(s as string, "Generic"))
      {
        return CacheDbType.a;
      }
      else
      {
        throw ErrorFactory2.Y("ConnectionException", "The value for Cache DB Type was not recognized: [{0}]. Possible values are 'MySQL', 'SQLServer', 'Oracle', and 'Generic'.", new object[] { s });
      }

    }

    /// <summary>
    /// The key is reduced with GetPathPart before the locked lookup. A later caller with the same
    /// reduced key shares the instance, which was created with the first caller's connection.
    /// </summary>
    private static MetadataCache GetMetadataCacheFor(String key, IDataConnection connection)
    {
      String name = MelmeTro.includes.infoModal_rst.GetPathPart<string>(key, 494, 473);
      lock (syncRoot)
      {
        var cached = cacheRegistry.Get2(name);
        if (cached == null)
        {
          cached = new MetadataCache(connection);
          cacheRegistry.Put(name, cached);
        }
        return cached;
      }
    }

    /// <summary>
    /// Builds a comma-separated table list from the ReplicateQueryIndividualRecords config and the
    /// extra value. For example, config "A,B" and extra "C" give "A,B,C", so tableName C returns
    /// true.
    /// </summary>
    public static bool ShouldReplicateIndividually(String tableName, String extra)
    {
      /* restrict replication to specified tables and views */
      String sk = AppConfig.ConfigReader.GetConfigAsString(DbOptions.ReplicateQueryIndividualRecords);

      if (extra != null && !(extra == ""))
      {
        if (!AuthenticatedAesStream.CheckSuffix<String, String>(sk, ",", 99, 92))
        {
          sk = sk + ",";
        }
        sk = sk + extra;
      }

      bool result = false;
      if (sk == null || (sk == ""))
      {
        result = false;
      }
      else
      {
        // Each list entry and the table name pass through GetPathPart before StringsEqual. The
        // scan covers every entry even after a match.
        var sn = (string[])StringUtil.gy(sk, true, ",");
        for (var i = 0; i < sn.Length; i++)
        {
          var sp = sn[i];
          if (MelmeTro.unauth_rst.StringsEqual<String, String>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(sp, 651, 700), MelmeTro.includes.infoModal_rst.GetPathPart<string>(tableName, 382, 329), 567, 586))
          {
            result = true;
          }
        }
      }

      return result;
    }

    /// <summary>
    /// The value is stored in keepExisting, which ReplicateResults uses to suppress drop, truncate
    /// and schema alteration.
    /// </summary>
    public void SetAllowSchemaChanges(bool value)
    {
      keepExisting = value;
    }

    /// <summary>
    /// Returns the cacheSchema setting for this cache.
    /// </summary>
    /// <returns></returns>
    public String GetCacheSchema()
    {
      // The raw cacheschema property is passed to CreateDataAccess and to the table-existence
      // checks in the row helpers.
      return state.Source.GetConnectionProperty("cacheschema");
    }
  }
}
