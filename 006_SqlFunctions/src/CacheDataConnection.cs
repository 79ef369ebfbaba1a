/*
 * Implements the abstract base of a driver connection. It combines a settings bag keyed by
 * lowercased names, the open and close lifecycle around one IDataAccess, and metadata lookups for
 * catalogs, schemas, tables, views, columns, indexes, procedures and parameters. Most lookups read
 * the schema cache in cacheManager when the matching cachemetadata* property or its config default
 * is on, and query the data access on a miss. They then rewrite names per ReturnCatalog,
 * ReturnSchema and UpperCaseIdentifiers and store the result back. Open runs the fixed OpenCore
 * sequence and sets isOpen last; Close disconnects and ResetState wipes settings and lazily built
 * helpers.
 */
using System;
using System.IO;
using System.Data;
using System.Threading;
using System.Collections;
using System.Globalization;
using EvdeFen.Sql;
using System.Collections.Generic;

using SqlFunctions;

namespace SqlFunctions {

  /// <summary>
  /// Abstract base for a data connection; derived classes must supply CreateMetadataProvider, which
  /// no member here calls. All per-connection state lives in instance fields, while InstanceLock
  /// and nextId are shared by every instance.
  /// </summary>
  internal abstract class CacheDataConnection : EvdeFen.Sql.IDataConnection, IResettable, IAttributeSetter {
    public abstract CommandFactory CreateMetadataProvider();

    public CacheDataConnection() : this(null) { }

    /// <summary>
    /// Both constructors end here; the parameterless one passes a null edition. The connection name
    /// comes from the shared sequential counter, and the cache manager is bound back to this
    /// instance. The edition is kept in cultureContext so Open can add it to its log line, which it
    /// leaves out when the edition is null or empty.
    /// </summary>
    public CacheDataConnection(String edition) {
      connectionName = NextInstanceId();
      cacheManager = new CacheManager2(this);
      cultureContext.SetName(edition);
    }

    /// <summary>
    /// Shared by every instance: it guards nextId, and GetIndexes and GetProcedureParameters lock
    /// on it too, so those two calls run one at a time across all connections in the process.
    /// </summary>
    static public object InstanceLock = new Object();
    /// <summary>
    /// Next sequential name to hand out; it starts at 1, so the first connection created is named
    /// "1".
    /// </summary>
    static long nextId = 1;
    
    /// <summary>
    /// The post-increment inside the monitor returns the current counter and advances it without
    /// interleaving with other callers. With nextId at 5, two concurrent calls yield "5" and "6" in
    /// some order and leave 7. The try/finally releases the monitor even if the body throws.
    /// </summary>
    internal static string NextInstanceId() {
      String str = "";
      System.Threading.Monitor.Enter(InstanceLock);
      try {
        str = "" + nextId++;
      } finally {
        System.Threading.Monitor.Exit(InstanceLock);
      }
      return str;
    }
    
    public int LogLevel = -1;
    EvdeFen.Sql.IDataAccess dataAccess = null;
    /// <summary>
    /// Holds every connection setting. SetProperty stores keys lowercased with whitespace removed,
    /// and GetPropertyValue lowercases the name it looks up, so lookups ignore case. ResetState
    /// replaces the table with an empty one.
    /// </summary>
    TypedHashtable<string, object> properties = new TypedHashtable<string, object>();
    CacheManager2 cacheManager = null;
    CultureContext cultureContext = new CultureContext();
    /// <summary>
    /// Used by InitializeLogging to name the log channel when only a log sink is configured.
    /// </summary>
    string instanceId = IdGenerator.NewId();
    /// <summary>
    /// Sequential id from NextInstanceId; it prefixes every logged message and is what the virtual
    /// "_userconnection" property returns.
    /// </summary>
    string connectionName = null;
    EvdeFen.Sql.ILogger logger = null;
    /// <summary>
    /// Becomes true only as the last step of OpenCore, after every setup step succeeded; ResetState
    /// and Reset clear it. While it is false, GetCatalogName and GetSchemaName fall back to
    /// defaults. While it is true, SetConnectionProperty ignores names not starting with "_".
    /// </summary>
    bool isOpen = false;

    ResultState context = null;
    BulkRowsTable bulkRowsTable = null;
    IDelayPolicy logSink = null;
    dbops.RealDbDataContextFactory dataAccessPool = null;
    TraceSink traceSink = null;
    EvdeFen.Sql.DbOption dbOption = null;

    /// <summary>
    /// Both modes keep these defaults unless the emptyvaluemode or nullvaluemode property is
    /// present when ApplyValueModes runs during open.
    /// </summary>
    internal ColumnBehavior EmptyValueMode = ColumnBehavior.EmptyMode;
    internal ColumnBehavior NullValueMode = ColumnBehavior.NullMode;
    // Milliseconds the provider sets while a trial licence nears its end.
    internal int TrialDelay = 0;

    ITransformListener connectionOwner = null;
    FunctionRegistry functions = new FunctionRegistry();
    bool suppressErrors = false;
    /// <summary>
    /// Closed and cleared by CloseActiveConnection, which is the first step of Close.
    /// </summary>
    ResultSetBase activeResultSet = null;

    /// <summary>
    /// Resolution order: the connection property named by the CatalogProperty config entry, or
    /// "catalog" when that entry is empty. A closed connection with no value falls back to the
    /// DefaultCatalog config and then to a built-in name, while an open one with no value yields
    /// "". The result is upper-cased when UpperCaseIdentifiers is on, so with nothing set on a
    /// closed connection the built-in name comes back in capitals.
    /// </summary>
    public string GetCatalogName() {
      String catalogname;
      String catalogProperty = MySqlDbOptions.Config.GetConfigAsString(EvdeFen.Sql.DbOptions.CatalogProperty);
      if ( Utilities.IsNullOrEmpty(catalogProperty) ) {
        catalogname = GetConnectionProperty("catalog");
      } else {
        catalogname = GetConnectionProperty( catalogProperty );
      }
      // Only a closed connection replaces a missing catalog with a default.
      // ApplyDefaultCatalogAndSchema relies on this during OpenCore, while isOpen is still false,
      // and stores the chosen name as the catalog property.
      if ( !isOpen && catalogname == null ) {
        String defaultcatalog = MySqlDbOptions.Config.GetConfigAsString(EvdeFen.Sql.DbOptions.DefaultCatalog);
        if ( !Utilities.IsNullOrEmpty(defaultcatalog) ) {
          catalogname = defaultcatalog;
        } else {
          catalogname = "EvdeFen";
        }
      }
      // A null or empty value becomes "", so the ToUpper below never sees null.
      if ( Utilities.IsNullOrEmpty(catalogname) ) catalogname = "";
      if ( IsUpperCaseIdentifiers() == true) {
        catalogname = catalogname.ToUpper();
      }
      return catalogname;
    }

    /// <summary>
    /// GetSchemaSetting is tried first and yields a value only when AllowMultipleSchemas is
    /// configured. Otherwise the value comes from the property named by the SchemaProperty config,
    /// or from "schema". Unlike GetCatalogName, an open connection can return null here; only a
    /// closed one gets the fixed fallback name. Upper-casing skips null.
    /// </summary>
    public string GetSchemaName() {
      String schemaname = GetSchemaSetting();

      if (String.IsNullOrEmpty(schemaname)) {
        String schemaProperty = MySqlDbOptions.Config.GetConfigAsString(EvdeFen.Sql.DbOptions.SchemaProperty);
        if ( Utilities.IsNullOrEmpty(schemaProperty) ) {
          schemaname = GetConnectionProperty("schema");
        } else {
          schemaname = GetConnectionProperty(schemaProperty);
        }
      }
      if ( !isOpen && schemaname == null ) {
        schemaname = "MySQL";
      }
      if ( IsUpperCaseIdentifiers() == true && schemaname != null) {
        schemaname = schemaname.ToUpper();
      }
      return schemaname;
    }

    public bool IsOpen() {
      return isOpen;
    }

    /// <summary>
    /// An empty or null profile removes every property; otherwise only keys starting with profile
    /// are removed. Keys are stored lowercased and StartsWith compares case-sensitively, so a
    /// prefix containing capitals removes nothing.
    /// </summary>
    protected internal void RemovePropertiesByPrefix(String profile) {
      ListEnumerator keys = properties.GetKeyList();
      while (keys.HasMore()) {
        string key = (string)keys.NextItem();
        if ( !Utilities.IsNullOrEmpty(profile) && !key.StartsWith(profile) ) continue;
        properties.Take(key);
      }
    }

    /// <summary>
    /// Exceptions from closing the result set are swallowed so Close can carry on, and the
    /// reference is dropped either way.
    /// </summary>
    protected internal void CloseActiveConnection() {
      if ( activeResultSet != null ) {
        try {
          activeResultSet.Close();
        } catch (System.Exception) { /*ignore*/
        }
        activeResultSet = null;
      }
    }
    
    /// <summary>
    /// Wraps OpenCore with logging. On failure, the message (with the edition when present) and the
    /// connection string with secrets masked are logged at level 0, and the error is rethrown as a
    /// "ConnectionException". On success the same two lines go out at level 1. When ConnectOnOpen
    /// is true a VerifyConnection round trip follows, so a bad connection fails during Open rather
    /// than on first use.
    /// </summary>
    public virtual void Open() {
      TextBuilder sb = new TextBuilder();
      String edition = cultureContext.GetName();
      try {
        OpenCore();
      } catch (System.Exception e) {
        sb.TO("Failed to open MySQL connection. Version: [17.0.6656.0].");
        if(!Utilities.IsNullOrEmpty(edition)) sb.TO(" Edition: [" + edition + "].");
        SetAttribute(sb.ToString(), 0);
        // The second argument masks secret values, keeping them out of the log.
        SetAttribute("Connection String: " + this.BuildConnectionString(false, true), 0);
        throw new NamedException("ConnectionException", ErrorFormatter.k(e));
      }
      sb.TO(MessageCatalog.Format("Opened {0} connection. Version: {1}.", new object[]{"MySQL", "17.0.6656.0"}));
      if(!Utilities.IsNullOrEmpty(edition)) sb.TO(" " + MessageCatalog.Format("Edition: [{0}].", new object[]{edition}));
      SetAttribute(sb.ToString(), 1);
      SetAttribute(MessageCatalog.Format("Connection String: {0}", new object[]{this.BuildConnectionString(false, true)}), 1);
      if (GetBooleanProperty("ConnectOnOpen",false)) {
        VerifyConnection();
      }
    }

    /// <summary>
    /// The active result set is closed even when the connection never opened. Disconnect catches
    /// its own errors, so an exception caught here comes from ResetState; it is logged and
    /// rethrown. The "Closed" message and dropping the logger happen only when nothing escaped. A
    /// SqlLogger gets CloseLog first so its log is released.
    /// </summary>
    public virtual void Close() {
      CloseActiveConnection();
      try {
        if (isOpen) {

            Disconnect();

            ResetState();
          }
      } catch (System.Exception e) {
        SetAttribute("Failed to close MySQL connection. " + Utilities.GetMessage(e), 1);
        throw new NamedException("ConnectionException", ErrorFormatter.k(e));
      }
      SetAttribute(MessageCatalog.Format("Closed {0} connection.", new object[]{"MySQL"}), 1);
      if(logger != null) {
        if( logger is SqlLogger ) {
          ((SqlLogger) logger).CloseLog();
        }
        logger = null;
      }
    }

    /// <summary>
    /// A NamedException raised by TestConnection passes through unchanged. Any other exception is
    /// wrapped as a "ConnectionException", including the NullReferenceException that follows when
    /// GetDataAccess returned null.
    /// </summary>
    public void VerifyConnection() {
      EvdeFen.Sql.IDataAccess dataaccess = GetDataAccess();
      try {
        dataaccess.TestConnection();
      } catch (NamedException e) {
        throw e;
      } catch (System.Exception e) {
        throw new NamedException("ConnectionException", ErrorFormatter.k(e));
      }
    }

