/*
 * Caches database metadata so repeated lookups by name can be answered without asking the provider
 * again. Column descriptions, ESv arrays and procedure parameter descriptions each sit in their
 * own keyed store, wrapped in an nHn whose x holds the array and whose L holds the kwo170n.E.T()
 * value taken when it was stored. Catalog, schema, table, view and procedure descriptions go into
 * a tree that starts at a MetadataCacheRoot and has CatalogCacheNode and SchemaCacheNode children.
 * Every read takes a maxAge and returns null whenever a needed node or entry is missing or fails
 * its check, so callers treat null as a miss. Tree writers lock the root for root-level calls and
 * lock each catalog or schema node for changes beneath it.
 */
namespace kwo170n {
    using System.Text;

    /// <summary>
    /// The provider passed to the constructor is also used later: whenever an item reports no
    /// catalog or schema, its GetCatalogName and GetSchemaName fill in the missing value.
    /// </summary>
    internal class nHE
    {
        /// <summary>
        /// Holds the entries written by y(string, ProcedureParameterDescription[]) and read by f.
        /// It is a field of this class rather than part of state, and a(int) never passes it to
        /// RemoveExpired.
        /// </summary>
        private nn<string, nHn> detailCache;
        /// <summary>
        /// Shared container for the other stores. Its a holds column entries, L holds ESv entries,
        /// b holds the provider and h holds the tree root, which is also the object locked for
        /// root-level tree calls.
        /// </summary>
        private Lj.K state;

        /// <summary>
        /// Builds all three keyed stores and the tree before any other method can run, so no lookup
        /// ever finds a null store.
        /// </summary>
        public nHE(IConnectionInfo provider)
        {
            state = new Lj.K();
            state.a = new nn<string, nHn>();
            detailCache = new nn<string, nHn>();
            state.L = new nn<string, nHn>();
            state.b = provider;
            // The root is built from state.b, so b has to be assigned on the line before;
            // reversing the two lines would hand MetadataCacheRoot a null provider.
            state.h = new MetadataCacheRoot(state.b);
        }

        /// <summary>
        /// Walks every key returned by entries.c(), fetches each entry with e and passes the key to
        /// K when u(maxAge) is true. No lock is taken here, unlike in PruneSchemaTree.
        /// </summary>
        private void RemoveExpired(nn<string, nHn> entries, int maxAge)
        {
            // The loop runs while keys.l() returns true, and each key comes from A() cast to
            // string.
            a keys = (a)entries.c();
            while (keys.l())
            {
                string key = (string)keys.A();
                nHn entry = entries.e(key);
                // Uses the same u(maxAge) test that N, B and f apply before returning an entry, so
                // pruning and reading agree on which entries to reject.
                if (entry.u(maxAge))
                {
                    entries.K(key);
                }
            }
        }

        /// <summary>
        /// Holds the tree's own monitor, the same object the public methods lock for root-level
        /// calls. v(maxAge) runs only when w(maxAge) returns true, and both calls happen under a
        /// single hold of the lock.
        /// </summary>
        private void PruneSchemaTree(MetadataCacheRoot tree, int maxAge)
        {
            lock (tree)
            {
                if (tree.w(maxAge))
                {
                    tree.v(maxAge);
                }
            }
        }

        /// <summary>
        /// Returns the ColumnDescription[] stored by D for this name, or null. The cast at the end
        /// assumes entry.x holds the type that D puts there.
        /// </summary>
        public ColumnDescription[] N(string name, int maxAge)
        {
            // The lookup key is derived from the name by ResultColumn.F with these fixed arguments. The
            // store in D uses different arguments, so a maintainer changing either call must keep
            // the two producing the same key for the same name.
            nHn entry = state.a.e(ResultColumn.F<string>(name, 9, '4'));
            // Null covers both a missing key and an entry rejected by u(maxAge), so a caller
            // cannot tell them apart. A rejected entry stays in state.a until a(int) removes it
            // through RemoveExpired.
            if (entry == null || entry.u(maxAge))
            {
                return null;
            }
            return (ColumnDescription[])entry.x;
        }

