/*
 * Keeps query results as tables in a local SQLite database so repeat SELECTs can be answered from
 * that copy. GetOrCreate hands out one instance per key from a static registry. Execute goes
 * through Dispatch under a lock. There PrepareCache opens the SQLite connection on first use and
 * reuses or fills the table copy through FillCache. ReadFromCache then runs the statement against
 * the copy and pages the rows. Each copied table gets a CacheEntry3 holding its lifetime, and
 * CacheExpiryTimer drops stale ones. When none remain, Reset closes the connection.
 */
using System;
using System.IO;
using System.Data;

namespace SqlFunctions
{
internal class QueryCache2 {
 private bool useDefaultLifetime;

 private int fixedLifetime;

 private TypedHashtable<string, CacheEntry3> entries;

 private CacheExpiryTimer expiryTimer;

 private CacheDataAccess dataAccess;

 static private TypedHashtable<string, QueryCache2> caches;
 static private object syncRoot;
 static QueryCache2()
 {
  QueryCache2.caches = new TypedHashtable<string, QueryCache2>();
  QueryCache2.syncRoot = new object();
 }
 private QueryCache2()
 {
  useDefaultLifetime = true;
  fixedLifetime = -1;
  entries = new TypedHashtable<string, CacheEntry3>();
  expiryTimer = null;
  dataAccess = null;
  expiryTimer = new CacheExpiryTimer(this);
 }

 static public QueryCache2 Get(string c)
 {
  QueryCache2 e;
  lock (caches)
  {
   e = caches.Get(c);
  }
  return e;
 }

 /// <summary>
 /// Replaces the lifetime taken from the schema cache's query cache limit; -1 makes entries never
 /// expire.
 /// </summary>
 public void SetFixedLifetime(int c)
 {
  fixedLifetime = c;
  useDefaultLifetime = false;
 }

 static public QueryCache2 GetOrCreate(string c)
 {
  QueryCache2 e;
  lock (caches)
  {
   bool p = !caches.ContainsKey((object)c);
   if (p)
   {
    e = new QueryCache2();
    caches.Replace(c, e);
   }
   else
   {
    e = caches.Get(c);
   }
  }
  return e;
 }

 public void RemoveTable(string c)
 {
  try
  {
   // Mode 1 in Dispatch drops the table. Any exception is swallowed, so errors do not leave the
   // timer callback.
   Dispatch(1, (object)c);
  }
  catch (System.Exception)
  {
  }
 }

 public string[] GetTableNames()
 {
  ExpressionList<string> c = new ExpressionList<string>();
  ListEnumerator e = this.entries.GetKeyList();
  while (e.HasMore())
  {
   c.Add((string)e.NextItem());
  }
  string[] g = c.ToTypedArray(typeof (string));
  return g;
 }

 public CacheEntry3 GetEntry(string c)
 {
  // Keys are stored lower-cased by AddEntry, so lookup ignores case.
  CacheEntry3 e = this.entries.Get(c.ToLower());
  return e;
 }

 public EvdeFen.Sql.IResultSet Execute(StatementBase c)
 {
  EvdeFen.Sql.IResultSet e = Execute(0, c);
  return e;
 }

 /// <summary>
 /// Mode c: 1 drops a table and 0 reuses a fresh copy or else loads the whole table. Modes 2 and 3
 /// refill from the statement itself, with 3 going through CacheQueryRows. Any other value reloads
 /// the whole table. Null means no cached result was produced.
 /// </summary>
 public EvdeFen.Sql.IResultSet Execute(int c, StatementBase e)
 {
  object g;
  EvdeFen.Sql.IResultSet n;
  if (UsesServerSideFunction(e))
  {
   n = null;
  }
  else
  {
   g = Dispatch(c, (object)e);
   if (g == null)
   {
    n = null;
   }
   else
   {
    n = (EvdeFen.Sql.IResultSet)g;
   }
  }
  return n;
 }