    /// <summary>
    /// With the cachemetadata property on (default from the CacheMetadataSchemas config, true when
    /// unset), stale entries are expired and the cache is read. On a miss, drivers configured for
    /// multiple catalogs ask the data access, logging and rethrowing any error; others return just
    /// GetCatalogName(). A fetched result is written to the cache even when caching was off for the
    /// read.
    /// </summary>
    public String[] GetCatalogNames() {
      String[] catalogs = null;
      if (GetBooleanProperty("cachemetadata",MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.CacheMetadataSchemas,true)) == true) {
        GetSchemaCache().ExpireCachedMetadata();
        catalogs = GetSchemaCache().GetCatalogs();
      }
      if (catalogs == null) {
        if ( MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false) == true ) {
          try {
            catalogs = GetDataAccess().GetCatalogs();
          } catch (System.Exception e) {
            SetAttribute(MessageCatalog.Format("Error: {0}", new object[]{Utilities.GetMessage(e)}), 1);
            throw e;
          }
        } else {
          catalogs = new String[] {GetCatalogName()};
        }
        GetSchemaCache().SetCatalogs(catalogs);
      }
      return catalogs;
    }
    
    /// <summary>
    /// Drivers configured for multiple schemas go through the cache and then the data access; any
    /// failure is logged at level 1 and rethrown. Other drivers get a single SchemaInfo for
    /// GetCatalogName(), using GetSchemaName() when AllowMultipleSchemas is set and the fixed
    /// default otherwise. In that branch the catalog argument is ignored.
    /// </summary>
    public EvdeFen.Sql.SchemaInfo[] GetSchemas(String catalog) {
      EvdeFen.Sql.SchemaInfo[] schemas = null;
      
      if ( MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false) == true ) {
        //Get schemas
        try {
          EvdeFen.Sql.IDataAccess da = GetDataAccess();
          if (GetBooleanProperty("cachemetadataschema",MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.CacheMetadataSchemas,true)) == true) {
            GetSchemaCache().ExpireCachedMetadata();
            schemas = GetSchemaCache().GetSchemas(catalog);
          }
          if (schemas == null) {
            schemas = da.GetSchemas(catalog);
            // This is the same key as the check above despite the capitals, because
            // GetConnectionProperty lowercases names before lookup.
            if (GetBooleanProperty("cacheMetadataSchema", MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.CacheMetadataSchemas, true))) {
              // With no catalog filter the driver may return schemas of several catalogs, so they
              // are cached per catalog. Catalog names group case-insensitively, and a later
              // spelling overwrites an earlier one. For example, schemas under "Sales", "SALES"
              // and "hr" produce SetSchemas("SALES", both sales schemas) and SetSchemas("hr",
              // [hr]). Schemas whose catalog name is null are not cached.
              if (catalog == null) {
                Dictionary<string, string> tempCatalogs = new Dictionary<string, string>();
                foreach (SchemaInfo schema in schemas) {
                  String tempCatg = schema.GetCatalogName();
                  if (tempCatg != null) tempCatalogs[tempCatg.ToUpper()] = tempCatg;
                }
                System.Collections.Generic.IEnumerator<String> iter = tempCatalogs.Keys.GetEnumerator();
                while (iter.MoveNext()) {
                  String cat = tempCatalogs[iter.Current];
                  List<SchemaInfo> finalCatalog = new List<SchemaInfo>();
                  foreach (SchemaInfo schema in schemas) {
                    String tempCatg = schema.GetCatalogName();
                    if (tempCatg != null && Utilities.EqualsIgnoreCase(tempCatg, cat)) finalCatalog.Add(schema);
                  }
                  GetSchemaCache().SetSchemas(cat, new List<SchemaInfo>(finalCatalog).ToArray());
                }
              } else {
                GetSchemaCache().SetSchemas(catalog, schemas);
              }
            }

          }
        } catch (System.Exception e) {
          SetAttribute(MessageCatalog.Format("Error: {0}", new object[]{Utilities.GetMessage(e)}), 1);
          throw e;
        }
      } else {
        String schemaname;
        if ( MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.AllowMultipleSchemas, false) == true ) {
          schemaname = GetSchemaName();
        } else {
          schemaname = "MySQL";
        }
        schemas = new EvdeFen.Sql.SchemaInfo[]{ new EvdeFen.Sql.SchemaInfo(GetCatalogName(), schemaname, null)};
      }
      return schemas;
    }

    /// <summary>
    /// The cache key uses the caller's catalog and schema only where the driver config supports
    /// several of them, and the connection's own names otherwise, so callers passing null still hit
    /// entries for the current catalog and schema. On a miss QueryTables runs, and its result is
    /// stored under the caller's original arguments.
    /// </summary>
    public virtual EvdeFen.Sql.TableInfo[] GetTables(String catalog, String schema, String name) {
      EvdeFen.Sql.TableInfo[] tables = null;

      if (GetBooleanProperty("cachemetadatatable",MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.CacheMetadataTables,true)) == true) {
        GetSchemaCache().ExpireCachedMetadata();
        String qCatalog = null;
        String qSchema = null;
        if ( MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false) == true ) {
          qCatalog = catalog;
        } else {
          qCatalog = GetCatalogName();
        }
        if ( MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false) == true ) {
          qSchema = schema;
        } else {
          qSchema = GetSchemaName();
        }
        tables = GetSchemaCache().GetTables(new EvdeFen.Sql.SchemaInfo(qCatalog, qSchema, null), name, ObjectKind.Table);
      }
      if (tables == null) {
        tables = QueryTables(catalog, schema,name);
        if (GetBooleanProperty("cachemetadatatable", MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.CacheMetadataTables, true)) == true) {
          GetSchemaCache().SetTables(catalog, schema, name, tables, ObjectKind.Table);
        }
      }
      return tables;
    }

    /// <summary>
    /// Mirror of GetTables for views: same cache property and key rules, but with ObjectKind.View
    /// and QueryViews.
    /// </summary>
    public virtual EvdeFen.Sql.TableInfo[] GetViews(String catalog, String schema, String name) {
      EvdeFen.Sql.TableInfo[] tables = null;

      if (GetBooleanProperty("cachemetadatatable",MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.CacheMetadataTables,true)) == true) {
        GetSchemaCache().ExpireCachedMetadata();
        String qCatalog = null;
        String qSchema = null;
        if ( MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false) == true ) {
          qCatalog = catalog;
        } else {
          qCatalog = GetCatalogName();
        }
        if ( MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false) == true ) {
          qSchema = schema;
        } else {
          qSchema = GetSchemaName();
        }
        tables = GetSchemaCache().GetTables(new EvdeFen.Sql.SchemaInfo(qCatalog, qSchema, null), name, ObjectKind.View);
      }
      if (tables == null) {
        tables = QueryViews(catalog, schema,name);
        if (GetBooleanProperty("cachemetadatatable", MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.CacheMetadataTables, true)) == true) {
          GetSchemaCache().SetTables(catalog, schema, name, tables, ObjectKind.View);
        }
      }
      return tables;
    }

    /// <summary>
    /// Returns column metadata for one table, serialized per table name. On a cache miss, columns
    /// come from MetadataProvider for system tables and from the data access otherwise. The reply
    /// may be split into per-table groups; names are rewritten, the group matching the requested
    /// table becomes the result, and each group is cached. An empty result throws. The log level is
    /// 1 for a fresh query and 4 for a cache hit, so hits show only at higher verbosity.
    /// </summary>
    public virtual EvdeFen.Sql.ColumnInfo[] GetColumns(String catalog, String schema, String table) {
      TextBuilder dnd = new TextBuilder();
      dnd.TO(MessageCatalog.Format("Executed column schema query: [{0}],", new object[]{table}));
      long timestart = SystemHelper.NowUnixMillis();
      int level = 1;
      try {
        Object keylock;
        // The lock object comes from CacheManager2 per table name. Concurrent requests for the
        // same table wait for each other, and the later one can find what the first cached, while
        // other tables proceed in parallel. The inner finally always releases it.
        keylock = CacheManager2.GetLockObject(table);
        System.Threading.Monitor.Enter(keylock);
        try {

          bool isPseudoColumns = false;
          EvdeFen.Sql.ColumnInfo[] cols = null;
          EvdeFen.Sql.ColumnInfo[] columns = null;
          //Check cache for columns
          GetSchemaCache().ExpireCachedMetadata();

          // The cache is read only when cachemetadatatablecolumns is on (default from
          // CacheMetadataTableColumns, true when unset). CreateSqlTable fills a null catalog or
          // schema with the connection's names, so the key matches the one the write below uses.
          if ( GetBooleanProperty("cachemetadatatablecolumns", MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.CacheMetadataTableColumns, true)) == true) {
            cols = GetSchemaCache().GetColumns(CreateSqlTable(catalog, schema, table));
          }
          if (cols == null)
          {
            SetAttribute(MessageCatalog.Format("Executing column schema query: [{0}].", new object[]{table}), 2);
            // A name recognized by SqlMetadataHelper.IsSystemTable is served by a MetadataProvider
            // bound to this connection instead of the driver, and its columns are never written to
            // the cache.
            if ( !Utilities.IsNullOrEmpty(table) ) {
              isPseudoColumns = SqlMetadataHelper.IsSystemTable(table);
            }
            EvdeFen.Sql.IDataAccess da;
            if (isPseudoColumns) {
              da = new MetadataProvider();
              da.SetConnection(this);
            } else {
            da = GetDataAccess();
              // Here cachemetadata defaults to false, unlike in GetCatalogNames, and wraps the
              // driver access in a ChainedDataAccess.
              if (GetBooleanProperty("cachemetadata", false)) {
                da = new ChainedDataAccess(this, da);
              }
            }
            cols = da.GetColumns(catalog, schema, table);

            List<EvdeFen.Sql.ColumnInfo[]> columnsList = new List<EvdeFen.Sql.ColumnInfo[]>();
            // With AllowListExtraColumns the driver may return columns of several tables at once.
            // They are grouped by lowercased table name, with a blank name counting as the
            // requested table, and c restarts at 0 whenever a new table key first appears. Columns
            // A.x, A.y, B.z become group a with ordinals 0 and 1, and group b with ordinal 0.
            // Without the setting the whole reply is one group.
            if (MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.AllowListExtraColumns)) {
              Dictionary<String, List<EvdeFen.Sql.ColumnInfo>> colsDictionary = new Dictionary<string, List<EvdeFen.Sql.ColumnInfo>>();
              int c = 0;
              foreach (EvdeFen.Sql.ColumnInfo col in cols) {
                String tempTable = col.GetTableName();
                if (Utilities.IsNullOrEmpty(tempTable)) tempTable = table;
                String tempTable2 = tempTable.ToLower();
                List<EvdeFen.Sql.ColumnInfo> tempCol;
                if (colsDictionary.ContainsKey(tempTable2)) {
                  tempCol = colsDictionary[tempTable2];
                } else {
                  tempCol = new List<EvdeFen.Sql.ColumnInfo>();
                  colsDictionary.Add(tempTable2, tempCol);
                  c = 0;
                }
                tempCol.Add(new EvdeFen.Sql.ColumnInfo(c++, col));
              }
              System.Collections.Generic.IEnumerator<String> iter = colsDictionary.Keys.GetEnumerator();
              while (iter.MoveNext()) {
                columnsList.Add(colsDictionary[iter.Current].ToArray());
              }
            } else {
              columnsList.Add(cols);
            }


            foreach (EvdeFen.Sql.ColumnInfo[] groupCols in columnsList) {
              EvdeFen.Sql.ColumnInfo[] tempCols = groupCols;

              //See if we should return catalog and schema
              bool bQualify = IsUpperCaseIdentifiers();
              bool bReturnCatalog = GetBooleanProperty("ReturnCatalog", true);
              bool bReturnSchema = GetBooleanProperty("ReturnSchema", true);
              // Names are rebuilt only when something changes them. Catalog and schema are nulled
              // when ReturnCatalog or ReturnSchema is false, and schema, table and column names
              // are upper-cased when UpperCaseIdentifiers is on. Every other attribute is copied
              // into the new ColumnInfo unchanged.
              if (bQualify || !bReturnCatalog || !bReturnSchema) {
                var newCols = new List<EvdeFen.Sql.ColumnInfo>();
                foreach (EvdeFen.Sql.ColumnInfo col in tempCols) {
                  String newCatalog = col.GetCatalogName();
                  String newSchema = col.GetSchemaName();
                  String newTable = col.GetTableName();
                  String newColumn = col.GetColumnName();
                  if (!bReturnCatalog) {
                    newCatalog = null;
                  }
                  if (!bReturnSchema) {
                    newSchema = null;
                  }
                  if (bQualify) {
                    newColumn = FormatIdentifier(newColumn);
                    if (newSchema != null) newSchema = FormatIdentifier(newSchema);
                    newTable = FormatIdentifier(newTable);
                    newColumn = FormatIdentifier(newColumn);
                  }
                  EvdeFen.Sql.ColumnInfo newCol = new EvdeFen.Sql.ColumnInfo(col.GetOrdinal(), col.GetId(), newCatalog, newSchema, newTable, newColumn, col.GetDataType(), col.GetColumnSize(), col.GetPrecision(), col.GetScale(), col.GetDataTypeName(), col.GetIsDbGenerated(), col.GetIsOwnedByDB(), col.GetIsHidden(), col.GetIsNullable(), col.GetIsReadonly(), col.GetIsKey(), col.GetIsAutoIncrement(), col.GetDescription(), col.GetReference(), col.GetExtraInfo());
                  newCols.Add(newCol);
                }
                tempCols = newCols.ToArray();
              }
              // The first group whose first column's InternalTableName extra info, or else its
              // table name, equals the requested table ignoring case becomes the result; later
              // matches are ignored because columns is already set. A group without a table name
              // counts as the requested one. A null table never selects a group, so the check
              // below throws.
              String tempTable3 = null;
              String tempTableInternal3 = null;
              if (tempCols != null && tempCols.Length > 0) {
                tempTable3 = tempCols[0].GetTableName();
                tempTableInternal3 = tempCols[0].GetExtraInfo("InternalTableName");
              }
              if (String.IsNullOrEmpty(tempTable3)) tempTable3 = table;
              if (columns == null && table != null) {
                if (Utilities.EqualsIgnoreCase(tempTableInternal3, table)) {
                  tempTable3 = tempCols[0].GetTableName();
                  columns = tempCols;
                } else if (Utilities.EqualsIgnoreCase(tempTable3, table)) {
                  columns = tempCols;
                }
              }
              // Every group is cached under its own table name, so extra tables returned alongside
              // the requested one are cached too, but an existing entry is left in place.
              if (!isPseudoColumns && GetBooleanProperty("cachemetadatatablecolumns", MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.CacheMetadataTableColumns, true)) == true) {
                if (GetSchemaCache().GetColumns(CreateSqlTable(catalog, schema, tempTable3)) == null) {
                  GetSchemaCache().SetColumns(CreateSqlTable(catalog, schema, tempTable3), tempCols);
                }
              }
            }
          } else {
            // On a cache hit the cached array is returned as is, and level 4 keeps both log lines
            // out of low-verbosity logs.
            columns = cols;
            level = 4;
            SetAttribute(MessageCatalog.Format("Executing column schema query: [{0}].", new object[]{table}), level);
          }
          // A table with no columns is treated as unretrievable and raises a
          // "ConnectionException".
          if (columns == null || columns.Length <= 0) {
            throw ErrorFactory.W("ConnectionException", "Unable to retrieve columns for table [{0}].", new object[]{table});
          }
          long timeend = SystemHelper.NowUnixMillis();
          // The count reported is the length of the raw reply, which with grouping can exceed the
          // number of columns returned.
          dnd.TO(" " + MessageCatalog.Format("Success: {0} results ({1} ms).", new object[]{cols.Length, (timeend - timestart)}));
          SetAttribute(dnd.ToString(), level);
          return columns;
        } finally {
          System.Threading.Monitor.Exit(keylock);
        }
      } catch (System.Exception e) {
        dnd.TO(" " + MessageCatalog.Format("Error: {0}", new object[]{Utilities.GetMessage(e)}));
        SetAttribute(dnd.ToString(), 1);
        throw e;
      }
    }

    /// <summary>
    /// Builds index metadata for one table while holding the shared InstanceLock. Primary-key
    /// columns become synthetic unique index entries first, then driver indexes on other columns
    /// are appended. Names are rewritten as for columns, and the result is cached when
    /// cachemetadataindex is on (default from CacheMetadataIndex).
    /// </summary>
    public virtual EvdeFen.Sql.IndexInfo[] GetIndexes(String catalog, String schema, String table) {
      TextBuilder dnd = new TextBuilder();
      dnd.TO(MessageCatalog.Format("Executed indexes schema query: [{0}],", new object[]{table}));
      long timestart=SystemHelper.NowUnixMillis();
      try {
        Object keylock;
        keylock= InstanceLock;
        System.Threading.Monitor.Enter(keylock);
        try {
          EvdeFen.Sql.IndexInfo[] indexes = null;
          if ( GetBooleanProperty("cachemetadataindex",MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.CacheMetadataIndex,true)) == true) {
            GetSchemaCache().ExpireCachedMetadata();
            indexes = GetSchemaCache().GetIndexes(CreateSqlTable(catalog,schema,table));
          }
          if (indexes == null) {
            List<String> primaryIndexes = new List<string>();
            List<EvdeFen.Sql.IndexInfo> indexes2 = new List<EvdeFen.Sql.IndexInfo>();
            // GetPrimaryKeyColumns returns key columns and columns carrying a reference, but only
            // those flagged as keys become entries here. For table "orders" with keys id and line,
            // both entries are named ORDERS_PRIMARYKEY, with ordinals 1 and 2 in column order.
            ColumnInfoList cols = GetPrimaryKeyColumns(catalog, schema, table);
            int ordinal = 0;
            foreach (EvdeFen.Sql.ColumnInfo col in cols.GetItems().ToArray()) {
              if (col.GetIsKey()) {
                EvdeFen.Sql.IndexInfo index = new EvdeFen.Sql.IndexInfo(col.GetCatalogName(), col.GetSchemaName(), col.GetTableName(), col.GetTableName().ToUpper() + "_PRIMARYKEY", col.GetColumnName(), true, true, EvdeFen.Sql.IndexInfo.INDEX_TYPE_OTHER, "A", ++ordinal, null);
                primaryIndexes.Add(col.GetColumnName().ToLower());
                indexes2.Add(index);
              }
            }
            // GetPrimaryKeyColumns has already loaded the table's columns, so a table without
            // columns throws before any index query reaches the driver.
            EvdeFen.Sql.IDataAccess da = GetDataAccess();          
            if (GetBooleanProperty("cachemetadata", false)) {
              da = new ChainedDataAccess(this, da);
            }
            // Driver indexes on a column already covered by the primary key are skipped, compared
            // in lower case. A MetaQueryException from a driver without index support leaves only
            // the primary-key entries; any other exception propagates.
            try {
              EvdeFen.Sql.IndexInfo[] discovedIndexes = da.GetIndexes(catalog, schema, table);
              foreach (EvdeFen.Sql.IndexInfo ind in discovedIndexes) {
                if (!primaryIndexes.Contains(ind.GetColumnName().ToLower())) indexes2.Add(ind);
              }
            } catch (MetaQueryException) {
              //Ignore not supported
            }
            indexes = indexes2.ToArray();

            //See if we should return catalog and schema
            bool bQualify = IsUpperCaseIdentifiers();
            // Uses the same rewriting rules as GetColumns: catalog and schema nulled when not
            // returned, and schema, table and column upper-cased when UpperCaseIdentifiers is on.
            bool bReturnCatalog = GetBooleanProperty("ReturnCatalog", true);
            bool bReturnSchema = GetBooleanProperty("ReturnSchema", true);
            if (bQualify || !bReturnCatalog || !bReturnSchema) {
              List<EvdeFen.Sql.IndexInfo> newInd = new List<EvdeFen.Sql.IndexInfo>();
              foreach (EvdeFen.Sql.IndexInfo ind in indexes) {
                String newCatalog = ind.GetCatalogName();
                String newSchema = ind.GetSchemaName();
                String newTable = ind.GetTableName();
                String newColumn = ind.GetColumnName();
                if (!bReturnCatalog) {
                  newCatalog = null;
                }
                if (!bReturnSchema) {
                  newSchema = null;
                }
                if (bQualify) {
                  newColumn = FormatIdentifier(newColumn);
                  if (newSchema != null) newSchema = FormatIdentifier(newSchema);
                  newTable = FormatIdentifier(newTable);
                  newColumn = FormatIdentifier(newColumn);
                }
                EvdeFen.Sql.IndexInfo newCol = new EvdeFen.Sql.IndexInfo(newCatalog, newSchema, newTable, newColumn, newColumn, ind.GetIsprimary(), ind.GetIsUnique(), ind.GetType(), ind.GetExtraInfo(""), ind.GetOrdinal(), null);
                newInd.Add(newCol);
              }
              indexes = newInd.ToArray();
            }
            // The rewritten array is cached only if no entry exists yet for this table.
            if ( GetBooleanProperty("cachemetadataindex",MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.CacheMetadataIndex,true)) == true) {
              if (GetSchemaCache().GetIndexes(CreateSqlTable(catalog,schema,table)) == null) {
                GetSchemaCache().SetIndexes(CreateSqlTable(catalog,schema,table),indexes);
              }
            }
          }          
          long timeend=SystemHelper.NowUnixMillis();
          dnd.TO(" " + MessageCatalog.Format("Success: {0} results ({1} ms).", new object[]{indexes.Length, (timeend - timestart)}));
          SetAttribute(dnd.ToString(),1);
          return indexes;
        } finally {
          System.Threading.Monitor.Exit(keylock);
        }
      } catch (System.Exception e) {
        dnd.TO(" " + MessageCatalog.Format("Error: {0}", new object[]{Utilities.GetMessage(e)}));
        SetAttribute(dnd.ToString(), 1);
        throw e;
      }
    }

    /// <summary>
    /// Goes straight to QueryProcedures, so unlike GetProcedureSet there is no name filtering or
    /// sorting.
    /// </summary>
    public virtual EvdeFen.Sql.SpInfo[] GetProcedures(String catalog, String schema, String procedure) {
      EvdeFen.Sql.SpInfo[] ret = QueryProcedures(catalog, schema, procedure);
      return ret;
    }

    /// <summary>
    /// Returns the parameters of one procedure under the shared InstanceLock. It reads the cache
    /// when cachemetadataprocedureparameters is on (default from CacheMetadataProcedureParameters),
    /// and the data access otherwise. Catalog and schema are nulled per ReturnCatalog and
    /// ReturnSchema, and all four names are upper-cased when UpperCaseIdentifiers is on;
    /// FormatIdentifier leaves null and empty names untouched. The array is cached only if no entry
    /// exists.
    /// </summary>
    public virtual EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(String catalog, String schema, String procedure) {
      TextBuilder dnd = new TextBuilder();
      dnd.TO(MessageCatalog.Format("Executed procedure parameters schema query: [{0}].", new object[]{procedure}));
      long timestart=SystemHelper.NowUnixMillis();
      try {
        Object keylock;
        keylock = InstanceLock;
        System.Threading.Monitor.Enter(keylock);
        try {
          EvdeFen.Sql.SpParameterInfo[] spParameters = null;
          if ( GetBooleanProperty("cachemetadataprocedureparameters",MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.CacheMetadataProcedureParameters,true)) == true) {
            GetSchemaCache().ExpireCachedMetadata();
            spParameters = GetSchemaCache().GetProcedureParameters(CreateSqlTable(catalog,schema,procedure));
          }
          if (spParameters == null) {
            EvdeFen.Sql.IDataAccess da = GetDataAccess();   
            if (GetBooleanProperty("cachemetadata", false)) {
              da = new ChainedDataAccess(this, da);
            }
            List<EvdeFen.Sql.SpParameterInfo> spParameters2 = new List<EvdeFen.Sql.SpParameterInfo>();

            spParameters = da.GetProcedureParameters(catalog, schema, procedure);

            //See if we should return catalog and schema
            bool bQualify = IsUpperCaseIdentifiers();
            bool bReturnCatalog = GetBooleanProperty("ReturnCatalog", true);
            bool bReturnSchema = GetBooleanProperty("ReturnSchema", true);
            if (bQualify || !bReturnCatalog || !bReturnSchema) {
              foreach (EvdeFen.Sql.SpParameterInfo prop in spParameters) {
                String newCatalog = prop.GetCatalogName();
                String newSchema = prop.GetSchemaName();
                String newProc = prop.GetProcedureName();
                String newParam = prop.GetParameterName();
                if (!bReturnCatalog) {
                  newCatalog = null;
                }
                if (!bReturnSchema) {
                  newSchema = null;
                }
                if (bQualify) {
                  newCatalog = FormatIdentifier(newCatalog);
                  newSchema = FormatIdentifier(newSchema);
                  newProc = FormatIdentifier(newProc);
                  newParam = FormatIdentifier(newParam);
                }
                EvdeFen.Sql.SpParameterInfo newProp = new EvdeFen.Sql.SpParameterInfo(prop.GetOrdinal(), prop.GetId(), FormatIdentifier(newCatalog), newSchema, newProc, newParam, prop.GetParamType(), prop.GetDataType(), prop.GetColumnSize(), prop.GetPrecision(), prop.GetScale(), prop.GetIsNullable(), prop.GetDataTypeName(), prop.GetDescription(), prop.GetExtraInfo());
                spParameters2.Add(newProp);
              }
              spParameters = spParameters2.ToArray();
            }

            if ( GetBooleanProperty("cachemetadataprocedureparameters",MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.CacheMetadataProcedureParameters,true)) == true) {
              if (GetSchemaCache().GetProcedureParameters(CreateSqlTable(catalog,schema,procedure)) == null) {
                GetSchemaCache().SetProcedureParameters(CreateSqlTable(catalog,schema,procedure),spParameters);
              }
            }
          }
          long timeend=SystemHelper.NowUnixMillis();
          dnd.TO(" " + MessageCatalog.Format("Success: {0} results ({1} ms).", new object[]{spParameters.Length, (timeend - timestart)}));
          SetAttribute(dnd.ToString(),1);
          return spParameters;
       } finally {
          System.Threading.Monitor.Exit(keylock);
        }
      } catch (System.Exception e) {
        dnd.TO(" " + MessageCatalog.Format("Error: {0}", new object[]{Utilities.GetMessage(e)}));
        SetAttribute(dnd.ToString(), 1);
        throw e;
      }
    }

    /// <summary>
    /// Catalog, schema and table accept LIKE-style patterns handled by SearchTables, and hidden
    /// tables are excluded.
    /// </summary>
    public TableInfoList GetTableSet(String catalog, String schema, String table) {
      TableInfoList q = SearchTables(catalog, schema, table, ObjectKind.Table, false);
      return q;
    }

    public TableInfoList GetViewSet(String catalog, String schema, String table) {
      TableInfoList q = SearchTables(catalog, schema, table, ObjectKind.View, false);
      return q;
    }

    /// <summary>
    /// The true flag makes GetProcedureCollection log the query at level 3.
    /// </summary>
    public ProcedureInfoList GetProcedureSet(String catalog, String schema, String procedure) {
      ProcedureInfoList q = GetProcedureCollection(catalog, schema, procedure, true);
      return q;
    }

    /// <summary>
    /// With a procedure name, that procedure's parameters are returned and any failure is wrapped
    /// as a "ConnectionException". Without one, every procedure from GetProcedureSet is visited and
    /// its parameters appended. The values at index j serve as catalog, schema and procedure name
    /// for a recursive call.
    /// </summary>
    public ParameterInfoList GetProcedureParameterSet(String catalog, String schema, String procedure) {
      if (String.IsNullOrEmpty(procedure) == false) {
        try {
          return GetProcedureParameterCollection(catalog, schema, procedure, true);
        } catch (System.Exception e) {
          throw new NamedException("ConnectionException", ErrorFormatter.k(e));
        }
      } else {
        ProcedureInfoList storedProcs = GetProcedureSet(catalog, schema, null);
        ParameterInfoList spParameters = new ParameterInfoList();
        for(int j=0;j<storedProcs.Count();j++) {
          String c = storedProcs.GetAt(j);
          String s = storedProcs.SchemaNameAt(j);
          String u = storedProcs.ProcedureNameAt(j);
          ParameterInfoList temp = GetProcedureParameterSet(c, s, u);
          spParameters.AppendAll(temp);
        }
        return spParameters;
      }
    }

    public ColumnInfoCollection GetColumnSet(String c, String s, String u) {
      ColumnInfoCollection q = GetColumnSetFor(c, s, u, true);
      return q;
    }

    /// <summary>
    /// A null table becomes "" and SqlMetadataHelper.StripTableSuffix normalizes it. A non-empty
    /// name loads that table through GetColumnCollection with includeKeyColumns false, which forces
    /// filtering: hidden columns are always dropped, and pseudo columns are dropped unless
    /// bIncludePsuedo is true. An empty name gathers columns of every table and then every view by
    /// calling this method for each entry.
    /// </summary>
    public ColumnInfoCollection GetColumnSetFor(String catalog, String schema, String table, bool bIncludePsuedo) {
      table = (table == null) ? "" : table;
      String newTable = SqlMetadataHelper.StripTableSuffix(table);
      if (String.IsNullOrEmpty(newTable) == false) {
        try {
          ColumnInfoCollection columns = GetColumnCollection(catalog, schema, newTable, false, bIncludePsuedo);
          return columns;
        } catch (System.Exception e) {
          throw new NamedException("ConnectionException", ErrorFormatter.k(e));
        }
      } else {
        //Get all columns - loop through each table and get the columns
        TableInfoList tables = new TableInfoList();
        // Tables come before views, so the combined collection lists all table columns first.
        tables.AppendAll(GetTableSet(catalog, schema, null));
        tables.AppendAll(GetViewSet(catalog, schema, null));
        ColumnInfoCollection allColumns = new ColumnInfoCollection();
        for(int j=0;j<tables.Count();j++) {
          String c = tables.CatalogNameAt(j);
          String s = tables.SchemaNameAt(j);
          String u = tables.TableNameAt(j);
          ColumnInfoCollection temp = GetColumnSetFor(c, s, u, bIncludePsuedo);
          allColumns.AppendAll(temp);
        }
        return allColumns;
      }
    }

    /// <summary>
    /// Follows the same empty-name convention as GetColumnSetFor, but walks only tables, not views.
    /// Errors for a named table are wrapped as a "ConnectionException", and the list is sorted at
    /// every level, so the combined result ends up sorted.
    /// </summary>
    public IndexInfoList GetIndexSet(String catalog, String schema, String table) {
      table = (table == null) ? "" : table;
      String newTable = SqlMetadataHelper.StripTableSuffix(table);
      IndexInfoList indexes = new IndexInfoList();
      if (String.IsNullOrEmpty(newTable) == false) {
        try {
          EvdeFen.Sql.IndexInfo[] iii = GetIndexes(catalog, schema, newTable);
          indexes = new IndexInfoList(iii);
        } catch (System.Exception e) {
          throw new NamedException("ConnectionException", ErrorFormatter.k(e));
        }
      } else {
        //Get all indexes - loop through each table and get the indexes
        TableInfoList tables = new TableInfoList();
        tables.AppendAll(GetTableSet(catalog, schema, null));
        for(int j=0;j<tables.Count();j++) {
          String c = tables.CatalogNameAt(j);
          String s = tables.SchemaNameAt(j);
          String u = tables.TableNameAt(j);
          IndexInfoList temp = GetIndexSet(c, s, u);
          indexes.AppendAll(temp);
        }
      }
      indexes.Sort();
      return indexes;
    }

    /// <summary>
    /// Collects columns flagged as keys plus columns with a non-empty reference. A reference must
    /// name both table and column: "customers.id" passes, while "customers" throws even on a key
    /// column, since that check comes before the key test.
    /// </summary>
    public ColumnInfoList GetPrimaryKeyColumns(String c, String s, String u) {
      ColumnInfoCollection allColumns = GetColumnSet(c, s, u);
      List<EvdeFen.Sql.ColumnInfo> pKeys = new List<EvdeFen.Sql.ColumnInfo>();
      for (int x = 0; x < allColumns.Count(); x++) {
        EvdeFen.Sql.ColumnInfo col = allColumns.GetColumnAt(x);
        bool isPk = col.GetIsKey();
        String refCol = col.GetReference();
        bool isRef = !Utilities.IsNullOrEmpty(refCol);
        if (isRef && refCol.IndexOf('.') == -1) throw ErrorFactory.W("ConnectionException", "Reference [{0}] does not contain table name and column name.", new object[]{refCol});
        if (isPk || isRef) {
          pKeys.Add(col);
        }
      }
      return new ColumnInfoList(pKeys.ToArray());
    }

    /// <summary>
    /// When the field is unset, each call builds a new BulkRowsTable bound to this connection.
    /// </summary>
    public BulkRowsTable GetCommandFactory() {
      if (bulkRowsTable == null) {
        return new BulkRowsTable(this);
      }
      return bulkRowsTable;
    }

    /// <summary>
    /// Builds a data access to the cache database. The factory is created on first use with the
    /// current logger. Both the cache driver and the cache connection string must be configured, or
    /// a "CacheException" is thrown. The header copies selected connection properties and
    /// ProviderOptions values, dropping any whose value is null. useCachedConnection chooses Create
    /// over Acquire on the factory.
    /// </summary>
    public EvdeFen.Sql.IDataAccess CreateCacheDataAccess(bool useCachedConnection) {
      if (dataAccessPool == null) {
        dataAccessPool = new dbops.RealDbDataContextFactory(logger);
      }
      //Settings
      String driver = GetSchemaCache().GetCacheProviderName();
      if (Utilities.IsNullOrEmpty(driver)) throw ErrorFactory.W("CacheException", "No driver for the cache database was configured. Set this with the CacheDriver property.", new object[0]);
      String connectionstring = GetSchemaCache().GetCacheConnectionString();
      if (Utilities.IsNullOrEmpty(connectionstring)) throw ErrorFactory.W("CacheException", "The connection string to the cache was not configured. Set this with the CacheConnection property.", new object[0]);
      ExtraInfoMap cacheheader = new ExtraInfoMap();

      // ProviderOptions come from the unmasked connection string; if parsing fails GetCacheOptions
      // returns defaults, so this step does not throw.
      ProviderOptions sfs = GetCacheOptions();
      SetOrRemove(cacheheader, "convertdatetimetogmt", GetConnectionProperty("convertdatetimetogmt"));
      SetOrRemove(cacheheader, "DateTimeStringFormat", GetConnectionProperty("DateTimeStringFormat"));
      SetOrRemove(cacheheader, "BooleanAsBit", GetConnectionProperty("BooleanAsBit"));
      SetOrRemove(cacheheader, "QueryPassthrough", GetConnectionProperty(ProviderSettings.PassthroughQueryName));
      SetOrRemove(cacheheader, "ignoretypeerrors", GetConnectionProperty("ignoretypeerrors"));
      SetOrRemove(cacheheader, "providername", driver);
      SetOrRemove(cacheheader, "connectionstring", connectionstring);
      SetOrRemove(cacheheader, "commandtimeout", GetConnectionProperty("cachecommandtimeout"));
      SetOrRemove(cacheheader, "TableNameMaxSize", "" + sfs.ColumnNameMaxSize);
      SetOrRemove(cacheheader, "ReplaceInvalidDatesWithNull", "" + sfs.ReplaceInvalidDatesWithNull);
      SetOrRemove(cacheheader, "BytesPerCharacter", "" + sfs.BytesPerCharacter);
      // The identifier-case settings are forwarded only when explicitly overridden, so they are
      // otherwise absent from the header.
      if (sfs.StoresLowerCaseOverride) {
        SetOrRemove(cacheheader, "StoresLowerCaseIdentifiers", "" + sfs.StoresLowerCaseIdentifiers);
      }
      if (sfs.StoresUpperCaseOverride) {
        SetOrRemove(cacheheader, "StoresUpperCaseIdentifiers", "" + sfs.StoresUpperCaseIdentifiers);
      }
      SetOrRemove(cacheheader, "schema", GetConnectionProperty("cacheschema"));

      EvdeFen.Sql.IDataAccess ret;
      if (useCachedConnection) {
        ret = dataAccessPool.Create(driver, cacheheader);
      } else {
        ret = dataAccessPool.Acquire(driver, cacheheader);
      }
      return ret;
    }

    /// <summary>
    /// Maps each table name or alias the statement uses, lowercased, to its column set; a null
    /// statement yields an empty map.
    /// </summary>
    public TypedHashtable<String,ColumnInfoCollection> GetStatementColumns(EvdeFen.Sql.SqlStatement sql) {
      if (sql != null) {
        TypedHashtable<String,ColumnInfoCollection> tableCatalog = new TypedHashtable<String,ColumnInfoCollection>();
        CollectStatementColumns(sql, tableCatalog);
        return tableCatalog;
      }
      return new TypedHashtable<String,ColumnInfoCollection>();
    }

    public ResultState GetContext() {
      return context;
    }

    /// <summary>
    /// Lists only stored keys, which are lowercased and free of whitespace; virtual names such as
    /// "_userconnection" are not included.
    /// </summary>
    public ExpressionList<String> ListConnectionPropertyNames() {
      ExpressionList<String> ret = new ExpressionList<string>();
      ListEnumerator keys = properties.GetKeyList();
      while (keys.HasMore()) {
        String prop = (String)keys.NextItem();
        ret.Add(prop);
      }
      return ret;
    }

    // The same names as the EvdeFen.Sql connection hands them out.
    Asn1Codec.TypedList<String> EvdeFen.Sql.IDataConnection.ListConnectionPropertyNames() {
      Asn1Codec.TypedList<String> ret = new Asn1Codec.TypedList<string>();
      foreach (String prop in ListConnectionPropertyNames().ToTypedArray(typeof(string))) {
        ret.Add(prop);
      }
      return ret;
    }

    /// <summary>
    /// Once open, names not starting with "_" are ignored without error. After Open,
    /// SetConnectionProperty("Timeout", "30") changes nothing, while "_trace" is still stored. A
    /// closed connection accepts every name. Code inside the class calls SetProperty directly,
    /// which has no open check.
    /// </summary>
    public void SetConnectionProperty(String propertyName, String val) {
      if (IsOpen() && propertyName != null && !propertyName.StartsWith("_")) {
        return;
      }
      SetProperty(propertyName, val);
    }

    /// <summary>
    /// Non-string values, such as objects stored through SetProperty, read as null here;
    /// GetPropertyValue returns them unchanged.
    /// </summary>
    public String GetConnectionProperty(String name) {
      Object ret = GetPropertyValue(name);
      if (ret is String) {
        return (String) ret;
      }
      return null;
    }

    /// <summary>
    /// Stored properties win, so a stored "_userconnection" hides the virtual one. The lookup
    /// lowercases but does not strip whitespace the way SetProperty does, so names must be passed
    /// without spaces. "_defaultlocation" yields the location property, or when that is empty the
    /// directory of the cache file path. A failure there is ignored, and the empty or null location
    /// is returned.
    /// </summary>
    public Object GetPropertyValue(String name) {
      String lowerName = Utilities.ToLowerInvariant2(name);
      if (properties.ContainsKey(lowerName)) {
        return properties.Get(lowerName);
      }
      if ( Utilities.EqualsIgnoreCase2("_userconnection",name) ) {
        return connectionName;
      } else if ( Utilities.EqualsIgnoreCase2("_defaultlocation", name) ) {
        String location = GetConnectionProperty("location");
        if( location == null || location.Length <= 0 ) {
          try{
            location = new FileHandle(GetDefaultLocation()).GetDirectory();
          } catch (System.Exception) { /*ignore*/
          }
        }
        return location;
      }
      return null;
    }
    
    /// <summary>
    /// Only a NamedException from parsing falls back to defaultVal here; a missing property reaches
    /// Utilities.ParseBool as null together with the same default.
    /// </summary>
    public bool GetBooleanProperty(String propertyName, bool defaultVal) {
      try {
        return Utilities.ParseBool(GetConnectionProperty(propertyName), defaultVal);
      } catch (NamedException) {
        return defaultVal;
      }
    }

    public int GetIntProperty(String propertyName, int defaultVal) {
      try {
        return Utilities.ParseInt(GetConnectionProperty(propertyName), defaultVal);
      } catch (NamedException) {
        return defaultVal;
      }
    }

    public void SetSuppressErrors(bool bDetailsAccess) {
      suppressErrors = bDetailsAccess;
    }
    public bool IsSuppressingErrors() {
      return suppressErrors;
    }
    public void SetLogSink(IDelayPolicy x) {
      logSink = x;
    }

    /// <summary>
    /// Messages go to the logger with the connection name prefixed and the level passed through.
    /// The trace sink, via traceSink.B, gets them only when level is -1 or at most GetVerbosity().
    /// At verbosity 1, level 1 passes, level 2 is dropped and -1 always passes. Every exception is
    /// swallowed, so logging never interrupts the caller.
    /// </summary>
    public void SetAttribute(String message, int level) {
      try {
        EvdeFen.Sql.ILogger x = GetLogger();
        if (x != null) {
          x.Log(level, "", "[Connection: {0}]\t{1}", new String[] {connectionName, message});
        }
        if (traceSink != null) {
          if (level != -1 && level > GetVerbosity()) {
            return;
          }
          traceSink.B(message);
        }
      } catch (System.Exception) { /*ignore*/ }
    }

    /// <summary>
    /// The transaction calls share one pattern: every exception from the data access,
    /// NamedException included, is wrapped as a "ConnectionException". VerifyConnection, by
    /// contrast, passes NamedException through.
    /// </summary>
    public void StartTransaction() {
      EvdeFen.Sql.IDataAccess dataaccess = GetDataAccess();
      try {
        dataaccess.BeginTransaction();
      } catch (System.Exception e) {
        throw new NamedException("ConnectionException", ErrorFormatter.k(e));
      }
    }

    public void CommitChanges() {
      EvdeFen.Sql.IDataAccess dataaccess = GetDataAccess();
      try {
        dataaccess.CommitTransaction();
      } catch (System.Exception e) {
        throw new NamedException("ConnectionException", ErrorFormatter.k(e));
      }
    }

    public void RollbackChanges() {
      EvdeFen.Sql.IDataAccess dataaccess = GetDataAccess();
      try {
        dataaccess.RollbackTransaction();
      } catch (System.Exception e) {
        throw new NamedException("ConnectionException", ErrorFormatter.k(e));
      }
    }

    public void SetIsolation(int level) {
      EvdeFen.Sql.IDataAccess dataaccess = GetDataAccess();
      try {
        dataaccess.SetIsolationLevel(level);
      } catch (System.Exception e) {
        throw new NamedException("ConnectionException", ErrorFormatter.k(e));
      }
    }

    /// <summary>
    /// Returns true when the passthrough property is on or the ParseSql config is false. With
    /// passthrough off and ParseSql unset it returns false.
    /// </summary>
    public bool ShouldParseSql() {
      bool queryPassthrough = GetBooleanProperty(ProviderSettings.PassthroughQueryName, false);
      return queryPassthrough || !MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.ParseSql, true);
    }

    public CultureContext GetConnectionOptions() {
      return cultureContext;
    }

    /// <summary>
    /// Built on first use. A creation failure is logged at level 1 and null is returned; the field
    /// stays null, so the next call tries again.
    /// </summary>
    public virtual EvdeFen.Sql.IDataAccess GetDataAccess() {
      if (dataAccess == null) {
        try {
          dataAccess = CreateDataAccess();
        } catch (System.Exception e) {
          SetAttribute(Utilities.GetMessage(e),1);
        }
      }
      return dataAccess;
    }

    /// <summary>
    /// The supportenhancedsql property, false when unset, selects EnhancedQuery over Default
    /// options.
    /// </summary>
    public virtual EvdeFen.Sql.IDataAccess CreateDataAccess() {
      EvdeFen.Sql.DataAccessOptions options;
      if ( GetBooleanProperty("supportenhancedsql", false) ) {
        options = EvdeFen.Sql.DataAccessOptions.EnhancedQuery;
      } else {
        options = EvdeFen.Sql.DataAccessOptions.Default;
      }

      return CreateDataAccessWith(options);
    }

    /// <summary>
    /// CacheQuery options produce a QueryDataAccess over this connection. Any other options take
    /// the target type from the connection options when one is set, keeping the option type, and go
    /// to MySqlDbOptions.CreateDataAccess. A failure there is logged at level 0 and null is
    /// returned. Every non-null result is bound to this connection before returning.
    /// </summary>
    public EvdeFen.Sql.IDataAccess CreateDataAccessWith(EvdeFen.Sql.DataAccessOptions options) {
      EvdeFen.Sql.IDataAccess ret = null;

      if ( options == EvdeFen.Sql.DataAccessOptions.CacheQuery ) {
        ret = new QueryDataAccess(this, null);
      } else {
        System.Type type = this.GetConnectionOptions().GetTargetType();
        if (type != null) {
          options = new EvdeFen.Sql.DataAccessOptions(options.OptionType, type);
        }

        try {
          ret = MySqlDbOptions.CreateDataAccess(options);
        } catch (System.Exception e) {
          SetAttribute(Utilities.GetMessage(e), 0);
        }
      }

      if (ret != null) {
        ret.SetConnection(this);
      }

      return ret;
    }

    public String GetConnectionName() {
      return connectionName;
    }

    public EvdeFen.Sql.IFunctionResolver GetFunctionResolver() {
      return functions;
    }

    public EvdeFen.Sql.ILogger GetLogger() {
      return logger;
    }

    /// <summary>
    /// Built lazily with the current culture from cultureContext and cleared by ResetState, so a
    /// reopened connection picks up the cultures OpenCore sets.
    /// </summary>
    ValueConverter2 identifierFormatter = null;
    public ValueConverter2 GetIdentifierFormatter() {
      if (identifierFormatter == null) {
        identifierFormatter = ValueConverter2.FromConnection(this);
        identifierFormatter.SetCulture(cultureContext.GetCulture());
      }
      return identifierFormatter;
    }

    /// <summary>
    /// Uses the fallback culture, which OpenCore sets from the culture property or the CultureName
    /// config.
    /// </summary>
    ValueConverter2 valueFormatter = null;
    public ValueConverter2 GetValueFormatter() {
      if (valueFormatter == null) {
        valueFormatter = ValueConverter2.FromConfig(this);
        valueFormatter.SetCulture(cultureContext.GetFallbackCulture());
      }
      return valueFormatter;
    }

    public void RegisterFunction(EvdeFen.Sql.IFunction fn) {
      functions.g(fn);
    }

    public EvdeFen.Sql.IFunction ResolveFunction(String name) {
      return functions.ResolveFunction(name);
    }

    /// <summary>
    /// Each call binds an evaluator to this connection. When the result of QueryEvaluation.BQ on
    /// the configured object is null, a new QueryEvaluation is used instead.
    /// </summary>
    public EvdeFen.Sql.IQueryEvaluation GetQueryEvaluator() {
      EvdeFen.Sql.IQueryEvaluation evaluation = QueryEvaluation.BQ ((EvdeFen.Sql.IQueryEvaluation)MySqlDbOptions.Config.GetConfigAsObject(EvdeFen.Sql.DbOptions.QueryEvaluation));
      if (evaluation == null) {
        evaluation = new QueryEvaluation();
      }
      evaluation.SetConnection(this);
      return evaluation;
    }

    public ITransformListener GetConnectionOwner() {
      return connectionOwner;
    }

    public void SetConnectionOwner(ITransformListener rebuildMetaQueriesHandler) {
      connectionOwner = rebuildMetaQueriesHandler;
    }

    internal CacheManager2 GetSchemaCache() {
      return this.cacheManager;
    }

    /// <summary>
    /// Both quote strings must be configured to replace the preset; quotes "[" and "]" give the
    /// template "[{0}]".
    /// </summary>
    internal EvdeFen.Sql.RebuildOptions GetRebuildOptions() {
      var defaultOptions = EvdeFen.Sql.RebuildOptions.SQLite;
      var quoteOpen = MySqlDbOptions.Config.GetConfigAsString(EvdeFen.Sql.DbOptions.IdentifierOpenQuote, null);
      var quoteClose = MySqlDbOptions.Config.GetConfigAsString(EvdeFen.Sql.DbOptions.IdentifierCloseQuote, null);
      if (quoteOpen != null && quoteClose != null) {
        defaultOptions = new EvdeFen.Sql.RebuildOptions(quoteOpen + "{0}" + quoteClose, "@", true, false, true, false, false);
      }

      return defaultOptions;
    }

    /// <summary>
    /// Defaults to 15; any exception while reading or converting the Timeout property keeps that
    /// default.
    /// </summary>
    internal int GetTimeout() {
      int timeOutSeconds = 15;
      try {
        timeOutSeconds = ValueParser.W(GetConnectionProperty("Timeout"));
      } catch (System.Exception) { /*ignore*/
      }
      return timeOutSeconds;
    }

    /// <summary>
    /// Tries in order: null, empty or rooted paths are returned unchanged; then a web host mapping;
    /// then a file under the current directory when bRelative is set; then an existing directory
    /// under the current directory. Finally it returns a path next to the executing assembly. Any
    /// exception returns null.
    /// </summary>
    public string ResolveFilePath(String location, bool bRelative) {
      try {
        if ( Utilities.IsNullOrEmpty(location) ) {
          return location;
        }

        if ( Utilities.IsRootedPath(location) ) {
          return location;
        }

        // MapWebPath returns null when no web host is loaded, which lets the file-system checks
        // below run.
        String mapped = MapWebPath(location);
        if( mapped != null ){
          return mapped;
        }

        String testLocation = Utilities.CombinePath(Directory.GetCurrentDirectory(), location);
        if ( bRelative && Utilities.FileExists(testLocation) ) {
          return testLocation;
        }
        if( Utilities.IsDirectory(testLocation) ){
          return testLocation;
        }

        return Path.Combine(Directory.GetParent(System.Reflection.Assembly.GetExecutingAssembly().Location).ToString(), location);            
      } catch (System.Exception) { /*ignore*/
        return null;
      }
    }

    /// <summary>
    /// The folder local schema files are read from: the Location property, or the default
    /// location's folder where none is set.
    /// </summary>
    public String GetWorkingDirectory() {
      return (String)GetPropertyValue("_defaultlocation");
    }

    /// <summary>
    /// ResolvePath expands folders and maps "~" paths; a missing property gives "" rather than
    /// null.
    /// </summary>
    public String GetLocation() {
      String location = GetConnectionProperty("Location");
      location = ResolvePath(location);
      return (location == null) ? "" : location;
    }

    /// <summary>
    /// Drivers with several schemas keep each schema's files in a subfolder of Location. A null
    /// schema, or one for which StringUtil.n holds against the fixed default name, stays at
    /// Location itself.
    /// </summary>
    internal String GetSchemaLocation() {
      if (MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas) == false) {
        return GetLocation();
      } else {
        String schema = GetSchemaName();
        if (schema == null || StringUtil.n(schema, "MySQL")) {
          return GetLocation();
        } else {
          return Utilities.CombinePath(GetLocation(), schema);
        }
      }
    }

    /// <summary>
    /// Returns "" when AllowMultipleSchemas is off. Otherwise it returns the schema property, or
    /// the profile property when schema is empty, which may be null.
    /// </summary>
    internal String GetSchemaSetting() {
      if ( MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.AllowMultipleSchemas) == false ) {
        return "";
      } else {
        String schema = GetConnectionProperty("schema");
        if ((schema == null) || (schema.Length <= 0)) {
          schema = GetConnectionProperty("profile");
        }
        return schema;
      }
    }

    internal String GetLogFilePath() {
      String logFile = GetConnectionProperty("logFile");
      logFile = ResolvePath(logFile);
      return (logFile == null) ? "" : logFile;
    }

    /// <summary>
    /// Defaults to 1; an empty value or a NamedException while parsing also gives 1.
    /// </summary>
    internal int GetVerbosity() {
      int verbosity = 1;
      try {
        String str = GetConnectionProperty("verbosity");
        if ( str != null && !str.Equals("") ) {
          verbosity = Utilities.ParseInt(GetConnectionProperty("verbosity"), 1);
        }
      } catch (NamedException) { /*ignore*/
        verbosity = 1;
      }
      return verbosity;
    }

    internal bool IsUpperCaseIdentifiers() {
      return GetBooleanProperty("UpperCaseIdentifiers", false);
    }

    /// <summary>
    /// A missing or empty defaultcolumnsize means 2000.
    /// </summary>
    internal int GetDefaultColumnSize() {
      String defaultValue = GetConnectionProperty("defaultcolumnsize");
      if ( defaultValue == null || defaultValue.Length <= 0 ) {
        defaultValue = "2000";
      }
      return SchemaHelper.ParseInt(defaultValue);
    }

    /// <summary>
    /// The groups are applied in this order, each through SetProperty, so a key in a later group
    /// replaces one from an earlier group: profilesettings beats applicationsettings, which beats
    /// other. A non-string value under these keys throws InvalidCastException. OpenCore runs this
    /// first so every later step sees the merged values.
    /// </summary>
    internal void ApplyStoredSettings() {
      if (properties.ContainsKey("other")) {
        ApplySettings((String) properties.Get("other"));
      }
      if (properties.ContainsKey("applicationsettings")) {
        ApplySettings((String) properties.Get("applicationsettings"));
      }
      if (properties.ContainsKey("profilesettings")) {
        ApplySettings((String) properties.Get("profilesettings"));
      }
    }

    /// <summary>
    /// Parses connection-string style text and stores each pair through SetProperty, which bypasses
    /// the open check of SetConnectionProperty.
    /// </summary>
    internal void ApplySettings(String userComposed) {
      ExtraInfoMap props = SchemaHelper.ParseParameters(userComposed);
      ListEnumerator enumerator = props.GetKeys();
      while (enumerator.HasMore()) {
        String key = (String)enumerator.NextItem();
        SetProperty(key, (String) props.GetValue(key));
      }
    }

    internal string GetInstanceId() {
      return instanceId;
    }

    public string GetConnectionString(bool bRequired) {
      return BuildConnectionString(bRequired, false);
    }

    /// <summary>
    /// Builds the string from stored keys in sorted order, skipping non-string values and
    /// "connectionobject". With bRequired, keys starting with "_" and keys IsCacheKeyProperty
    /// rejects are left out too. With bMaskSecrets, the cacheconnection value is rebuilt through
    /// Utilities.RebuildConnectionString and every other value goes through Utilities.MaskSecret.
    /// Each value is quoted with inner quotes doubled: say "hi" becomes "say ""hi""".
    /// </summary>
    public string BuildConnectionString(bool bRequired, bool bMaskSecrets) {
      TextBuilder sb = new TextBuilder();
      ObjectList props = new ObjectList();
      ListEnumerator enumerator = properties.GetKeyList();
      while (enumerator.HasMore()) {
        String ss = (String)enumerator.NextItem();
        props.Add(ss);
      }
      props.Sort();
      for (int x = 0; x < props.GetCount(); x++) {
        String key = (String)props.GetAt(x);
        Object val = properties.Get(key);
        if (!(val is String)) {
          continue;
        }
        String stringValue = (String)val;
        if (key.Equals("connectionobject")) {
          continue;
        }
        if ( bRequired && key.StartsWith("_") ) {
          continue;
        }
        if ( bRequired && !IsCacheKeyProperty(key) ) {
          continue;
        }
        if ( bMaskSecrets ) {
          if ( key.ToLower().Equals("cacheconnection") ) {
            stringValue = Utilities.RebuildConnectionString(stringValue, false);
          } else {
            stringValue = Utilities.MaskSecret(key, stringValue, ConnectionDefaults.W());
          }
        }
        stringValue = "\"" + stringValue.Replace("\"", "\"\"") + "\"";
        if (sb.W() > 0) {
          sb.TO(";");
        }
        sb.TO(Utilities.FormatWith("{0}={1}", new String[] {key, stringValue}));
      }
      return sb.ToString();
    }

    /// <summary>
    /// Asks the cache manager for the cache file path; "_defaultlocation" uses that path's
    /// directory.
    /// </summary>
    public string GetDefaultLocation() {
      return cacheManager.ResolveCacheFilePath();
    }

    /// <summary>
    /// Looks up one table or view by name. With cachemetadatatable on, cached tables are read
    /// first, dropping hidden ones unless includeHidden. When views are wanted but cached views are
    /// missing, a cached table match is returned at once; otherwise the driver is queried. The
    /// query path fetches tables and optionally views, drops hidden entries and caches the
    /// unfiltered arrays. A name present as both table and view throws a "ListTables" error;
    /// otherwise tables win over views.
    /// </summary>
    internal EvdeFen.Sql.TableInfo GetTableInfo(String catalog, String schema, String table, bool includeViews, bool includeHidden) {
      bool useCachedResult = true;
      TableInfoList views = new TableInfoList();
      TableInfoList tables = new TableInfoList();
      if ( GetBooleanProperty("cachemetadatatable",MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.CacheMetadataTables,true)) == true) {
        GetSchemaCache().ExpireCachedMetadata();
        String qCatalog = null;
        String qSchema = null;
        if ( MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false) == true ) {
          qCatalog = catalog;
        } else {
          qCatalog = GetCatalogName();
        }
        if ( MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false) == true ) {
          qSchema = schema;
        } else {
          qSchema = GetSchemaName();
        }
        EvdeFen.Sql.SchemaInfo schemaInfo = new EvdeFen.Sql.SchemaInfo(qCatalog, qSchema, null);
        EvdeFen.Sql.TableInfo[] cachedTables = GetSchemaCache().GetTables(schemaInfo, table, ObjectKind.Table);
        if (cachedTables != null) {
          if (includeHidden) {
            tables = new TableInfoList(cachedTables);
          } else {
            List<EvdeFen.Sql.TableInfo> visible = new List<EvdeFen.Sql.TableInfo>();
            foreach (EvdeFen.Sql.TableInfo tbl in cachedTables) {
              if (!tbl.GetIsHidden()) visible.Add(tbl);
            }
            tables = new TableInfoList(visible.ToArray());
          }
        } else if (!includeViews && !tables.Contains(table)) {
          useCachedResult = false;
        }
        if (useCachedResult && includeViews) {
          EvdeFen.Sql.TableInfo[] cachedViews = GetSchemaCache().GetTables(schemaInfo, table, ObjectKind.View);
          if (cachedViews != null) {
            if (includeHidden) {
              views = new TableInfoList(cachedViews);
            } else {
              List<EvdeFen.Sql.TableInfo> visible = new List<EvdeFen.Sql.TableInfo>();
              foreach (EvdeFen.Sql.TableInfo tbl in cachedViews) {
                if (!tbl.GetIsHidden()) visible.Add(tbl);
              }
              views = new TableInfoList(visible.ToArray());
            }
          } else {
            if (tables.Contains(table)) {
              return tables.TableNamed(table);
            }
            useCachedResult = false;
          }
        }
      }
      // Query failures are wrapped as a "ConnectionException". The cache writes use the caller's
      // original arguments and the arrays before hidden entries are removed.
      if (!useCachedResult) {
        try {
          EvdeFen.Sql.TableInfo[] foundTables = QueryTables(catalog, schema, table);
          if (includeHidden) {
            tables = new TableInfoList(foundTables);
          } else {
            List<EvdeFen.Sql.TableInfo> visible = new List<EvdeFen.Sql.TableInfo>();
            foreach (EvdeFen.Sql.TableInfo tbl in foundTables) {
              if (!tbl.GetIsHidden()) visible.Add(tbl);
            }
            tables = new TableInfoList(visible.ToArray());
          }
          EvdeFen.Sql.TableInfo[] foundViews = null;
          if (includeViews) {
            foundViews = QueryViews(catalog, schema, table);
            if (includeHidden) {
              views = new TableInfoList(foundViews);
            } else {
              List<EvdeFen.Sql.TableInfo> visible = new List<EvdeFen.Sql.TableInfo>();
              foreach (EvdeFen.Sql.TableInfo tbl in foundViews) {
                if (!tbl.GetIsHidden()) visible.Add(tbl);
              }
              views = new TableInfoList(visible.ToArray());
            }
          }
          if (GetBooleanProperty("cachemetadatatable", MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.CacheMetadataTables, true)) == true) {
            GetSchemaCache().SetTables(catalog, schema, table, foundTables, ObjectKind.Table);
            if (includeViews) {
              GetSchemaCache().SetTables(catalog, schema, table, foundViews, ObjectKind.View);
            }
          }
        } catch (System.Exception e) {
          throw new NamedException("ConnectionException", ErrorFormatter.k(e));
        }
      }
      if (tables.Contains(table) && views.Contains(table)) {
        throw ErrorFactory.W("ListTables", "Only one table was requested, yet information for multiple tables was returned when searching for {0}", new object[]{table});
      }
      if (tables.Contains(table)) {
        return tables.TableNamed(table);
      }
      return views.TableNamed(table);
    }

    /// <summary>
    /// Lists tables or views for exact names. On a cache miss, ResolveSchemas expands catalog and
    /// schema into concrete pairs and each pair is queried. The full list, hidden entries included,
    /// is cached under the caller's arguments, then filtered by includeHidden and by StringUtil.n
    /// against name. The result is sorted unless the SortTables config is false.
    /// </summary>
    internal TableInfoList FindTables(String catalog, String schema, String name, ObjectKind schematype, bool includeHidden) {
      EvdeFen.Sql.TableInfo[] tables = null;
      if ( GetBooleanProperty("cachemetadatatable",MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.CacheMetadataTables,true)) == true) {
        GetSchemaCache().ExpireCachedMetadata();
        String qCatalog = null;
        String qSchema = null;
        if ( MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false) == true ) {
          qCatalog = catalog;
        } else {
          qCatalog = GetCatalogName();
        }
        if ( MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false) == true ) {
          qSchema = schema;
        } else {
          qSchema = GetSchemaName();
        }
        tables = GetSchemaCache().GetTables(new EvdeFen.Sql.SchemaInfo(qCatalog, qSchema, null), name, schematype);
      }
      if (tables == null) {
        // This can yield several pairs; with catalog null on a multi-catalog driver, for example,
        // there is one pair per catalog from GetCatalogNames.
        List<EvdeFen.Sql.SchemaInfo> sis = ResolveSchemas(catalog, schema);
        TableInfoList ret2 = new TableInfoList();
        try {
          foreach (EvdeFen.Sql.SchemaInfo si in sis) {
            if (schematype == ObjectKind.View) {
              ret2.AppendAll(new TableInfoList(QueryViews(si.GetCatalogName(), si.GetSchemaName(), name)));
            } else {
              ret2.AppendAll(new TableInfoList(QueryTables(si.GetCatalogName(), si.GetSchemaName(), name)));
            }
          }
          tables = ret2.IsEmpty();
        } catch (System.Exception e) {
          throw new NamedException("ConnectionException", ErrorFormatter.k(e));
        }
        if (GetBooleanProperty("cachemetadatatable", MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.CacheMetadataTables, true)) == true) {
          GetSchemaCache().SetTables(catalog, schema, name, tables, schematype);
        }
        if (!includeHidden || name != null) {
          List<EvdeFen.Sql.TableInfo> foundTables = new List<EvdeFen.Sql.TableInfo>();
          foreach (EvdeFen.Sql.TableInfo tbl in tables) {
            if (!includeHidden && tbl.GetIsHidden()) continue;
            if(name!=null){
              if (!StringUtil.n(name, tbl.GetTableName())) continue;
            }
            foundTables.Add(tbl);
          }
          tables = foundTables.ToArray();
        }
      }
      TableInfoList ret = new TableInfoList(tables);
      if (MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SortTables, true) == true) {
        ret.Sort();
      }
      return ret;
    }

    /// <summary>
    /// When either flag is false, hidden columns are always dropped, and columns whose
    /// IsPseudoColumn extra info parses as true are also dropped unless includeHidden is set. A
    /// column that is both hidden and pseudo is removed even when includeHidden is true. Any error,
    /// including the empty-table exception from GetColumns, becomes a "ConnectionException".
    /// </summary>
    internal ColumnInfoCollection GetColumnCollection(String catalog, String schema, String table, bool includeKeyColumns, bool includeHidden) {
      EvdeFen.Sql.ColumnInfo[] columns;
      try {
        columns = GetColumns(catalog, schema, table);
        if (!includeKeyColumns || !includeHidden) {
          //Filter out pseudo columns
          List<EvdeFen.Sql.ColumnInfo> newColumns = new List<EvdeFen.Sql.ColumnInfo>();
          foreach (EvdeFen.Sql.ColumnInfo col in columns) {
            if (!includeHidden && Utilities.ParseBool(col.GetExtraInfo("IsPseudoColumn"), false)) continue;
            if(col.GetIsHidden()) continue;
            newColumns.Add(col);
          }
          columns = newColumns.ToArray();
        }
      } catch (System.Exception e) {
        throw new NamedException("ConnectionException", ErrorFormatter.k(e));
      }
      return new ColumnInfoCollection(columns);
    }

    /// <summary>
    /// Queries procedures, keeps only those for which StringUtil.n(storedProc, name) holds when a
    /// name is given, and sorts unless the SortProcedures config is false. A null array from
    /// QueryProcedures passes through to ProcedureInfoList unchanged.
    /// </summary>
    internal ProcedureInfoList GetProcedureCollection(String catalog, String schema, String storedProc, bool verbose) {
      TextBuilder sb = new TextBuilder();
      sb.TO(MessageCatalog.Format("Executing procedure schema query: [{0}],", new object[]{storedProc}));
      if (verbose) {
        SetAttribute(sb.ToString(), 3);
      }
      EvdeFen.Sql.SpInfo[] storedProcs;
      try {
        storedProcs = QueryProcedures(catalog, schema, storedProc);
      } catch (System.Exception e) {
        throw new NamedException("ConnectionException", ErrorFormatter.k(e));
      }
      if (storedProcs != null) {
        if (storedProc != null) {
          List<EvdeFen.Sql.SpInfo> sps = new List<EvdeFen.Sql.SpInfo>();
          foreach (EvdeFen.Sql.SpInfo sp in storedProcs) {
            if (storedProc == null || StringUtil.n(storedProc, sp.GetProcedureName())) {
              sps.Add(sp);
            }
          }
          storedProcs = sps.ToArray();
        }
      }
      ProcedureInfoList ret = new ProcedureInfoList(storedProcs);
      if (MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SortProcedures, true) == true) {
        ret.Sort();
      }
      return ret;
    }

    /// <summary>
    /// Wraps any error from GetProcedureParameters as a "ConnectionException"; the message prepared
    /// in sb is not logged.
    /// </summary>
    internal ParameterInfoList GetProcedureParameterCollection(String catalog, String schema, String procedure, bool verbose) {
      TextBuilder sb = new TextBuilder();
      sb.TO(MessageCatalog.Format("Executed procedure parameters schema query: [{0}].", new object[]{procedure}));
      EvdeFen.Sql.SpParameterInfo[] params0;
      try {
        params0 = GetProcedureParameters(catalog, schema, procedure);
      } catch (System.Exception e) {
        throw new NamedException("ConnectionException", ErrorFormatter.k(e));
      }
      return new ParameterInfoList(params0);
    }


    /// <summary>
    /// Built once from the driver config and cleared by ResetState. OpenCore fetches it before
    /// ApplyDynamicDefaults, which reads it.
    /// </summary>
    protected internal virtual EvdeFen.Sql.DbOption GetDbOption() {
      if ( dbOption == null ) {
        dbOption = MySqlDbOptions.Config.Build();
      }
      return dbOption;
    }

    /// <summary>
    /// Teardown order: close result sets of the current context, close the schema caches, release
    /// the cache data access factory, then reset any paged requests. After that the properties
    /// table is replaced by an empty one and every lazily built helper is dropped, so a reopen
    /// needs its properties set again. The logger, function registry, culture context and context
    /// reference are kept.
    /// </summary>
    internal void ResetState() {
      ResultState rebuildMetaQueriesHandler = GetContext();
      if (rebuildMetaQueriesHandler != null) rebuildMetaQueriesHandler.CloseResultSets();
      GetSchemaCache().CloseCaches();
      if (dataAccessPool != null) {
        dataAccessPool.Release();
      }
      PagedQueryRequest.ResetConnection(this);
      properties = new TypedHashtable<String,Object>();
      isOpen = false;
      dataAccess = null;
      identifierFormatter = null;
      valueFormatter = null;
      dbOption = null;
      dataAccessPool = null;
    }

    internal void SetContext(ResultState vu) {
      context = vu;
    }

    /// <summary>
    /// Only a non-empty Location is checked; its full path must pass Utilities.FileExists, or a
    /// "ConnectionException" naming the location is thrown.
    /// </summary>
    internal void ValidateLocation() {
      String subFolder = GetLocation();
      if (!String.IsNullOrEmpty(subFolder)) {
        String tempLocation = Utilities.GetFullPathSafe(subFolder);
        if (!Utilities.FileExists(tempLocation)) throw ErrorFactory.W("ConnectionException","The file or the folder provided in the connection string does not exist. Location: {0}", new object[]{subFolder});
      }
    }

    /// <summary>
    /// Order matters here. Stored settings merge first so every later step sees them, and cultures
    /// are set before any formatter is built. dbOption must exist before ApplyDynamicDefaults reads
    /// it, and runtime settings load before dynamic defaults, which fill only keys still missing.
    /// The cache key is rebuilt once all properties are final, and logging starts before Connect so
    /// connect messages are recorded. Default catalog and schema follow Connect because they may
    /// query the driver. isOpen is set last, so any failure leaves the connection closed.
    /// </summary>
    private void OpenCore() {
      ApplyStoredSettings();
      cultureContext.SetCulture(GetCurrentCulture());
      cultureContext.SetFallbackCulture(GetConfiguredCulture());
      ValidateLocation();
      dbOption = GetDbOption();
      LoadRuntimeSettings();
      ApplyDynamicDefaults();
      cacheManager.ValidateCacheConnection();
      cacheManager.RebuildCacheKey(true);
      ApplyValueModes();
      InitializeLogging();
      Connect();
      ApplyDefaultCatalogAndSchema();
      cacheManager.ReadCacheSettings();
      ApplyFunctionSettings();
      isOpen = true;
    }

    /// <summary>
    /// Closes, marks the connection closed and hands it back to the shared ConnectionPool when one
    /// exists. A pool failure becomes a "CoreException"; a Close failure propagates before the pool
    /// is reached.
    /// </summary>
    public void Reset() {
      Close();
      isOpen = false;
      try {
        if(ConnectionPool.Instance != null) ConnectionPool.Instance.ReleaseConn(this);
      } catch (System.Exception e) {
        throw new NamedException("CoreException", Utilities.GetMessage(e));
      }
    }

    /// <summary>
    /// Names are normalized, so "Cache Location" is stored as "cachelocation". A null value stores
    /// and removes nothing, yet the cache key is still rebuilt. When the name equals the configured
    /// CatalogProperty or SchemaProperty name, the value is also copied to "catalog" or "schema".
    /// The uid and pwd checks test the original name case-sensitively, so "uid" copies to "user"
    /// but "UID" does not.
    /// </summary>
    public void SetProperty(String propertyName, Object val) {
      String propertyNameTransformed = Utilities.ToLowerInvariant2(propertyName);
      propertyNameTransformed = Utilities.RegexReplace(propertyNameTransformed,"\\s+","");
      if (properties == null) {
        properties = new TypedHashtable<String, Object>();
      }
      if (val != null) {
        String catalogProperty = MySqlDbOptions.Config.GetConfigAsString(EvdeFen.Sql.DbOptions.CatalogProperty);
        String schemaProperty = MySqlDbOptions.Config.GetConfigAsString(EvdeFen.Sql.DbOptions.SchemaProperty);
        if ( !Utilities.IsNullOrEmpty(catalogProperty) && Utilities.EqualsIgnoreCase(propertyNameTransformed, catalogProperty)) {
          properties.Replace("catalog", val);
        } else if ( !Utilities.IsNullOrEmpty(schemaProperty) && Utilities.EqualsIgnoreCase(propertyNameTransformed, schemaProperty)) {
          properties.Replace("schema", val);
        }
        properties.Replace(propertyNameTransformed, val);
        if (propertyName.Equals("uid")) {
          properties.Replace("user", val);
        }
        if (propertyName.Equals("pwd")) {
          properties.Replace("password", val);
        }
      }
      // Runs on every call, so the cache key tracks each property change.
      cacheManager.RebuildCacheKey(false);
    }

    private TableInfoList SearchTables(String catalog, String schema, String tableExpression, ObjectKind schematype, bool includeHidden) {
      //Parse
      LikePattern catalogSearch = new LikePattern(catalog);
      // Only exact names narrow the query; patterns pass null to FindTables and are applied
      // afterwards by Filter on the named field. For "ord%" the table mode is 2 with pattern
      // "ord", so FindTables lists every table and Filter then narrows the list by that mode and
      // pattern.
      LikePattern schemaSearch = new LikePattern(schema);
      LikePattern tableSearch = new LikePattern(tableExpression);
      TableInfoList ret = FindTables(catalogSearch.ExactName, schemaSearch.ExactName, tableSearch.ExactName, schematype, includeHidden);
      if (catalogSearch.MatchMode != 0) {
        ret.Filter(catalogSearch.MatchMode, catalogSearch.Pattern, "CatalogName");
      }
      if (schemaSearch.MatchMode != 0) {
        ret.Filter(schemaSearch.MatchMode, schemaSearch.Pattern, "SchemaName");
      }
      if (tableSearch.MatchMode != 0) {
        ret.Filter(tableSearch.MatchMode, tableSearch.Pattern, "TableName");
      }
      return ret;
    }

    /// <summary>
    /// Runs during open while isOpen is still false. A single-catalog driver with no catalog
    /// property stores the first entry of GetCatalogNames, which then comes from GetCatalogName's
    /// closed-state default. A single-schema driver does the same with the first schema. Once
    /// stored, later calls no longer depend on the closed-state fallbacks.
    /// </summary>
    private void ApplyDefaultCatalogAndSchema() {
      if (GetConnectionProperty("catalog") == null && !MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false)) {
        String[] catalogs = GetCatalogNames();
        if (catalogs != null && catalogs.Length > 0) {
          SetProperty("catalog", catalogs[0]);
        }
      }
      if (GetConnectionProperty("schema") == null && !MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false)) {
        EvdeFen.Sql.SchemaInfo[] schemas = GetSchemas(GetCatalogName());
        if (schemas != null && schemas.Length > 0) {
          SetProperty("schema", schemas[0].GetSchemaName());
        }
      }
    }

    private void InitializeLogging() {
      try {
        logger = null;
        String logFile = ResolveLogFile();
        int verbosity = GetVerbosity();
        if (Utilities.IsNullOrEmpty(logFile) && logSink != null) {
          logFile = "SINKEVENT://" + GetInstanceId();
        }
        if (logFile != null && logFile.Length > 0) {
          if (logSink != null) {
            SetProperty("logfile", logFile);
            int sinkVerbosity = Utilities.ParseInt(GetConnectionProperty("Verbosity"), 3);
            if (sinkVerbosity < 3) {
              sinkVerbosity = 3;
            }
            SetProperty("verbosity", Utilities.IntToString(sinkVerbosity));
          }
          LogChannel channel = LogChannel.Acquire(logFile, verbosity, GetMaxLogFileSize());
          if (logSink != null) {
            channel.SetListener(logSink);
          }
          String key = channel.GetKey();
          logger = new SqlLogger(key, verbosity);
        }
      } catch (System.Exception) { /*ignore*/
      }
    }

    /// <summary>
    /// A relative log file name is joined to GetBaseDirectory(); rooted names and empty values come
    /// back unchanged.
    /// </summary>
    private String ResolveLogFile() {
      String logFile = GetLogFilePath();
      if (logFile != null && logFile.Length > 0) {
        String baseDirectory = GetBaseDirectory();
        if (!Path.IsPathRooted(logFile)) {
          logFile = Utilities.CombinePath(baseDirectory, logFile);
        }
      }
      return logFile;
    }

    private String GetBaseDirectory() {
      String location = GetLocation();
      return (location == null) ? Directory.GetCurrentDirectory() : location;
    }

    private CultureInfo GetCurrentCulture() {
      return ValueConverter2.ResolveCurrentCulture("Current");
    }

    /// <summary>
    /// The culture property wins over the CultureName config, and either value goes through
    /// ValueConverter2.ResolveInvariantCulture.
    /// </summary>
    private CultureInfo GetConfiguredCulture() {
      String culture = GetConnectionProperty("culture");
      if (Utilities.IsNullOrEmpty(culture)) {
        culture = MySqlDbOptions.Config.GetConfigAsString(EvdeFen.Sql.DbOptions.CultureName);
      }
      return ValueConverter2.ResolveInvariantCulture(culture);
    }

    private String GetMaxLogFileSize() {
      return GetConnectionProperty("maxlogfilesize");
    }

    /// <summary>
    /// Loads extra settings from the file named by runtimesettings and throws when the file does
    /// not exist. The two loops set start and end around the non-whitespace text passed to
    /// StringUtil.h. Line breaks then become ";", so lines "a=1" and "b=2" parse as "a=1;b=2", and
    /// each pair goes through SetProperty. An empty or unset property does nothing.
    /// </summary>
    private void LoadRuntimeSettings() {
      String file = (String)properties.Get("runtimesettings");
      if (file == null || file.Length <= 0) {
        return;
      }
      FileHandle handle = new FileHandle(file);
      if (!handle.IsPresent()) {
        throw ErrorFactory.W("ConnectionException", "Loading runtime settings failed. The file specified does not exist. File: {0}.", new object[]{file});
      }
      String content = Utilities.ReadAllText(file);
      int start = 0;
      while (start < content.Length && char.IsWhiteSpace(content[start])) {
        start++;
      }
      int end = content.Length - 1;
      while (end > start && char.IsWhiteSpace(content[end])) {
        end--;
      }
      content = StringUtil.h(content, start, end + 1).Replace("\r\n", "\n").Replace("\n", ";");
      ExtraInfoMap settings = SchemaHelper.ParseParameters(content);
      ListEnumerator enumerator = settings.GetKeys();
      while (enumerator.HasMore()) {
        String key = (String)enumerator.NextItem();
        SetProperty(key, (String)settings.GetValue(key));
      }
    }

    /// <summary>
    /// Runs only when dbOption reports dynamic properties. Each setting read from sys_connect.rsd
    /// whose normalized name is not already stored gets its declared default, or "" when none is
    /// given. It writes to properties directly, so unlike SetProperty there is no catalog or schema
    /// copying and no cache-key rebuild; OpenCore rebuilds the key afterwards.
    /// </summary>
    private void ApplyDynamicDefaults() {
      if (!dbOption.GetHasDynamicProperty()) {
        return;
      }
      ExpressionList<Binding> settings = ReadConnectSettings();
      foreach (Binding setting in settings.ToArray()) {
        String name = setting.GetString("info:name");
        if (name != null) {
          name = Utilities.RegexReplace(name.ToLower(), "\\s+", "");
          if (!properties.ContainsKey(name)) {
            String defaultValue = setting.GetString("info:default");
            properties.Replace(name, defaultValue == null ? "" : defaultValue);
          }
        }
      }
    }

    /// <summary>
    /// Executes "sys_connect.rsd" through a ConnectionProxy bound to this connection; a
    /// NamedException yields an empty list. Rows whose info:type is SUMMARY, ignoring case, are
    /// left out.
    /// </summary>
    internal ExpressionList<Binding> ReadConnectSettings() {
      ExpressionList<Binding> rows;
      try {
        ConnectionProxy proxy = new ConnectionProxy(null);
        proxy.SetConnection(this);
        rows = proxy.ExecuteFile("sys_connect.rsd", true);
      } catch (NamedException) {
        rows = null;
      }
      ExpressionList<Binding> ret = new ExpressionList<Binding>();
      if (rows != null) {
        foreach (Binding row in rows.ToArray()) {
          String type = row.GetString("info:type");
          if (!Utilities.EqualsIgnoreCase("SUMMARY", type)) {
            ret.Add(row);
          }
        }
      }
      return ret;
    }

    /// <summary>
    /// The data access is created here unless GetDataAccess already built it. Any failure,
    /// including a null data access, is logged at level 0 and rethrown as a NamedException with an
    /// empty name. Success is logged with its duration at level 4.
    /// </summary>
    private void Connect() {
      TextBuilder sb = new TextBuilder();
      sb.TO("Executed connect: ");
      long timestart = SystemHelper.NowUnixMillis();
      try {
        if (dataAccess == null) {
          dataAccess = CreateDataAccess();
        }
        dataAccess.Connect();
      } catch (System.Exception e) {
        sb.TO(" Error: " + Utilities.GetMessage(e));
        SetAttribute(sb.ToString(), 0);
        throw new NamedException("", ErrorFormatter.k(e));
      }
      long timeend = SystemHelper.NowUnixMillis();
      sb.TO("Success: (" + (timeend - timestart) + " ms)");
      SetAttribute(sb.ToString(), 4);
    }

    /// <summary>
    /// Errors are logged at level 0 and swallowed, so Close still proceeds to ResetState after a
    /// failed disconnect.
    /// </summary>
    private void Disconnect() {
      TextBuilder sb = new TextBuilder();
      sb.TO("Executed sys_disconnect: ");
      long timestart = SystemHelper.NowUnixMillis();
      try {
        EvdeFen.Sql.IDataAccess da = GetDataAccess();
        da.Disconnect();
      } catch (System.Exception e) {
        sb.TO(" Error: " + Utilities.GetMessage(e));
        SetAttribute(sb.ToString(), 0);
        return;
      }
      long timeend = SystemHelper.NowUnixMillis();
      sb.TO("Success: (" + (timeend - timestart) + " ms)");
      SetAttribute(sb.ToString(), 4);
    }

    /// <summary>
    /// Upper-cases only when UpperCaseIdentifiers is on; null and empty names come back unchanged.
    /// </summary>
    private String FormatIdentifier(String name) {
      if (IsUpperCaseIdentifiers() && !Utilities.IsNullOrEmpty(name)) {
        name = name.ToUpper();
      }
      return name;
    }

    /// <summary>
    /// The allowcustomfunctions property, false when unset, is handed to functions.n as the last
    /// setup step before isOpen is set.
    /// </summary>
    private void ApplyFunctionSettings() {
      functions.n(GetBooleanProperty("allowcustomfunctions", false));
    }

    private void ApplyValueModes() {
      if (properties.ContainsKey("emptyvaluemode")) {
        EmptyValueMode = ColumnBehavior.ParseEmpty((String)properties.Get("emptyvaluemode"));
      }
      if (properties.ContainsKey("nullvaluemode")) {
        NullValueMode = ColumnBehavior.ParseNull((String)properties.Get("nullvaluemode"));
      }
    }

    /// <summary>
    /// With the CacheKeyProperties config set, a property counts when its lowercased name occurs
    /// anywhere in that text. This is a substring test, so with "user,password" configured both
    /// "user" and "pass" count. Without the config, every property counts except
    /// schemacacheduration and other.
    /// </summary>
    private bool IsCacheKeyProperty(String name) {
      String keyProperties = MySqlDbOptions.Config.GetConfigAsString(EvdeFen.Sql.DbOptions.CacheKeyProperties);
      if (!Utilities.IsNullOrEmpty(keyProperties)) {
        return keyProperties.IndexOf(name.ToLower()) != -1;
      }
      return !(name.ToLower().Equals("schemacacheduration") || name.ToLower().Equals("other"));
    }

    /// <summary>
    /// Concatenates the columns of every table in the map; a column whose name and alias already
    /// occur, per ContainsColumn, raises a LocalizedFailure naming it.
    /// </summary>
    private ColumnInfoCollection MergeColumns(TypedHashtable<String, ColumnInfoCollection> tableColumns) {
      ColumnInfoCollection merged = new ColumnInfoCollection();
      ListEnumerator keys = tableColumns.GetKeyList();
      while (keys.HasMore()) {
        String key = keys.NextItem().ToString();
        ColumnInfoCollection cols = tableColumns.Get(key);
        for (int x = 0; x < cols.Count(); x++) {
          EvdeFen.Sql.ColumnInfo col = cols.GetColumnAt(x);
          if (merged.ContainsColumn(col.GetColumnName(), col.GetColumnAlias())) {
            throw new LocalizedFailure("Duplicate column name '" + col.GetColumnName() + "'");
          }
          merged.Add(col);
        }
      }
      return merged;
    }

    /// <summary>
    /// Resolves the select list against known table columns. An unqualified wildcard takes the
    /// statement table's columns when known, and all tables merged otherwise; a qualified wildcard
    /// takes that table's columns. Each wildcard assigns the whole result. Other columns are looked
    /// up in the statement table when unqualified, or through the resolved table and column names
    /// when qualified. Columns that cannot be found are skipped.
    /// </summary>
    private ColumnInfoCollection ResolveSelectColumns(EvdeFen.Sql.SqlStatement statement, TypedHashtable<String, ColumnInfoCollection> tableColumns) {
      ColumnInfoCollection result = new ColumnInfoCollection();
      foreach (EvdeFen.Sql.SqlColumn column in statement.GetColumns()) {
        EvdeFen.Sql.SqlTable table = column.GetTable();
        if (column is EvdeFen.Sql.SqlWildcardColumn) {
          if (table == null) {
            String tableName = statement.GetTableName();
            if (!tableColumns.ContainsKey(tableName.ToLower())) {
              result = MergeColumns(tableColumns);
            } else {
              result = tableColumns.Get(tableName.ToLower());
            }
          } else if (tableColumns.ContainsKey(table.GetName().ToLower())) {
            result = tableColumns.Get(table.GetName().ToLower());
          }
        } else if (table == null) {
          EvdeFen.Sql.SqlTable statementTable = statement.GetTable();
          if (statementTable != null && tableColumns.ContainsKey(statementTable.GetName().ToLower())) {
            ColumnInfoCollection cols = tableColumns.Get(statementTable.GetName().ToLower());
            if (cols.ContainsColumn(column.GetColumnName(), column.GetAlias())) {
              result.Add(cols.FindColumn(column.GetColumnName(), column.GetAlias()));
            }
          }
        } else {
          String resolvedTable = statement.GetResolvedTableName(table.GetName());
          if (tableColumns.ContainsKey(resolvedTable.ToLower())) {
            ColumnInfoCollection cols = tableColumns.Get(resolvedTable.ToLower());
            String columnName = statement.GetResolvedColumn(resolvedTable, column.GetColumnName()).GetColumnName();
            if (cols.ContainsColumn(columnName, column.GetAlias())) {
              result.Add(cols.FindColumn(columnName, column.GetAlias()));
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Fills tableColumns for a statement. WITH tables come first so the main query can refer to
    /// them by name, followed by join tables, FROM tables and the statement's own table. More than
    /// one FROM table, or any join, sets hasJoins, which sends every loaded column set through
    /// ToNullableColumns.
    /// </summary>
    private void CollectStatementColumns(EvdeFen.Sql.SqlStatement statement, TypedHashtable<String, ColumnInfoCollection> tableColumns) {
      if (statement.GetWithClause() != null) {
        foreach (EvdeFen.Sql.SqlTable withTable in statement.GetWithClause()) {
          if (withTable.GetQuery() != null) {
            CollectStatementColumns((EvdeFen.Sql.SqlStatement)withTable.GetQuery(), tableColumns);
            tableColumns.Replace(withTable.GetValidName().ToLower(), ResolveSelectColumns((EvdeFen.Sql.SqlStatement)withTable.GetQuery(), tableColumns));
          }
        }
      }
      bool hasJoins = false;
      EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlJoin> joins = null;
      EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> fromTables = null;
      if (statement is EvdeFen.Sql.SqlQueryStatement) {
        joins = ((EvdeFen.Sql.SqlQueryStatement)statement).GetJoins();
        if (statement is EvdeFen.Sql.SqlSelectStatement) {
          fromTables = ((EvdeFen.Sql.SqlSelectStatement)statement).GetTables();
        }
      }
      if ((fromTables != null && fromTables.Size() > 1) || (joins != null && joins.Size() > 0)) {
        hasJoins = true;
      }
      if (joins != null) {
        foreach (EvdeFen.Sql.SqlJoin join in joins) {
          if (join.GetTable() != null) {
            CollectTableColumns(join.GetTable(), tableColumns, hasJoins);
          }
        }
      }
      if (fromTables != null) {
        foreach (EvdeFen.Sql.SqlTable fromTable in fromTables) {
          CollectTableColumns(fromTable, tableColumns, hasJoins);
        }
      }
      if (statement.GetTable() != null) {
        CollectTableColumns(statement.GetTable(), tableColumns, hasJoins);
      }
    }

    /// <summary>
    /// A subquery is resolved recursively and registered under its valid name, and join and
    /// nested-join chains are followed. A real named table, not a table-valued function, is loaded
    /// once per lowercased valid name with pseudo columns included, then passed through
    /// FilterColumns with the PseudoColumns property. For "SELECT * FROM a JOIN b", both a and b
    /// get entries converted by ToNullableColumns.
    /// </summary>
    private void CollectTableColumns(EvdeFen.Sql.SqlTable table, TypedHashtable<String, ColumnInfoCollection> tableColumns, bool hasJoins) {
      if (table.GetQuery() != null) {
        CollectStatementColumns((EvdeFen.Sql.SqlStatement)table.GetQuery(), tableColumns);
        tableColumns.Replace(table.GetValidName().ToLower(), ResolveSelectColumns((EvdeFen.Sql.SqlStatement)table.GetQuery(), tableColumns));
      }
      if (table.GetJoin() != null) {
        EvdeFen.Sql.SqlTable joinedTable = table.GetJoin().GetTable();
        if (joinedTable != null) {
          CollectTableColumns(joinedTable, tableColumns, hasJoins);
        }
      }
      if (table.GetNestedJoin() != null) {
        EvdeFen.Sql.SqlTable nestedTable = table.GetNestedJoin();
        if (nestedTable != null) {
          CollectTableColumns(nestedTable, tableColumns, hasJoins);
        }
      }
      if (table.GetTableValueFunction() == null && !Utilities.IsNullOrEmpty(table.GetName())) {
        String key = table.GetValidName().ToLower();
        if (!tableColumns.ContainsKey(key)) {
          String pseudoColumns = GetConnectionProperty("PseudoColumns");
          ColumnInfoCollection cols = GetColumnSetFor(table.GetCatalog(), table.GetSchema(), table.GetName(), true).FilterColumns(table.GetName(), false, pseudoColumns);
          if (hasJoins) {
            cols = ToNullableColumns(cols);
          }
          tableColumns.Replace(key, cols);
        }
      }
    }

    /// <summary>
    /// Queries tables from the driver, wrapping it in ChainedDataAccess when cachemetadata is on
    /// and always in FilteredDataAccess, so the Tables property shapes the list. Names are
    /// rewritten per ReturnCatalog, ReturnSchema and UpperCaseIdentifiers, here upper-casing
    /// catalog, schema and table alike. The outcome and duration are logged at level 1, and
    /// failures are rethrown.
    /// </summary>
    private EvdeFen.Sql.TableInfo[] QueryTables(String catalog, String schema, String name) {
      TextBuilder dnd = new TextBuilder();
      dnd.TO(MessageCatalog.Format("Executed table schema query: Table: [{0}],", new object[]{name}));
      long timestart = SystemHelper.NowUnixMillis();
      try {
        SetAttribute(MessageCatalog.Format("Executing table schema query: [{0}].", new object[]{name}), 2);
        EvdeFen.Sql.IDataAccess da = GetDataAccess();
        if (GetBooleanProperty("cachemetadata", false)) {
          da = new ChainedDataAccess(this, da);
        }
        da = new FilteredDataAccess(da, this);
        List<EvdeFen.Sql.TableInfo> newTables = new List<EvdeFen.Sql.TableInfo>();
        EvdeFen.Sql.TableInfo[] tables = da.GetTables(catalog, schema, name);
        //See if we should return catalog and schema
        bool bQualify = IsUpperCaseIdentifiers();
        bool bReturnCatalog = GetBooleanProperty("ReturnCatalog", true);
        bool bReturnSchema = GetBooleanProperty("ReturnSchema", true);
        if (bQualify || !bReturnCatalog || !bReturnSchema) {
          foreach (EvdeFen.Sql.TableInfo tbl in tables) {
            String newCatalog = tbl.GetCatalogName();
            String newSchema = tbl.GetSchemaName();
            String newTable = tbl.GetTableName();
            if (!bReturnCatalog) {
              newCatalog = null;
            }
            if (!bReturnSchema) {
              newSchema = null;
            }
            if (bQualify) {
              newCatalog = FormatIdentifier(newCatalog);
              newSchema = FormatIdentifier(newSchema);
              newTable = FormatIdentifier(newTable);
            }
            newTables.Add(new EvdeFen.Sql.TableInfo(newCatalog, newSchema, newTable, tbl.GetTableType(), tbl.GetProperties(), tbl.GetRemark(), tbl.GetIsHidden(), tbl.GetExtraInfo()));
          }
          tables = newTables.ToArray();
        }
        long timeend = SystemHelper.NowUnixMillis();
        dnd.TO(" " + MessageCatalog.Format("Success: {0} results ({1} ms).", new object[]{tables.Length, (timeend - timestart)}));
        SetAttribute(dnd.ToString(), 1);
        return tables;
      } catch (System.Exception e) {
        dnd.TO(" " + MessageCatalog.Format("Error: {0}", new object[]{Utilities.GetMessage(e)}));
        SetAttribute(dnd.ToString(), 1);
        throw e;
      }
    }

    /// <summary>
    /// Works like QueryTables but for views: the Views property shapes the list through
    /// FilteredDataAccess, and no "Executing" message is logged first.
    /// </summary>
    private EvdeFen.Sql.TableInfo[] QueryViews(String catalog, String schema, String name) {
      TextBuilder dnd = new TextBuilder();
      dnd.TO(MessageCatalog.Format("Executed table schema query: Table: [{0}],", new object[]{name}));
      long timestart = SystemHelper.NowUnixMillis();
      try {
        EvdeFen.Sql.IDataAccess da = GetDataAccess();
        if (GetBooleanProperty("cachemetadata", false)) {
          da = new ChainedDataAccess(this, da);
        }
        da = new FilteredDataAccess(da, this);
        List<EvdeFen.Sql.TableInfo> newViews = new List<EvdeFen.Sql.TableInfo>();
        EvdeFen.Sql.TableInfo[] views = da.GetViews(catalog, schema, name);
        //See if we should return catalog and schema
        bool bQualify = IsUpperCaseIdentifiers();
        bool bReturnCatalog = GetBooleanProperty("ReturnCatalog", true);
        bool bReturnSchema = GetBooleanProperty("ReturnSchema", true);
        if (bQualify || !bReturnCatalog || !bReturnSchema) {
          foreach (EvdeFen.Sql.TableInfo view in views) {
            String newCatalog = view.GetCatalogName();
            String newSchema = view.GetSchemaName();
            String newTable = view.GetTableName();
            if (!bReturnCatalog) {
              newCatalog = null;
            }
            if (!bReturnSchema) {
              newSchema = null;
            }
            if (bQualify) {
              newCatalog = FormatIdentifier(newCatalog);
              newSchema = FormatIdentifier(newSchema);
              newTable = FormatIdentifier(newTable);
            }
            newViews.Add(new EvdeFen.Sql.TableInfo(newCatalog, newSchema, newTable, view.GetTableType(), view.GetProperties(), view.GetRemark(), view.GetIsHidden(), view.GetExtraInfo()));
          }
          views = newViews.ToArray();
        }
        long timeend = SystemHelper.NowUnixMillis();
        dnd.TO(" " + MessageCatalog.Format("Success: {0} results ({1} ms).", new object[]{views.Length, (timeend - timestart)}));
        SetAttribute(dnd.ToString(), 1);
        return views;
      } catch (System.Exception e) {
        dnd.TO(" " + MessageCatalog.Format("Error: {0}", new object[]{Utilities.GetMessage(e)}));
        SetAttribute(dnd.ToString(), 1);
        throw e;
      }
    }

    /// <summary>
    /// Reads the procedure cache first when cachemetadataprocedures is on (default from
    /// CacheMetadataProcedures), using the same key rules as GetTables. On a miss the driver is
    /// queried and names are rewritten per ReturnCatalog, ReturnSchema and UpperCaseIdentifiers.
    /// When caching, a null reply is stored as an empty array, so the next lookup hits the cache.
    /// </summary>
    private EvdeFen.Sql.SpInfo[] QueryProcedures(String catalog, String schema, String procedure) {
      TextBuilder dnd = new TextBuilder();
      dnd.TO(MessageCatalog.Format("Executed procedure schema query: [{0}],", new object[]{procedure}));
      long timestart = SystemHelper.NowUnixMillis();
      try {
        EvdeFen.Sql.IDataAccess da = GetDataAccess();
        EvdeFen.Sql.SpInfo[] procedures = null;
        if (GetBooleanProperty("cachemetadataprocedures", MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.CacheMetadataProcedures, true))) {
          GetSchemaCache().ExpireCachedMetadata();
          String qCatalog = null;
          String qSchema = null;
          if ( MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false) == true ) {
            qCatalog = catalog;
          } else {
            qCatalog = GetCatalogName();
          }
          if ( MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false) == true ) {
            qSchema = schema;
          } else {
            qSchema = GetSchemaName();
          }
          procedures = GetSchemaCache().GetProcedures(new EvdeFen.Sql.SchemaInfo(qCatalog, qSchema, null), procedure);
        }
        if (procedures == null) {
          if (GetBooleanProperty("cachemetadata", false)) {
            da = new ChainedDataAccess(this, da);
          }
          List<EvdeFen.Sql.SpInfo> newProcedures = new List<EvdeFen.Sql.SpInfo>();
          procedures = da.GetProcedures(catalog, schema, procedure);
          //See if we should return catalog and schema
          bool bQualify = IsUpperCaseIdentifiers();
          bool bReturnCatalog = GetBooleanProperty("ReturnCatalog", true);
          bool bReturnSchema = GetBooleanProperty("ReturnSchema", true);
          if (bQualify || !bReturnCatalog || !bReturnSchema) {
            foreach (EvdeFen.Sql.SpInfo sp in procedures) {
              String newCatalog = sp.GetCatalogName();
              String newSchema = sp.GetSchemaName();
              String newProc = sp.GetProcedureName();
              if (!bReturnCatalog) {
                newCatalog = null;
              }
              if (!bReturnSchema) {
                newSchema = null;
              }
              if (bQualify) {
                newCatalog = FormatIdentifier(newCatalog);
                newSchema = FormatIdentifier(newSchema);
                newProc = FormatIdentifier(newProc);
              }
              newProcedures.Add(new EvdeFen.Sql.SpInfo(newCatalog, newSchema, newProc, sp.GetProcedureType(), sp.GetDescription(), sp.GetExtraInfo()));
            }
            procedures = newProcedures.ToArray();
          }
          if (GetBooleanProperty("cachemetadataprocedures", MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.CacheMetadataProcedures, true))) {
            if (procedures == null) {
              procedures = new EvdeFen.Sql.SpInfo[0];
            }
            GetSchemaCache().SetProcedures(catalog, schema, procedure, procedures);
          }
        }
        long timeend = SystemHelper.NowUnixMillis();
        dnd.TO(" " + MessageCatalog.Format("Success: {0} results ({1} ms).", new object[]{procedures.Length, (timeend - timestart)}));
        SetAttribute(dnd.ToString(), 1);
        return procedures;
      } catch (System.Exception e) {
        dnd.TO(" " + MessageCatalog.Format("Error: {0}", new object[]{Utilities.GetMessage(e)}));
        SetAttribute(dnd.ToString(), 1);
        throw e;
      }
    }

    /// <summary>
    /// Fills a null catalog or schema with the connection's names, so cache reads and writes for
    /// the same table share one key; an empty string is kept as given.
    /// </summary>
    private EvdeFen.Sql.SqlTable CreateSqlTable(String catalog, String schema, String name) {
      String tableCatalog = catalog;
      if (catalog == null) {
        tableCatalog = GetCatalogName();
      }
      String tableSchema = schema;
      if (tableSchema == null) {
        tableSchema = GetSchemaName();
      }
      return new EvdeFen.Sql.SqlTable(tableCatalog, tableSchema, name);
    }

    /// <summary>
    /// Expands catalog and schema into concrete pairs. On multi-catalog or multi-schema drivers, a
    /// null argument first takes the catalog or schema property if set. With both supported: each
    /// catalog (given or all) with the given schema, or all schemas of each catalog. Catalogs only:
    /// one pair per catalog. Schemas only: all schemas from GetSchemas(null), or the given pair.
    /// Neither: the arguments as one pair. Failures become a "ConnectionException".
    /// </summary>
    private List<EvdeFen.Sql.SchemaInfo> ResolveSchemas(String catalog, String schema) {
      String[] catalogs = null;
      List<EvdeFen.Sql.SchemaInfo> ret = new List<EvdeFen.Sql.SchemaInfo>();
      bool supportsMultipleCatalogs = MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false);
      bool supportsMultipleSchemas = MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false);
      if (supportsMultipleCatalogs && catalog == null && !Utilities.IsNullOrEmpty(GetConnectionProperty("catalog"))) {
        catalog = GetConnectionProperty("catalog");
      }
      if (supportsMultipleSchemas && schema == null && !Utilities.IsNullOrEmpty(GetConnectionProperty("schema"))) {
        schema = GetConnectionProperty("schema");
      }
      try {
        if (supportsMultipleCatalogs && supportsMultipleSchemas) {
          catalogs = (catalog != null) ? new String[] {catalog} : GetCatalogNames();
          if (catalogs != null && catalogs.Length > 0) {
            if (schema == null) {
              foreach (String cat in catalogs) {
                EvdeFen.Sql.SchemaInfo[] schemas = GetSchemas(cat);
                if (schemas != null) {
                  foreach (EvdeFen.Sql.SchemaInfo si in schemas) {
                    ret.Add(si);
                  }
                }
              }
            } else {
              foreach (String cat in catalogs) {
                ret.Add(new EvdeFen.Sql.SchemaInfo(cat, schema, null));
              }
            }
          }
        } else if (supportsMultipleCatalogs && !supportsMultipleSchemas) {
          if (catalog == null) {
            catalogs = GetCatalogNames();
            for (int x = 0; catalogs != null && x < catalogs.Length; x++) {
              ret.Add(new EvdeFen.Sql.SchemaInfo(catalogs[x], schema, null));
            }
          } else {
            ret.Add(new EvdeFen.Sql.SchemaInfo(catalog, schema, null));
          }
        } else if (!supportsMultipleCatalogs && supportsMultipleSchemas) {
          if (schema == null) {
            EvdeFen.Sql.SchemaInfo[] schemas = GetSchemas(null);
            if (schemas != null) {
              foreach (EvdeFen.Sql.SchemaInfo si in schemas) {
                ret.Add(si);
              }
            }
          } else {
            ret.Add(new EvdeFen.Sql.SchemaInfo(catalog, schema, null));
          }
        } else {
          ret.Add(new EvdeFen.Sql.SchemaInfo(catalog, schema, null));
        }
      } catch (System.Exception e) {
        throw new NamedException("ConnectionException", ErrorFormatter.k(e));
      }
      return ret;
    }

    /// <summary>
    /// Parses the unmasked connection string; any exception yields default ProviderOptions.
    /// </summary>
    public ProviderOptions GetCacheOptions() {
      ProviderOptions options;
      try {
        options = ProviderOptions.FromConnectionString(GetConnectionString(false));
      } catch (System.Exception) {
        options = new ProviderOptions();
      }
      return options;
    }

    /// <summary>
    /// Rebuilds each column with its ordinal set to its position, fixed flag values and a null
    /// reference. Names, aliases, type, size, description and extra info are kept.
    /// CollectTableColumns applies it when a statement joins tables; a null input gives an empty
    /// collection.
    /// </summary>
    private static ColumnInfoCollection ToNullableColumns(ColumnInfoCollection columns) {
      List<EvdeFen.Sql.ColumnInfo> ret = new List<EvdeFen.Sql.ColumnInfo>();
      if (columns != null) {
        for (int x = 0; x < columns.Count(); x++) {
          EvdeFen.Sql.ColumnInfo col = ((SearchableList<EvdeFen.Sql.ColumnInfo>)columns).GetAt(x);
          EvdeFen.Sql.ColumnInfo newCol = new EvdeFen.Sql.ColumnInfo(x, col.GetId(), col.GetCatalogName(), col.GetSchemaName(), col.GetTableName(), col.GetTableAlias(), col.GetColumnName(), col.GetColumnAlias(), col.GetDataType(), col.GetColumnSize(), col.GetPrecision(), col.GetScale(), col.GetDataTypeName(), false, false, false, true, false, false, false, col.GetDescription(), null, col.GetExtraInfo());
          ret.Add(newCol);
        }
      }
      return new ColumnInfoCollection(ret.ToArray());
    }

    /// <summary>
    /// The key is lowercased. A null value removes an existing entry and otherwise does nothing; a
    /// non-null value goes to map.a under that key.
    /// </summary>
    private static void SetOrRemove(ExtraInfoMap map, String name, String value) {
      String key = name.ToLower();
      if (value == null) {
        if (map.ContainsKey(key)) {
          map.TakeValue(key);
        }
      } else {
        map.a(key, value);
      }
    }

    /// <summary>
    /// Null and empty paths return unchanged. After FolderPathExpander, only a path starting with
    /// "~" is mapped through the web host, and it stays as expanded when no mapping comes back.
    /// </summary>
    internal static String ResolvePath(String path) {
      if (path == null || path.Length <= 0) {
        return path;
      }
      path = FolderPathExpander.ExpandPath(path);
      if (path[0] == '~') {
        String mapped = MapWebPath(path);
        if (mapped != null) {
          path = mapped;
        }
      }
      return path;
    }

    /// <summary>
    /// Finds a loaded assembly whose name starts with System.Web, the last one found winning. It
    /// builds the HttpContext type name from the runtime's major and minor version and that
    /// assembly's public key token, each byte written as two lowercase hex digits (10 becomes
    /// "0a"). If that type cannot be loaded, the path comes back unchanged; with no current context
    /// or server, null is returned. A bare file name is placed under "~/app_data/" before
    /// Server.MapPath runs, and any exception returns null.
    /// </summary>
    private static String MapWebPath(String path) {
      try {
        System.Reflection.Assembly webAssembly = null;
        System.Reflection.Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
        for (int x = 0; x < assemblies.Length; x++) {
          if (assemblies[x].FullName.StartsWith("System.Web")) {
            webAssembly = assemblies[x];
          }
        }
        if (webAssembly == null) {
          return null;
        }
        byte[] token = webAssembly.GetName().GetPublicKeyToken();
        System.Text.StringBuilder tokenText = new System.Text.StringBuilder();
        for (int x = 0; x < token.Length; x++) {
          tokenText.Append(token[x].ToString("x2"));
        }
        String typeName = "System.Web.HttpContext, System.Web, Version=" + Environment.Version.Major + "." + Environment.Version.Minor + ".0.0, Culture=neutral, PublicKeyToken=" + tokenText.ToString();
        System.Type contextType = System.Type.GetType(typeName);
        if (contextType == null) {
          return path;
        }
        object httpContext = contextType.GetProperty("Current").GetValue(null, null);
        if (httpContext == null) {
          return null;
        }
        System.Type httpContextType = httpContext.GetType();
        if (httpContextType == null) {
          return null;
        }
        System.Reflection.PropertyInfo serverProperty = httpContextType.GetProperty("Server");
        if (serverProperty == null) {
          return null;
        }
        object server = serverProperty.GetValue(httpContext, null);
        if (server == null) {
          return null;
        }
        System.Reflection.MethodInfo mapPath = server.GetType().GetMethod("MapPath");
        if (!path.Contains("/") && !path.Contains("\\")) {
          path = "~/app_data/" + path;
        }
        return mapPath.Invoke(server, new object[] {path}) as String;
      } catch (System.Exception) {
        return null;
      }
    }

    /// <summary>
    /// Classifies a LIKE-style expression. Null or "%" gives MatchMode 0; a leading and trailing
    /// "%" gives 4, trailing only gives 2, and leading only gives 3, with Pattern the lowercased
    /// result of StringUtil.h or StringUtil.u. Anything else gives 1 and keeps the original text in
    /// ExactName, so "a%b" counts as exact. ExactName is non-null only in mode 1.
    /// </summary>
    internal sealed class LikePattern {
      public int MatchMode;
      public String Pattern;
      public String ExactName = null;

      public LikePattern(String expression) {
        if (expression == null) {
          MatchMode = 0;
        } else if (expression.Equals("%")) {
          MatchMode = 0;
        } else if (expression.StartsWith("%") && expression.EndsWith("%")) {
          MatchMode = 4;
          expression = StringUtil.h(expression, 1, expression.Length - 1);
        } else if (expression.EndsWith("%")) {
          MatchMode = 2;
          expression = StringUtil.h(expression, 0, expression.Length - 1);
        } else if (expression.StartsWith("%")) {
          MatchMode = 3;
          expression = StringUtil.u(expression, 1);
        } else {
          MatchMode = 1;
          ExactName = expression;
        }
        if (expression != null) {
          expression = Utilities.ToLowerInvariant(expression);
        }
        Pattern = expression;
      }
    }

    /// <summary>
    /// Wraps another data access so that the Tables and Views connection properties can narrow or
    /// extend its table and view lists.
    /// </summary>
    internal sealed class FilteredDataAccess : EvdeFen.Sql.ProxyIDataAccess {
      CacheDataConnection owner;

      public FilteredDataAccess(EvdeFen.Sql.IDataAccess x, CacheDataConnection y) 
       : base(x) {
        owner = y;
      }

      public override EvdeFen.Sql.TableInfo[] GetTables(String catalog, String schema, String table) {
        EvdeFen.Sql.TableInfo[] tables = FilterTables(catalog, schema, table, ObjectKind.Table);
        return tables;
      }

      public override EvdeFen.Sql.TableInfo[] GetViews(String catalog, String schema, String table) {
        EvdeFen.Sql.TableInfo[] tables = FilterTables(catalog, schema, table, ObjectKind.View);
        return tables;
      }

      /// <summary>
      /// With no Tables or Views property, the driver's list is returned, a null reply becoming
      /// empty. Otherwise the property is split on commas, and "*" includes every driver entry.
      /// Each other entry is split into catalog, schema and name parts and kept only when any given
      /// catalog and schema match the ones in use. Found names use the driver entry, or are skipped
      /// when "*" already added them; missing names become new TABLE or VIEW entries.
      /// "orders,ghost" gives the real orders entry plus a synthesized ghost.
      /// </summary>
      public EvdeFen.Sql.TableInfo[] FilterTables(String catalog, String schema, String table, ObjectKind schematype) {
        EvdeFen.Sql.TableInfo[] tables;
        TableInfoList btables = null;
        if (schematype == ObjectKind.Table) {
          tables = _next.GetTables(catalog, schema, table);
          btables = new TableInfoList(tables == null ? new EvdeFen.Sql.TableInfo[0] : tables);
        } else {
          tables = _next.GetViews(catalog, schema, table);
          btables = new TableInfoList(tables == null ? new EvdeFen.Sql.TableInfo[0] : tables);
        }
        string tablename;
        if (schematype == ObjectKind.Table) {
          tablename = owner.GetConnectionProperty("Tables");
        } else {
          tablename = owner.GetConnectionProperty("Views");
        }
        if ( Utilities.IsNullOrEmpty(tablename) ) {
          return btables.IsEmpty();
        } else {
          bool supportsMultipleCatalogs = MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false);
          bool supportsMultipleSchemas = MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false);

          // Where the driver supports several catalogs or schemas, the caller's values are used as
          // given; otherwise the connection's names are used, upper-cased when
          // UpperCaseIdentifiers is on.
          String tableCatalog = supportsMultipleCatalogs ? catalog : owner.FormatIdentifier(owner.GetCatalogName());
          String tableSchema = supportsMultipleSchemas ? schema : owner.FormatIdentifier(owner.GetSchemaName());

          String[] tableList = Utilities.SplitChar(tablename, true, ',', true, true);
          List<EvdeFen.Sql.SqlTable> SqlTables = new List<EvdeFen.Sql.SqlTable>();
          bool wildCardFound = false;
          foreach (String tableCol in tableList) {
            if (tableCol.Equals("*")) {
              wildCardFound = true;
            } else {
              EvdeFen.Sql.SqlTokenizer qt = new EvdeFen.Sql.SqlTokenizer(tableCol);
              String[] qualifier = Asn1Codec.IntParser.SplitName(qt);
              
              if ((Utilities.IsNullOrEmpty(qualifier[0]) || Utilities.EqualsIgnoreCase(qualifier[0], tableCatalog)) &&
                (Utilities.IsNullOrEmpty(qualifier[1]) || Utilities.EqualsIgnoreCase(qualifier[1], tableSchema))) {
                SqlTables.Add(new EvdeFen.Sql.SqlTable(tableCatalog, tableSchema, qualifier[2], qualifier[2]));
              }
            }
          }

          TableInfoList temp = new TableInfoList();
          if (wildCardFound) {
            temp.AppendAll(btables);
          }

          
          foreach (EvdeFen.Sql.SqlTable sc in SqlTables) {
            String tempName = owner.FormatIdentifier(sc.GetName());
            EvdeFen.Sql.TableInfo found = null;
            int c2 = btables.IndexOfTable(tableCatalog, tableSchema, tempName);
            if (c2 > -1 ) {
              EvdeFen.Sql.TableInfo temp2 = btables.GetAt(c2);
              if (wildCardFound) {
                continue;
              } else {
                found = temp2;
              }
            }

            if (found == null) {
              if (schematype == ObjectKind.Table) {
                found = new EvdeFen.Sql.TableInfo(tableCatalog, tableSchema, tempName, "TABLE", null, null, false, null);
              } else {
                found = new EvdeFen.Sql.TableInfo(tableCatalog, tableSchema, tempName, "VIEW", null, null, false, null);
              }
            }
            temp.Add(found);
          }
          return temp.IsEmpty();
        }
      }
    }
  }

}