        /// <summary>
        /// Each call builds a new nHn holding the given array and the current kwo170n.E.T() value
        /// in L. Later reads pass their maxAge to u on that entry.
        /// </summary>
        public void D(string name, ColumnDescription[] columns)
        {
            nHn entry = new nHn();
            entry.x = columns;
            entry.L = kwo170n.E.T();
            state.a.t(ResultColumn.F<string>(name, 823, '\u030a'), entry);
        }

        /// <summary>
        /// Same read pattern as N, but over state.L and for ESv[]. The key is built with
        /// ResultColumn.F arguments that differ from the ones w uses, so both sides must still map
        /// a given name to one key.
        /// </summary>
        public ESv[] B(string name, int maxAge)
        {
            nHn entry = state.L.e(ResultColumn.F<string>(name, 672, '\u029d'));
            if (entry == null || entry.u(maxAge))
            {
                return null;
            }
            // The cast relies on w being the only writer to state.L in this class.
            return (ESv[])entry.x;
        }

        /// <summary>
        /// Writes to state.L. a(int) never prunes this store, so its entries stay until they are
        /// overwritten.
        /// </summary>
        public void w(string name, ESv[] values)
        {
            nHn entry = new nHn();
            entry.x = values;
            entry.L = kwo170n.E.T();
            state.L.t(ResultColumn.F<string>(name, 520, '\u0235'), entry);
        }

        /// <summary>
        /// Reads detailCache and returns the ProcedureParameterDescription[] stored by y(string,
        /// ProcedureParameterDescription[]), or null when the key is missing or u(maxAge) is true.
        /// </summary>
        public ProcedureParameterDescription[] f(string name, int maxAge)
        {
            nHn entry = detailCache.e(ResultColumn.F<string>(name, 190, '\u0083'));
            if (entry == null || entry.u(maxAge))
            {
                return null;
            }
            return (ProcedureParameterDescription[])entry.x;
        }

        /// <summary>
        /// Stores procedure parameter descriptions under a key built from the name with
        /// ResultColumn.F arguments that differ from those in f.
        /// </summary>
        public void y(string name, ProcedureParameterDescription[] values)
        {
            nHn entry = new nHn();
            entry.x = values;
            entry.L = kwo170n.E.T();
            detailCache.t(ResultColumn.F<string>(name, 494, '\u01d3'), entry);
        }

        /// <summary>
        /// Hands the names to the root's i while holding the root lock, so the call cannot overlap
        /// with other root-level calls.
        /// </summary>
        public void m(string[] names)
        {
            lock (state.h)
            {
                state.h.i(names);
            }
        }

        /// <summary>
        /// Returns h.P(maxAge) under the root lock. a(string, int) uses the same call to list
        /// catalog names when no catalog is given, and a null from it makes that method return null
        /// as well.
        /// </summary>
        public string[] r(int maxAge)
        {
            lock (state.h)
            {
                return state.h.P(maxAge);
            }
        }

        /// <summary>
        /// Stores schema descriptions in the tree in one of two ways. With no catalog given, each
        /// item is placed under its own catalog. With a catalog given, the whole array goes to that
        /// catalog's u in one call.
        /// </summary>
        public void E(string catalogName, SchemaDescription[] items)
        {
            // A null catalogName means the items may belong to several catalogs, so each one is
            // routed on its own.
            if (catalogName == null)
            {
                lock (state.h)
                {
                    state.h.N(catalogName);
                }
                for (int i = 0; i < items.Length; i++)
                {
                    SchemaDescription item = items[i];
                    // The item's own catalog comes from m(). Example: an item reporting no catalog
                    // and the schema S1 goes under the provider's GetCatalogName() catalog, and S1
                    // is passed to Q there.
                    string itemCatalog = item.m();
                    if (itemCatalog == null)
                    {
                        itemCatalog = state.b.GetCatalogName();
                    }
                    // Q is tried without the root lock, and f is called under the lock only when Q
                    // yields nothing. The as cast also gives null when Q returns some type other
                    // than CatalogCacheNode, which likewise leads to f.
                    CatalogCacheNode catalog = state.h.Q(itemCatalog) as CatalogCacheNode;
                    if (catalog == null)
                    {
                        lock (state.h)
                        {
                            catalog = state.h.f(itemCatalog) as CatalogCacheNode;
                        }
                    }
                    // The lock is per catalog, so items for different catalogs do not wait on one
                    // another. E(null) and Q both run under a single hold of it.
                    lock (catalog)
                    {
                        catalog.E(null);
                        string itemSchema = item.r();
                        if (itemSchema == null)
                        {
                            // The provider's schema name is used only when the item's r() returns
                            // null.
                            itemSchema = state.b.GetSchemaName();
                        }
                        catalog.Q(itemSchema);
                    }
                }
            }
            else
            {
                // The root-level N call happens under the root lock before the catalog lookup,
                // just as in the other branch.
                lock (state.h)
                {
                    state.h.N(catalogName);
                }
                CatalogCacheNode catalog = state.h.Q(catalogName) as CatalogCacheNode;
                if (catalog == null)
                {
                    lock (state.h)
                    {
                        catalog = state.h.f(catalogName) as CatalogCacheNode;
                        // catalog.E(null) runs here only when f has just created the node, and it
                        // runs under the root lock rather than under the catalog lock.
                        catalog.E(null);
                    }
                }
                lock (catalog)
                {
                    // The whole array is handed over in one call, and no per-item defaults are
                    // filled from the provider.
                    catalog.u(items);
                }
            }
        }

