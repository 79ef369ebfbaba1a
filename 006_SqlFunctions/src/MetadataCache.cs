/*
 * Caches database metadata under upper-cased names, with expiry measured in seconds from the
 * runtime argument each call passes. Column, index and stored-procedure parameter lists sit in
 * three flat hashtables of timestamped CacheEntry4 slots. Catalogs, schemas, tables, views and
 * procedures sit in a tree: a DatabaseCache root, CatalogCache nodes below it, and SchemaCache
 * nodes below those. Store methods create any missing nodes on the way down and record the
 * requested catalog or schema on the parent. Get methods return null whenever a needed level is
 * missing, expired or not in LoadedState, so a null result means the caller must query the
 * database and store the answer. EvictStale prunes the column cache and refreshes the tree.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class MetadataCache {
		/// <summary>
		/// State value the enumerating Get methods require from the root or a catalog node before
		/// listing its children; any other state makes them return null.
		/// </summary>
		private const int LoadedState = 3;

		/// <summary>
		/// Supplies the default catalog and schema names used when a stored item carries none.
		/// </summary>
		private IDataConnection _connection;
		
		/// <summary>
		/// Column lists per table, keyed by the upper-cased table name.
		/// </summary>
		private TypedHashtable<string, CacheEntry4> _schemaCache = new TypedHashtable<string, CacheEntry4>();
		/// <summary>
		/// Parameter lists per procedure, keyed by the upper-cased name.
		/// </summary>
		private TypedHashtable<string, CacheEntry4> _spParamCache = new TypedHashtable<string, CacheEntry4>();
		/// <summary>
		/// Index lists, keyed by the upper-cased name passed to SetIndexes.
		/// </summary>
		private TypedHashtable<string, CacheEntry4> _indexInfoCache = new TypedHashtable<string, CacheEntry4>();
		
		/// <summary>
		/// Root of the catalog, schema and object tree; it is also the lock object for every change
		/// made at the root level.
		/// </summary>
		private DatabaseCache _catalogMap = null;
		
		public MetadataCache(IDataConnection conn) {
			_connection = conn;
			_catalogMap = new DatabaseCache(_connection);
		}
		
		/// <summary>
		/// Walks every key and removes each entry older than runtime seconds; within this class it
		/// is called only by EvictStale, for the column cache.
		/// </summary>
		private void ExpireOld(TypedHashtable<string, CacheEntry4> cacheMap, int runtime) {
			ListEnumerator token = cacheMap.GetKeyList();
			while (token.HasMore()) {
				string key = (string)token.NextItem();
				CacheEntry4 si = cacheMap.Get(key);
				if (si.IsExpired(runtime)) {
					cacheMap.Take(key);
				}
			}
		}
		
		/// <summary>
		/// Under the root's lock, asks the root to refresh its catalogs only when the root itself
		/// has expired; a root that has not expired is left untouched.
		/// </summary>
		private void EvictTimestampArrayOld(DatabaseCache ctsa, int runtime) {
			lock (ctsa) {
				if (ctsa.IsExpired(runtime)) {
					ctsa.RefreshCatalogs(runtime);
				}
			}
		}
	
		/// <summary>
		/// Returns null when nothing is stored or the entry is too old. With runtime 60, an entry
		/// 59 s old is returned and one 61 s old gives null. The upper-casing on both store and
		/// read makes lookups case-insensitive.
		/// </summary>
		public ColumnInfo[] GetColumns(string tableName, int runtime) {
			CacheEntry4 si = _schemaCache.Get(tableName.ToUpper());
			ColumnInfo[] columnInfos = null;
			if (si != null && !si.IsExpired(runtime)) {
				columnInfos = (ColumnInfo[]) si.Value;
			}
			return columnInfos;
		}

		/// <summary>
		/// Overwrites any earlier list and stamps the current time, which restarts the expiry
		/// window for this table.
		/// </summary>
		public void SetColumns(string tableName, ColumnInfo[] columnInfos) {
			CacheEntry4 si = new CacheEntry4();
			si.Value = columnInfos;
			si.Timestamp = SystemHelper.NowUnixMillis();
			_schemaCache.Replace(tableName.ToUpper(), si);
		}

		/// <summary>
		/// Same lookup rule as GetColumns, applied to the index cache.
		/// </summary>
		public IndexInfo[] GetIndexes(string name, int runtime) {
			CacheEntry4 si = _indexInfoCache.Get(name.ToUpper());
			IndexInfo[] indexInfos = null;
			if (si != null && !si.IsExpired(runtime)) {
				indexInfos = (IndexInfo[]) si.Value;
			}
			return indexInfos;
		}

		/// <summary>
		/// Overwrites the index list and restarts its expiry window.
		/// </summary>
		public void SetIndexes(string name, IndexInfo[] indexInfos) {
			CacheEntry4 si = new CacheEntry4();
			si.Value = indexInfos;
			si.Timestamp = SystemHelper.NowUnixMillis();
			_indexInfoCache.Replace(name.ToUpper(), si);
		}
		
		/// <summary>
		/// Same lookup rule as GetColumns, applied to the procedure parameter cache.
		/// </summary>
		public SpParameterInfo[] GetParameters(string name, int runtime) {
			CacheEntry4 si = _spParamCache.Get(name.ToUpper());
			SpParameterInfo[] spParameterInfos = null;
			if (si != null && !si.IsExpired(runtime)) {
				spParameterInfos = (SpParameterInfo[]) si.Value;
			}
			return spParameterInfos;
		}
		
		/// <summary>
		/// Overwrites the parameter list and restarts its expiry window.
		/// </summary>
		public void SetParameters(string name, SpParameterInfo[] spParameterInfos) {
			CacheEntry4 si = new CacheEntry4();
			si.Value = spParameterInfos;
			si.Timestamp = SystemHelper.NowUnixMillis();
			_spParamCache.Replace(name.ToUpper(), si);
		}

		/// <summary>
		/// Hands a full list of catalog names to the root while holding the root's lock.
		/// </summary>
		public void StoreNames(string[] catalogs) {
			lock (_catalogMap) {
				_catalogMap.LoadCatalogNames(catalogs);
			}
		}
		
		/// <summary>
		/// Reads catalog names under the root's lock; the root judges expiry against the given
		/// runtime.
		/// </summary>
		public string[] LoadNames(int runtime) {
			string[] catalogs = null;
			lock (_catalogMap) {
				catalogs = _catalogMap.GetCatalogNames(runtime);
			}
			return catalogs;
		}
		
		/// <summary>
		/// With a null catalog the schemas may span several catalogs: each one is filed under its
		/// own catalog name, creating catalog nodes as needed. With a named catalog the whole array
		/// goes into that single catalog node in one call.
		/// </summary>
		public void StoreSchemas(string catalog, SchemaInfo[] schemaInfos) {
		  int i;
		  SchemaInfo si;
		  string catalogName;
		  CatalogCache ctsa;
		  string schemaName;

		  if (catalog == null) {
		    lock (_catalogMap) {
		      _catalogMap.SetLoaded(null);
		    }

		    for (i = 0; i < schemaInfos.Length; i++) {
		      si = schemaInfos[i];
		      catalogName = si.GetCatalogName();
		      // Schemas reported without a catalog name are filed under the connection's current
		      // catalog.
		      if (catalogName == null) {
		        catalogName = _connection.GetCatalogName();
		      }

		      // The lookup runs without a lock; the root's lock is taken only to add a missing
		      // catalog node.
		      ctsa = _catalogMap.FindCatalog(catalogName);
		      if (ctsa == null) {
		        lock (_catalogMap) {
		          ctsa = _catalogMap.AddCatalog(catalogName);
		        }
		      }

		      // Schemas are added one at a time, so a catalog node gathers every schema that the
		      // loop routes to it.
		      lock (ctsa) {
		        ctsa.SetLoaded(null);
		        schemaName = si.GetSchemaName();
		        // Schemas reported without a name fall back to the connection's current schema.
		        if (schemaName == null) {
		          schemaName = _connection.GetSchemaName();
		        }
		        ctsa.AddSchema(schemaName);
		      }
		    }
		  } else {
		    // The named catalog is recorded on the root, and its node then receives the whole
		    // array at once.
		    lock (_catalogMap) {
		      _catalogMap.SetLoaded(catalog);
		    }

		    ctsa = _catalogMap.FindCatalog(catalog);
		    // A newly created node is flagged inside the same root lock that created it.
		    if (ctsa == null) {
		      lock (_catalogMap) {
		        ctsa = _catalogMap.AddCatalog(catalog);
		        ctsa.SetLoaded(null);
		      }
		    }

		    lock (ctsa) {
		      ctsa.LoadSchemas(schemaInfos);
		    }
		  }
		}
		
		/// <summary>
		/// Collects cached schemas for one catalog or, when catalog is null, for every catalog. It
		/// returns null if the root is not in LoadedState, the name list is missing, any catalog
		/// yields no schema list, or the result is empty.
		/// </summary>
		public SchemaInfo[] GetSchemas(string catalog, int runtime) {
		  ExpressionList<SchemaInfo> arr = new ExpressionList<SchemaInfo>();
		  int i;
		  CatalogCache ctsa;
		  ExpressionList<SchemaInfo> si;

		  if (catalog == null) {
		    string[] catalogs;
		    lock (_catalogMap) {
		      // An answer covering all catalogs is given only when the root is in LoadedState.
		      if (_catalogMap.GetState() != LoadedState) {
		        return null;
		      }

		      catalogs = _catalogMap.GetCatalogNames(runtime);
		      if (catalogs == null) {
		        return null;
		      }

		      for (i = 0; i < catalogs.Length; i++) {
		        ctsa = _catalogMap.FindCatalog(catalogs[i]);
		        si = ctsa.GetSchemaInfos(runtime);
		        // A single catalog without cached schemas makes the whole answer null, so a
		        // partial list is never returned.
		        if (si == null) {
		          return null;
		        }
		        arr.AddRange(si);
		      }
		    }
		  } else {
		    // The catalog is looked up outside the lock; only reading its schemas is locked on the
		    // catalog node.
		    ctsa = _catalogMap.FindCatalog(catalog);
		    if (ctsa == null) {
		      return null;
		    }

		    lock (ctsa) {
		      si = ctsa.GetSchemaInfos(runtime);
		      if (si == null) {
		        return null;
		      }
		      arr.AddRange(si);
		    }
		  }

		  // An empty collection is reported as null, so it is treated the same as a miss.
		  if (arr.GetCount() == 0) {
		    return null;
		  } else {
		    return arr.ToArray();
		  }
		}
		
		/// <summary>
		/// Files table summaries into schema nodes, creating any missing catalog and schema nodes
		/// on the way. When catalog or schema is null, each row is placed by its own names and
		/// stored singly under its upper-cased table name. When both are given, the whole array is
		/// stored in one schema node, keyed by catalogPattern.
		/// </summary>
		public void StoreTables(string catalog, string schema, string catalogPattern, TableInfo[] tableInfos) {
		  int i;
		  TableInfo ti;
		  string catalogName;
		  string schemaName;
		  CatalogCache ctsa;
		  SchemaCache ctsa2;

		  // If either level is unspecified, the rows may span several catalogs or schemas, so each
		  // row is routed on its own.
		  if ((catalog == null) || (schema == null)) {
		    for (i = 0; i < tableInfos.Length; i++) {
		      ti = tableInfos[i];
		      // A given argument overrides the row's value; only null levels are read from the
		      // row. For example, catalog "SALES", schema null and a row with schema "DBO" send
		      // the row to SALES/DBO.
		      catalogName = (catalog == null) ? ti.GetCatalogName() : catalog;
		      schemaName = (schema == null) ? ti.GetSchemaName() : schema;
		      if (catalogName == null) {
		        catalogName = _connection.GetCatalogName();
		      }
		      if (schemaName == null) {
		        schemaName = _connection.GetSchemaName();
		      }

		      // The requested catalog, possibly null, is recorded on the root again for every row.
		      lock (_catalogMap) {
		        _catalogMap.SetLoaded(catalog);
		      }

		      ctsa = _catalogMap.FindCatalog(catalogName);
		      if (ctsa == null) {
		        lock (_catalogMap) {
		          _catalogMap.SetLoaded(catalog);
		          ctsa = _catalogMap.AddCatalog(catalogName);
		        }
		      }

		      // The schema lookup is unlocked. The catalog's lock is taken both to add a missing
		      // schema and, when the schema exists, just to record the requested schema.
		      ctsa2 = ctsa.FindSchema(schemaName);
		      if (ctsa2 == null) {
		        lock (ctsa) {
		          ctsa.SetLoaded(schema);
		          ctsa2 = ctsa.AddSchema(schemaName);
		        }
		      } else {
		        lock (ctsa) {
		          ctsa.SetLoaded(schema);
		        }
		      }

		      // Each row is wrapped as a one-element array keyed by its upper-cased table name,
		      // after the schema node's table-name state is marked with catalogPattern.
		      lock (ctsa2) {
		        ctsa2.MarkTableNamesState(catalogPattern);
		        ctsa2.LoadTableSummaries(tableInfos[i].GetTableName().ToUpper(), new TableInfo[]{tableInfos[i]});
		      }
		    }
		  } else {
		    ctsa = _catalogMap.FindCatalog(catalog);
		    if (ctsa == null) {
		      lock (_catalogMap) {
		        _catalogMap.SetLoaded(catalog);
		        ctsa = _catalogMap.AddCatalog(catalog);
		      }
		    }

		    ctsa2 = ctsa.FindSchema(schema);
		    if (ctsa2 == null) {
		      lock (ctsa) {
		        ctsa.SetLoaded(schema);
		        ctsa2 = ctsa.AddSchema(schema);
		      }
		    }

		    // Unlike the row-by-row branch, the full array is keyed by catalogPattern rather than
		    // by table names.
		    lock (ctsa2) {
		      ctsa2.MarkTableNamesState(catalogPattern);
		      ctsa2.LoadTableSummaries(catalogPattern, tableInfos);
		    }
		  }
		}
		
		/// <summary>
		/// Gathers cached table summaries for catalogPattern across one or all catalogs and one or
		/// all schemas. Any missing or expired level, any level not in LoadedState, or any schema
		/// with no summaries makes the result null. A walk that finds no catalogs or schemas still
		/// returns an empty array, not null.
		/// </summary>
		public TableInfo[] GetTables(string catalog, string schema, string catalogPattern, int runtime) {
		  // Becomes false on the first failed check; the loops break, and the final test turns
		  // this into a null result.
		  bool ret = true;
		  ExpressionList<TableInfo> arr = new ExpressionList<TableInfo>();
		  ExpressionList<CatalogCache> catalogs;
		  CatalogCache ctsa;
		  ExpressionList<SchemaCache> schemas;
		  SchemaCache ctsa2;
		  ExpressionList<TableInfo> tables;
		  int i;
		  int j;

		  if (catalog == null) {
		    // The walk over all catalogs runs entirely under the root's lock, with no per-node
		    // locks taken inside it.
		    lock (_catalogMap) {
		      if (_catalogMap.GetState() != LoadedState) {
		        ret = false;
		      } else {
		        catalogs = _catalogMap.GetCatalogs();
		        for (i = 0; i < catalogs.GetCount(); i++) {
		          ctsa = catalogs.GetAt(i);
		          // The catalog's expiry is read through a cast to TimedCacheNode.
		          if (((TimedCacheNode) ctsa).IsExpired(runtime)) {
		            ret = false;
		            break;
		          }
		          // With no schema named, every schema of the catalog must be cached, which first
		          // requires the catalog to be in LoadedState.
		          if (schema == null) {
		            if (ctsa.GetState() != LoadedState) {
		              ret = false;
		              break;
		            }
		            schemas = ctsa.GetSchemas();
		            for (j = 0; j < schemas.GetCount(); j++) {
		              ctsa2 = schemas.GetAt(j);
		              if (ctsa2.IsExpired(runtime)) {
		                ret = false;
		                // This break leaves only the schema loop. The catalog loop continues, but
		                // ret stays false, so the result is null anyway.
		                break;
		              }
		              tables = ctsa2.GetTableSummaries(catalogPattern, runtime);
		              if (tables == null) {
		                ret = false;
		                break;
		              }
		              arr.AddRange(tables);
		            }
		          } else {
		            // A named schema must exist and be fresh in every catalog; a single catalog
		            // lacking it fails the whole lookup.
		            ctsa2 = ctsa.FindSchema(schema);
		            if (ctsa2 == null || ctsa2.IsExpired(runtime)) {
		              ret = false;
		              break;
		            }
		            tables = ctsa2.GetTableSummaries(catalogPattern, runtime);
		            if (tables == null) {
		              ret = false;
		              break;
		            }
		            arr.AddRange(tables);
		          }
		        }
		      }
		    }
		  } else {
		    // For a named catalog, the lookup and expiry check happen before its node is locked.
		    ctsa = _catalogMap.FindCatalog(catalog);
		    if (ctsa == null || ((TimedCacheNode) ctsa).IsExpired(runtime)) {
		      return null;
		    }
		    lock (ctsa) {
		      if (schema == null) {
		        if (ctsa.GetState() != LoadedState) {
		          return null;
		        }
		        schemas = ctsa.GetSchemas();
		        for (i = 0; i < schemas.GetCount(); i++) {
		          ctsa2 = schemas.GetAt(i);
		          if (ctsa2.IsExpired(runtime)) {
		            ret = false;
		            break;
		          }
		          tables = ctsa2.GetTableSummaries(catalogPattern, runtime);
		          if (tables == null) {
		            ret = false;
		            break;
		          }
		          arr.AddRange(tables);
		        }
		      } else {
		        ctsa2 = ctsa.FindSchema(schema);
		        if (ctsa2 == null || ctsa2.IsExpired(runtime)) {
		          return null;
		        }
		        tables = ctsa2.GetTableSummaries(catalogPattern, runtime);
		        if (tables == null) {
		          return null;
		        }
		        arr.AddRange(tables);
		      }
		    }
		  }

		  // Any failed check discards everything collected so far.
		  if (!ret) {
		    return null;
		  } else {
		    return arr.ToArray();
		  }
		}

		/// <summary>
		/// Mirrors StoreTables for views, using the schema node's MarkTablesState and LoadTables
		/// instead of the table-summary calls, with the same routing of rows by catalog and schema.
		/// </summary>
		public void StoreViews(string catalog, string schema, string catalogPattern, TableInfo[] tableInfos) {
		  int i;
		  TableInfo ti;
		  string catalogName;
		  string schemaName;
		  CatalogCache ctsa;
		  SchemaCache ctsa2;

		  // Either level unspecified: each view row is routed by its own names, with connection
		  // defaults filling in missing ones.
		  if ((catalog == null) || (schema == null)) {
		    for (i = 0; i < tableInfos.Length; i++) {
		      ti = tableInfos[i];
		      catalogName = (catalog == null) ? ti.GetCatalogName() : catalog;
		      schemaName = (schema == null) ? ti.GetSchemaName() : schema;
		      if (catalogName == null) {
		        catalogName = _connection.GetCatalogName();
		      }
		      if (schemaName == null) {
		        schemaName = _connection.GetSchemaName();
		      }

		      lock (_catalogMap) {
		        _catalogMap.SetLoaded(catalog);
		      }

		      ctsa = _catalogMap.FindCatalog(catalogName);
		      if (ctsa == null) {
		        lock (_catalogMap) {
		          _catalogMap.SetLoaded(catalog);
		          ctsa = _catalogMap.AddCatalog(catalogName);
		        }
		      }

		      ctsa2 = ctsa.FindSchema(schemaName);
		      if (ctsa2 == null) {
		        lock (ctsa) {
		          ctsa.SetLoaded(schema);
		          ctsa2 = ctsa.AddSchema(schemaName);
		        }
		      } else {
		        lock (ctsa) {
		          ctsa.SetLoaded(schema);
		        }
		      }

		      // Each view is stored as a one-element array under its upper-cased name.
		      lock (ctsa2) {
		        ctsa2.MarkTablesState(catalogPattern);
		        ctsa2.LoadTables(tableInfos[i].GetTableName().ToUpper(), new TableInfo[]{tableInfos[i]});
		      }
		    }
		  } else {
		    ctsa = _catalogMap.FindCatalog(catalog);
		    if (ctsa == null) {
		      lock (_catalogMap) {
		        _catalogMap.SetLoaded(catalog);
		        ctsa = _catalogMap.AddCatalog(catalog);
		      }
		    }

		    ctsa2 = ctsa.FindSchema(schema);
		    if (ctsa2 == null) {
		      lock (ctsa) {
		        ctsa.SetLoaded(schema);
		        ctsa2 = ctsa.AddSchema(schema);
		      }
		    }

		    // Both levels given: the whole array is stored under catalogPattern in one schema
		    // node.
		    lock (ctsa2) {
		      ctsa2.MarkTablesState(catalogPattern);
		      ctsa2.LoadTables(catalogPattern, tableInfos);
		    }
		  }
		}
		
		/// <summary>
		/// Mirrors GetTables, reading each schema through its GetTables; the same checks turn any
		/// miss, expiry or unloaded level into null.
		/// </summary>
		public TableInfo[] GetViews(string catalog, string schema, string catalogPattern, int runtime) {
		  bool ret = true;
		  ExpressionList<TableInfo> arr = new ExpressionList<TableInfo>();
		  ExpressionList<CatalogCache> catalogs;
		  CatalogCache ctsa;
		  ExpressionList<SchemaCache> schemas;
		  SchemaCache ctsa2;
		  ExpressionList<TableInfo> views;
		  int i;
		  int j;

		  if (catalog == null) {
		    lock (_catalogMap) {
		      if (_catalogMap.GetState() != LoadedState) {
		        ret = false;
		      } else {
		        catalogs = _catalogMap.GetCatalogs();
		        for (i = 0; i < catalogs.GetCount(); i++) {
		          ctsa = catalogs.GetAt(i);
		          if (((TimedCacheNode) ctsa).IsExpired(runtime)) {
		            ret = false;
		            break;
		          }
		          if (schema == null) {
		            if (ctsa.GetState() != LoadedState) {
		              ret = false;
		              break;
		            }
		            schemas = ctsa.GetSchemas();
		            for (j = 0; j < schemas.GetCount(); j++) {
		              ctsa2 = schemas.GetAt(j);
		              // This break ends only the schema loop; ret stays false, so the final result
		              // is null.
		              if (ctsa2.IsExpired(runtime)) {
		                ret = false;
		                break;
		              }
		              views = ctsa2.GetTables(catalogPattern, runtime);
		              if (views == null) {
		                ret = false;
		                break;
		              }
		              arr.AddRange(views);
		            }
		          } else {
		            // A named schema missing from any catalog fails the whole lookup.
		            ctsa2 = ctsa.FindSchema(schema);
		            if (ctsa2 == null || ctsa2.IsExpired(runtime)) {
		              ret = false;
		              break;
		            }
		            views = ctsa2.GetTables(catalogPattern, runtime);
		            if (views == null) {
		              ret = false;
		              break;
		            }
		            arr.AddRange(views);
		          }
		        }
		      }
		    }
		  } else {
		    // The named catalog must exist and be fresh before its node is locked.
		    ctsa = _catalogMap.FindCatalog(catalog);
		    if (ctsa == null || ((TimedCacheNode) ctsa).IsExpired(runtime)) {
		      return null;
		    }
		    lock (ctsa) {
		      if (schema == null) {
		        if (ctsa.GetState() != LoadedState) {
		          return null;
		        }
		        schemas = ctsa.GetSchemas();
		        for (i = 0; i < schemas.GetCount(); i++) {
		          ctsa2 = schemas.GetAt(i);
		          if (ctsa2.IsExpired(runtime)) {
		            ret = false;
		            break;
		          }
		          views = ctsa2.GetTables(catalogPattern, runtime);
		          if (views == null) {
		            ret = false;
		            break;
		          }
		          arr.AddRange(views);
		        }
		      } else {
		        ctsa2 = ctsa.FindSchema(schema);
		        if (ctsa2 == null || ctsa2.IsExpired(runtime)) {
		          return null;
		        }
		        views = ctsa2.GetTables(catalogPattern, runtime);
		        if (views == null) {
		          return null;
		        }
		        arr.AddRange(views);
		      }
		    }
		  }

		  // Any failed check discards the views collected so far.
		  if (!ret) {
		    return null;
		  } else {
		    return arr.ToArray();
		  }
		}

		/// <summary>
		/// Mirrors StoreTables for stored procedures, marking the procedures state and keying
		/// single rows by the upper-cased procedure name.
		/// </summary>
		public void StoreProcedures(string catalog, string schema, string catalogPattern, SpInfo[] spInfos) {
		  int i;
		  SpInfo ti;
		  string catalogName;
		  string schemaName;
		  CatalogCache ctsa;
		  SchemaCache ctsa2;

		  // Either level unspecified: each procedure is routed by its own catalog and schema, with
		  // connection defaults filling in missing ones.
		  if ((catalog == null) || (schema == null)) {
		    for (i = 0; i < spInfos.Length; i++) {
		      ti = spInfos[i];
		      catalogName = (catalog == null) ? ti.GetCatalogName() : catalog;
		      schemaName = (schema == null) ? ti.GetSchemaName() : schema;
		      if (catalogName == null) {
		        catalogName = _connection.GetCatalogName();
		      }
		      if (schemaName == null) {
		        schemaName = _connection.GetSchemaName();
		      }

		      lock (_catalogMap) {
		        _catalogMap.SetLoaded(catalog);
		      }

		      ctsa = _catalogMap.FindCatalog(catalogName);
		      if (ctsa == null) {
		        lock (_catalogMap) {
		          _catalogMap.SetLoaded(catalog);
		          ctsa = _catalogMap.AddCatalog(catalogName);
		        }
		      }

		      ctsa2 = ctsa.FindSchema(schemaName);
		      if (ctsa2 == null) {
		        lock (ctsa) {
		          ctsa.SetLoaded(schema);
		          ctsa2 = ctsa.AddSchema(schemaName);
		        }
		      } else {
		        lock (ctsa) {
		          ctsa.SetLoaded(schema);
		        }
		      }

		      // Each procedure is stored as a one-element array under its upper-cased name.
		      lock (ctsa2) {
		        ctsa2.MarkProceduresState(catalogPattern);
		        ctsa2.LoadProcedures(spInfos[i].GetProcedureName().ToUpper(), new SpInfo[]{spInfos[i]});
		      }
		    }
		  } else {
		    ctsa = _catalogMap.FindCatalog(catalog);
		    if (ctsa == null) {
		      lock (_catalogMap) {
		        _catalogMap.SetLoaded(catalog);
		        ctsa = _catalogMap.AddCatalog(catalog);
		      }
		    }

		    ctsa2 = ctsa.FindSchema(schema);
		    if (ctsa2 == null) {
		      lock (ctsa) {
		        ctsa.SetLoaded(schema);
		        ctsa2 = ctsa.AddSchema(schema);
		      }
		    }

		    // Both levels given: the whole array is stored under catalogPattern in one schema
		    // node.
		    lock (ctsa2) {
		      ctsa2.MarkProceduresState(catalogPattern);
		      ctsa2.LoadProcedures(catalogPattern, spInfos);
		    }
		  }
		}
		
		/// <summary>
		/// Mirrors GetTables for procedures; the same checks turn any miss, expiry or unloaded
		/// level into null.
		/// </summary>
		public SpInfo[] GetProcedures(string catalog, string schema, string catalogPattern, int runtime) {
		  bool ret = true;
		  ExpressionList<SpInfo> arr = new ExpressionList<SpInfo>();
		  ExpressionList<CatalogCache> catalogs;
		  CatalogCache ctsa;
		  ExpressionList<SchemaCache> schemas;
		  SchemaCache ctsa2;
		  ExpressionList<SpInfo> procedures;
		  int i, j;

		  if (catalog == null) {
		    lock (_catalogMap) {
		      if (_catalogMap.GetState() != LoadedState) {
		        ret = false;
		      } else {
		        catalogs = _catalogMap.GetCatalogs();
		        for (i = 0; i < catalogs.GetCount(); i++) {
		          ctsa = catalogs.GetAt(i);
		          if (((TimedCacheNode) ctsa).IsExpired(runtime)) {
		            ret = false;
		            break;
		          }
		          if (schema == null) {
		            if (ctsa.GetState() != LoadedState) {
		              ret = false;
		              break;
		            }
		            schemas = ctsa.GetSchemas();
		            for (j = 0; j < schemas.GetCount(); j++) {
		              ctsa2 = schemas.GetAt(j);
		              // This break ends only the schema loop; ret stays false, so the final result
		              // is null.
		              if (ctsa2.IsExpired(runtime)) {
		                ret = false;
		                break;
		              }
		              procedures = ctsa2.GetProcedures(catalogPattern, runtime);
		              if (procedures == null) {
		                ret = false;
		                break;
		              }
		              arr.AddRange(procedures);
		            }
		          } else {
		            // A named schema missing from any catalog fails the whole lookup.
		            ctsa2 = ctsa.FindSchema(schema);
		            if (ctsa2 == null || ctsa2.IsExpired(runtime)) {
		              ret = false;
		              break;
		            }
		            procedures = ctsa2.GetProcedures(catalogPattern, runtime);
		            if (procedures == null) {
		              ret = false;
		              break;
		            }
		            arr.AddRange(procedures);
		          }
		        }
		      }
		    }
		  } else {
		    // The named catalog must exist and be fresh before its node is locked.
		    ctsa = _catalogMap.FindCatalog(catalog);
		    if (ctsa == null || ((TimedCacheNode) ctsa).IsExpired(runtime)) {
		      return null;
		    }
		    lock (ctsa) {
		      if (schema == null) {
		        if (ctsa.GetState() != LoadedState) {
		          return null;
		        }
		        schemas = ctsa.GetSchemas();
		        for (i = 0; i < schemas.GetCount(); i++) {
		          ctsa2 = schemas.GetAt(i);
		          if (ctsa2.IsExpired(runtime)) {
		            ret = false;
		            break;
		          }
		          procedures = ctsa2.GetProcedures(catalogPattern, runtime);
		          if (procedures == null) {
		            ret = false;
		            break;
		          }
		          arr.AddRange(procedures);
		        }
		      } else {
		        ctsa2 = ctsa.FindSchema(schema);
		        if (ctsa2 == null || ctsa2.IsExpired(runtime)) {
		          return null;
		        }
		        procedures = ctsa2.GetProcedures(catalogPattern, runtime);
		        if (procedures == null) {
		          return null;
		        }
		        arr.AddRange(procedures);
		      }
		    }
		  }

		  // Any failed check discards the procedures collected so far.
		  if (!ret) {
		    return null;
		  } else {
		    return arr.ToArray();
		  }
		}

		/// <summary>
		/// Drops column entries older than runtime seconds and refreshes the tree if its root has
		/// expired. Index and parameter entries are not removed here, but their Get methods already
		/// ignore them once they are older than runtime seconds.
		/// </summary>
		public void EvictStale(int runtime) {
			ExpireOld(_schemaCache, runtime);
			EvictTimestampArrayOld(_catalogMap, runtime);
		}
	}
}
