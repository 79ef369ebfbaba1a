/*
 * Caches one schema's metadata as three independent lists: tables, table summaries and procedures.
 * Each list has a map keyed by upper-cased name and a set of names already found absent. Each also
 * has a load timestamp and a state: 1 unknown, 2 partial, 3 complete. The Load methods fill a map
 * and stamp the time, while the Mark methods set the state, so callers need both. The Get methods
 * return null when nothing usable is cached, an empty list for a known-absent name, or the
 * matching entries.
 */
using System;

using EvdeFen.Sql;

namespace SqlFunctions
{
internal sealed class SchemaCache : TimedCacheNode {
 private SchemaInfo schemaInfo;

 private int tablesState;

 private int tableSummariesState;

 private int proceduresState;

 private TypedHashtable<string, string> missingTables;

 private TypedHashtable<string, string> missingTableSummaries;

 private TypedHashtable<string, string> missingProcedures;

 private long tablesLoadedAt;

 private long tableSummariesLoadedAt;

 private long proceduresLoadedAt;

 /// <summary>
 /// Keyed by upper-cased name; filled by the Load methods and emptied by Expire.
 /// </summary>
 public TypedHashtable<string, TableInfo> TablesByName;

 public TypedHashtable<string, TableInfo> TableSummariesByName;

 public TypedHashtable<string, SpInfo> Procedures;

 public SchemaCache(SchemaInfo c, IDataConnection e) : base(e)
 {
  // Timestamps start at 0, so HasElapsed treats a list that was never loaded as expired. Now minus
  // 0 exceeds any lifetime, so the getters return null until the first load.
  tablesLoadedAt = 0L;
  tableSummariesLoadedAt = 0L;
  proceduresLoadedAt = 0L;
  schemaInfo = c;
  // A null schema name stands for the connection's current schema, so both resolve to the same
  // key.
  if (c.GetSchemaName() == null)
  {
   normalizedName = connection.GetSchemaName().ToUpper();
  }
  else
  {
   normalizedName = c.GetSchemaName().ToUpper();
  }
  tablesState = 1;
  tableSummariesState = 1;
  proceduresState = 1;
  TablesByName = new TypedHashtable<string, TableInfo>();
  TableSummariesByName = new TypedHashtable<string, TableInfo>();
  Procedures = new TypedHashtable<string, SpInfo>();
  missingTables = new TypedHashtable<string, string>();
  missingTableSummaries = new TypedHashtable<string, string>();
  missingProcedures = new TypedHashtable<string, string>();
 }

 /// <summary>
 /// Each list expires on its own clock. A stale list loses its entries, its known-missing names and
 /// its completeness, falling back to state 1.
 /// </summary>
 public void Expire(int c)
 {
  if (HasElapsed(tablesLoadedAt, c))
  {
   tablesState = 1;
   TablesByName.Clear();
   missingTables.Clear();
   tablesState = 1;
  }
  if (HasElapsed(tableSummariesLoadedAt, c))
  {
   tableSummariesState = 1;
   TableSummariesByName.Clear();
   missingTableSummaries.Clear();
   tableSummariesState = 1;
  }
  if (HasElapsed(proceduresLoadedAt, c))
  {
   proceduresState = 1;
   Procedures.Clear();
   missingProcedures.Clear();
   proceduresState = 1;
  }
 }

 public SchemaInfo GetSchemaInfo()
 {
  return schemaInfo;
 }

 /// <summary>
 /// Null means the full table list was loaded (3); a name means only that table was looked up (2).
 /// </summary>
 public void MarkTablesState(string c)
 {
  tablesState = c == null ? 3 : 2;
 }

 public void LoadTables(string c, TableInfo[] e)
 {
  tablesLoadedAt = SystemHelper.NowUnixMillis();
  for (int i = 0; i < e.Length; i++)
  {
   string l = e[i].GetTableName().ToUpper();
   if (TablesByName.ContainsKey((object)l))
   {
    TablesByName.Take(l);
    TablesByName.Replace(l, e[i]);
   }
   else
   {
    TablesByName.Replace(l, e[i]);
   }
  }
  // The requested name, upper-cased, is recorded as missing when the load did not return it. For
  // example, asking for orders with an empty result remembers ORDERS as absent, and a later load
  // that finds it clears the mark.
  if (c != null)
  {
   if (!TablesByName.ContainsKey((object)c.ToUpper()))
   {
    missingTables.Replace(c.ToUpper(), c);
   }
   else
   {
    missingTables.Take(c.ToUpper());
   }
  }
 }

 public ExpressionList<TableInfo> GetTables(string c, int e)
 {
  ListEnumerator i;
  ExpressionList<TableInfo> l;
  string m;
  ExpressionList<TableInfo> p;
  // Checks run in order: a stale list gives null; with no name, only a complete list is returned;
  // with a name, known-missing comes first, then the map.
  if (HasElapsed(tablesLoadedAt, e))
  {
   p = null;
  }
  else if (c == null)
  {
   if (tablesState == 3)
   {
    i = TablesByName.GetKeyList();
    l = new ExpressionList<TableInfo>();
    while (i.HasMore())
    {
     m = (string)i.NextItem();
     l.Add(TablesByName.Get(m));
    }
    p = l;
   }
   else
   {
    p = null;
   }
  }
  else
  {
   c = c.ToUpper();
   if (missingTables.ContainsKey((object)c))
   {
    p = new ExpressionList<TableInfo>();
   }
   else if (TablesByName.ContainsKey((object)c))
   {
    l = new ExpressionList<TableInfo>();
    l.Add(TablesByName.Get(c));
    p = l;
   }
   else if (tablesState == 3)
   {
    p = new ExpressionList<TableInfo>();
   }
   else
   {
    p = null;
   }
  }
  return p;
 }