        /// <summary>
        /// Collects schema descriptions for one catalog or for every catalog and returns null
        /// whenever any catalog it reads yields null from v(maxAge). Example: if one catalog gives
        /// 3 schemas and the next gives null, the method returns null, not the 3.
        /// </summary>
        public SchemaDescription[] a(string catalogName, int maxAge)
        {
            ng<SchemaDescription> result = new ng<SchemaDescription>();
            if (catalogName == null)
            {
                lock (state.h)
                {
                    // The list is built only when h.r() equals nvnHiz.H. Otherwise nothing is
                    // added and the check on result.h() at the end returns null.
                    if (state.h.r() == nvnHiz.H)
                    {
                        // The catalog names come from the same P(maxAge) call that r(int) exposes.
                        // The whole read, including every catalog's v, runs under the root lock.
                        string[] names = state.h.P(maxAge);
                        if (names == null)
                        {
                            return null;
                        }
                        for (int i = 0; i < names.Length; i++)
                        {
                            CatalogCacheNode catalog = state.h.Q(names[i]) as CatalogCacheNode;
                            ng<SchemaDescription> schemas = catalog.v(maxAge);
                            if (schemas == null)
                            {
                                return null;
                            }
                            result.N(schemas);
                        }
                    }
                }
            }
            else
            {
                // With a catalog given, the root is not locked for the lookup. Only the catalog's
                // own lock is held around v.
                CatalogCacheNode catalog = state.h.Q(catalogName) as CatalogCacheNode;
                if (catalog == null)
                {
                    return null;
                }
                lock (catalog)
                {
                    ng<SchemaDescription> schemas = catalog.v(maxAge);
                    if (schemas == null)
                    {
                        return null;
                    }
                    result.N(schemas);
                }
            }
            // An empty collection is returned as null, so a catalog holding no schemas looks the
            // same to callers as a miss.
            return result.h() == 0 ? null : result.m();
        }

