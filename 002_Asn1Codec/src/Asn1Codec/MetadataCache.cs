/*
 * Caches database metadata for one connection so callers can skip repeated catalog queries. Column
 * lists, index lists and procedure parameters sit in flat hashtables keyed by a normalized name.
 * Catalogs, schemas, tables, views and procedures sit in a tree: the CacheCatalog accessor holds
 * CacheTable nodes, and those hold SchemaCache nodes. Each flat entry is a TimeoutGuard that
 * carries the array in Tag and the store time in StartTicks; a read passes a caller PID and gets
 * null on a miss or timeout, which tells the caller to query and then call the matching Set or
 * Register method. Tree reads return null when a node they visit is stale or lacks the expected
 * state, and the accessor and each node also serve as lock objects.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using EvdeFen.Sql;
using MelmeTro;
using CD = EvdeFen.Sql;
using RSS = MelmeTro;

namespace Asn1Codec {
	public class MetadataCache {

		/// <summary>
		/// Holds the column and procedure-parameter hashtables, the connection, and the catalog
		/// accessor that is the root of the catalog → schema tree used by every Register and Get
		/// method below.
		/// </summary>
		readonly BlockTransformBase.CacheStore _metadataCache;
		/// <summary>
		/// Index arrays keyed by normalized table name; this table lives outside _metadataCache and
		/// ResetCaches does not sweep it, so its entries are only rejected when a read finds them
		/// timed out.
		/// </summary>
		private TypedHashtable<string, TimeoutGuard> _nameSchemaCache;
		public MetadataCache(IDataConnection conn) {
			_metadataCache = new BlockTransformBase.CacheStore();
			_metadataCache.TableColumnCache = new TypedHashtable<string, TimeoutGuard>();
			_metadataCache.ProcedureParameterCache = new TypedHashtable<string, TimeoutGuard>();
			_nameSchemaCache = new TypedHashtable<string, TimeoutGuard>();
			_metadataCache.catalogAccessor = null;
			// conn must be stored before the CacheCatalog is built, because the accessor is
			// constructed from _metadataCache.conn; swapping these two lines would pass null.
			_metadataCache.conn = conn;
			_metadataCache.catalogAccessor = new CacheCatalog(_metadataCache.conn);
		}

		/// <summary>
		/// Walks every key and removes each entry whose guard reports a timeout for pid, so expired
		/// arrays are dropped instead of waiting for a read to reject them.
		/// </summary>
		private void ClearCacheItems(TypedHashtable<string, TimeoutGuard> cache, int pid) {
			ArrayListEnumerator iter = cache.GetKeyList();
			while (iter.HasNext()) {
				string key = (string)iter.Next();
				TimeoutGuard ci = cache.Get2(key);
				if (ci.IsTimedOut(pid))
					cache.RemoveAndReturn(key);
			}
		}

		/// <summary>
		/// accessor and cat are the same reference, so the Exit in finally releases the monitor
		/// taken by Enter. RefreshTables runs only when IsStale reports the catalog list stale for
		/// pid, and it runs under the same monitor that the other methods take through lock on the
		/// accessor.
		/// </summary>
		private void ClearCatalogAccessor(CacheCatalog accessor, int pid) {
			CacheCatalog cat = accessor;
			Monitor.Enter(accessor);
			try {
				if (cat.IsStale(pid))
					cat.RefreshTables(pid);
			} finally {
				Monitor.Exit(cat);
			}
		}

		/// <summary>
		/// This method is used to get Table/View columns from the schema cache
		/// </summary>
		/// <returns>the table columns</returns>
		public ColumnInfo[] GetColumns(string tableFullName, int callerPID) {
			// The is-check rejects a missing entry as well as one of another type, because null is
			// never a TimeoutGuard; a guard timed out for callerPID is also rejected, and callers
			// must treat null as a miss and reload.
			object cacheItem = _metadataCache.TableColumnCache.Get2(unauth_rst.NormalizeName<string>(tableFullName, 266, 348));

			if (cacheItem is TimeoutGuard && !(cacheItem as TimeoutGuard).IsTimedOut(callerPID)) {
				// A guard stored by SetColumns with a null array also comes back as null here,
				// which looks the same as a miss.
				return (ColumnInfo[])(cacheItem as TimeoutGuard).Tag;
			} else {
				return null;
			}
		}

		/// <summary>
		/// This method is used to store Table/View columns on the schema cache
		/// </summary>
		/// <param name="columns">the table columns</param>
		public void SetColumns(string tableFullName, ColumnInfo[] columns) {
			// StartTicks records when the array was stored; BuildCacheReport later prints it as
			// the entry's time.
			TimeoutGuard cacheItem = new TimeoutGuard();
			cacheItem.Tag = columns;
			cacheItem.StartTicks = Clock.GetTicks();
			_metadataCache.TableColumnCache.Put(unauth_rst.NormalizeName<string>(tableFullName, 549, 627), cacheItem);
		}

		/// <summary>
		/// This method is used to get Table/View indexes from the schema cache
		/// </summary>
		/// <returns>the table indexes</returns>
		public IndexInfo[] GetIndexes(string tableFullName, int callerPID) {
			// Reads from _nameSchemaCache rather than the CacheStore, with the same null-on-miss
			// and null-on-timeout rules as GetColumns.
			object cacheItem = _nameSchemaCache.Get2(unauth_rst.NormalizeName<string>(tableFullName, 57, 111));

			if (cacheItem is TimeoutGuard && !(cacheItem as TimeoutGuard).IsTimedOut(callerPID)) {
				return (EvdeFen.Sql.IndexInfo[])(cacheItem as TimeoutGuard).Tag;
			} else {
				return null;
			}
		}

		/// <summary>
		/// This method is used to store Table/View indexes on the schema cache
		/// </summary>
		/// <param name="columns">the table indexes</param>
		public void SetIndexes(string tableFullName, IndexInfo[] columns) {
			// Mirrors SetColumns but writes into _nameSchemaCache; the parameter named columns
			// holds the index array.
			TimeoutGuard cacheItem = new TimeoutGuard();
			cacheItem.Tag = columns;
			cacheItem.StartTicks = Clock.GetTicks();
			_nameSchemaCache.Put(unauth_rst.NormalizeName<string>(tableFullName, 268, 346), cacheItem);
		}

		/// <summary>
		/// This method is used to get Procedure parameters from the cache
		/// </summary>
		/// <returns>The parameters</returns>
		public SpParameterInfo[] GetProcedureParameters(string spFullName, int callerPID) {
			// Same miss rules as GetColumns, applied to the procedure-parameter hashtable inside
			// the CacheStore.
			object cacheItem = _metadataCache.ProcedureParameterCache.Get2(unauth_rst.NormalizeName<string>(spFullName, 164, 242));

			if (cacheItem is TimeoutGuard && !(cacheItem as TimeoutGuard).IsTimedOut(callerPID)) {
				return (EvdeFen.Sql.SpParameterInfo[])(cacheItem as TimeoutGuard).Tag;
			} else {
				return null;
			}
		}

		/// <summary>
		/// This method is used to store Procedure paramaters on the schema cache
		/// </summary>
		/// <param name="columns">the parameters</param>
		public void SetProcedureParameters(string spFullName, SpParameterInfo[] columns) {
			// Stamps and stores the parameter array the way SetColumns does, so
			// GetProcedureParameters can serve it until it times out for the caller.
			TimeoutGuard cacheItem = new TimeoutGuard();
			cacheItem.Tag = columns;
			cacheItem.StartTicks = Clock.GetTicks();
			_metadataCache.ProcedureParameterCache.Put(unauth_rst.NormalizeName<string>(spFullName, 37, 115), cacheItem);
		}

		/// <summary>
		/// This method is used to initialize the available catalogs database
		/// </summary>
		/// <param name="dbList">the catalog names</param>
		public void RemoveTableNames(string[] dbList) {
			// Passes the catalog names to LoadTables while holding the accessor's monitor, so the
			// locked sections in GetTableNames, GetSchemas and the tree readers do not run during
			// the load.
			lock (_metadataCache.catalogAccessor) {
				_metadataCache.catalogAccessor.LoadTables(dbList);
			}
		}

		/// <summary>
		/// This method is used to get the list of available Catalogs database
		/// </summary>
		/// <returns>the catalogs names</returns>
		public string[] GetTableNames(int pid) {
			string[] list;
			// The list is read under the accessor lock and returned after the lock is released; it
			// may be null, which GetSchemas checks for on the same call.
			lock (_metadataCache.catalogAccessor) {
				list = _metadataCache.catalogAccessor.GetTableNames(pid);
			}

			return list;
		}

		/// <summary>
		/// Works in two modes. With no catalog, each SchemaInfo names its own catalog and schema,
		/// falling back to the connection's defaults, and schemas are added one at a time. With a
		/// catalog, the whole list goes to that catalog's node through LoadColumns.
		/// </summary>
		public void RegisterSchemas(string catalog, SchemaInfo[] schemaList) {
			if (catalog == null) {
				lock (_metadataCache.catalogAccessor) {
					// UpdateStatus receives the null catalog before any catalog node is touched.
					_metadataCache.catalogAccessor.UpdateStatus(catalog);
				}
				// schemaList must not be null; a null array throws on Length.
				for (int ct = 0; ct < schemaList.Length; ct++) {
					SchemaInfo info = schemaList[ct];
					var cat = info.GetCatalogName();
					// Fallback example: an info whose catalog name is null and whose schema is
					// named is filed under the node for conn.GetCatalogName().
					if (cat == null) {
						cat = _metadataCache.conn.GetCatalogName();
					}

					Object catalogCacheObj = null;
					// The lookup runs outside the accessor lock; only the creation through
					// AddOrReplaceTable is done under it.
					catalogCacheObj = _metadataCache.catalogAccessor.FindTable(cat);
					if (!(catalogCacheObj is CacheTable)) {
						lock (_metadataCache.catalogAccessor) {
							catalogCacheObj = _metadataCache.catalogAccessor.AddOrReplaceTable(cat);
						}
					}

					CacheTable catalogCache = catalogCacheObj as CacheTable;
					// SetState(null) and AddColumn run under the CacheTable's own monitor, the
					// same lock that readers of this catalog take.
					lock (catalogCache) {
						catalogCache.SetState(null);
						var schemaName = info.GetSchemaName();
						if (schemaName == null) {
							schemaName = _metadataCache.conn.GetSchemaName();
						}
						catalogCache.AddColumn(schemaName);
					}
				}
			} else {
				lock (_metadataCache.catalogAccessor) {
					_metadataCache.catalogAccessor.UpdateStatus(catalog);
				}
				Object catalogCacheObj = _metadataCache.catalogAccessor.FindTable(catalog);
				// Only a catalog node created here gets SetState(null), inside the same lock; an
				// existing node keeps its state.
				if (!(catalogCacheObj is CacheTable)) {
					lock (_metadataCache.catalogAccessor) {
						catalogCacheObj = _metadataCache.catalogAccessor.AddOrReplaceTable(catalog);
						(catalogCacheObj as CacheTable).SetState(null);
					}
				}

				CacheTable catalogCache = catalogCacheObj as CacheTable;
				lock (catalogCache) {
					// LoadColumns receives the full schema list at once, unlike the per-item path
					// above.
					catalogCache.LoadColumns(schemaList);
				}
			}
		}

		/// <summary>
		/// This method is used to get the list of available Schema per catalog
		/// </summary>
		/// <returns>the schemas names</returns>
		public SchemaInfo[] GetSchemas(string catalog, int pid) {
			// With no catalog, this needs the accessor status to equal 3 and walks every catalog
			// name; a null name list or a null result from any catalog aborts the whole call with
			// null.
			TypedList<SchemaInfo> res = new TypedList<SchemaInfo>();
			if (catalog == null) {
				lock (_metadataCache.catalogAccessor) {
					if (_metadataCache.catalogAccessor.GetStatus() == 3) {
						String[] list = _metadataCache.catalogAccessor.GetTableNames(pid);
						if (list == null)
							return null;
						for (int ct = 0; ct < list.Length; ct++) {
							var catalogCacheObj = _metadataCache.catalogAccessor.FindTable(list[ct]);
							// Each name returned by GetTableNames is expected to resolve to a
							// CacheTable, and the result is used without a type check.
							CacheTable catalogCache = catalogCacheObj;
							Object subres = catalogCache.GetSchemas(pid);
							if (subres == null)
								return null;
							res.AddRange(subres as TypedList<SchemaInfo>);
						}
					} else {
						return null;
					}
				}
			} else {
				// A named catalog is looked up outside the accessor lock; if it is missing, or the
				// lookup returns something other than a CacheTable, the call returns null.
				Object catalogCacheObj = _metadataCache.catalogAccessor.FindTable(catalog);
				if (!(catalogCacheObj is CacheTable)) {
					return null;
				}
				CacheTable catalogCache = (CacheTable)catalogCacheObj;
				lock (catalogCache) {
					Object subres = catalogCache.GetSchemas(pid);
					if (subres == null) {
						return null;
					} else {
						res.AddRange(subres as TypedList<SchemaInfo>);
					}
				}
			}

			// An empty result becomes null, so two catalogs that each return an empty list look to
			// the caller just like a miss.
			return res.GetCount() == 0 ? null : res.ToArray() as SchemaInfo[];
		}

		/// <summary>
		/// Stores tables in each SchemaCache's secondary slot for tableType, which GetTables reads
		/// back through FindSecondaryTables. If catalog or schema is null, every item resolves its
		/// own names and is stored on its own; otherwise the whole list goes to one schema node.
		/// </summary>
		public void RegisterTables(string catalog, string schema, string tableType, TableInfo[] tableList) {
			if ((catalog == null) || (schema == null)) {
				for (int ct = 0; ct < tableList.Length; ct++) {
					var info = tableList[ct];
					// Example: with catalog "A", schema null, and an item whose schema name is
					// null, cat stays "A" and sch becomes conn.GetSchemaName().
					var cat = catalog == null ? info.GetCatalogName() : catalog;
					var sch = schema == null ? info.GetSchemaName() : schema;
					if (cat == null) {
						cat = _metadataCache.conn.GetCatalogName();
					}
					if (sch == null) {
						sch = _metadataCache.conn.GetSchemaName();
					}
					Object catalogCacheObj = null;
					lock (_metadataCache.catalogAccessor) {
						// UpdateStatus receives the catalog argument as passed, possibly null, not
						// the resolved cat.
						_metadataCache.catalogAccessor.UpdateStatus(catalog);
					}
					catalogCacheObj = _metadataCache.catalogAccessor.FindTable(cat);

					// Creation here depends on FindTable returning null; RegisterSchemas and
					// RegisterProcedures test for a non-CacheTable result instead.
					if (catalogCacheObj == null) {
						lock (_metadataCache.catalogAccessor) {
							_metadataCache.catalogAccessor.UpdateStatus(catalog);
							catalogCacheObj = _metadataCache.catalogAccessor.AddOrReplaceTable(cat);
						}
					}

					Object schemaCacheObj = (catalogCacheObj as CacheTable).FindColumn(sch);
					if (schemaCacheObj == null) {
						// SetState receives the schema parameter as passed, so it gets null
						// whenever schema was omitted, even though the node was found or created
						// under the resolved sch.
						CacheTable catalogCache = catalogCacheObj as CacheTable;
						lock (catalogCache) {
							(catalogCacheObj as CacheTable).SetState(schema);
							schemaCacheObj = (catalogCacheObj as CacheTable).AddColumn(sch);
						}
					} else {
						CacheTable catalogCache = (CacheTable)(catalogCacheObj);
						lock (catalogCache) {
							(catalogCacheObj as CacheTable).SetState(schema);
						}
					}

					SchemaCache schemaCache = (SchemaCache)(schemaCacheObj);
					// Sets the secondary-table state for tableType and then passes this one item
					// as a one-element array, one store call per table.
					lock (schemaCache) {
						(schemaCacheObj as SchemaCache).SetSecondaryTablesState(tableType);
						(schemaCacheObj as SchemaCache).StoreSecondaryTables(tableType, new TableInfo[] { tableList[ct] });
					}
				}
			} else {
				// Both names are known, so there is a single catalog node and a single schema
				// node; SetState is called only when the schema node is new, and the full list is
				// stored in one call.
				Object catalogCacheObj = _metadataCache.catalogAccessor.FindTable(catalog);
				if (catalogCacheObj == null) {
					lock (_metadataCache.catalogAccessor) {
						_metadataCache.catalogAccessor.UpdateStatus(catalog);
						catalogCacheObj = _metadataCache.catalogAccessor.AddOrReplaceTable(catalog);
					}
				}

				Object schemaCacheObj = (catalogCacheObj as CacheTable).FindColumn(schema);
				if (schemaCacheObj == null) {
					CacheTable catalogCache = (CacheTable)(catalogCacheObj);
					lock (catalogCache) {
						(catalogCacheObj as CacheTable).SetState(schema);
						schemaCacheObj = (catalogCacheObj as CacheTable).AddColumn(schema);
					}
				}

				SchemaCache schemaCache = (SchemaCache)(schemaCacheObj);
				lock (schemaCache) {
					(schemaCacheObj as SchemaCache).SetSecondaryTablesState(tableType);
					(schemaCacheObj as SchemaCache).StoreSecondaryTables(tableType, tableList);
				}
			}
		}

		/// <summary>
		/// This method is used to get the list of available tables per catalog and schema
		/// </summary>
		/// <returns>the tables list</returns>
		public TableInfo[] GetTables(string catalog, string schema, string tableType, int pid) {
			// isCached starts true and is set to false by any stale node or missing state; once it
			// is false, whatever was collected in res is discarded and null is returned.
			bool isCached = true;
			TypedList<TableInfo> res = new TypedList<TableInfo>();
			if (catalog == null) {
				lock (_metadataCache.catalogAccessor) {
					// The scan across all catalogs needs the accessor status to equal 3; any other
					// status is a miss.
					if (_metadataCache.catalogAccessor.GetStatus() == 3) {
						TypedList<CacheTable> listCatalogs = _metadataCache.catalogAccessor.GetTables();
						for (int ctb = 0; ctb < listCatalogs.GetCount(); ctb++) {
							CacheTable cat = listCatalogs.Get(ctb);
							// One stale catalog ends the whole scan as a miss.
							if (cat.IsStale(pid)) {
								isCached = false;
								break;
							}
							if (schema == null) {
								// When no schema is named, each catalog must report state 3;
								// otherwise the scan stops as a miss.
								if (cat.GetState() == 3) {
									TypedList<SchemaCache> listSchemas = cat.GetColumns();
									for (int ctb1 = 0; ctb1 < listSchemas.GetCount(); ctb1++) {
										SchemaCache schema1 = listSchemas.Get(ctb1);
										// This break leaves only the inner loop, but isCached is
										// already false, so the outer loop cannot produce a hit.
										if (schema1.IsStale(pid)) {
											isCached = false;
											break;
										}
										// A schema with no list for tableType (null) is skipped,
										// not treated as a miss.
										Object subres = schema1.FindSecondaryTables(tableType, pid);
										if (subres != null) {
											res.AddRange(subres as TypedList<TableInfo>);
										}
									}
									// The count is cumulative across catalogs. If catalog 1 adds
									// two tables and catalog 2 adds none, the count stays 2 and
									// the result is still a hit. If catalog 1 adds none, isCached
									// turns false and stays false.
									if (res.GetCount() == 0) {
										isCached = false;
									}
								} else {
									isCached = false;
									break;
								}
							} else {
								// A named schema must exist as a fresh SchemaCache in every
								// catalog and have a non-null list for tableType; otherwise the
								// call is a miss.
								Object schemaCacheObj = cat.FindColumn(schema);
								if (!(schemaCacheObj is SchemaCache) || ((SchemaCache)schemaCacheObj).IsStale(pid)) {
									isCached = false;
									break;
								}
								Object subres = (schemaCacheObj as SchemaCache).FindSecondaryTables(tableType, pid);
								if (subres == null) {
									isCached = false;
									break;
								} else {
									res.AddRange(subres as TypedList<TableInfo>);
								}
							}
						}
					} else {
						isCached = false;
					}
				}
			} else {
				// A named catalog is looked up outside the accessor lock; if it is missing or
				// stale, the call is a miss.
				Object catalogCacheObj = _metadataCache.catalogAccessor.FindTable(catalog);
				if (!(catalogCacheObj is CacheTable) || (catalogCacheObj as CacheTable).IsStale(pid)) {
					isCached = false;
				} else {
					CacheTable catalogCache = (CacheTable)(catalogCacheObj);
					// The rest of the walk runs under this catalog's monitor, the same lock the
					// Register methods take when they change it.
					lock (catalogCache) {
						if (schema == null) {
							if ((catalogCacheObj as CacheTable).GetState() == 3) {
								TypedList<SchemaCache> listSchemas = (catalogCacheObj as CacheTable).GetColumns();
								for (int ctb = 0; ctb < listSchemas.GetCount(); ctb++) {
									Object schemaCacheObj = listSchemas.Get(ctb);
									if ((schemaCacheObj as SchemaCache).IsStale(pid)) {
										isCached = false;
										break;
									}
									Object subres = (schemaCacheObj as SchemaCache).FindSecondaryTables(tableType, pid);
									if (subres != null) {
										res.AddRange(subres as TypedList<TableInfo>);
									}
								}
								// Here the count covers only this catalog's schemas, so a catalog
								// whose schemas all lack lists for tableType is reported as a
								// miss.
								if (res.GetCount() == 0) {
									isCached = false;
								}
							} else {
								isCached = false;
							}
						} else {
							Object schemaCacheObj = (catalogCacheObj as CacheTable).FindColumn(schema);
							if (!(schemaCacheObj is SchemaCache) || ((SchemaCache)schemaCacheObj).IsStale(pid)) {
								isCached = false;
							} else {
								Object subres = (schemaCacheObj as SchemaCache).FindSecondaryTables(tableType, pid);
								if (subres == null) {
									isCached = false;
								} else {
									res.AddRange(subres as TypedList<TableInfo>);
								}
							}
						}
					}
				}
			}
			// A hit can be a zero-length array, for example a named schema whose stored list is
			// empty, whereas a miss is null.
			return isCached ? res.ToArray() : null;
		}

		/// <summary>
		/// Follows the same walk as RegisterTables, but writes the primary-table slot through
		/// SetPrimaryTablesState and StorePrimaryTables, which is the slot GetViews reads back.
		/// </summary>
		public void RemoveTables(string catalog, string schema, string tableType, TableInfo[] tableList) {
			if ((catalog == null) || (schema == null)) {
				for (int ct = 0; ct < tableList.Length; ct++) {
					var info = tableList[ct];
					var cat = catalog == null ? tableList[ct].GetCatalogName() : catalog;
					var sch = schema == null ? tableList[ct].GetSchemaName() : schema;
					if (cat == null) {
						cat = _metadataCache.conn.GetCatalogName();
					}
					if (sch == null) {
						sch = _metadataCache.conn.GetSchemaName();
					}
					Object catalogCacheObj = null;
					lock (_metadataCache.catalogAccessor) {
						// As in RegisterTables, UpdateStatus receives the original catalog
						// argument, not the resolved name.
						_metadataCache.catalogAccessor.UpdateStatus(catalog);
					}
					catalogCacheObj = _metadataCache.catalogAccessor.FindTable(cat);

					if (catalogCacheObj == null) {
						lock (_metadataCache.catalogAccessor) {
							_metadataCache.catalogAccessor.UpdateStatus(catalog);
							catalogCacheObj = _metadataCache.catalogAccessor.AddOrReplaceTable(cat);
						}
					}

					Object schemaCacheObj = (catalogCacheObj as CacheTable).FindColumn(sch);
					if (schemaCacheObj == null) {
						// SetState gets the schema argument as passed, which is null in this
						// per-item path when schema was omitted.
						CacheTable catalogCache = (CacheTable)(catalogCacheObj);
						lock (catalogCache) {
							(catalogCacheObj as CacheTable).SetState(schema);
							schemaCacheObj = (catalogCacheObj as CacheTable).AddColumn(sch);
						}
					} else {
						CacheTable catalogCache = (CacheTable)(catalogCacheObj);
						lock (catalogCache) {
							(catalogCacheObj as CacheTable).SetState(schema);
						}
					}

					SchemaCache schemaCache = (SchemaCache)(schemaCacheObj);
					// Each item is stored as a one-element array in the primary slot for
					// tableType.
					lock (schemaCache) {
						(schemaCacheObj as SchemaCache).SetPrimaryTablesState(tableType);
						(schemaCacheObj as SchemaCache).StorePrimaryTables(tableType, new TableInfo[] { tableList[ct] });
					}
				}
			} else {
				// With both names given, the catalog and schema nodes are found or created once
				// and the full list is stored together.
				Object catalogCacheObj = _metadataCache.catalogAccessor.FindTable(catalog);
				if (catalogCacheObj == null) {
					lock (_metadataCache.catalogAccessor) {
						_metadataCache.catalogAccessor.UpdateStatus(catalog);
						catalogCacheObj = _metadataCache.catalogAccessor.AddOrReplaceTable(catalog);
					}
				}

				Object schemaCacheObj = (catalogCacheObj as CacheTable).FindColumn(schema);
				if (schemaCacheObj == null) {
					CacheTable catalogCache = (CacheTable)(catalogCacheObj);
					lock (catalogCache) {
						(catalogCacheObj as CacheTable).SetState(schema);
						schemaCacheObj = (catalogCacheObj as CacheTable).AddColumn(schema);
					}
				}

				SchemaCache schemaCache = (SchemaCache)(schemaCacheObj);
				lock (schemaCache) {
					(schemaCacheObj as SchemaCache).SetPrimaryTablesState(tableType);
					(schemaCacheObj as SchemaCache).StorePrimaryTables(tableType, tableList);
				}
			}
		}

		/// <summary>
		/// This method is used to get the list of available views per catalog and schema
		/// </summary>
		/// <returns>the views list</returns>
		public TableInfo[] GetViews(string catalog, string schema, string tableType, int pid) {
			// Mirrors GetTables in every rule, but reads FindPrimaryTables, the slot filled by
			// RemoveTables rather than by RegisterTables.
			bool isCached = true;
			TypedList<TableInfo> res = new TypedList<TableInfo>();
			if (catalog == null) {
				lock (_metadataCache.catalogAccessor) {
					if (_metadataCache.catalogAccessor.GetStatus() == 3) {
						TypedList<CacheTable> listCatalogs = _metadataCache.catalogAccessor.GetTables();
						for (int ctb = 0; ctb < listCatalogs.GetCount(); ctb++) {
							Object cat = listCatalogs.Get(ctb);
							// A single stale catalog makes the whole scan a miss, as in GetTables.
							if ((cat as CacheTable).IsStale(pid)) {
								isCached = false;
								break;
							}
							if (schema == null) {
								if ((cat as CacheTable).GetState() == 3) {
									TypedList<SchemaCache> listSchemas = (cat as CacheTable).GetColumns();
									for (int ctb1 = 0; ctb1 < listSchemas.GetCount(); ctb1++) {
										Object schema1 = listSchemas.Get(ctb1);
										if ((schema1 as SchemaCache).IsStale(pid)) {
											isCached = false;
											break;
										}
										// A null primary list for a schema is skipped; only stale
										// nodes or an empty total make the call a miss.
										Object subres = (schema1 as SchemaCache).FindPrimaryTables(tableType, pid);
										if (subres != null) {
											res.AddRange(subres as TypedList<TableInfo>);
										}
									}
									// Cumulative count: once an early catalog leaves the total at
									// zero, isCached stays false even if later catalogs add views.
									if (res.GetCount() == 0) {
										isCached = false;
									}
								} else {
									isCached = false;
									break;
								}
							} else {
								Object schemaCacheObj = (cat as CacheTable).FindColumn(schema);
								if (!(schemaCacheObj is SchemaCache) || ((SchemaCache)schemaCacheObj).IsStale(pid)) {
									isCached = false;
									break;
								}
								Object subres = (schemaCacheObj as SchemaCache).FindPrimaryTables(tableType, pid);
								if (subres == null) {
									isCached = false;
									break;
								} else {
									res.AddRange(subres as TypedList<TableInfo>);
								}
							}
						}
					} else {
						isCached = false;
					}
				}
			} else {
				Object catalogCacheObj = _metadataCache.catalogAccessor.FindTable(catalog);
				// A missing or stale named catalog is a miss; otherwise the walk continues under
				// that catalog's lock.
				if (!(catalogCacheObj is CacheTable) || (catalogCacheObj as CacheTable).IsStale(pid)) {
					isCached = false;
				} else {
					CacheTable catalogCache = (CacheTable)(catalogCacheObj);
					lock (catalogCache) {
						if (schema == null) {
							if ((catalogCacheObj as CacheTable).GetState() == 3) {
								TypedList<SchemaCache> listSchemas = (catalogCacheObj as CacheTable).GetColumns();
								for (int ctb = 0; ctb < listSchemas.GetCount(); ctb++) {
									Object schemaCacheObj = listSchemas.Get(ctb);
									if ((schemaCacheObj as SchemaCache).IsStale(pid)) {
										isCached = false;
										break;
									}
									Object subres = (schemaCacheObj as SchemaCache).FindPrimaryTables(tableType, pid);
									if (subres != null) {
										res.AddRange(subres as TypedList<TableInfo>);
									}
								}
								if (res.GetCount() == 0) {
									isCached = false;
								}
							} else {
								isCached = false;
							}
						} else {
							Object schemaCacheObj = (catalogCacheObj as CacheTable).FindColumn(schema);
							// With a named schema, a null primary list is a miss rather than an
							// empty hit.
							if (!(schemaCacheObj is SchemaCache) || ((SchemaCache)schemaCacheObj).IsStale(pid)) {
								isCached = false;
							} else {
								Object subres = (schemaCacheObj as SchemaCache).FindPrimaryTables(tableType, pid);
								if (subres == null) {
									isCached = false;
								} else {
									res.AddRange(subres as TypedList<TableInfo>);
								}
							}
						}
					}
				}
			}
			// Collected views are returned only if no check above cleared isCached.
			return isCached ? res.ToArray() : null;
		}

		/// <summary>
		/// Stores procedures in the SchemaCache slot for spType through SetProceduresState and
		/// StoreProcedures, which GetProcedures reads back. The node handling matches
		/// RegisterTables, except that catalog creation is tested with a type check.
		/// </summary>
		public void RegisterProcedures(string catalog, string schema, string spType, SpInfo[] spList) {
			if ((catalog == null) || (schema == null)) {
				for (int ct = 0; ct < spList.Length; ct++) {
					Object info = spList[ct];
					var cat = catalog == null ? (info as SpInfo).GetCatalogName() : catalog;
					var sch = schema == null ? (info as SpInfo).GetSchemaName() : schema;
					if (cat == null) {
						cat = _metadataCache.conn.GetCatalogName();
					}
					if (sch == null) {
						sch = _metadataCache.conn.GetSchemaName();
					}
					Object catalogCacheObj = null;
					lock (_metadataCache.catalogAccessor) {
						// UpdateStatus is called with the catalog argument as passed, before the
						// lookup by the resolved name.
						_metadataCache.catalogAccessor.UpdateStatus(catalog);
					}
					catalogCacheObj = _metadataCache.catalogAccessor.FindTable(cat);

					// Unlike RegisterTables, any non-CacheTable result, not only null, leads to
					// creating the catalog node.
					if (!(catalogCacheObj is CacheTable)) {
						lock (_metadataCache.catalogAccessor) {
							_metadataCache.catalogAccessor.UpdateStatus(catalog);
							catalogCacheObj = _metadataCache.catalogAccessor.AddOrReplaceTable(cat);
						}
					}

					Object schemaCacheObj = (catalogCacheObj as CacheTable).FindColumn(sch);
					if (schemaCacheObj == null) {
						CacheTable catalogCache = (CacheTable)(catalogCacheObj);
						// SetState again receives the raw schema argument, while the node is keyed
						// by the resolved sch.
						lock (catalogCache) {
							(catalogCacheObj as CacheTable).SetState(schema);
							schemaCacheObj = (catalogCacheObj as CacheTable).AddColumn(sch);
						}
					} else {
						CacheTable catalogCache = catalogCacheObj as CacheTable;
						lock (catalogCache) {
							(catalogCacheObj as CacheTable).SetState(schema);
						}
					}

					SchemaCache schemaCache = (SchemaCache)(schemaCacheObj);
					// Each procedure is stored on its own as a one-element array for spType.
					lock (schemaCache) {
						(schemaCacheObj as SchemaCache).SetProceduresState(spType);
						(schemaCacheObj as SchemaCache).StoreProcedures(spType, new SpInfo[] { spList[ct] });
					}
				}
			} else {
				// The batch path stores the whole spList in one call on a single catalog and
				// schema pair.
				Object catalogCacheObj = _metadataCache.catalogAccessor.FindTable(catalog);
				if (catalogCacheObj == null) {
					lock (_metadataCache.catalogAccessor) {
						_metadataCache.catalogAccessor.UpdateStatus(catalog);
						catalogCacheObj = _metadataCache.catalogAccessor.AddOrReplaceTable(catalog);
					}
				}

				Object schemaCacheObj = (catalogCacheObj as CacheTable).FindColumn(schema);
				if (schemaCacheObj == null) {
					CacheTable catalogCache = (CacheTable)(catalogCacheObj);
					lock (catalogCache) {
						(catalogCacheObj as CacheTable).SetState(schema);
						schemaCacheObj = (catalogCacheObj as CacheTable).AddColumn(schema);
					}
				}

				SchemaCache schemaCache = (SchemaCache)(schemaCacheObj);
				lock (schemaCache) {
					(schemaCacheObj as SchemaCache).SetProceduresState(spType);
					(schemaCacheObj as SchemaCache).StoreProcedures(spType, spList);
				}
			}
		}

		/// <summary>
		/// This method is used to get the list of available Procedures per catalog and schema
		/// </summary>
		/// <returns>the procedures list</returns>
		public SpInfo[] GetProcedures(string catalog, string schema, string spType, int pid) {
			// Uses the same hit and miss rules as GetTables, applied to the procedure slot for
			// spType through FindProcedures.
			bool isCached = true;
			TypedList<SpInfo> res = new TypedList<SpInfo>();
			if (catalog == null) {
				lock (_metadataCache.catalogAccessor) {
					// The scan across all catalogs needs the accessor status to equal 3, as for
					// tables and views.
					if (_metadataCache.catalogAccessor.GetStatus() == 3) {
						TypedList<CacheTable> listCatalogs = _metadataCache.catalogAccessor.GetTables();
						for (int ctb = 0; ctb < listCatalogs.GetCount(); ctb++) {
							Object cat = listCatalogs.Get(ctb);
							if ((cat as CacheTable).IsStale(pid)) {
								isCached = false;
								break;
							}
							if (schema == null) {
								if ((cat as CacheTable).GetState() == 3) {
									TypedList<SchemaCache> listSchemas = (cat as CacheTable).GetColumns();
									for (int ctb1 = 0; ctb1 < listSchemas.GetCount(); ctb1++) {
										Object schema1 = listSchemas.Get(ctb1);
										if ((schema1 as SchemaCache).IsStale(pid)) {
											isCached = false;
											break;
										}
										// A schema with no procedures stored for spType
										// contributes nothing and does not end the scan.
										Object subres = (schema1 as SchemaCache).FindProcedures(spType, pid);
										if (subres != null) {
											res.AddRange(subres as TypedList<SpInfo>);
										}
									}
									// The zero-count check covers everything collected so far, so
									// an empty first catalog makes the whole call a miss.
									if (res.GetCount() == 0) {
										isCached = false;
									}
								} else {
									isCached = false;
									break;
								}
							} else {
								Object schemaCacheObj = (cat as CacheTable).FindColumn(schema);
								if (!(schemaCacheObj is SchemaCache) || ((SchemaCache)schemaCacheObj).IsStale(pid)) {
									isCached = false;
									break;
								}
								Object subres = (schemaCacheObj as SchemaCache).FindProcedures(spType, pid);
								if (subres == null) {
									isCached = false;
									break;
								} else {
									res.AddRange(subres as TypedList<SpInfo>);
								}
							}
						}
					} else {
						isCached = false;
					}
				}
			} else {
				Object catalogCacheObj = _metadataCache.catalogAccessor.FindTable(catalog);
				// A missing or stale named catalog is a miss before any lock is taken.
				if (!(catalogCacheObj is CacheTable) || (catalogCacheObj as CacheTable).IsStale(pid)) {
					isCached = false;
				} else {
					CacheTable catalogCache = (CacheTable)(catalogCacheObj);
					lock (catalogCache) {
						if (schema == null) {
							if ((catalogCacheObj as CacheTable).GetState() == 3) {
								TypedList<SchemaCache> listSchemas = (catalogCacheObj as CacheTable).GetColumns();
								for (int ctb = 0; ctb < listSchemas.GetCount(); ctb++) {
									Object schemaCacheObj = listSchemas.Get(ctb);
									if ((schemaCacheObj as SchemaCache).IsStale(pid)) {
										isCached = false;
										break;
									}
									Object subres = (schemaCacheObj as SchemaCache).FindProcedures(spType, pid);
									if (subres != null) {
										res.AddRange(subres as TypedList<SpInfo>);
									}
								}
								if (res.GetCount() == 0) {
									isCached = false;
								}
							} else {
								isCached = false;
							}
						} else {
							Object schemaCacheObj = (catalogCacheObj as CacheTable).FindColumn(schema);
							// A named schema that is absent, stale, or has no list for spType
							// gives a miss.
							if (!(schemaCacheObj is SchemaCache) || ((SchemaCache)schemaCacheObj).IsStale(pid)) {
								isCached = false;
							} else {
								Object subres = (schemaCacheObj as SchemaCache).FindProcedures(spType, pid);
								if (subres == null) {
									isCached = false;
								} else {
									res.AddRange(subres as TypedList<SpInfo>);
								}
							}
						}
					}
				}
			}
			// On a hit the array may be empty; null always means the caller must reload.
			return isCached ? res.ToArray() : null;
		}

		/// <summary>
		/// Sweeps only the table-column hashtable and refreshes the catalog accessor if it is
		/// stale; index and procedure-parameter entries stay until a read finds them timed out.
		/// </summary>
		public void ResetCaches(int pid) {
			ClearCacheItems(_metadataCache.TableColumnCache, pid);
			ClearCatalogAccessor(_metadataCache.catalogAccessor, pid);
		}

		/// <summary>
		/// Builds a newline-separated text summary: the column-cache size, one entry per key, and
		/// three counts taken from the catalog accessor.
		/// </summary>
		public string BuildCacheReport() {
			StringBuilder resb = new StringBuilder();
			resb.Append("\n").Append("Table Columns accumulated: " + _metadataCache.TableColumnCache.GetCount() + ", Details: ");

			ArrayListEnumerator iter = _metadataCache.TableColumnCache.GetKeyList();
			while (iter.HasNext()) {
				string key = (string)iter.Next();
				TimeoutGuard ci = _metadataCache.TableColumnCache.Get2(key);
				ColumnInfo[] columns = ci.Tag as ColumnInfo[];
				// A guard whose Tag is null or not a ColumnInfo array is reported with 0 columns
				// instead of throwing.
				int column_count = columns == null ? 0 : columns.Length;
				// Each entry prints its key, its column count and its StartTicks converted through
				// FlexDate.
				resb.Append(" " + key + "(Columns:" + column_count + ", Time:" + new FlexDate(ci.StartTicks) + ")");
			}
			// The three totals come from CountEntries, CountSchemaColumns and CountColumns on the
			// accessor, in that order.
			resb.Append("\nTable Info accumulated: " + _metadataCache.catalogAccessor.CountEntries() + " Items");
			resb.Append("\nView Info accumulated: " + _metadataCache.catalogAccessor.CountSchemaColumns() + " Items").Append("\n");
			resb.Append("\nSchema Info accumulated: " + _metadataCache.catalogAccessor.CountColumns() + " Items").Append("\n");

			return resb.ToString();
		}
	}
}