 public void MarkTableNamesState(string c)
 {
  tableSummariesState = c == null ? 3 : 2;
 }

 /// <summary>
 /// Same scheme as LoadTables, for table summaries with their own timestamp and missing set.
 /// </summary>
 public void LoadTableSummaries(string c, TableInfo[] e)
 {
  tableSummariesLoadedAt = SystemHelper.NowUnixMillis();
  for (int i = 0; i < e.Length; i++)
  {
   string l = e[i].GetTableName().ToUpper();
   if (TableSummariesByName.ContainsKey((object)l))
   {
    TableSummariesByName.Take(l);
    TableSummariesByName.Replace(l, e[i]);
   }
   else
   {
    TableSummariesByName.Replace(l, e[i]);
   }
  }
  if (c != null)
  {
   if (!TableSummariesByName.ContainsKey((object)c.ToUpper()))
   {
    missingTableSummaries.Replace(c.ToUpper(), c);
   }
   else
   {
    missingTableSummaries.Take(c.ToUpper());
   }
  }
 }

 /// <summary>
 /// Mirrors GetTables over the summary map and its own state and timestamp.
 /// </summary>
 public ExpressionList<TableInfo> GetTableSummaries(string c, int e)
 {
  ListEnumerator i;
  ExpressionList<TableInfo> l;
  string m;
  ExpressionList<TableInfo> p;
  if (HasElapsed(tableSummariesLoadedAt, e))
  {
   p = null;
  }
  else if (c == null)
  {
   if (tableSummariesState == 3)
   {
    i = TableSummariesByName.GetKeyList();
    l = new ExpressionList<TableInfo>();
    while (i.HasMore())
    {
     m = (string)i.NextItem();
     l.Add(TableSummariesByName.Get(m));
    }
    p = l;
   }
   else
   {
    p = null;
   }
  }
  else
  {
   c = c.ToUpper();
   if (missingTableSummaries.ContainsKey((object)c))
   {
    p = new ExpressionList<TableInfo>();
   }
   else if (TableSummariesByName.ContainsKey((object)c))
   {
    l = new ExpressionList<TableInfo>();
    l.Add(TableSummariesByName.Get(c));
    p = l;
   }
   else if (tableSummariesState == 3)
   {
    p = new ExpressionList<TableInfo>();
   }
   else
   {
    p = null;
   }
  }
  return p;
 }

 public void MarkProceduresState(string c)
 {
  proceduresState = c == null ? 3 : 2;
 }

 /// <summary>
 /// Same scheme as LoadTables, keyed by upper-cased procedure name.
 /// </summary>
 public void LoadProcedures(string c, SpInfo[] e)
 {
  proceduresLoadedAt = SystemHelper.NowUnixMillis();
  for (int i = 0; i < e.Length; i++)
  {
   string l = e[i].GetProcedureName().ToUpper();
   if (Procedures.ContainsKey((object)l))
   {
    Procedures.Take(l);
    Procedures.Replace(l, e[i]);
   }
   else
   {
    Procedures.Replace(l, e[i]);
   }
  }
  if (c != null)
  {
   if (!Procedures.ContainsKey((object)c.ToUpper()))
   {
    missingProcedures.Replace(c.ToUpper(), c);
   }
   else
   {
    missingProcedures.Take(c.ToUpper());
   }
  }
 }

 /// <summary>
 /// Mirrors GetTables for procedures.
 /// </summary>
 public ExpressionList<SpInfo> GetProcedures(string c, int e)
 {
  ListEnumerator i;
  ExpressionList<SpInfo> l;
  string m;
  ExpressionList<SpInfo> p;
  if (HasElapsed(proceduresLoadedAt, e))
  {
   p = null;
  }
  else if (c == null)
  {
   if (proceduresState == 3)
   {
    i = Procedures.GetKeyList();
    l = new ExpressionList<SpInfo>();
    while (i.HasMore())
    {
     m = (string)i.NextItem();
     l.Add(Procedures.Get(m));
    }
    p = l;
   }
   else
   {
    p = null;
   }
  }
  else
  {
   c = c.ToUpper();
   if (missingProcedures.ContainsKey((object)c))
   {
    p = new ExpressionList<SpInfo>();
   }
   else if (Procedures.ContainsKey((object)c))
   {
    l = new ExpressionList<SpInfo>();
    l.Add(Procedures.Get(c));
    p = l;
   }
   else if (proceduresState == 3)
   {
    p = new ExpressionList<SpInfo>();
   }
   else
   {
    p = null;
   }
  }
  return p;
 }

 /// <summary>
 /// True when more than e seconds have passed since timestamp c; a negative timestamp never
 /// elapses. For example, a load 45000 ms ago with e = 30 gives true.
 /// </summary>
 private bool HasElapsed(long c, int e)
 {
 long i;
 bool l;
  if (!(c >= 0L))
  {
   l = false;
  }
  else
  {
   i = SystemHelper.NowUnixMillis() - c;
   l = i > e * 1000;
  }
  return l;
 }
}
}