        /// <summary>
        /// Stores table descriptions under tableName. If the catalog or schema is missing, each
        /// table is placed by its own catalog and schema, taken from w() and Q() and then from the
        /// provider. If both are given, the whole array goes into that one schema.
        /// </summary>
        public void y(string catalogName, string schemaName, string tableName, TableDescription[] tables)
        {
            if (catalogName == null || schemaName == null)
            {
                for (int i = 0; i < tables.Length; i++)
                {
                    TableDescription table = tables[i];
                    // Only the missing part is taken from the table. Example: catalogName C,
                    // schemaName null and a table whose Q() returns S put the table under C/S.
                    string itemCatalog = catalogName == null ? table.w() : catalogName;
                    string itemSchema = schemaName == null ? table.Q() : schemaName;
                    if (itemCatalog == null)
                    {
                        itemCatalog = state.b.GetCatalogName();
                    }
                    if (itemSchema == null)
                    {
                        itemSchema = state.b.GetSchemaName();
                    }
                    // This root-level N call passes the method's catalogName argument, which may
                    // be null, rather than itemCatalog. It runs once per table.
                    lock (state.h)
                    {
                        state.h.N(catalogName);
                    }
                    CatalogCacheNode catalog = state.h.Q(itemCatalog) as CatalogCacheNode;
                    if (catalog == null)
                    {
                        lock (state.h)
                        {
                            state.h.N(catalogName);
                            catalog = state.h.f(itemCatalog) as CatalogCacheNode;
                        }
                    }
                    // w is tried first without a lock. Q, which runs under the catalog lock, is
                    // called only when w gives no SchemaCacheNode. catalog.E(schemaName) runs for
                    // every table in this branch.
                    SchemaCacheNode schema = catalog.w(itemSchema) as SchemaCacheNode;
                    lock (catalog)
                    {
                        catalog.E(schemaName);
                        if (schema == null)
                        {
                            schema = catalog.Q(itemSchema) as SchemaCacheNode;
                        }
                    }
                    // L(tableName) and then i run under a single hold of the schema lock, so
                    // threads that take that lock see both calls or neither.
                    lock (schema)
                    {
                        schema.L(tableName);
                        // Each table is wrapped in a one-element array, so three tables in the
                        // same schema lead to three calls to i with the same tableName.
                        schema.i(tableName, new TableDescription[] { table });
                    }
                }
            }
            else
            {
                // With both names given, the provider is never consulted, and the catalog and
                // schema are created only if the lookups return nothing.
                CatalogCacheNode catalog = state.h.Q(catalogName) as CatalogCacheNode;
                if (catalog == null)
                {
                    lock (state.h)
                    {
                        state.h.N(catalogName);
                        catalog = state.h.f(catalogName) as CatalogCacheNode;
                    }
                }
                SchemaCacheNode schema = catalog.w(schemaName) as SchemaCacheNode;
                if (schema == null)
                {
                    lock (catalog)
                    {
                        catalog.E(schemaName);
                        schema = catalog.Q(schemaName) as SchemaCacheNode;
                    }
                }
                // The whole array is stored under tableName in one call, after L(tableName) runs
                // under the same lock.
                lock (schema)
                {
                    schema.L(tableName);
                    schema.i(tableName, tables);
                }
            }
        }

