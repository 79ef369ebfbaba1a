/*
 * Keeps a named registry of query caches. Each cache copies the rows a statement selects into a
 * local SQLite database and then answers the statement from that copy. ExecuteCached and
 * ExecuteInternal go through Dispatch, which under syncRoot either drops a cached table (mode 1)
 * or runs QueryCache. QueryCache calls EnsureCached, which reuses an unexpired entry or opens the
 * SQLite connection and lets PopulateCache fill the table and record a CacheEntry4. Each manager
 * owns a CacheExpiryTimer that polls every 15 seconds and drops expired tables through the same
 * locked path; Reset tears down connection, timer and entries together. CacheCatalog and
 * CacheTable form a separate two-level list of tables and their SchemaCache columns, each aging
 * out by time since its own construction.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using System.Windows.Forms;
using EvdeFen.Sql;
using MelmeTro;
using MelmeTro.FeedOps;
using MelmeTro.Formatters;
using MelmeTro.help.odata;
using MelmeTro.includes;

namespace Asn1Codec
{
  public class CacheManager
  {
      /// <summary>
      /// One manager per name, shared process-wide; Find and GetOrCreate guard it by locking the
      /// table itself, not syncRoot.
      /// </summary>
      private static TypedHashtable<string, CacheManager> instances = new TypedHashtable<string, CacheManager>();
      /// <summary>
      /// Guards entries and the whole Dispatch path, so the timer thread and query callers never
      /// change the SQLite tables at the same time.
      /// </summary>
      private static object syncRoot = new object();
      /// <summary>
      /// Mode numbers as the code uses them: 1 drops a table; 2 and 3 cache the statement's own
      /// SQL, with 3 also counting rows; 0 and any other value copy the whole table with
      /// truncation, and only 0 may reuse an unexpired entry.
      /// </summary>
      public const int ModeNone = 0;
      private const int ModeDrop = 1;
      public const int ModeCached = 2;
      public const int ModeTruncate = 3;
      /// <summary>
      /// Expiry used once SetExpiry has been called; it stays -1 until then and is ignored while
      /// context.Done is true.
      /// </summary>
      private int expirySeconds;
      
      /// <summary>
      /// Cached table key mapped to its expiry entry; every key passes through GetPathPart, so
      /// AddEntry, GetEntry, IsTableCached and DropTable agree on it.
      /// </summary>
      private TypedHashtable<string, CacheEntry4> entries;
      /// <summary>
      /// Created lazily by EnsureCached and set back to null by Reset; while it is null, DropTable
      /// does nothing and PopulateCache returns false.
      /// </summary>
      private CacheDataAccess dataAccess;
      /// <summary>
      /// Holds two pieces of state: Done tells EnsureCached to take expiry from the schema cache
      /// instead of expirySeconds, and Reader holds this manager's CacheExpiryTimer.
      /// </summary>
      private MimePartWriter.ParseContext context;

      private CacheManager()
      {
          context = new MimePartWriter.ParseContext();
          // Starting true means the schema cache's GetQueryCacheSize supplies the expiry until
          // SetExpiry is called.
          context.Done = true;
          expirySeconds = -1;
          entries = new TypedHashtable<string, CacheEntry4>();
          context.Reader = null;
          dataAccess = null;
          // The timer is created here but not started; AddEntry starts it when a table is first
          // cached.
          context.Reader = new CacheExpiryTimer(this);
      }

      /// <summary>
      /// Only looks up; unlike GetOrCreate it never registers a new manager.
      /// </summary>
      public static CacheManager Find(string name)
      {
          lock (instances)
          {
              return instances.Get2(name);
          }
      }

      /// <summary>
      /// The new value affects how EnsureCached checks existing entries and the expiry stored in
      /// new ones; the timer checks each entry with the expiry it was stored with.
      /// </summary>
      public void SetExpiry(int seconds)
      {
          expirySeconds = seconds;
          context.Done = false;
      }

      public static CacheManager GetOrCreate(string name)
      {
          // The check and the insert happen under one lock, so two callers with the same name
          // receive the same instance.
          lock (instances)
          {
              if (uiInputBox_rst.HasKey<Hashtable, object>(instances, name, 378, 325))
              {
                  return instances.Get2(name);
              }
              var manager = new CacheManager();
              instances.Put(name, manager);
              return manager;
          }
      }

      /// <summary>
      /// Called by the expiry timer; any failure is swallowed so one bad table does not stop the
      /// callback from checking the rest.
      /// </summary>
      public void DropTableQuietly(string tableName)
      {
          try
          {
              Dispatch(1, tableName);
          }
          catch (Exception)
          {
          }
      }

      /// <summary>
      /// Copies the keys under syncRoot, so the timer thread can walk the snapshot while queries
      /// keep changing entries.
      /// </summary>
      public string[] GetTableNames()
      {
          object names = new TypedList<string>();
          lock (syncRoot)
          {
              var keys = entries.GetKeyList();
              for (; keys.HasNext(); )
              {
                  (names as TypedList<string>).Add((string) keys.Next());
              }
          }
          return (names as TypedList<string>).ToArrayOf(typeof(string));
      }

      public CacheEntry4 GetEntry(string tableName)
      {
          lock (syncRoot)
          {
              return entries.Get2(infoModal_rst.GetPathPart<string>(tableName, 252, 203));
          }
      }

      /// <summary>
      /// Mode 0, so an unexpired cached table can be reused; null means the cache produced no
      /// result.
      /// </summary>
      public IResultSet ExecuteCached(BaseDataStatement statement)
      {
          return ExecuteInternal(0, statement);
      }

      /// <summary>
      /// Returns null without touching the cache when the select uses any server-side function;
      /// otherwise returns the Dispatch result cast to IResultSet, or null.
      /// </summary>
      public IResultSet ExecuteInternal(int mode, BaseDataStatement statement)
      {
          if (UsesServerSideFunctions(statement))
          {
              return null;
          }
          var result = Dispatch(mode, statement);
          if (result == null)
          {
              return null;
          }
          return (IResultSet) result;
      }

      /// <summary>
      /// True only when the select is a SqlQueryStatement and GetColumns finds at least one column
      /// for some function that the connection's DbOption lists as server-side.
      /// </summary>
      private bool UsesServerSideFunctions(BaseDataStatement statement)
      {
          var select = statement.GetQuery().GetSelect();
          if (select is SqlQueryStatement)
          {
              var functions = statement.GetContext().GetDbOption().GetServerSideFunctions();
              foreach (var function in functions)
              {
                  var columns = select.GetColumns(function, null);
                  if (columns is SqlCollection<SqlColumn> &&
                      columns.Size() > 0)
                  {
                      return true;
                  }
              }
          }
          return false;
      }

      /// <summary>
      /// Reads entries without taking syncRoot; on the Dispatch path the caller already holds it.
      /// </summary>
      public bool IsTableCached(string tableName)
      {
          return uiInputBox_rst.HasKey<Hashtable, object>(entries, infoModal_rst.GetPathPart<string>(tableName, 931, 916), 1, 62);
      }

      /// <summary>
      /// Fills the local SQLite table for the statement's source table and records it with the
      /// given expiry. The connection is opened here and closed on every exit, and close errors are
      /// ignored.
      /// </summary>
      private bool PopulateCache(int mode, BaseDataStatement statement, int expiry)
      {
          if (dataAccess == null)
          {
              return false;
          }
          var query = statement.GetQuery();
          if ((query as SqlParser).GetSelect() == null)
          {
              return false;
          }
          try
          {
              dataAccess.OpenConnection();
              string tableName = (query as SqlParser).GetSelect().GetTable().GetName();
              var schema = (query as SqlParser).GetSelect().GetTable().GetSchema();
              SqlParser cacheQuery;
              QueryParameterCollection parameters = null;
              // Modes 2 and 3 cache the statement's own SQL prefixed with CACHE and keep its
              // parameters; other modes copy the full table.
              if (mode == 2 || mode == 3)
              {
                  cacheQuery = SqlParser.Parse(smalldatetimefromparts.ConcatPair<string, string>("CACHE ",
                      SqlBuilder.CreateBuilder().Build((query as SqlParser).GetStatement()), 746, '˓'));
                  parameters = statement.GetCommandParameters();
              }
              else
              {
                  // Example: schema dbo and table Ord]ers give CACHE WITH TRUNCATE SELECT * FROM
                  // [dbo].[Ord]]ers]; with no schema the [dbo]. prefix is left out.
                  string truncateQuery =
                      pg_datevalueformatters_rst.ConcatStrings(new string[]
                      {
                          "CACHE WITH TRUNCATE SELECT * FROM ",
                          !StringUtil.IsNullOrEmpty(schema as string) ? MessageFormatter.FormatMessage<string, string, string>("[", EscapeIdentifier(schema as string), "].", '7', 27) : "",
                          "[",
                          EscapeIdentifier(tableName), "]"
                      }, 666, 647);
                  cacheQuery = SqlParser.Parse(truncateQuery);
              }
              object result = null;
              int rowCount = 0;
              try
              {
                  object schemaCache = statement.GetContext().GetSchemaCache();
                  // Mode 3 goes through CacheAndCountRows and the other modes through
                  // ExecuteCacheStatement; both receive the open dataAccess and the parsed CACHE
                  // clause.
                  if (mode == 3)
                  {
                      result = (schemaCache as SqlCacheManager).CacheAndCountRows(null, dataAccess, (cacheQuery as SqlParser).GetCache(),
                          (QueryParameterCollection) parameters);
                  }
                  else
                  {
                      result = (schemaCache as SqlCacheManager).ExecuteCacheStatement(null, dataAccess, (cacheQuery as SqlParser).GetCache(),
                          parameters as QueryParameterCollection);
                  }
                  rowCount = (result as IResultSet).GetRowsAffected();
              }
              finally
              {
                  // The result set is closed even if reading the count throws; a close failure is
                  // ignored so it cannot hide the earlier error.
                  if (result as IResultSet != null)
                  {
                      try
                      {
                          (result as IResultSet).Close();
                      }
                      catch (Exception)
                      {
                      }
                  }
              }
              // A count of zero or less means nothing usable was cached, so the table is dropped;
              // DropTable also resets the manager if no entries remain.
              if (rowCount <= 0)
              {
                  DropTable(tableName as string);
                  return false;
              }
              // Overwrites any entry for the same name and starts the expiry timer.
              AddEntry(tableName as string, expiry);
              return true;
          }
          finally
          {
              try
              {
                  dataAccess.CloseConnection();
              }
              catch (Exception)
              {
              }
          }
      }

      /// <summary>
      /// Doubles each closing bracket so the name can sit inside [ ]: a]b becomes a]]b. Null passes
      /// through unchanged.
      /// </summary>
      private static string EscapeIdentifier(string identifier)
      {
          return identifier == null ? null : identifier.Replace("]", "]]");
      }

      private void AddEntry(string tableName, int expiry)
      {
          entries.Put(infoModal_rst.GetPathPart<string>(tableName, 494, 473), new CacheEntry4(expiry));
          // Start does nothing when the timer is already running.
          context.Reader.Start();
      }

      /// <summary>
      /// Mode 1 treats the argument as a table name and drops it, returning null; any other mode
      /// treats it as a BaseDataStatement and runs QueryCache. Holding syncRoot across the whole
      /// query keeps the timer from dropping a table mid-read.
      /// </summary>
      private object Dispatch(int mode, object argument)
      {
          lock (syncRoot)
          {
              if (mode == 1)
              {
                  var tableName = argument as string;
                  DropTable(tableName);
                  return null;
              }
              return QueryCache(mode, argument);
          }
      }

      /// <summary>
      /// Makes sure the source table is cached, then reruns the statement against SQLite and wraps
      /// the rows in a PagedResultSet. Any failure while reading drops that table so the copy is
      /// not reused, and the result is then null.
      /// </summary>
      private object QueryCache(int mode, object argument)
      {
          var statement = (BaseDataStatement) argument;
          var query = statement.GetQuery();
          string tableName = query.GetSelect().GetTableName();
          object connection = statement.GetContext();
          if (!EnsureCached(statement, mode))
          {
              return null;
          }
          try
          {
              dataAccess.OpenConnection();
              // Rebuilt in the Sqlite dialect because the statement now runs against the local
              // copy.
              string sql = SqlBuilder.CreateBuilder("Sqlite").Build(query.GetStatement());
              var reader = dataAccess.ExecuteReader(sql, (System.Data.CommandBehavior) statement.GetBehavior(),
                  statement.GetCommandParameters());
              TypedList<MIRORELItem> rows;
              try
              {
                  rows = SqlCacheManager.ReadRecords(reader, connection as ApiServerConnectionBase);
                  var visitor = new CacheSchemaManager(connection as ApiServerConnectionBase, reader, tableName);
                  // The CacheSchemaManager visitor walks the statement while the reader is still
                  // open; the finally closes the reader whether or not this throws.
                  query.GetStatement().Accept(visitor);
              }
              finally
              {
                  reader.Close();
              }
              if (rows != null)
              {
                  return new PagedResultSet(rows, query.GetStatement(), connection as ApiServerConnectionBase, statement);
              }
          }
          catch (Exception)
          {
              DropTable(tableName);
          }
          finally
          {
              // DropTable in the catch can call Reset and set dataAccess to null, which is why it
              // is checked here.
              if (dataAccess != null)
              {
                  dataAccess.CloseConnection();
              }
          }
          return null;
      }

      /// <summary>
      /// A known table is dropped in SQLite and its entry removed, and a failed DROP resets the
      /// whole manager. Once no entries remain, Reset closes the connection and stops the timer.
      /// </summary>
      private void DropTable(string tableName)
      {
          if (dataAccess == null)
          {
              return;
          }
          if (uiInputBox_rst.HasKey<Hashtable, object>(entries, infoModal_rst.GetPathPart<string>(tableName, 334, 377), 374, 329))
          {
              try
              {
                  var sql = MessageFormatter.FormatMessage<string, string, string>("DROP TABLE [", EscapeIdentifier(tableName), "]", 'ǭ', 449);
                  dataAccess.ExecuteNonQuery(sql, null);
              }
              catch (Exception)
              {
                  this.Reset();
              }
              entries.RemoveAndReturn(infoModal_rst.GetPathPart<string>(tableName, 583, 624));
          }
          if (entries.GetCount() <= 0)
          {
              this.Reset();
          }
      }

      /// <summary>
      /// Returns true at once only in mode 0 when the table's entry is unexpired; an expired table
      /// is dropped first. Otherwise it opens the SQLite database if needed and repopulates.
      /// </summary>
      private bool EnsureCached(BaseDataStatement statement, int mode)
      {
          var select = statement.GetQuery().GetSelect();
          object connection = statement.GetContext();
          object schemaCache = (connection as ApiServerConnectionBase).GetSchemaCache();
          // Example: before SetExpiry the schema cache's GetQueryCacheSize is used; after
          // SetExpiry(60) every call uses 60.
          int expiry = (context.Done) ? (schemaCache as SqlCacheManager).GetQueryCacheSize() : expirySeconds;
          if (mode == 0 && this.IsTableCached((select as SqlQueryStatement).GetTableName()))
          {
              var entry = this.GetEntry((select as SqlQueryStatement).GetTableName());
              if (!(entry as CacheEntry4).IsExpiredAfter(expiry))
              {
                  return true;
              }
              DropTable((select as SqlQueryStatement).GetTableName());
          }
          // A missing or empty QueryCacheLocation property falls back to :memory:, which gives the
          // data source string data source=file::memory:.
          object location = ((connection as ApiServerConnectionBase)).GetConnectionProperty("QueryCacheLocation");
          if (!(location as string != null && ValueHelper.MeasureStringLength<string>(location as string, 454, 467) > 0))
          {
              location = ":memory:";
          }
          try
          {
              // The connection is made once and stays open between queries until Reset; its logger
              // is the source connection.
              if (dataAccess == null)
              {
                  dataAccess = new CacheDataAccess("Community.CsharpSqlite.SQLiteClient.SqliteConnection",
                      smalldatetimefromparts.ConcatPair<string, string>("data source=file:", location as string, 460, 'ǵ'));
                  dataAccess.SetConnection(connection as ApiServerConnectionBase);
                  dataAccess.OpenConnection();
                  dataAccess.Logger = (connection as ApiServerConnectionBase);
              }
          }
          catch (Exception)
          {
              // Any failure while creating or opening it resets the manager and is rethrown as a
              // ConnectionException naming the supported driver.
              this.Reset();
              throw ErrorFactory2.Create("ConnectionException",
                  "Unable to establish a connection. The following drivers are supported with QueryCache: [{0}].",
                  new object[] {"Community.CsharpSqlite.SQLiteClient.SqliteConnection"});
          }
          return this.PopulateCache(mode, statement, expiry);
      }

      /// <summary>
      /// Force-closes and forgets the connection, ignoring close errors, then stops the timer and
      /// passes entries to ResetTable, so the next query starts from an empty cache.
      /// </summary>
      private void Reset()
      {
          try
          {
              if (dataAccess != null)
              {
                  dataAccess.ForceClose();
              }
          }
          catch (Exception)
          {
          }
          dataAccess = null;
          context.Reader.Stop();
          ConnectionObserver.ResetTable<Hashtable>(entries, 922, 966);
      }
  }

  /// <summary>
  /// Polls its owner on a System.Threading.Timer and drops each table whose entry reports
  /// IsExpired; all of its work goes through the owner's public methods, which take syncRoot.
  /// </summary>
  internal sealed class CacheExpiryTimer
  {
      private const int Interval = 15000;

      private CacheManager manager;
      private Filter.TimerHolder holder;

      public CacheExpiryTimer(CacheManager owner)
      {
          holder = new Filter.TimerHolder();
          holder.timer = null;
          this.manager = owner;
      }

      /// <summary>
      /// At most one timer exists at a time; the first tick fires at once (due time 0), then every
      /// 15000 ms.
      /// </summary>
      public void Start()
      {
          if (holder.timer != null)
          {
              return;
          }
          holder.timer = new System.Threading.Timer(OnTimer, null, 0, 15000);
      }

      /// <summary>
      /// Works on a snapshot of names; the null check skips a name whose entry GetEntry no longer
      /// returns.
      /// </summary>
      private void ExpireEntries()
      {
          var names = this.manager.GetTableNames();
          foreach (var name in names as string[])
          {
              var entry = this.manager.GetEntry(name);
              if (entry != null && (entry as CacheEntry4).IsExpired())
              {
                  this.manager.DropTableQuietly(name);
              }
          }
      }

      /// <summary>
      /// Further calls do nothing once the timer is null; a later Start creates a new one.
      /// </summary>
      public void Stop()
      {
          if (holder.timer != null)
          {
              holder.timer.Dispose();
          }
          holder.timer = null;
      }

      /// <summary>
      /// Timer callbacks run on thread-pool threads and can overlap if a pass takes longer than the
      /// period; DropTableQuietly serializes the drops through syncRoot.
      /// </summary>
      private void OnTimer(object state)
      {
          this.ExpireEntries();
      }

      internal sealed class PendingQuery
      {
          internal SQLQuery[] queries;
          internal IItemReader source;
          internal int rowCount;
          internal string tableName;

          internal PendingQuery()
          {
          }
      }
  }

  /// <summary>
  /// Base for catalog items that age out; staleness is measured from the Clock ticks captured at
  /// construction.
  /// </summary>
  internal abstract class CacheItem
  {
      /// <summary>
      /// These values match the states CacheCatalog and CacheTable store: 1 after a refresh, 3
      /// after a full load, 2 after a partial change.
      /// </summary>
      public const int StateIdle = 1;
      public const int StateActive = 2;
      public const int StateComplete = 3;
      private unauth_rst.TickHolder created = new unauth_rst.TickHolder();
      protected internal string tableName;
      protected internal EvdeFen.Sql.IDataConnection connection;
      internal int status;
      internal long lastSeen;
      protected internal CacheItem(EvdeFen.Sql.IDataConnection connection)
      {
          this.connection = connection;
          this.created.Ticks = Clock.GetTicks();
      }

      /// <summary>
      /// Ticks are compared against seconds * 1000, so they are treated as milliseconds. With
      /// seconds 30, an item created 30001 ticks ago is stale and one created 30000 ticks ago is
      /// not. A negative creation tick never counts as stale.
      /// </summary>
      public bool IsStale(int seconds)
      {
          if (this.created.Ticks < 0)
          {
              return false;
          }
          long elapsed = Clock.GetTicks() - this.created.Ticks;
          return elapsed > seconds * 1000;
      }
  }

  internal sealed class CacheCatalog : CacheItem
  {
      private TypedList<CacheTable> tables;
      private ProviderLimits.ValueHolder state = new ProviderLimits.ValueHolder();
      public CacheCatalog(EvdeFen.Sql.IDataConnection connection) : base(connection)
      {
          tables = new TypedList<CacheTable>();
      }

      /// <summary>
      /// A stale catalog drops all tables; a fresh one passes the same age limit down so each table
      /// clears or refreshes its columns. Either way the state becomes 1, and GetTableNames returns
      /// null until LoadTables or UpdateStatus(null) sets it to 3.
      /// </summary>
      public void RefreshTables(int seconds)
      {
          if (IsStale(seconds))
          {
              tables.Clear();
          }
          else
          {
              for (int d = 0; d < tables.GetCount(); d++)
              {
                  tables.Get(d).RefreshColumns(seconds);
              }
          }
          this.state.Value = 1;
      }

      /// <summary>
      /// Sums the SecondaryTables counts over every column of every table; CountSchemaColumns does
      /// the same with PrimaryTables.
      /// </summary>
      public int CountEntries()
      {
          int count = 0;
          for (int d = 0; d < tables.GetCount(); d++)
          {
              CacheItem table = tables.Get(d);
              for (int f = 0; f < (table as CacheTable).GetColumns().GetCount(); f++)
              {
                  var schema = (table as CacheTable).GetColumns().Get(f);
                  count += schema.SecondaryTables.GetCount();
              }
          }
          return count;
      }

      public int CountSchemaColumns()
      {
          int count = 0;
          for (int d = 0; d < tables.GetCount(); d++)
          {
              CacheItem table = tables.Get(d);
              for (int f = 0; f < (table as CacheTable).GetColumns().GetCount(); f++)
              {
                  var schema = (table as CacheTable).GetColumns().Get(f);
                  count += schema.PrimaryTables.GetCount();
              }
          }
          return count;
      }

      /// <summary>
      /// Total number of columns across all tables; for example, tables with 3 and 4 columns give
      /// 7.
      /// </summary>
      public int CountColumns()
      {
          int count = 0;
          for (int d = 0; d < tables.GetCount(); d++)
          {
              var table = tables.Get(d);
              for (int f = 0; f < table.GetColumns().GetCount(); f++)
              {
                  count++;
              }
          }
          return count;
      }

      /// <summary>
      /// Returns the live list, not a copy, so the caller's changes affect the catalog.
      /// </summary>
      public TypedList<CacheTable> GetTables()
      {
          return this.tables;
      }

      /// <summary>
      /// Null when stale, when the list is not fully loaded (state other than 3), or when it is
      /// empty. Otherwise it returns the names as originally given, in list order, not normalized.
      /// </summary>
      public string[] GetTableNames(int seconds)
      {
          if (IsStale(seconds) || this.state.Value != 3)
          {
              return null;
          }
          object names = new TypedList<string>();
          for (int e = 0; e < tables.GetCount(); e++)
          {
              (names as TypedList<string>).Add(tables.Get(e).GetName());
          }
          return (names as TypedList<string>).GetCount() == 0 ? null : (names as TypedList<string>).ToArray();
      }

      /// <summary>
      /// Compares normalized tableName values and returns the first match; a null table or a null
      /// name gives -1.
      /// </summary>
      public int IndexOfTable(CacheTable table)
      {
          if (table == null)
          {
              return -1;
          }
          if (table.tableName == null)
          {
              return -1;
          }
          for (int d = 0; d < tables.GetCount(); d++)
          {
              if (unauth_rst.StringsEqual<string, string>(table.tableName, tables.Get(d).tableName, 568, 581))
              {
                  return d;
              }
          }
          return -1;
      }

      public CacheTable FindTable(string name)
      {
          // The temporary CacheTable only serves to normalize the name the same way stored tables
          // were.
          int d = IndexOfTable(new CacheTable(name, this.connection));
          return (d > -1) ? tables.Get(d) : null;
      }

      /// <summary>
      /// State 3 never changes here; otherwise a null value sets 3 and any other value sets 2.
      /// </summary>
      public void UpdateStatus(string value)
      {
          if (this.state.Value != 3)
          {
              this.state.Value = value == null ? 3 : 2;
          }
      }

      public int GetStatus()
      {
          return this.state.Value;
      }

      /// <summary>
      /// Replaces the whole list and marks it complete (3); a null array throws.
      /// </summary>
      public void LoadTables(string[] names)
      {
          tables.Clear();
          this.state.Value = 3;
          for (int d = 0; d < names.Length; d++)
          {
              tables.Add(new CacheTable(names[d], this.connection));
          }
      }

      /// <summary>
      /// A table whose normalized name already exists is replaced at the same index, keeping list
      /// order; otherwise it is appended. The state is left unchanged.
      /// </summary>
      public CacheTable AddOrReplaceTable(string name)
      {
          var table = new CacheTable(name, this.connection);
          int e = IndexOfTable(table);
          if (e > -1)
          {
              tables.SetAt(e, table);
          }
          else
          {
              tables.Add(table);
          }

          return table;
      }
  }

  /// <summary>
  /// Keeps the name as given in segment.Label and normalized in tableName; its SchemaCache columns
  /// live in segment.Children and its load state in segment.Position.
  /// </summary>
  internal sealed class CacheTable : CacheItem
  {
      private XPathTreeBuilder.PathSegment segment = new XPathTreeBuilder.PathSegment();
      public CacheTable(string name, EvdeFen.Sql.IDataConnection connection) : base(connection)
      {
          this.segment.Label = name;
          this.tableName = unauth_rst.NormalizeName<string>(name, 411, 461);
          this.segment.Children = new TypedList<SchemaCache>();
      }

      /// <summary>
      /// Same rule as RefreshTables one level down: a stale table clears all columns, otherwise
      /// each column expires its own caches. The state becomes 1 either way.
      /// </summary>
      public void RefreshColumns(int seconds)
      {
          if (IsStale(seconds))
          {
              this.segment.Children.Clear();
          }
          else
          {
              for (int d = 0; d < this.segment.Children.GetCount(); d++)
              {
                  this.segment.Children.Get(d).ExpireCaches(seconds);
              }
          }
          this.segment.Position = 1;
      }

      public string GetName()
      {
          return this.segment.Label;
      }

      public TypedList<SchemaCache> GetColumns()
      {
          return this.segment.Children;
      }

      /// <summary>
      /// The lookup name is normalized before it is compared with each column's tableName; a null
      /// name gives -1.
      /// </summary>
      public int IndexOfColumn(string name)
      {
          if (name == null)
          {
              return -1;
          }
          name = unauth_rst.NormalizeName<string>(name, 591, 537);
          for (int d = 0; d < this.segment.Children.GetCount(); d++)
          {
              if (unauth_rst.StringsEqual<string, string>(unauth_rst.NormalizeName<string>(name, 353, 311), this.segment.Children.Get(d).tableName, 172, 209))
              {
                  return d;
              }
          }
          return -1;
      }

      /// <summary>
      /// Same rule as UpdateStatus: 3 stays; otherwise null sets 3 and any other value sets 2.
      /// </summary>
      public void SetState(string value)
      {
          if (this.segment.Position != 3)
          {
              this.segment.Position = value == null ? 3 : 2;
          }
      }

      public int GetState()
      {
          return this.segment.Position;
      }

      public SchemaCache FindColumn(string name)
      {
          int d = this.IndexOfColumn(name);
          return (d > -1) ? this.segment.Children.Get(d) : null;
      }

      /// <summary>
      /// Null when stale; otherwise a new list holding each column's SchemaInfo, possibly empty.
      /// </summary>
      internal TypedList<EvdeFen.Sql.SchemaInfo> GetSchemas(int seconds)
      {
          if (!IsStale(seconds))
          {
              object schemas = new TypedList<EvdeFen.Sql.SchemaInfo>();
              for (int e = 0; e < this.segment.Children.GetCount(); e++)
              {
                  (schemas as TypedList<EvdeFen.Sql.SchemaInfo>).Add(this.segment.Children.Get(e).GetSchemaInfo());
              }
              return (schemas as TypedList<EvdeFen.Sql.SchemaInfo>);
          }
          return null;
      }

      /// <summary>
      /// Replaces all columns and marks the table complete (3); a null array throws.
      /// </summary>
      public void LoadColumns(EvdeFen.Sql.SchemaInfo[] schemas)
      {
          this.segment.Children.Clear();
          this.segment.Position = 3;
          for (int d = 0; d < schemas.Length; d++)
          {
              this.segment.Children.Add(new SchemaCache(schemas[d], base.connection));
          }
      }

      /// <summary>
      /// The new SchemaCache is built from the name as passed, before a null name is replaced by
      /// the connection's schema name, so that replacement only affects which existing column is
      /// matched. A match is overwritten in place, otherwise the column is appended, and the state
      /// moves to 2 unless it is already 3.
      /// </summary>
      public SchemaCache AddColumn(string name)
      {
          int index = -1;
          SchemaCache column = new SchemaCache(new EvdeFen.Sql.SchemaInfo(this.segment.Label, name, null), base.connection);
          if (name == null)
          {
              name = base.connection.GetSchemaName();
          }

          name = unauth_rst.NormalizeName<string>(name, 434, 484);
          for (int f = 0; f < this.segment.Children.GetCount(); f++)
          {
              if (unauth_rst.StringsEqual<string, string>(name, this.segment.Children.Get(f).tableName, 427, 470))
              {
                  index = f;
                  break;
              }
          }

          if (this.segment.Position != 3)
          {
              this.segment.Position = 2;
          }

          if (index > -1)
          {
              this.segment.Children.SetAt(index, column);
          }
          else
          {
              this.segment.Children.Add(column);
          }

          return column;
      }
  }
}
