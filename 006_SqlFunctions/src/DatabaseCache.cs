/*
 * Top of the metadata cache tree, holding CatalogCache children matched by upper-cased name. It
 * uses the same state codes as CatalogCache: 3 for a full list, 2 for a partial one, 1 after an
 * expiry pass.
 */
using System;

using EvdeFen.Sql;

namespace SqlFunctions
{
internal sealed class DatabaseCache : TimedCacheNode {
 private int state;

 private ExpressionList<CatalogCache> catalogs;

 public DatabaseCache(IDataConnection c) : base(c)
 {
  catalogs = new ExpressionList<CatalogCache>();
 }

 /// <summary>
 /// Whole-tree expiry pass. If this node is older than c seconds, every catalog is cleared;
 /// otherwise each catalog expires its own schemas. The state is then reset to 1.
 /// </summary>
 public void RefreshCatalogs(int c)
 {
  int e;
  if (IsExpired(c))
  {
   catalogs.Clear();
  }
  else
  {
   for (e = 0; e < catalogs.GetCount(); e++)
   {
    catalogs.GetAt(e).IsExpired(c);
   }
  }
  state = 1;
 }

 public ExpressionList<CatalogCache> GetCatalogs()
 {
  return catalogs;
 }

 public string[] GetCatalogNames(int c)
 {
  ExpressionList<string> e;
  int g;
  string[] i;
  // Names are served only from a complete load (state 3) that is still fresh. An empty catalog
  // list also yields null, the same as a miss.
  if (!IsExpired(c) && state == 3)
  {
   e = new ExpressionList<string>();
   for (g = 0; g < catalogs.GetCount(); g++)
   {
    e.Add(catalogs.GetAt(g).GetName());
   }
   i = e.GetCount() == 0 ? null : e.ToArray();
  }
  else
  {
   i = null;
  }
  return i;
 }

 public int IndexOfCatalog(CatalogCache c)
 {
 int e;
  if (c == null)
  {
   return -1;
  }
  if (c.normalizedName == null)
  {
   return -1;
  }
  for (e = 0; e < catalogs.GetCount(); e++)
  {
   if (c.normalizedName.Equals(catalogs.GetAt(e).normalizedName))
   {
    return e;
   }
  }
  return -1;
 }

 public CatalogCache FindCatalog(string c)
 {
  // A temporary CatalogCache is built only to get the upper-cased key for the comparison.
  int e = this.IndexOfCatalog(new CatalogCache(c, connection));
  CatalogCache g;
  if (!(e <= -1))
  {
   g = catalogs.GetAt(e);
  }
  else
  {
   g = null;
  }
  return g;
 }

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

 public void LoadCatalogNames(string[] c)
 {
  catalogs.Clear();
  state = 3;
  for (int e = 0; e < c.Length; e++)
  {
   catalogs.Add(new CatalogCache(c[e], connection));
  }
 }

 public CatalogCache AddCatalog(string c)
 {
  CatalogCache e = new CatalogCache(c, connection);
  int g = this.IndexOfCatalog(e);
  CatalogCache i;
  if (!(g <= -1))
  {
   catalogs.SetAt(g, e);
  }
  else
  {
   catalogs.Add(e);
  }
  i = e;
  return i;
 }
}
}