        /// <summary>
        /// Gathers cached table descriptions. It returns null when any catalog, schema or item list
        /// it needs is missing or fails its maxAge check, and the found flag carries that outcome
        /// out of the loops to the final return.
        /// </summary>
        public TableDescription[] N(string catalogName, string schemaName, string tableName, int maxAge)
        {
            bool found = true;
            ng<TableDescription> result = new ng<TableDescription>();
            if (catalogName == null)
            {
                lock (state.h)
                {
                    // A root whose r() is not nvnHiz.H cannot answer a request for all catalogs,
                    // so the method returns at once.
                    if (state.h.r() != nvnHiz.H)
                    {
                        return null;
                    }
                    ng<CatalogCacheNode> catalogs = state.h.E();
                    for (int i = 0; i < catalogs.h(); i++)
                    {
                        CatalogCacheNode catalog = catalogs.Get(i);
                        // A single catalog that fails w(maxAge) ends the whole scan, and the
                        // method returns null.
                        if (catalog.w(maxAge))
                        {
                            found = false;
                            break;
                        }
                        if (schemaName == null)
                        {
                            // With no schema named, every schema is read only if X() equals
                            // nvnHix.r. Otherwise the result is null.
                            if (catalog.X() != nvnHix.r)
                            {
                                found = false;
                                break;
                            }
                            ng<SchemaCacheNode> schemas = catalog.u();
                            for (int k = 0; k < schemas.h(); k++)
                            {
                                SchemaCacheNode schema = schemas.Get(k);
                                if (schema.w(maxAge))
                                {
                                    found = false;
                                    // This break leaves only the schema loop. The outer loop goes
                                    // on to the next catalog, but found is already false, so the
                                    // result is still null.
                                    break;
                                }
                                ng<TableDescription> items = schema.v(tableName, maxAge);
                                // A schema without items for tableName is skipped rather than
                                // treated as a miss.
                                if (items != null)
                                {
                                    result.N(items);
                                }
                            }
                            // result gathers items across catalogs, so this check counts earlier
                            // catalogs too. Example: if catalog 1 gave 2 tables and catalog 2
                            // gives none, result.h() is 2 and found stays true.
                            if (result.h() == 0)
                            {
                                found = false;
                            }
                        }
                        else
                        {
                            // With a schema named, each catalog must hold that schema and items
                            // for tableName. One catalog without them makes the whole result null.
                            SchemaCacheNode schema = catalog.w(schemaName) as SchemaCacheNode;
                            if (schema == null || schema.w(maxAge))
                            {
                                found = false;
                                break;
                            }
                            ng<TableDescription> items = schema.v(tableName, maxAge);
                            if (items == null)
                            {
                                found = false;
                                break;
                            }
                            result.N(items);
                        }
                    }
                }
            }
            else
            {
                // With a catalog given, the lookup happens without the root lock, and the
                // catalog's own w(maxAge) check can end the call early.
                CatalogCacheNode catalog = state.h.Q(catalogName) as CatalogCacheNode;
                if (catalog == null || catalog.w(maxAge))
                {
                    return null;
                }
                // Only this catalog's lock is held while its schemas are read, not the root's.
                lock (catalog)
                {
                    if (schemaName == null)
                    {
                        if (catalog.X() != nvnHix.r)
                        {
                            return null;
                        }
                        ng<SchemaCacheNode> schemas = catalog.u();
                        for (int k = 0; k < schemas.h(); k++)
                        {
                            SchemaCacheNode schema = schemas.Get(k);
                            if (schema.w(maxAge))
                            {
                                found = false;
                                break;
                            }
                            ng<TableDescription> items = schema.v(tableName, maxAge);
                            if (items != null)
                            {
                                result.N(items);
                            }
                        }
                        // Here only this catalog contributes, so a zero count means that no schema
                        // had items for tableName.
                        if (result.h() == 0)
                        {
                            found = false;
                        }
                    }
                    else
                    {
                        SchemaCacheNode schema = catalog.w(schemaName) as SchemaCacheNode;
                        if (schema == null || schema.w(maxAge))
                        {
                            return null;
                        }
                        ng<TableDescription> items = schema.v(tableName, maxAge);
                        if (items == null)
                        {
                            return null;
                        }
                        result.N(items);
                    }
                }
            }
            // result.m() is produced only when every check passed, so a partial collection is
            // never returned.
            return found ? result.m() : null;
        }

        /// <summary>
        /// Does for views what y(string, string, string, TableDescription[]) does for tables, with
        /// the same placement and defaulting rules, but stores through the schema's B and Q.
        /// </summary>
        public void h(string catalogName, string schemaName, string viewName, TableDescription[] views)
        {
            if (catalogName == null || schemaName == null)
            {
                for (int i = 0; i < views.Length; i++)
                {
                    TableDescription view = views[i];
                    // Example: catalogName null and schemaName V put each view under its own w()
                    // catalog, or the provider's catalog when w() is null, and under schema V.
                    string itemCatalog = catalogName == null ? view.w() : catalogName;
                    string itemSchema = schemaName == null ? view.Q() : schemaName;
                    if (itemCatalog == null)
                    {
                        itemCatalog = state.b.GetCatalogName();
                    }
                    if (itemSchema == null)
                    {
                        itemSchema = state.b.GetSchemaName();
                    }
                    lock (state.h)
                    {
                        state.h.N(catalogName);
                    }
                    CatalogCacheNode catalog = state.h.Q(itemCatalog) as CatalogCacheNode;
                    if (catalog == null)
                    {
                        lock (state.h)
                        {
                            state.h.N(catalogName);
                            catalog = state.h.f(itemCatalog) as CatalogCacheNode;
                        }
                    }
                    SchemaCacheNode schema = catalog.w(itemSchema) as SchemaCacheNode;
                    lock (catalog)
                    {
                        catalog.E(schemaName);
                        if (schema == null)
                        {
                            schema = catalog.Q(itemSchema) as SchemaCacheNode;
                        }
                    }
                    // B(viewName) runs before Q(viewName, ...) under a single hold of the schema
                    // lock.
                    lock (schema)
                    {
                        schema.B(viewName);
                        // Each view goes in as a one-element array, one call per view.
                        schema.Q(viewName, new TableDescription[] { view });
                    }
                }
            }
            else
            {
                CatalogCacheNode catalog = state.h.Q(catalogName) as CatalogCacheNode;
                if (catalog == null)
                {
                    lock (state.h)
                    {
                        state.h.N(catalogName);
                        catalog = state.h.f(catalogName) as CatalogCacheNode;
                    }
                }
                SchemaCacheNode schema = catalog.w(schemaName) as SchemaCacheNode;
                if (schema == null)
                {
                    lock (catalog)
                    {
                        catalog.E(schemaName);
                        schema = catalog.Q(schemaName) as SchemaCacheNode;
                    }
                }
                lock (schema)
                {
                    schema.B(viewName);
                    // With both names given, the caller's whole array is stored in one call.
                    schema.Q(viewName, views);
                }
            }
        }

