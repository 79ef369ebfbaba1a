/*
 * Caches one catalog's schema list for DatabaseCache, holding each schema as a SchemaCache matched
 * by upper-cased name. The state field tracks completeness: 3 after LoadSchemas supplies the full
 * list, 2 after a single schema is added or looked up, and 1 after an expiry pass.
 */
using System;

using EvdeFen.Sql;

namespace SqlFunctions
{
internal sealed class CatalogCache : TimedCacheNode {
 private int state;

 private string name;

 private ExpressionList<SchemaCache> schemas;

 public CatalogCache(string c, IDataConnection e) : base(e)
 {
  name = c;
  normalizedName = c.ToUpper();
  schemas = new ExpressionList<SchemaCache>();
 }

 /// <summary>
 /// Hides the base test and returns nothing. When this node is older than c seconds, all schemas
 /// are dropped; otherwise each schema expires only its own stale lists. Either way the state falls
 /// back to 1.
 /// </summary>
 public new void IsExpired(int c)
 {
  int e;
  if (base.IsExpired(c))
  {
   schemas.Clear();
  }
  else
  {
   for (e = 0; e < schemas.GetCount(); e++)
   {
    schemas.GetAt(e).Expire(c);
   }
  }
  state = 1;
 }

 public string GetName()
 {
  return name;
 }

 public ExpressionList<SchemaCache> GetSchemas()
 {
  return schemas;
 }

 public int IndexOfSchema(string c)
 {
  int e;
  if (c == null)
  {
   return -1;
  }
  c = c.ToUpper();
  for (e = 0; e < schemas.GetCount(); e++)
  {
   if (c.ToUpper().Equals(schemas.GetAt(e).normalizedName))
   {
    return e;
   }
  }
  return -1;
 }

 /// <summary>
 /// A null argument marks the full list as loaded (3) and a name marks a partial load (2). A state
 /// of 3 is never downgraded here.
 /// </summary>
 public void SetLoaded(string c)
 {
  if (!(state == 3))
  {
   state = c == null ? 3 : 2;
  }
 }

 public int GetState()
 {
  return state;
 }

 public SchemaCache FindSchema(string c)
 {
  int e = IndexOfSchema(c);
  SchemaCache g;
  if (!(e <= -1))
  {
   g = schemas.GetAt(e);
  }
  else
  {
   g = null;
  }
  return g;
 }

 internal ExpressionList<SchemaInfo> GetSchemaInfos(int c)
 {
  ExpressionList<SchemaInfo> e;
  int g;
  ExpressionList<SchemaInfo> i;
  // Null means this node is older than c seconds, so its list is not used.
  if (base.IsExpired(c))
  {
   i = null;
  }
  else
  {
   e = new ExpressionList<SchemaInfo>();
   for (g = 0; g < schemas.GetCount(); g++)
   {
    e.Add(schemas.GetAt(g).GetSchemaInfo());
   }
   i = e;
  }
  return i;
 }

 public void LoadSchemas(SchemaInfo[] c)
 {
  schemas.Clear();
  state = 3;
  for (int e = 0; e < c.Length; e++)
  {
   schemas.Add(new SchemaCache(c[e], connection));
  }
 }

 public SchemaCache AddSchema(string c)
 {
  int e = -1;
  SchemaCache g = new SchemaCache(new SchemaInfo(name, c, null), connection);
  int i;
  SchemaCache l;
  // A null name means the connection's current schema. An existing schema with the same
  // upper-cased name is replaced in place rather than added twice.
  if (c == null)
  {
   c = connection.GetSchemaName();
  }
  c = c.ToUpper();
  for (i = 0; i < schemas.GetCount(); i++)
  {
   if (c.Equals(schemas.GetAt(i).normalizedName))
   {
    e = i;
    break;
   }
  }
  if (!(state == 3))
  {
   state = 2;
  }
  if (!(e < 0))
  {
   schemas.SetAt(e, g);
  }
  else
  {
   schemas.Add(g);
  }
  l = g;
  return l;
 }
}
}