 private bool UsesServerSideFunction(StatementBase c)
 {
  EvdeFen.Sql.SqlQueryStatement e = c.GetQuery().GetSelect();
  if (e != null)
  {
   string[] g = c.GetContext().GetDbOption().GetServerSideFunctions();
   string[] u = g; int v = 0; for (; v < u.Length; v++)
   {
    string n = u[v]; EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> p = e.GetColumns(n, (string)null);
    if (!(p == null || !(p.Size() > 0)))
    {
     return true;
    }
   }
  }
  return false;
 }

 public bool ContainsTable(string c)
 {
  bool e = this.entries.ContainsKey((object)c.ToLower());
  return e;
 }

 private static string EscapeName(string name)
 {
  // Doubles ']' for bracket quoting, so a]b becomes [a]]b].
  return name == null ? null : name.Replace("]", "]]");
 }

 private bool FillCache(int c, StatementBase e, int g)
 {
 EvdeFen.Sql.SqlParser n;
 string p;
 string r;
 EvdeFen.Sql.SqlParser s;
 EvdeFen.Sql.QueryParameterCollection u;
 EvdeFen.Sql.IResultSet v;
 int w;
 CacheManager2 z;
  if (dataAccess == null)
  {
   return false;
  }
  n = e.GetQuery();
  if (n.GetSelect() == null)
  {
   return false;
  }
  try
  {
   dataAccess.OpenConnection();
   p = n.GetSelect().GetTable().GetName();
   r = n.GetSelect().GetTable().GetSchema();
   s = null;
   u = null;
   // Modes 2 and 3 cache the statement's own result with its parameters. Any other mode builds a
   // CACHE WITH TRUNCATE SELECT * over the bracket-quoted schema and table.
   if (!(c != 2 && !(c == 3)))
   {
    s = EvdeFen.Sql.SqlParser.Parse("CACHE " + EvdeFen.Sql.SqlBuilder.CreateBuilder().Build(n.GetStatement()));
    u = e.GetCommandParameters();
   }
   else
   {
    string[] am = new string[]{"CACHE WITH TRUNCATE SELECT * FROM ", !Utilities.IsNullOrEmpty(r) ? "[" + EscapeName(r) + "]." : "", "[" , EscapeName(p), "]"}; s = EvdeFen.Sql.SqlParser.Parse(String.Concat(am));
   }
   v = null;
   w = 0;
   try
   {
    z = e.GetContext().GetSchemaCache();
    if (c == 3)
    {
     v = z.CacheQueryRows(null, dataAccess, s.GetCache(), u);
    }
    else
    {
     v = z.ExecuteTransactionStatement(null, dataAccess, s.GetCache(), u);
    }
    w = v.GetRowsAffected();
   }
   finally
   {
    if (v != null)
    {
     try
     {
      v.Close();
     }
     catch (System.Exception)
     {
     }
    }
   }
   // Caching no rows counts as failure. The table is dropped and no entry is recorded, so the next
   // read tries again.
   if (!(w > 0))
   {
    DropCachedTable(p);
    return false;
   }
   AddEntry(p, g);
   return true;
  }
  finally
  {
   try
   {
    dataAccess.ReleaseConnection();
   }
   catch (System.Exception)
   {
   }
  }
 }

 private void AddEntry(string c, int e)
 {
  this.entries.Replace(c.ToLower(), new CacheEntry3(e));
  expiryTimer.StartTimer();
 }

 private object Dispatch(int c, object e)
 {
  string g;
  object n;
  // syncRoot is static, so every QueryCache2 instance shares this one lock.
  lock (syncRoot)
  {
   if (c == 1)
   {
    g = (string)e;
    DropCachedTable(g);
    n = null;
   }
   else
   {
    n = ReadFromCache(c, e);
   }
  }
  return n;
 }