        /// <summary>
        /// Mirrors the table read N(string, string, string, int) but collects each schema's
        /// J(viewName, maxAge), with the same rules for null and maxAge.
        /// </summary>
        public TableDescription[] q(string catalogName, string schemaName, string viewName, int maxAge)
        {
            bool found = true;
            ng<TableDescription> result = new ng<TableDescription>();
            if (catalogName == null)
            {
                lock (state.h)
                {
                    if (state.h.r() != nvnHiz.H)
                    {
                        return null;
                    }
                    ng<CatalogCacheNode> catalogs = state.h.E();
                    for (int i = 0; i < catalogs.h(); i++)
                    {
                        CatalogCacheNode catalog = catalogs.Get(i);
                        if (catalog.w(maxAge))
                        {
                            found = false;
                            break;
                        }
                        if (schemaName == null)
                        {
                            if (catalog.X() != nvnHix.r)
                            {
                                found = false;
                                break;
                            }
                            ng<SchemaCacheNode> schemas = catalog.u();
                            for (int k = 0; k < schemas.h(); k++)
                            {
                                SchemaCacheNode schema = schemas.Get(k);
                                if (schema.w(maxAge))
                                {
                                    found = false;
                                    break;
                                }
                                // Schemas without matching views are skipped. Only an empty total
                                // after the loop counts as a miss.
                                ng<TableDescription> items = schema.J(viewName, maxAge);
                                if (items != null)
                                {
                                    result.N(items);
                                }
                            }
                            if (result.h() == 0)
                            {
                                found = false;
                            }
                        }
                        else
                        {
                            SchemaCacheNode schema = catalog.w(schemaName) as SchemaCacheNode;
                            if (schema == null || schema.w(maxAge))
                            {
                                found = false;
                                break;
                            }
                            // With a schema named, a null from J in any catalog makes the whole
                            // answer null.
                            ng<TableDescription> items = schema.J(viewName, maxAge);
                            if (items == null)
                            {
                                found = false;
                                break;
                            }
                            result.N(items);
                        }
                    }
                }
            }
            else
            {
                CatalogCacheNode catalog = state.h.Q(catalogName) as CatalogCacheNode;
                if (catalog == null || catalog.w(maxAge))
                {
                    return null;
                }
                lock (catalog)
                {
                    if (schemaName == null)
                    {
                        if (catalog.X() != nvnHix.r)
                        {
                            return null;
                        }
                        ng<SchemaCacheNode> schemas = catalog.u();
                        for (int k = 0; k < schemas.h(); k++)
                        {
                            SchemaCacheNode schema = schemas.Get(k);
                            if (schema.w(maxAge))
                            {
                                found = false;
                                break;
                            }
                            ng<TableDescription> items = schema.J(viewName, maxAge);
                            if (items != null)
                            {
                                result.N(items);
                            }
                        }
                        if (result.h() == 0)
                        {
                            found = false;
                        }
                    }
                    else
                    {
                        SchemaCacheNode schema = catalog.w(schemaName) as SchemaCacheNode;
                        if (schema == null || schema.w(maxAge))
                        {
                            return null;
                        }
                        ng<TableDescription> items = schema.J(viewName, maxAge);
                        if (items == null)
                        {
                            return null;
                        }
                        result.N(items);
                    }
                }
            }
            // Returns the gathered views only when found is still true.
            return found ? result.m() : null;
        }

        /// <summary>
        /// Stores procedure descriptions under procedureName with the same placement and defaulting
        /// rules as the table and view writers, using the schema's u and then L.
        /// </summary>
        public void a(string catalogName, string schemaName, string procedureName, ProcedureDescription[] procedures)
        {
            if (catalogName == null || schemaName == null)
            {
                for (int i = 0; i < procedures.Length; i++)
                {
                    ProcedureDescription procedure = procedures[i];
                    string itemCatalog = catalogName == null ? procedure.a() : catalogName;
                    // Example: a procedure whose a() is null and whose m() is P goes under the
                    // provider's catalog and schema P when neither name is passed in.
                    string itemSchema = schemaName == null ? procedure.m() : schemaName;
                    if (itemCatalog == null)
                    {
                        itemCatalog = state.b.GetCatalogName();
                    }
                    if (itemSchema == null)
                    {
                        itemSchema = state.b.GetSchemaName();
                    }
                    lock (state.h)
                    {
                        state.h.N(catalogName);
                    }
                    CatalogCacheNode catalog = state.h.Q(itemCatalog) as CatalogCacheNode;
                    if (catalog == null)
                    {
                        lock (state.h)
                        {
                            state.h.N(catalogName);
                            catalog = state.h.f(itemCatalog) as CatalogCacheNode;
                        }
                    }
                    SchemaCacheNode schema = catalog.w(itemSchema) as SchemaCacheNode;
                    lock (catalog)
                    {
                        catalog.E(schemaName);
                        if (schema == null)
                        {
                            schema = catalog.Q(itemSchema) as SchemaCacheNode;
                        }
                    }
                    // u(procedureName) runs before L under a single hold of the schema lock.
                    lock (schema)
                    {
                        schema.u(procedureName);
                        // One procedure per call, wrapped in a one-element array.
                        schema.L(procedureName, new ProcedureDescription[] { procedure });
                    }
                }
            }
            else
            {
                CatalogCacheNode catalog = state.h.Q(catalogName) as CatalogCacheNode;
                if (catalog == null)
                {
                    lock (state.h)
                    {
                        state.h.N(catalogName);
                        catalog = state.h.f(catalogName) as CatalogCacheNode;
                    }
                }
                SchemaCacheNode schema = catalog.w(schemaName) as SchemaCacheNode;
                if (schema == null)
                {
                    lock (catalog)
                    {
                        catalog.E(schemaName);
                        schema = catalog.Q(schemaName) as SchemaCacheNode;
                    }
                }
                lock (schema)
                {
                    schema.u(procedureName);
                    // With both names given, the whole array is stored in one call.
                    schema.L(procedureName, procedures);
                }
            }
        }