 private object ReadFromCache(int c, object e)
 {
  StatementBase g = (StatementBase)e;
  EvdeFen.Sql.SqlParser n = g.GetQuery();
  string p = n.GetSelect().GetTableName();
  CacheDataConnection r = g.GetContext();
  string s;
  System.Data.IDataReader u;
  ExpressionList<Binding> v;
  DataReaderSchemaVisitor w;
  // PrepareCache makes sure a fresh SQLite copy exists; the query then runs against it in the
  // Sqlite dialect.
  if (!PrepareCache(g, c))
  {
   return null;
  }
  try
  {
   try
   {
    dataAccess.OpenConnection();
    s = EvdeFen.Sql.SqlBuilder.CreateBuilder("Sqlite").Build(n.GetStatement());
    u = dataAccess.ExecuteReader(s, (System.Data.CommandBehavior)g.GetBehavior(), g.GetCommandParameters());
    try
    {
     v = CacheManager2.ReadRows(u, r);
     w = new DataReaderSchemaVisitor(r, u, p);
     n.GetStatement().Accept(w);
    }
    finally
    {
     u.Close();
    }
    if (v != null)
    {
     return new PagedResultSet(v, n.GetStatement(), r, g);
    }
   }
   catch(System.Exception)
   {
    // Any failure while reading discards the copy so a later call rebuilds it, and the method
    // returns null.
    DropCachedTable(p);
   }
  }
  finally
  {
   if (dataAccess != null)
   {
    dataAccess.ReleaseConnection();
   }
  }
  return null;
 }

 private void DropCachedTable(string c)
 {
 string e;
  if (dataAccess == null)
  {
   return;
  }
  // Only tables this cache recorded are dropped. If the DROP fails, the whole cache is reset.
  if (this.entries.ContainsKey((object)c.ToLower()))
  {
   try
   {
    e = "DROP TABLE [" + EscapeName(c) + "]";
    dataAccess.ExecuteNonQuery(e, null);
   }
   catch(System.Exception)
   {
    Reset();
   }
   this.entries.Take(c.ToLower());
  }
  // When the last entry goes, Reset closes the SQLite connection and stops the timer.
  if (!(this.entries.Size() > 0))
  {
   Reset();
  }
 }

 private bool PrepareCache(StatementBase c, int e)
 {
  EvdeFen.Sql.SqlQueryStatement g = c.GetQuery().GetSelect();
  CacheDataConnection n = c.GetContext();
  CacheManager2 p = n.GetSchemaCache();
  // Lifetime in seconds comes from the schema cache's query cache limit unless SetFixedLifetime
  // was called.
  int r = useDefaultLifetime ? p.GetQueryCacheLimit() : this.fixedLifetime;
  // Only mode 0 may reuse an existing copy; an expired copy is dropped and rebuilt below.
  if (e == 0 && this.ContainsTable(g.GetTableName()))
  {
   CacheEntry3 s = GetEntry(g.GetTableName());
   if (!s.IsExpired(r))
   {
    return true;
   }
   DropCachedTable(g.GetTableName());
  }
  // A missing or empty location falls back to ":memory:".
  string u = n.GetConnectionProperty("QueryCacheLocation");
  if (!(u != null && u.Length > 0))
  {
   u = ":memory:";
  }
  try
  {
   // The SQLite connection is created once and reused until Reset discards it.
   if (dataAccess == null)
   {
    dataAccess = new CacheDataAccess("Community.CsharpSqlite.SQLiteClient.SqliteConnection", "data source=file:" + u);
    dataAccess.SetConnection(n);
    dataAccess.OpenConnection();
    dataAccess.Logger = n;
   }
  }
  catch(System.Exception)
  {
   Reset();
   throw ErrorFactory.Create("ConnectionException", "Unable to establish a connection. The following drivers are supported with QueryCache: [{0}].", new object[]{
"Community.CsharpSqlite.SQLiteClient.SqliteConnection"});
  }
  bool w = FillCache(e, c, r);
  return w;
 }

 private void Reset()
 {
  try
  {
   if (dataAccess != null)
   {
    dataAccess.ForceClose();
   }
  }
  catch(System.Exception)
  {
  }
  // Clearing dataAccess makes the next PrepareCache reopen the connection; all entries are
  // forgotten.
  dataAccess = null;
  expiryTimer.StopTimer();
  this.entries.Clear();
 }
}
}