        /// <summary>
        /// Mirrors the table and view reads but collects each schema's O(procedureName, maxAge). It
        /// returns null on any missing node, failed maxAge check or empty total.
        /// </summary>
        public ProcedureDescription[] X(string catalogName, string schemaName, string procedureName, int maxAge)
        {
            bool found = true;
            ng<ProcedureDescription> result = new ng<ProcedureDescription>();
            if (catalogName == null)
            {
                lock (state.h)
                {
                    if (state.h.r() != nvnHiz.H)
                    {
                        return null;
                    }
                    ng<CatalogCacheNode> catalogs = state.h.E();
                    for (int i = 0; i < catalogs.h(); i++)
                    {
                        CatalogCacheNode catalog = catalogs.Get(i);
                        if (catalog.w(maxAge))
                        {
                            found = false;
                            break;
                        }
                        if (schemaName == null)
                        {
                            if (catalog.X() != nvnHix.r)
                            {
                                found = false;
                                break;
                            }
                            ng<SchemaCacheNode> schemas = catalog.u();
                            for (int k = 0; k < schemas.h(); k++)
                            {
                                SchemaCacheNode schema = schemas.Get(k);
                                if (schema.w(maxAge))
                                {
                                    found = false;
                                    break;
                                }
                                // Schemas without matching procedures are skipped, as in the table
                                // and view reads.
                                ng<ProcedureDescription> items = schema.O(procedureName, maxAge);
                                if (items != null)
                                {
                                    result.N(items);
                                }
                            }
                            if (result.h() == 0)
                            {
                                found = false;
                            }
                        }
                        else
                        {
                            SchemaCacheNode schema = catalog.w(schemaName) as SchemaCacheNode;
                            if (schema == null || schema.w(maxAge))
                            {
                                found = false;
                                break;
                            }
                            ng<ProcedureDescription> items = schema.O(procedureName, maxAge);
                            if (items == null)
                            {
                                found = false;
                                break;
                            }
                            result.N(items);
                        }
                    }
                }
            }
            else
            {
                CatalogCacheNode catalog = state.h.Q(catalogName) as CatalogCacheNode;
                if (catalog == null || catalog.w(maxAge))
                {
                    return null;
                }
                lock (catalog)
                {
                    if (schemaName == null)
                    {
                        if (catalog.X() != nvnHix.r)
                        {
                            return null;
                        }
                        ng<SchemaCacheNode> schemas = catalog.u();
                        for (int k = 0; k < schemas.h(); k++)
                        {
                            SchemaCacheNode schema = schemas.Get(k);
                            if (schema.w(maxAge))
                            {
                                found = false;
                                break;
                            }
                            ng<ProcedureDescription> items = schema.O(procedureName, maxAge);
                            if (items != null)
                            {
                                result.N(items);
                            }
                        }
                        if (result.h() == 0)
                        {
                            found = false;
                        }
                    }
                    else
                    {
                        SchemaCacheNode schema = catalog.w(schemaName) as SchemaCacheNode;
                        if (schema == null || schema.w(maxAge))
                        {
                            return null;
                        }
                        ng<ProcedureDescription> items = schema.O(procedureName, maxAge);
                        if (items == null)
                        {
                            return null;
                        }
                        result.N(items);
                    }
                }
            }
            // The array is built only when found is still true.
            return found ? result.m() : null;
        }

        /// <summary>
        /// Prunes only the column store state.a and the tree. state.L and detailCache are not
        /// passed to RemoveExpired.
        /// </summary>
        public void a(int maxAge)
        {
            // The keyed store is pruned first, with no lock held, and then the tree under its own
            // lock.
            this.RemoveExpired(state.a, maxAge);
            this.PruneSchemaTree(state.h, maxAge);
        }

        /// <summary>
        /// Builds a text summary: the figure from state.a.K(), then each column entry's name,
        /// column count and stored L value, then figures from the tree's f, P and D.
        /// </summary>
        public string S()
        {
            StringBuilder text = new StringBuilder();
            // The leading figure comes from the no-argument state.a.K(), which is a different call
            // from the K(key) used in RemoveExpired.
            text.Append("\n").Append(string.Concat("Table Columns accumulated: ", (object)state.a.K(), ", Details: "));
            // Walks state.a with the same c()/l()/A() pattern as RemoveExpired and takes no lock.
            a keys = (a)state.a.c();
            while (keys.l())
            {
                string name = (string)keys.A();
                nHn entry = state.a.e(name);
                // The stored value is cast to ColumnDescription[] here, matching what D stores. This summary
                // depends on what is actually held in that slot.
                int columnCount = ((ColumnDescription[])entry.x).Length;
                // Each entry is shown as its name, its column count and its L stamp wrapped in an
                // EHa.
                text.Append(string.Concat(new object[] { " ", name, "(Columns:", columnCount, ", Time:", new EHa(entry.L), ")" }));
            }
            // The tree figures come from the no-argument f(), P() and D() on the root, called
            // without the root lock.
            text.Append(string.Concat("\nTable Info accumulated: ", (object)state.h.f(), " Items"));
            text.Append(string.Concat("\nView Info accumulated: ", (object)state.h.P(), " Items")).Append("\n");
            // Both the view line and the schema line end with an extra newline.
            text.Append(string.Concat("\nSchema Info accumulated: ", (object)state.h.D(), " Items")).Append("\n");
            return text.ToString();
        }
    }
}
