/*
 * Implements the shared connection layer beneath every APIServer provider. It keeps a property map
 * keyed by Util.NormalizeKey, filled from the connection string, embedded settings strings, a
 * runtime settings file and descriptor defaults. It opens and closes the underlying IProvider and
 * answers metadata requests for catalogs, schemas, tables, views, columns, indexes, procedures and
 * parameters. Metadata calls consult the MetadataCache first, fall back to the provider, rewrite
 * names for the UpperCaseIdentifiers, ReturnCatalog and ReturnSchema properties, then store
 * results back. While isOpen is false, GetCatalogName and GetSchemaName return fallback names, and
 * only the static SyncRoot and name counter are shared between connections.
 */
using kwo170n;
using System;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace APIServer {

	/// <summary>
	/// The abstract class that all other connections must implement.
	/// </summary>
	public abstract class ConnectionBase : NetConnection, ISystemFunctions {
	/// <summary> The EvdeFen database string. </summary>
		public const string DBName = "EvdeFen";
		/// <summary>
		/// Name that GetConnectionString always leaves out of the rebuilt string.
		/// </summary>
		public const string ConnectionObjectKey = "connectionobject";
		/// <summary>
		/// SizeNone is -1; the other size constants are powers of two, for example Size4K = 4096 =
		/// 2^12 and Size1M = 1048576 = 2^20.
		/// </summary>
		public const int SizeNone = -1;
		public const int Size16 = 16;
		public const int Size256 = 256;
		public const int Size4K = 4096;
		public const int Size64K = 65536;
		public const int Size1M = 1048576;
		public const int Size16M = 16777216;
		public const string DefaultDurationText = "600";

		public int _connectionPoolTimeout = -1;
		/// <summary>
		/// Per-connection metadata store, created in the constructor with this connection as owner.
		/// ResetState resets it, and every SetConnectionPropertyValue call clears its initialized
		/// flag.
		/// </summary>
		private MetadataCache metadataCache;
		private string connectionId;
		private ConnectionResource resource;
		private SessionContext session;
		/// <summary>
		/// Becomes true only as the last step of InitializeConnection and false again in
		/// ResetState. It switches GetCatalogName and GetSchemaName between fallback and real
		/// names, and it limits which names SetConnectionProperty accepts.
		/// </summary>
		private bool isOpen;
		private LogEventHandler logEventHandler;
		/// <summary>
		/// Start at the defaults and are replaced during Open only when the emptyvaluemode or
		/// nullvaluemode property exists.
		/// </summary>
		internal ValueMode EmptyValueMode;
		internal ValueMode NullValueMode;
		private CultureFormatter cultureFormatter;
		private bool isShared;
		/// <summary>
		/// Reader released by CloseReader, which Close runs before anything else.
		/// </summary>
		private IClosableReader currentReader;
		/// <summary>
		/// Holds properties, settings, provider, logger, listener, formatters, provider info and
		/// cache factory. ResetState replaces the property map and clears the provider-related
		/// members.
		/// </summary>
		private ConnectionFields state;

		/// <summary>
		/// Static lock shared by every connection instance. It serializes connection name
		/// numbering, GetIndexes and GetProcedureParameters across all connections.
		/// </summary>
		public static object SyncRoot = new object();
		/// <summary>
		/// Next number handed out by NextConnectionName; it starts at 1, so the first connection
		/// created is named "1".
		/// </summary>
		private static long connectionCounter = 1L;

		public abstract ProviderAdapter AbstractGetDataAdapter();

		/// <summary>
		/// Builds a connection with no connection string; all defaults come from the other
		/// constructor.
		/// </summary>
		public ConnectionBase() : this((string)null) {
		}

		public ConnectionBase(string connectionString) {
			// Defaults are set before the connection string is parsed. The name counter is
			// advanced and the metadata cache created before Settings.Parse runs, so each instance
			// has a unique name even if parsing throws.
			state = new ConnectionFields();
			state.Properties = new PropertyMap<string, object>();
			state.Settings = new ConnectionSettings();
			connectionId = IdGenerator.NewId();
			state.Name = null;
			isOpen = false;
			logEventHandler = null;
			state.Listener = null;
			EmptyValueMode = ValueMode.DefaultEmpty;
			NullValueMode = ValueMode.DefaultNull;
			state.FunctionResolver = new FunctionResolver();
			isShared = false;
			currentReader = null;
			state.Limit = -1;
			state.Name = NextConnectionName();
			metadataCache = new MetadataCache(this);
			state.Settings.Parse(connectionString);
		}

		/// <summary>
		/// Resolves the catalog from the property named by the driver's CatalogAlias, or from
		/// "catalog" when no alias is set. Before Open completes, a null value falls back to the
		/// driver DefaultCatalog and then to DBName. An empty result becomes "", and
		/// UpperCaseIdentifiers uppercases it. Example: a closed connection with no catalog
		/// property, no DefaultCatalog and UpperCaseIdentifiers=true returns "EVDEFEN".
		/// </summary>
		public string GetCatalogName() {
			string catalog;
			string alias = Driver.Current.GetText(DriverSetting.CatalogAlias);
			if (Util.IsEmpty(alias))
				catalog = GetConnectionProperty("catalog");
			else
				catalog = GetConnectionProperty(alias);

			if (!isOpen && catalog == null) {
				string defaultCatalog = Driver.Current.GetText(DriverSetting.DefaultCatalog);
				if (!Util.IsEmpty(defaultCatalog))
					catalog = defaultCatalog;
				else
					catalog = DBName;
			}
			if (Util.IsEmpty(catalog))
				catalog = "";
			if (UseUpperCaseIdentifiers())
				catalog = catalog.ToUpper();
			return catalog;
		}

		/// <summary>
		/// Tries GetConfiguredSchema first, which yields "" unless the driver uses a schema
		/// property. An empty result falls through to the alias property or "schema". While the
		/// connection is not open, a null schema becomes "APIServer", and UpperCaseIdentifiers then
		/// uppercases the value.
		/// </summary>
		public string GetSchemaName() {
			string schema = GetConfiguredSchema();
			if (!(schema is string && schema.Length > 0)) {
				string alias = Driver.Current.GetText(DriverSetting.SchemaAlias);
				if (Util.IsEmpty(alias))
					schema = GetConnectionProperty("schema");
				else
					schema = GetConnectionProperty(alias);
			}
			if (!isOpen && schema == null)
				schema = "APIServer";
			if (UseUpperCaseIdentifiers())
				schema = schema.ToUpper();
			return schema;
		}

		public bool IsOpen() {
			return isOpen;
		}

		/// <summary>
		/// Removes every property whose key starts with prefix; a null or empty prefix removes all
		/// properties.
		/// </summary>
		protected internal void RemoveConnectionProperties(string prefix) {
			KeyIterator keys = state.Properties.GetKeys();
			while (keys.MoveNext()) {
				string key = (string)keys.Current();
				if (Util.IsEmpty(prefix) || key.StartsWith(prefix))
					state.Properties.Remove(key);
			}
		}

		/// <summary>
		/// Errors raised while closing are swallowed and the reference is cleared either way, so
		/// Close always goes on to disconnect.
		/// </summary>
		protected internal void CloseReader() {
			if (currentReader != null) {
				try {
					currentReader.Close();
				} catch (Exception) {
				}
				currentReader = null;
			}
		}

		/// <summary>
		/// Registers the reader that the next CloseReader or Close call will close; a reader set
		/// earlier is replaced without being closed.
		/// </summary>
		public void SetReader(IClosableReader reader) {
			currentReader = reader;
		}

		public void SetLimit(int limit) {
			state.Limit = limit;
		}

		/// <summary>
		/// Runs InitializeConnection and logs the outcome. On failure it logs the version, the
		/// edition when set, and the connection string with secrets masked, all at level 0, then
		/// throws a ConnectionException wrapping the cause. On success the same details are logged
		/// at level 1. When ConnectOnOpen is true, TestConnection runs afterwards, so its failure
		/// propagates after isOpen has already been set.
		/// </summary>
		public virtual void Open() {
			GenericStringBuilder message = new GenericStringBuilder();
			string edition = state.Settings.GetEdition();
			try {
				InitializeConnection();
			} catch (Exception e) {
				message.Append("Failed to open APIServer connection. Version: [17.0.6667.0].");
				if (!Util.IsEmpty(edition))
					message.Append(" Edition: [" + edition + "].");
				LogMessage(message.ToString(), 0);
				LogMessage("Connection String: " + GetConnectionString(false, true), 0);
				throw new APIServerException("ConnectionException", DriverException.Wrap(e));
			}
			message.Append(Formatter.Format("Opened {0} connection. Version: {1}.", new object[] { "APIServer", "17.0.6667.0" }));
			if (!Util.IsEmpty(edition)) {
				message.Append(" ").Append(Formatter.Format("Edition: [{0}].", new object[] { edition }));
			}
			LogMessage(message.ToString(), 1);
			LogMessage(Formatter.Format("Connection String: {0}", new object[] { GetConnectionString(false, true) }), 1);
			if (GetBooleanConnectionProperty("ConnectOnOpen", false))
				TestConnection();
		}

		/// <summary>
		/// Closes the current reader first, then, only when open, disconnects and runs ResetState,
		/// which discards all connection properties. A ResetState failure is logged and rethrown as
		/// a ConnectionException. Disconnect failures are logged inside InternalDisconnect and not
		/// rethrown. The closing message is logged before a FileLogger is closed and detached, so
		/// it still reaches the log file.
		/// </summary>
		public virtual void Close() {
			CloseReader();
			try {
				if (isOpen) {
					this.InternalDisconnect();
					ResetState();
				}
			} catch (Exception e) {
				LogMessage("Failed to close APIServer connection. " + Util.GetMessage(e), 1);
				throw new APIServerException("ConnectionException", DriverException.Wrap(e));
			}
			LogMessage(Formatter.Format("Closed {0} connection.", new object[] { "APIServer" }), 1);
			if (state.Logger != null) {
				if (state.Logger is FileLogger)
					((FileLogger)state.Logger).Close();
				state.Logger = null;
			}
		}

		/// <summary>
		/// Delegates to the provider. An APIServerException passes through unchanged; any other
		/// exception is wrapped as a ConnectionException.
		/// </summary>
		public void TestConnection() {
			IProvider provider = GetProvider();
			try {
				provider.TestConnection();
			} catch (APIServerException) {
				throw;
			} catch (Exception e) {
				throw new APIServerException("ConnectionException", DriverException.Wrap(e));
			}
		}

		/// <summary>
		/// Walks the provider chain through GetNext and resets only the first provider that
		/// implements IResettable; if none does, nothing happens.
		/// </summary>
		public void ResetProvider() {
			IProvider provider = GetProvider();
			try {
				while (provider != null) {
					if (provider is IResettable) {
						((IResettable)provider).Reset();
						break;
					}
					provider = provider.GetNext();
				}
			} catch (Exception e) {
				throw new APIServerException("ConnectionException", DriverException.Wrap(e));
			}
		}

		/// <summary>
		/// Reads catalogs from the metadata cache when cachemetadata is true, which defaults to the
		/// driver CacheMetadata setting. On a miss, a driver with catalog support asks the
		/// provider, logging and rethrowing any error. Otherwise the only catalog is the current
		/// GetCatalogName. The list is then saved to the cache whether or not the cache lookup was
		/// enabled.
		/// </summary>
		public string[] GetCatalogs() {
			string[] catalogs = null;
			if (GetBooleanConnectionProperty("cachemetadata", Driver.Current.GetBool(DriverSetting.CacheMetadata, true))) {
				metadataCache.EnsureLoaded();
				catalogs = metadataCache.GetCatalogs();
			}
			if (catalogs == null) {
				if (Driver.Current.GetBool(DriverSetting.SupportsCatalogs, false)) {
					try {
						catalogs = GetProvider().GetCatalogs();
					} catch (Exception e) {
						LogMessage(Formatter.Format("Error: {0}", new object[] { Util.GetMessage(e) }), 1);
						throw;
					}
				} else {
					catalogs = new string[] { GetCatalogName() };
				}
				metadataCache.SaveCatalogs(catalogs);
			}
			return catalogs;
		}

		/// <summary>
		/// The schemas are retrieved first from the metadata cache. If necessary, they are retrieved from the provider. The cache is then updated for future use.
		/// </summary>
		/// <returns>List with the schemas found for the catalog name given as a parameter. </returns>
		public SchemaInfo[] GetSchemas( string catalogName ) {
			// Only drivers with SupportsSchemas reach the provider. The others get one SchemaInfo
			// built from the current catalog and either GetSchemaName or the fixed name
			// "APIServer", depending on UsesSchemaProperty. Caching here is controlled by
			// cachemetadataschema.
			SchemaInfo[] schemas = null;

			if (Driver.Current.GetBool(DriverSetting.SupportsSchemas, false)) {
				try {
					IProvider provider = GetProvider();
					if (GetBooleanConnectionProperty("cachemetadataschema", Driver.Current.GetBool(DriverSetting.CacheMetadata, true))) {
						metadataCache.EnsureLoaded();
						schemas = metadataCache.GetSchemas(catalogName);
					}

					if (schemas == null) {
						schemas = provider.GetSchemas(catalogName);

						if (GetBooleanConnectionProperty("cachemetadataschema", Driver.Current.GetBool(DriverSetting.CacheMetadata, true))) {
							// A null catalog returns the schemas of every catalog, so they are
							// split per catalog before caching. Catalogs are keyed in upper case,
							// and the stored spelling is the last one seen: schemas under "Sales"
							// and "SALES" go into one entry saved under whichever spelling came
							// last. Schemas with a null catalog are returned but not cached.
							if (catalogName == null) {
								// group the schemas by catalog
								PropertyMap<string, string> schemasByCatalog = new PropertyMap<string, string>();
								foreach (SchemaInfo schema in schemas) {
									string schemaCatalog = schema.GetCatalog();
									if (schemaCatalog != null)
										schemasByCatalog.Set(schemaCatalog.ToUpper(), schemaCatalog);
								}
								KeyIterator catalogIter = schemasByCatalog.GetKeys();
								while (catalogIter.MoveNext()) {
									string c = schemasByCatalog.Get((string)catalogIter.Current());

									TypedList<SchemaInfo> cat = new TypedList<SchemaInfo>();
									foreach (SchemaInfo schema in schemas) {
										string schemaCatalog = schema.GetCatalog();
										if (schemaCatalog != null && Util.EqualsIgnoreCase(schemaCatalog, c)) {
											cat.Add(schema);
										}
									}
									metadataCache.SaveSchemas(c, cat.ToArray());
								}
							}
							else {
								metadataCache.SaveSchemas(catalogName, schemas);
							}
						}
					}
				}
				catch (Exception e) {
					LogMessage(Formatter.Format("Error: {0}", new object[] { Util.GetMessage(e) }), 1);
					throw;
				}
			}
			else {
				string schemaName;
				if (Driver.Current.GetBool(DriverSetting.UsesSchemaProperty, false))
					schemaName = GetSchemaName();
				else
					schemaName = "APIServer";
				schemas = new SchemaInfo[] { new SchemaInfo(GetCatalogName(), schemaName, null) };
			}

			return schemas;
		}

		/// <summary>
		/// Looks up the cache with the given catalog and schema only when the driver supports them;
		/// otherwise it uses the current names. On a miss, the provider result is saved under the
		/// caller's original arguments and pattern, provided cachemetadatatable (default from the
		/// driver CacheTables setting) is true.
		/// </summary>
		public virtual TableInfo[] GetTables(string catalogName, string schemaName, string tablePattern) {
			TableInfo[] tables = null;
			if (GetBooleanConnectionProperty("cachemetadatatable", Driver.Current.GetBool(DriverSetting.CacheTables, true))) {
				metadataCache.EnsureLoaded();
				string cacheCatalog = Driver.Current.GetBool(DriverSetting.SupportsCatalogs, false) ? catalogName : GetCatalogName();
				string cacheSchema = Driver.Current.GetBool(DriverSetting.SupportsSchemas, false) ? schemaName : GetSchemaName();
				tables = metadataCache.GetTables(new SchemaInfo(cacheCatalog, cacheSchema, null), tablePattern, ObjectKind.Table);
			}

			if (tables == null) {
				tables = GetTablesFromProvider(catalogName, schemaName, tablePattern);
				if (GetBooleanConnectionProperty("cachemetadatatable", Driver.Current.GetBool(DriverSetting.CacheTables, true))) {
					metadataCache.SaveTables(catalogName, schemaName, tablePattern, tables, ObjectKind.Table);
				}
			}

			return tables;
		}

		/// <summary>
		/// Same cache-then-provider path as GetTables; ObjectKind.View keeps views apart from
		/// tables in the cache.
		/// </summary>
		public virtual TableInfo[] GetViews( string catalogName, string schemaName, string tableNamePattern ) {
			TableInfo[] views = null;
			if (GetBooleanConnectionProperty("cachemetadatatable", Driver.Current.GetBool(DriverSetting.CacheTables, true))) {
				metadataCache.EnsureLoaded();
				string cacheCatalog = Driver.Current.GetBool(DriverSetting.SupportsCatalogs, false) ? catalogName : GetCatalogName();
				string cacheSchema = Driver.Current.GetBool(DriverSetting.SupportsSchemas, false) ? schemaName : GetSchemaName();
				views = metadataCache.GetTables(new SchemaInfo(cacheCatalog, cacheSchema, null), tableNamePattern, ObjectKind.View);
			}

			if (views == null) {
				views = GetViewsFromProvider(catalogName, schemaName, tableNamePattern);
				if (GetBooleanConnectionProperty("cachemetadatatable", Driver.Current.GetBool(DriverSetting.CacheTables, true))) {
					metadataCache.SaveTables(catalogName, schemaName, tableNamePattern, views, ObjectKind.View);
				}
			}

			return views;
		}

		/// <summary>
		/// Serializes work per table through MetadataCache.GetTableLock, then serves columns from
		/// the cache or a provider. A tableName that is a SELECT statement gets a
		/// QueryColumnProvider, and its columns are never cached. The provider may return columns
		/// of several tables; these are grouped, and each group is cached under its own table name.
		/// The returned group is the one whose InternalTableName property or table name equals
		/// tableName ignoring case. An empty or unmatched result throws a ConnectionException, and
		/// every failure is logged at level 1 and rethrown.
		/// </summary>
		public virtual ColumnInfo[] GetColumns(string catalogName, string schemaName, string tableName)
		{
			GenericStringBuilder message = new GenericStringBuilder();
			message.Append(Formatter.Format("Executed column schema query: [{0}],", new object[] { tableName }));
			long t0 = StopWatch.GetTimeMillis();
			// Log level for the closing message. A cache hit raises it to 4, so the listener shows
			// that message only when Verbosity is at least 4.
			int level = 1;

			try {
				lock (MetadataCache.GetTableLock(tableName)) {
					bool isQuery = false;
					ColumnInfo[] columns = null;
					ColumnInfo[] result = null;
					metadataCache.EnsureLoaded();

					if (GetBooleanConnectionProperty("cachemetadatatablecolumns", Driver.Current.GetBool(DriverSetting.CacheColumns, true))) {
						columns = metadataCache.GetColumns(MakeTableReference(catalogName, schemaName, tableName));
					}

					if (columns == null) {
						LogMessage(Formatter.Format("Executing column schema query: [{0}].", new object[] { tableName }), 2);

						if (!Util.IsEmpty(tableName))
							isQuery = QueryUtil.IsSelectQuery(tableName);

						IProvider provider;
						if (isQuery) {
							provider = new QueryColumnProvider();
							provider.SetConnection(this);
						} else {
							provider = GetProvider();
							// The cachemetadata default here is false, unlike the driver-based
							// defaults used for the other cache flags.
							if (GetBooleanConnectionProperty("cachemetadata", false))
								provider = new CachingProvider(this, provider);
						}

						columns = provider.GetColumns(catalogName, schemaName, tableName);
						TypedList<ColumnInfo[]> groups = new TypedList<ColumnInfo[]>();

						// Groups columns by lowercased table name, using tableName for columns
						// without one, and renumbers ordinals. The counter restarts only when a
						// new table is first seen, so columns ordered t1,t1,t2,t2 get ordinals
						// 0,1,0,1.
						if (Driver.Current.IsEnabled(DriverSetting.GroupColumnsByTable)) {
							PropertyMap<string, TypedList<ColumnInfo>> byTable = new PropertyMap<string, TypedList<ColumnInfo>>();
							int ordinal = 0;
							foreach (ColumnInfo column in columns) {
								string columnTable = column.GetTableName();
								if (Util.IsEmpty(columnTable))
									columnTable = tableName;
								string key = columnTable.ToLower();
								TypedList<ColumnInfo> list;
								if (byTable.ContainsKey(key)) {
									list = byTable.Get(key);
								} else {
									list = new TypedList<ColumnInfo>();
									byTable.Set(key, list);
									ordinal = 0;
								}
								list.Add(new ColumnInfo(ordinal++, column));
							}
							KeyIterator keys = byTable.GetKeys();
							while (keys.MoveNext()) {
								TypedList<ColumnInfo> list = byTable.Get((string)keys.Current());
								groups.Add(list.ToArray());
							}
						} else {
							groups.Add(columns);
						}

						using (ItemIterator<ColumnInfo[]> it = groups.GetIterator()) {
							while (it.MoveNext()) {
								ColumnInfo[] group = it.Current;
								// The flags are re-read for each group. When none of them applies,
								// the group keeps the provider's ColumnInfo objects unchanged.
								bool upperCase = UseUpperCaseIdentifiers();
								bool returnCatalog = GetBooleanConnectionProperty("ReturnCatalog", true);
								bool returnSchema = GetBooleanConnectionProperty("ReturnSchema", true);

								// Rebuilds each column, copying every other attribute. Catalog and
								// schema are cleared when ReturnCatalog or ReturnSchema is false,
								// and catalog, schema, table and column names are uppercased under
								// UpperCaseIdentifiers.
								if (upperCase || !returnCatalog || !returnSchema) {
									TypedList<ColumnInfo> adjusted = new TypedList<ColumnInfo>();
									foreach (ColumnInfo column in group) {
										string columnCatalog = column.GetCatalog();
										string columnSchema = column.GetSchema();
										string columnTable = column.GetTableName();
										string columnName = column.GetColumnName();
										if (!returnCatalog)
											columnCatalog = null;
										if (!returnSchema)
											columnSchema = null;
										if (upperCase) {
											columnCatalog = UpperCaseCorrect(columnCatalog);
											columnSchema = UpperCaseCorrect(columnSchema);
											columnTable = UpperCaseCorrect(columnTable);
											columnName = UpperCaseCorrect(columnName);
										}
										adjusted.Add(new ColumnInfo(column.GetOrdinal(), column.GetDataType(), columnCatalog, columnSchema, columnTable, columnName,
											column.GetColumnSize(), column.GetPrecision(), column.GetScale(), column.IsNullable(), column.GetDescription(),
											column.IsAutoIncrement(), column.IsReadOnly(), column.IsHidden(), column.IsUnique(), column.IsComputed(),
											column.IsKey(), column.IsFilterable(), column.GetDefaultValue(), column.GetReference(), column.GetProperties()));
									}
									group = (ColumnInfo[])adjusted.ToArray(typeof(ColumnInfo));
								}

								string groupTable = null;
								string internalName = null;
								// An empty group has no table name, so it is matched and cached
								// under the requested tableName.
								if (group.Length > 0) {
									groupTable = group[0].GetTableName();
									internalName = group[0].GetExtendedProperty("InternalTableName");
								}
								if (Util.IsEmpty(groupTable))
									groupTable = tableName;

								// Only the first matching group becomes the result; later groups
								// are still cached. A match on InternalTableName resets groupTable
								// to the group's own table name, so the group is cached under that
								// name rather than the fallback.
								if (result == null && tableName != null) {
									if (Util.EqualsIgnoreCase(internalName, tableName)) {
										groupTable = group[0].GetTableName();
										result = group;
									} else if (Util.EqualsIgnoreCase(groupTable, tableName)) {
										result = group;
									}
								}

								// Existing entries are never overwritten: a group is saved only
								// when nothing is stored yet for its table.
								if (!isQuery && GetBooleanConnectionProperty("cachemetadatatablecolumns", Driver.Current.GetBool(DriverSetting.CacheColumns, true))) {
									if (metadataCache.GetColumns(MakeTableReference(catalogName, schemaName, groupTable)) == null)
										metadataCache.SaveColumns(MakeTableReference(catalogName, schemaName, groupTable), group);
								}
							}
						}
					} else {
						result = columns;
						level = 4;
						LogMessage(Formatter.Format("Executing column schema query: [{0}].", new object[] { tableName }), level);
					}

					if (result == null || result.Length == 0)
						throw ExceptionFactory.Create("ConnectionException", "Unable to retrieve columns for table [{0}].", new object[] { tableName });

					long t1 = StopWatch.GetTimeMillis();
					message.Append(" ").Append(Formatter.Format("Success: {0} results ({1} ms).", new object[] { columns.Length, t1 - t0 }));
					LogMessage(message.ToString(), level);
					return result;
				}
			}
			catch (Exception e) {
				message.Append(" ").Append(Formatter.Format("Error: {0}", new object[] { Util.GetMessage(e) }));
				LogMessage(message.ToString(), 1);
				throw;
			}
		}

		/// <summary>
		/// Runs under the static SyncRoot, so index lookups of all connections are serialized. On a
		/// cache miss it builds one primary-key entry per key column from ListKeys and adds
		/// provider indexes whose column is not already a key column. It then applies the
		/// flag-driven name rewriting and caches the result only if no entry exists yet.
		/// </summary>
		public virtual IndexInfo[] GetIndexes(string catalogName, string schemaName, string tableName) {
			GenericStringBuilder message = new GenericStringBuilder();
			message.Append(Formatter.Format("Executed indexes schema query: [{0}],", new object[] { tableName }));
			long t0 = StopWatch.GetTimeMillis();
			try {
				lock (SyncRoot) {
					IndexInfo[] indexes = null;
					if (GetBooleanConnectionProperty("cachemetadataindex", Driver.Current.GetBool(DriverSetting.CacheIndexes, true))) {
						metadataCache.EnsureLoaded();
						indexes = metadataCache.GetIndexes(MakeTableReference(catalogName, schemaName, tableName));
					}

					if (indexes == null) {
						TypedList<string> keyColumns = new TypedList<string>();
						TypedList<IndexInfo> list = new TypedList<IndexInfo>();
						KeyColumnList keys = ListKeys(catalogName, schemaName, tableName);
						int position = 0;
						using (ItemIterator<ColumnInfo> it = keys.GetColumns().GetIterator()) {
							while (it.MoveNext()) {
								ColumnInfo column = it.Current;
								// Each key column becomes a unique primary-key entry named after
								// its table in upper case, with positions counted from 1. Example:
								// table "orders" with key column "id" gives "ORDERS_PRIMARYKEY" on
								// column "id" at position 1.
								if (column.IsKey()) {
									IndexInfo index = new IndexInfo(column.GetCatalog(), column.GetSchema(), column.GetTableName(),
										column.GetTableName().ToUpper() + "_PRIMARYKEY", column.GetColumnName(), true, true, 3, "A", ++position, null);
									keyColumns.Add(column.GetColumnName().ToLower());
									list.Add(index);
								}
							}
						}

						IProvider provider = GetProvider();
						if (GetBooleanConnectionProperty("cachemetadata", false))
							provider = new CachingProvider(this, provider);

						// An UnsupportedOperationException from the provider is ignored, leaving
						// only the key entries. Provider indexes are dropped when their column
						// name, compared in lower case, is already a key column.
						try {
							IndexInfo[] providerIndexes = provider.GetIndexes(catalogName, schemaName, tableName);
							foreach (IndexInfo index in providerIndexes) {
								if (!keyColumns.Contains(index.GetColumnName().ToLower()))
									list.Add(index);
							}
						} catch (UnsupportedOperationException) {
						}

						indexes = (IndexInfo[])list.ToArray(typeof(IndexInfo));
						bool upperCase = UseUpperCaseIdentifiers();
						bool returnCatalog = GetBooleanConnectionProperty("ReturnCatalog", true);
						bool returnSchema = GetBooleanConnectionProperty("ReturnSchema", true);

						// Rebuilds the index entries when UpperCaseIdentifiers is on or
						// ReturnCatalog or ReturnSchema is off, clearing catalog or schema as
						// those flags request.
						if (upperCase || !returnCatalog || !returnSchema) {
							TypedList<IndexInfo> adjusted = new TypedList<IndexInfo>();
							foreach (IndexInfo index in indexes) {
								string indexCatalog = index.GetCatalog();
								string indexSchema = index.GetSchema();
								string indexTable = index.GetTableName();
								string indexColumn = index.GetColumnName();
								if (!returnCatalog)
									indexCatalog = null;
								if (!returnSchema)
									indexSchema = null;
								if (upperCase) {
									indexColumn = UpperCaseCorrect(indexColumn);
									indexSchema = UpperCaseCorrect(indexSchema);
									indexTable = UpperCaseCorrect(indexTable);
									indexColumn = UpperCaseCorrect(indexColumn);
								}
								adjusted.Add(new IndexInfo(indexCatalog, indexSchema, indexTable, indexColumn, indexColumn, index.IsUnique(), index.IsPrimaryKey(),
									index.GetIndexType(), index.GetSortOrder(""), index.GetOrdinalPosition(), null));
							}
							indexes = (IndexInfo[])adjusted.ToArray(typeof(IndexInfo));
						}

						if (GetBooleanConnectionProperty("cachemetadataindex", Driver.Current.GetBool(DriverSetting.CacheIndexes, true))) {
							if (metadataCache.GetIndexes(MakeTableReference(catalogName, schemaName, tableName)) == null)
								metadataCache.SaveIndexes(MakeTableReference(catalogName, schemaName, tableName), indexes);
						}
					}

					long t1 = StopWatch.GetTimeMillis();
					message.Append(" ").Append(Formatter.Format("Success: {0} results ({1} ms).", new object[] { indexes.Length, t1 - t0 }));
					LogMessage(message.ToString(), 1);
					return indexes;
				}
			} catch (Exception e) {
				message.Append(" ").Append(Formatter.Format("Error: {0}", new object[] { Util.GetMessage(e) }));
				LogMessage(message.ToString(), 1);
				throw;
			}
		}

		/// <summary>
		/// Has no caching of its own; GetProceduresFromProvider consults the procedure cache.
		/// </summary>
		public virtual ProcedureInfo[] GetProcedures(string catalogName, string schemaName, string procedureName) {
			return GetProceduresFromProvider(catalogName, schemaName, procedureName);
		}

		/// <summary>
		/// Follows the same pattern as GetIndexes. It locks the static SyncRoot and looks up the
		/// cache under cachemetadataprocedureparameters, keyed by a table reference built from the
		/// procedure name. On a miss it falls back to the provider, applies the flag-driven name
		/// rewriting, and saves only when nothing is cached yet. Failures are logged at level 1 and
		/// rethrown.
		/// </summary>
		public virtual ParameterInfo[] GetProcedureParameters(string catalogName, string schemaName, string procedureName) {
			GenericStringBuilder message = new GenericStringBuilder();
			message.Append(Formatter.Format("Executed procedure parameters schema query: [{0}].", new object[] { procedureName }));
			long t0 = StopWatch.GetTimeMillis();
			try {
				lock (SyncRoot) {
					ParameterInfo[] parameters = null;
					if (GetBooleanConnectionProperty("cachemetadataprocedureparameters", Driver.Current.GetBool(DriverSetting.CacheProcedureParameters, true))) {
						metadataCache.EnsureLoaded();
						parameters = metadataCache.GetProcedureParameters(MakeTableReference(catalogName, schemaName, procedureName));
					}

					if (parameters == null) {
						IProvider provider = GetProvider();
						if (GetBooleanConnectionProperty("cachemetadata", false))
							provider = new CachingProvider(this, provider);

						TypedList<ParameterInfo> adjusted = new TypedList<ParameterInfo>();
						parameters = provider.GetProcedureParameters(catalogName, schemaName, procedureName);
						bool upperCase = UseUpperCaseIdentifiers();
						bool returnCatalog = GetBooleanConnectionProperty("ReturnCatalog", true);
						bool returnSchema = GetBooleanConnectionProperty("ReturnSchema", true);

						if (upperCase || !returnCatalog || !returnSchema) {
							foreach (ParameterInfo parameter in parameters) {
								string parameterCatalog = parameter.GetCatalog();
								string parameterSchema = parameter.GetSchema();
								string parameterProcedure = parameter.GetProcedureName();
								string parameterName = parameter.GetName();
								if (!returnCatalog)
									parameterCatalog = null;
								if (!returnSchema)
									parameterSchema = null;
								if (upperCase) {
									parameterCatalog = UpperCaseCorrect(parameterCatalog);
									parameterSchema = UpperCaseCorrect(parameterSchema);
									parameterProcedure = UpperCaseCorrect(parameterProcedure);
									parameterName = UpperCaseCorrect(parameterName);
								}
								adjusted.Add(new ParameterInfo(parameter.GetPosition(), parameter.GetDirection(), UpperCaseCorrect(parameterCatalog), parameterSchema,
									parameterProcedure, parameterName, parameter.GetDataType(), parameter.GetLength(), parameter.GetPrecision(), parameter.GetScale(),
									parameter.IsNullable(), parameter.GetDescription(), parameter.GetDefaultValue(), parameter.IsRequired(), parameter.GetProperties()));
							}
							parameters = (ParameterInfo[])adjusted.ToArray(typeof(ParameterInfo));
						}

						if (GetBooleanConnectionProperty("cachemetadataprocedureparameters", Driver.Current.GetBool(DriverSetting.CacheProcedureParameters, true))) {
							if (metadataCache.GetProcedureParameters(MakeTableReference(catalogName, schemaName, procedureName)) == null)
								metadataCache.SaveProcedureParameters(MakeTableReference(catalogName, schemaName, procedureName), parameters);
						}
					}

					long t1 = StopWatch.GetTimeMillis();
					message.Append(" ").Append(Formatter.Format("Success: {0} results ({1} ms).", new object[] { parameters.Length, t1 - t0 }));
					LogMessage(message.ToString(), 1);
					return parameters;
				}
			} catch (Exception e) {
				message.Append(" ").Append(Formatter.Format("Error: {0}", new object[] { Util.GetMessage(e) }));
				LogMessage(message.ToString(), 1);
				throw;
			}
		}

		/// <summary>
		/// Table and view listings accept % patterns, resolved by FilterTableObjects. Hidden
		/// objects are left out unless includeHidden is passed as true.
		/// </summary>
		public TableList ListTables(string catalogName, string schemaName, string tableName) {
			return FilterTableObjects(catalogName, schemaName, tableName, ObjectKind.Table, false);
		}

		public TableList ListTables(string catalogName, string schemaName, string tableName, bool includeHidden) {
			return FilterTableObjects(catalogName, schemaName, tableName, ObjectKind.Table, includeHidden);
		}

		public TableList ListViews(string catalogName, string schemaName, string viewName) {
			return FilterTableObjects(catalogName, schemaName, viewName, ObjectKind.View, false);
		}

		public TableList ListViews(string catalogName, string schemaName, string viewName, bool includeHidden) {
			return FilterTableObjects(catalogName, schemaName, viewName, ObjectKind.View, includeHidden);
		}

		/// <summary>
		/// Logs the query at level 3 and returns the procedures matching the name, sorted when the
		/// driver allows.
		/// </summary>
		public ProcedureList ListProcedures(string catalogName, string schemaName, string procedureName) {
			return ListProceduresInternal(catalogName, schemaName, procedureName, true);
		}

		/// <summary>
		/// With a procedure name, returns that procedure's parameters. With a null or empty name,
		/// recurses over every procedure from ListProcedures and concatenates their parameters.
		/// </summary>
		public ParameterList ListProcedureParameters(string catalogName, string schemaName, string procedureName) {
			ParameterList result;
			if (!Util.IsEmpty(procedureName)) {
				try {
					result = ListProcedureParametersInternal(catalogName, schemaName, procedureName, true);
				} catch (Exception e) {
					throw new APIServerException("ConnectionException", DriverException.Wrap(e));
				}
			} else {
				ProcedureList procedures = ListProcedures(catalogName, schemaName, null);
				result = new ParameterList();
				for (int i = 0; i < procedures.GetCount(); i++) {
					result.AddRange(ListProcedureParameters(procedures.GetCatalog(i), procedures.GetSchema(i), procedures.GetName(i)));
				}
			}
			return result;
		}

		public ColumnList ListColumns(string catalogName, string schemaName, string tableName) {
			return ListColumns(catalogName, schemaName, tableName, true);
		}

		/// <summary>
		/// Treats a null table name as empty before normalizing it. A non-empty name yields that
		/// table's visible columns, with pseudo columns unless includePseudoColumns is false. An
		/// empty name lists the columns of every table and view by recursing once per object, so
		/// the cost grows with the number of objects.
		/// </summary>
		public ColumnList ListColumns(string catalogName, string schemaName, string tableName, bool includePseudoColumns) {
			tableName = tableName != null ? tableName : "";
			string name = QueryUtil.NormalizeName(tableName);
			ColumnList result;
			if (!Util.IsEmpty(name)) {
				try {
					result = ListColumnsInternal(catalogName, schemaName, name, false, includePseudoColumns);
				} catch (Exception e) {
					throw new APIServerException("ConnectionException", DriverException.Wrap(e));
				}
			} else {
				TableList tables = new TableList();
				tables.AddRange(ListTables(catalogName, schemaName, null));
				tables.AddRange(ListViews(catalogName, schemaName, null));
				result = new ColumnList();
				for (int i = 0; i < tables.GetCount(); i++) {
					result.AddRange(ListColumns(tables.GetCatalog(i), tables.GetSchema(i), tables.GetName(i), includePseudoColumns));
				}
			}
			return result;
		}

		/// <summary>
		/// Works like ListColumns, but without a name it recurses over tables only, not views. The
		/// combined list is sorted before returning, also for a single table.
		/// </summary>
		public IndexList ListIndexes(string catalogName, string schemaName, string tableName) {
			tableName = tableName != null ? tableName : "";
			string name = QueryUtil.NormalizeName(tableName);
			IndexList result = new IndexList();
			if (!Util.IsEmpty(name)) {
				try {
					IndexInfo[] indexes = GetIndexes(catalogName, schemaName, name);
					result = new IndexList(indexes);
				} catch (Exception e) {
					throw new APIServerException("ConnectionException", DriverException.Wrap(e));
				}
			} else {
				TableList tables = new TableList();
				tables.AddRange(ListTables(catalogName, schemaName, null));
				for (int i = 0; i < tables.GetCount(); i++) {
					result.AddRange(ListIndexes(tables.GetCatalog(i), tables.GetSchema(i), tables.GetName(i)));
				}
			}
			result.Sort();
			return result;
		}

		/// <summary>
		/// Returns the columns that are keys or carry a reference. A reference must contain a dot
		/// between table and column, such as "customers.id"; a bare "customers" throws a
		/// ConnectionException.
		/// </summary>
		public KeyColumnList ListKeys(string catalogName, string schemaName, string tableName) {
			ColumnList columns = ListColumns(catalogName, schemaName, tableName);
			TypedList<ColumnInfo> keys = new TypedList<ColumnInfo>();
			for (int i = 0; i < columns.GetCount(); i++) {
				ColumnInfo column = columns.Get(i);
				bool isKey = column.IsKey();
				string reference = column.GetReference();
				bool hasReference = !Util.IsEmpty(reference);
				if (hasReference && reference.IndexOf('.') == -1)
					throw ExceptionFactory.Create("ConnectionException", "Reference [{0}] does not contain table name and column name.", new object[] { reference });
				if (isKey || hasReference)
					keys.Add(column);
			}
			return new KeyColumnList((ColumnInfo[])keys.ToArray(typeof(ColumnInfo)));
		}

		/// <summary>
		/// Returns the stored builder when one exists; otherwise a new builder is created on each
		/// call and is not kept.
		/// </summary>
		public QueryBuilder GetQueryBuilder() {
			QueryBuilder builder;
			if (state.QueryBuilder == null)
				builder = new QueryBuilder(this);
			else
				builder = state.QueryBuilder;
			return builder;
		}

		/// <summary>
		/// Builds the provider for the external cache database. CacheDriver and CacheConnection
		/// must both be set, or a CacheException is thrown. The remaining properties are copied
		/// from connection properties and DriverOptions, with null values left out. When create is
		/// true the factory creates a new provider; when false it uses Acquire. The factory is
		/// created lazily here and released by ResetState.
		/// </summary>
		public IProvider GetCacheProvider(bool create) {
			if (state.CacheFactory == null)
				state.CacheFactory = new dbops.RealDbDataContextFactory(state.Logger);

			string driver = GetMetadataCache().GetCacheDriver();
			if (Util.IsEmpty(driver))
				throw ExceptionFactory.Create("CacheException", "No driver for the cache database was configured. Set this with the CacheDriver property.", new object[0]);

			string connection = GetMetadataCache().GetCacheConnection();
			if (Util.IsEmpty(connection))
				throw ExceptionFactory.Create("CacheException", "The connection string to the cache was not configured. Set this with the CacheConnection property.", new object[0]);

			PropertyTable properties = new PropertyTable();
			DriverOptions options = this.GetDriverOptions();
			// SetOrRemove lowercases every key, so "DateTimeStringFormat" is stored as
			// "datetimestringformat". The cache's command timeout and schema come from
			// cachecommandtimeout and cacheschema, not from the connection's own settings.
			SetOrRemove(properties, "convertdatetimetogmt", GetConnectionProperty("convertdatetimetogmt"));
			SetOrRemove(properties, "DateTimeStringFormat", GetConnectionProperty("DateTimeStringFormat"));
			SetOrRemove(properties, "BooleanAsBit", GetConnectionProperty("BooleanAsBit"));
			SetOrRemove(properties, "QueryPassthrough", GetConnectionProperty(PropertyNames.QueryPassthrough));
			SetOrRemove(properties, "ignoretypeerrors", GetConnectionProperty("ignoretypeerrors"));
			SetOrRemove(properties, "providername", driver);
			SetOrRemove(properties, "connectionstring", connection);
			SetOrRemove(properties, "commandtimeout", GetConnectionProperty("cachecommandtimeout"));
			// DriverOptions values are concatenated with "" to turn them into text.
			SetOrRemove(properties, "TableNameMaxSize", options.TableNameMaxSize + "");
			SetOrRemove(properties, "ReplaceInvalidDatesWithNull", options.ReplaceInvalidDatesWithNull + "");
			SetOrRemove(properties, "BytesPerCharacter", options.BytesPerCharacter + "");
			// The identifier-case options are passed only when DriverOptions reports them as set.
			if (options.HasStoresLowerCaseIdentifiers)
				SetOrRemove(properties, "StoresLowerCaseIdentifiers", options.StoresLowerCaseIdentifiers + "");
			if (options.HasStoresUpperCaseIdentifiers)
				SetOrRemove(properties, "StoresUpperCaseIdentifiers", options.StoresUpperCaseIdentifiers + "");
			SetOrRemove(properties, "schema", GetConnectionProperty("cacheschema"));

			object provider;
			if (create)
				provider = state.CacheFactory.Create(driver, properties);
			else
				provider = state.CacheFactory.Acquire(driver, properties);
			return (IProvider)provider;
		}

		/// <summary>
		/// Maps each lowercased table alias used by the statement to its column list; a null
		/// statement yields an empty map.
		/// </summary>
		public PropertyMap<string, ColumnList> ResolveQueryColumns(QueryStatement statement) {
			PropertyMap<string, ColumnList> columns;
			if (statement != null) {
				columns = new PropertyMap<string, ColumnList>();
				CollectColumns(statement, columns);
			} else {
				columns = new PropertyMap<string, ColumnList>();
			}
			return columns;
		}

		public ConnectionResource GetResource() {
			return resource;
		}

		public void ClearResource() {
			resource = null;
		}

		public TypedList<string> ListConnectionPropertyNames() {
			TypedList<string> names = new TypedList<string>();
			KeyIterator keys = state.Properties.GetKeys();
			while (keys.MoveNext()) {
				names.Add((string)keys.Current());
			}
			return names;
		}

		/// <summary>
		/// Before Open, any name is accepted. Once open, only names starting with "_" (or a null
		/// name) are stored, and the rest are ignored without error.
		/// </summary>
		public void SetConnectionProperty(string name, string value) {
			if (!IsOpen() || name == null || name.StartsWith("_"))
				SetConnectionPropertyValue(name, value);
		}

		/// <summary>
		/// Returns only string values; a missing property, or one stored as another type, gives
		/// null.
		/// </summary>
		public string GetConnectionProperty(string name) {
			object value = GetConnectionPropertyValue(name);
			if (value is string)
				return (string)value;
			return null;
		}

		/// <summary>
		/// Looks up the normalized key first. Two names are computed when not stored.
		/// "_userconnection" gives the connection name. "_defaultlocation" gives the Location
		/// property or, when that is empty, the directory of the cache file, with any failure there
		/// leaving the value null.
		/// </summary>
		public object GetConnectionPropertyValue(string name) {
			string key = Util.NormalizeKey(name);
			object value;
			if (state.Properties.ContainsKey(key)) {
				value = state.Properties.Get(key);
			} else if (Util.KeyEquals("_userconnection", name)) {
				value = state.Name;
			} else if (Util.KeyEquals("_defaultlocation", name)) {
				string location = GetConnectionProperty("Location");
				if (!(location != null && location.Length > 0)) {
					try {
						location = new FileLocation(GetCacheFilePath()).GetDirectory();
					} catch (Exception) {
					}
				}
				value = location;
			} else {
				value = null;
			}
			return value;
		}

		/// <summary>
		/// Converts the string property with Util.ToBool; a conversion that throws
		/// APIServerException yields defaultValue.
		/// </summary>
		public bool GetBooleanConnectionProperty(string name, bool defaultValue) {
			try {
				return Util.ToBool(GetConnectionProperty(name), defaultValue);
			} catch (APIServerException) {
				return defaultValue;
			}
		}

		/// <summary>
		/// Integer counterpart of GetBooleanConnectionProperty, with the same fallback to
		/// defaultValue on APIServerException.
		/// </summary>
		public int GetIntConnectionProperty(string name, int defaultValue) {
			try {
				return Util.ToInt(GetConnectionProperty(name), defaultValue);
			} catch (APIServerException) {
				return defaultValue;
			}
		}

		public void SetShared(bool shared) {
			isShared = shared;
		}

		public bool IsShared() {
			return isShared;
		}

		public void SetListener(IMessageListener listener) {
			state.Listener = listener;
		}

		public void SetLogEventHandler(LogEventHandler handler) {
			logEventHandler = handler;
		}

		/// <summary>
		/// Sends every message to the logger regardless of level, tagged with the connection name.
		/// The listener receives it only when level is -1 or not above GetVerbosity. With the
		/// default verbosity of 1, a level-2 message reaches the logger but not the listener. Any
		/// exception while logging is swallowed, so logging never interrupts the caller.
		/// </summary>
		public void LogMessage(string message, int level) {
			try {
				ILogger logger = GetLogger();
				if (logger != null) {
					logger.Log(level, "", "[Connection: {0}]\t{1}", new string[] { state.Name, message });
				}
				if (state.Listener != null) {
					if (level != -1 && level > GetVerbosity())
						return;
					state.Listener.Write(message);
				}
			} catch (Exception) {
			}
		}

		/// <summary>
		/// This method and the transaction methods below delegate to the provider and wrap every
		/// exception as a ConnectionException.
		/// </summary>
		public bool GetAutoCommit() {
			IProvider provider = GetProvider();
			try {
				return provider.GetAutoCommit();
			} catch (Exception e) {
				throw new APIServerException("ConnectionException", DriverException.Wrap(e));
			}
		}

		public void SetAutoCommit(bool autoCommit) {
			IProvider provider = GetProvider();
			try {
				provider.SetAutoCommit(autoCommit);
			} catch (Exception e) {
				throw new APIServerException("ConnectionException", DriverException.Wrap(e));
			}
		}

		public void BeginTransaction() {
			IProvider provider = GetProvider();
			try {
				provider.BeginTransaction();
			} catch (Exception e) {
				throw new APIServerException("ConnectionException", DriverException.Wrap(e));
			}
		}

		public void CommitTransaction() {
			IProvider provider = GetProvider();
			try {
				provider.CommitTransaction();
			} catch (Exception e) {
				throw new APIServerException("ConnectionException", DriverException.Wrap(e));
			}
		}

		public void RollbackTransaction() {
			IProvider provider = GetProvider();
			try {
				provider.RollbackTransaction();
			} catch (Exception e) {
				throw new APIServerException("ConnectionException", DriverException.Wrap(e));
			}
		}

		public void SetIsolationLevel(int level) {
			IProvider provider = GetProvider();
			try {
				provider.SetIsolationLevel(level);
			} catch (Exception e) {
				throw new APIServerException("ConnectionException", DriverException.Wrap(e));
			}
		}

		/// <summary>
		/// Passthrough is on when QueryPassthrough is true or when the driver reports no SQL
		/// processing support.
		/// </summary>
		public bool UseQueryPassthrough() {
			bool passthrough = GetBooleanConnectionProperty(PropertyNames.QueryPassthrough, false);
			if (!passthrough)
				passthrough = !Driver.Current.GetBool(DriverSetting.SupportsSqlProcessing, true);
			return passthrough;
		}

		public ConnectionSettings GetSettings() {
			return state.Settings;
		}

		/// <summary>
		/// Creates the provider on first use. A creation failure is logged at level 1 and
		/// swallowed, so callers can receive null and the next call tries again.
		/// </summary>
		public virtual IProvider GetProvider() {
			if (state.Provider == null) {
				try {
					state.Provider = CreateProvider();
				} catch (Exception e) {
					LogMessage(Util.GetMessage(e), 1);
				}
			}
			return state.Provider;
		}

		/// <summary>
		/// supportenhancedsql=true selects ProviderKind.Enhanced; any other value selects Default.
		/// </summary>
		public virtual IProvider CreateProvider() {
			ProviderKind kind;
			if (GetBooleanConnectionProperty("supportenhancedsql", false))
				kind = ProviderKind.Enhanced;
			else
				kind = ProviderKind.Default;
			return CreateProvider(kind);
		}

		/// <summary>
		/// ProviderKind.Local is compared by reference and gets a LocalProvider. For other kinds, a
		/// provider type from the settings replaces the kind's type while keeping its name. Errors
		/// from Driver.CreateProvider are logged at level 0 and give null. Every provider that is
		/// created is bound to this connection.
		/// </summary>
		public IProvider CreateProvider(ProviderKind kind) {
			IProvider provider = null;
			if (ReferenceEquals(kind, ProviderKind.Local)) {
				provider = new LocalProvider(this, null);
			} else {
				Type providerType = GetSettings().GetProviderType();
				if (providerType != null)
					kind = new ProviderKind(kind.Name, providerType);
				try {
					provider = Driver.CreateProvider(kind);
				} catch (Exception e) {
					LogMessage(Util.GetMessage(e), 0);
				}
			}
			if (provider != null)
				provider.SetConnection(this);
			return provider;
		}

		/// <summary>
		/// Wraps the provider in CachingProvider only when cachemetadata is true; otherwise returns
		/// the same instance.
		/// </summary>
		public IProvider WrapWithCache(IProvider provider) {
			IProvider result;
			if (GetBooleanConnectionProperty("cachemetadata", false))
				result = new CachingProvider(provider);
			else
				result = provider;
			return result;
		}

		public string GetConnectionName() {
			return state.Name;
		}

		public IFunctionResolver GetFunctionResolver() {
			return state.FunctionResolver;
		}

		public ILogger GetLogger() {
			return state.Logger;
		}

		public void SetLogger(ILogger logger) {
			state.Logger = logger;
		}

		/// <summary>
		/// Created once with the current culture from the settings. ResetState clears it, so the
		/// first call after reopening rebuilds it.
		/// </summary>
		public CultureFormatter GetCultureFormatter() {
			if (cultureFormatter == null) {
				cultureFormatter = CultureFormatter.Create(this);
				cultureFormatter.SetCulture(state.Settings.GetCurrentCulture());
			}
			return cultureFormatter;
		}

		/// <summary>
		/// Same lazy pattern using the settings culture, also cleared by ResetState.
		/// </summary>
		public CultureFormatter GetSettingsCultureFormatter() {
			if (state.SettingsFormatter == null) {
				state.SettingsFormatter = CultureFormatter.CreateForSettings(this);
				state.SettingsFormatter.SetCulture(state.Settings.GetSettingsCulture());
			}
			return state.SettingsFormatter;
		}

		public void RegisterFunction(ScriptFunction function) {
			state.FunctionResolver.Register(function);
		}

		/// <summary>
		/// Returns null when the resolved function is not a ScriptFunction.
		/// </summary>
		public ScriptFunction ResolveFunction(string name) {
			return state.FunctionResolver.Resolve(name) as ScriptFunction;
		}

		/// <summary>
		/// Uses the driver's configured dialect when SqlDialect.Create returns one, else a plain
		/// SqlDialect, and binds it to this connection.
		/// </summary>
		public ISqlDialect CreateDialect() {
			ISqlDialect dialect = SqlDialect.Create((ISqlDialect)Driver.Current.GetValue(DriverSetting.SqlDialect));
			if (dialect == null)
				dialect = new SqlDialect();
			dialect.SetConnection(this);
			return dialect;
		}

		public SessionContext GetSession() {
			return this.session;
		}

		public void SetSession(SessionContext value) {
			this.session = value;
		}

		internal MetadataCache GetMetadataCache() {
			return metadataCache;
		}

		/// <summary>
		/// Quoting is used only when the driver defines both quote strings: QuoteOpen "[" and
		/// QuoteClose "]" give the pattern "[{0}]". Otherwise IdentifierFormat.Default is returned.
		/// </summary>
		internal IdentifierFormat GetIdentifierFormat() {
			IdentifierFormat format = IdentifierFormat.Default;
			string quoteOpen = Driver.Current.GetValue(DriverSetting.QuoteOpen, (string)null);
			string quoteClose = Driver.Current.GetValue(DriverSetting.QuoteClose, (string)null);
			if (quoteOpen != null && quoteClose != null)
				format = new IdentifierFormat(quoteOpen + "{0}" + quoteClose, "@", true, false, true, false, false);
			return format;
		}

		/// <summary>
		/// Defaults to 15; a conversion of Timeout that throws keeps 15.
		/// </summary>
		internal int GetTimeout() {
			int timeout = 15;
			try {
				timeout = Conversions.ToInt(GetConnectionProperty("Timeout"));
			} catch (Exception) {
			}
			return timeout;
		}

		/// <summary>
		/// Empty and rooted paths are returned unchanged. A relative path is combined with the
		/// application base directory and used when that file exists, or when the directory exists
		/// and allowDirectory is true. Otherwise it is combined with the executing assembly's
		/// directory without checking existence. Any exception yields null.
		/// </summary>
		public string ResolvePath(string path, bool allowDirectory) {
			string result;
			try {
				if (Util.IsEmpty(path)) {
					result = path;
				} else if (Util.IsRootedPath(path)) {
					result = path;
				} else {
					string virtualPath = ResolveVirtualPath(path);
					if (virtualPath != null) {
						result = virtualPath;
					} else {
						string combined = Util.CombinePath(AppDomain.CurrentDomain.BaseDirectory, path);
						if (allowDirectory && Util.PathExists(combined))
							result = combined;
						else if (Util.FileExists(combined))
							result = combined;
						else
							result = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), path);
					}
				}
			} catch (Exception) {
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Returns the Location property with environment variables expanded; an unset property
		/// gives "".
		/// </summary>
		public string GetLocation() {
			string location = GetConnectionProperty("Location");
			location = ExpandPath(location);
			return location is string ? location : "";
		}

		/// <summary>
		/// For drivers without schema support, a schema that does not match "APIServer" becomes a
		/// subfolder. Example: Location "data" and schema "sales" give "data" and "sales" joined by
		/// Util.CombinePath.
		/// </summary>
		internal string GetSchemaLocation() {
			string location;
			if (Driver.Current.IsEnabled(DriverSetting.SupportsSchemas)) {
				location = GetLocation();
			} else {
				string schema = GetSchemaName();
				if (schema != null && !StringUtil.Matches(schema, "APIServer"))
					location = Util.CombinePath(GetLocation(), schema);
				else
					location = GetLocation();
			}
			return location;
		}

		/// <summary>
		/// Returns "" when the driver does not use a schema property. Otherwise it returns schema,
		/// or profile when schema is empty.
		/// </summary>
		internal string GetConfiguredSchema() {
			string schema;
			if (!Driver.Current.IsEnabled(DriverSetting.UsesSchemaProperty)) {
				schema = "";
			} else {
				schema = GetConnectionProperty("schema");
				if (!(schema != null && schema.Length > 0))
					schema = GetConnectionProperty("profile");
			}
			return schema;
		}

		/// <summary>
		/// Returns Logfile with environment variables expanded, or "" when unset.
		/// </summary>
		internal string GetLogFile() {
			string logFile = GetConnectionProperty("Logfile");
			logFile = ExpandPath(logFile);
			return logFile == null ? "" : logFile;
		}

		/// <summary>
		/// Defaults to 1. An empty value, or one that makes Util.ToInt throw APIServerException,
		/// also gives 1.
		/// </summary>
		internal int GetVerbosity() {
			int verbosity = 1;
			try {
				string value = GetConnectionProperty("Verbosity");
				if (!(value == null || value == ""))
					verbosity = Util.ToInt(GetConnectionProperty("Verbosity"), 1);
			} catch (APIServerException) {
				verbosity = 1;
			}
			return verbosity;
		}

		internal bool UseUpperCaseIdentifiers() {
			return GetBooleanConnectionProperty("UpperCaseIdentifiers", false);
		}

		/// <summary>
		/// Uses "2000" when defaultcolumnsize is unset or empty, then parses the text.
		/// </summary>
		internal int GetDefaultColumnSize() {
			string size = GetConnectionProperty("defaultcolumnsize");
			if (!(size is string && size.Length > 0))
				size = "2000";
			return PropertyParser.ToInt(size);
		}

		/// <summary>
		/// Applies three embedded property strings in the order other, applicationsettings,
		/// profilesettings. For a key shared between them, the later string's value is written
		/// last.
		/// </summary>
		internal void LoadOtherSettings() {
			if (state.Properties.ContainsKey("other"))
				ApplySettings((string)state.Properties.Get("other"));
			if (state.Properties.ContainsKey("applicationsettings"))
				ApplySettings((string)state.Properties.Get("applicationsettings"));
			if (state.Properties.ContainsKey("profilesettings"))
				ApplySettings((string)state.Properties.Get("profilesettings"));
		}

		/// <summary>
		/// Stores every parsed pair through SetConnectionPropertyValue, so key normalization, alias
		/// mapping and the uid/pwd copies all apply.
		/// </summary>
		internal void ApplySettings(string settings) {
			PropertyTable table = PropertyParser.Parse(settings);
			KeyIterator keys = table.GetKeys();
			while (keys.MoveNext()) {
				string key = (string)keys.Current();
				SetConnectionPropertyValue(key, (string)table.Get(key));
			}
		}

		internal string GetConnectionId() {
			return connectionId;
		}

		public string GetConnectionString(bool excludeInternal) {
			return GetConnectionString(excludeInternal, false);
		}

		/// <summary>
		/// Rebuilds a connection string from string-valued properties in sorted name order,
		/// skipping ConnectionObjectKey. With excludeInternal, names starting with "_" and names
		/// that IsATableFilter rejects are left out. With maskSecrets, cacheconnection is masked as
		/// a connection string and other values through SecretKeys. Values are quoted with inner
		/// quotes doubled, so name a with value say "hi" becomes a="say ""hi""". Pairs are joined
		/// with ";".
		/// </summary>
		public string GetConnectionString(bool excludeInternal, bool maskSecrets) {
			GenericStringBuilder builder = new GenericStringBuilder();
			ItemList names = new ItemList();
			KeyIterator keys = state.Properties.GetKeys();
			while (keys.MoveNext()) {
				names.Add((string)keys.Current());
			}
			names.Sort();

			for (int i = 0; i < names.GetCount(); i++) {
				string name = (string)names.Get(i);
				object value = state.Properties.Get(name);
				if (!(value is string))
					continue;
				string text = (string)value;
				if (string.Equals(name, ConnectionObjectKey))
					continue;
				if (excludeInternal && name.StartsWith("_"))
					continue;
				if (excludeInternal && !IsATableFilter(name))
					continue;
				if (maskSecrets) {
					if (string.Equals(name.ToLower(), "cacheconnection"))
						text = Util.MaskConnectionString(text, false);
					else
						text = Util.MaskValue(name, text, SecretKeys.List());
				}
				text = "\"" + text.Replace("\"", "\"\"") + "\"";
				if (builder.Length > 0)
					builder.Append(";");
				builder.Append(Util.Format("{0}={1}", new string[] { name, text }));
			}
			return builder.ToString();
		}

		public string GetCacheFilePath() {
			return metadataCache.GetFilePath();
		}

		/// <summary>
		/// Combines tables and views; each name may carry % patterns, applied as filters at the
		/// end. With a table name, the cache is enough when either cached list contains that name;
		/// with no name, both cached lists must exist. Otherwise only the missing kind is fetched
		/// from the provider for every schema from GetSchemaList and saved under the caller's
		/// original arguments. Views are appended after tables before filtering.
		/// </summary>
		public TableList ListTablesAndViews(string catalogName, string schemaName, string tableName) {
			bool cached = false;
			TableInfo[] views = null;
			TableInfo[] tables = null;
			TableList viewList = new TableList();
			TableList tableList = new TableList();

			if (GetBooleanConnectionProperty("cachemetadatatable", Driver.Current.GetBool(DriverSetting.CacheTables, true))) {
				metadataCache.EnsureLoaded();
				string cacheCatalog = Driver.Current.GetBool(DriverSetting.SupportsCatalogs, false) ? catalogName : GetCatalogName();
				string cacheSchema = Driver.Current.GetBool(DriverSetting.SupportsSchemas, false) ? schemaName : GetSchemaName();
				SchemaInfo key = new SchemaInfo(cacheCatalog, cacheSchema, null);
				tables = metadataCache.GetTables(key, tableName, ObjectKind.Table);
				if (tables != null)
					tableList = new TableList(tables);
				views = metadataCache.GetTables(key, tableName, ObjectKind.View);
				if (views != null)
					viewList = new TableList(views);
				if (tableName != null) {
					if (tableList.Contains(tableName) || viewList.Contains(tableName))
						cached = true;
				} else {
					if (tables != null && views != null)
						cached = true;
				}
			}

			if (!cached) {
				TypedList<SchemaInfo> schemas = GetSchemaList(catalogName, schemaName);
				for (int i = 0; i < schemas.GetCount(); i++) {
					SchemaInfo info = schemas.Get(i);
					try {
						TableInfo[] providerTables = null;
						if (tables == null) {
							providerTables = GetTablesFromProvider(info.GetCatalog(), info.GetSchema(), tableName);
							tableList.AddRange(new TableList(providerTables));
						}
						TableInfo[] providerViews = null;
						if (views == null) {
							providerViews = GetViewsFromProvider(info.GetCatalog(), info.GetSchema(), tableName);
							viewList.AddRange(new TableList(providerViews));
						}
						if (GetBooleanConnectionProperty("cachemetadatatable", Driver.Current.GetBool(DriverSetting.CacheTables, true))) {
							if (tables == null)
								metadataCache.SaveTables(catalogName, schemaName, tableName, providerTables, ObjectKind.Table);
							if (views == null)
								metadataCache.SaveTables(catalogName, schemaName, tableName, providerViews, ObjectKind.View);
						}
					} catch (Exception e) {
						throw new APIServerException("ConnectionException", DriverException.Wrap(e));
					}
				}
			}

			tableList.AddRange(viewList);
			NamePattern catalogPattern = new NamePattern(catalogName);
			NamePattern schemaPattern = new NamePattern(schemaName);
			NamePattern tablePattern = new NamePattern(tableName);
			if (catalogPattern.Kind != 0)
				tableList.Filter(catalogPattern.Kind, catalogPattern.Value, "CatalogName");
			if (schemaPattern.Kind != 0)
				tableList.Filter(schemaPattern.Kind, schemaPattern.Value, "SchemaName");
			if (tablePattern.Kind != 0)
				tableList.Filter(tablePattern.Kind, tablePattern.Value, "TableName");
			return tableList;
		}

		/// <summary>
		/// Uses the cache first; cached objects are returned as stored, and the hidden and name
		/// filtering below applies only to provider results. On a miss, every schema from
		/// GetSchemaList is queried and the combined list is saved to the cache. Hidden objects are
		/// then dropped unless includeHidden is set, and names are matched against tableName with
		/// StringUtil.Matches. The list is sorted unless the driver disables SortTables.
		/// </summary>
		internal TableList ListTableObjects(string catalogName, string schemaName, string tableName, ObjectKind kind, bool includeHidden) {
			TableInfo[] objects = null;
			if (GetBooleanConnectionProperty("cachemetadatatable", Driver.Current.GetBool(DriverSetting.CacheTables, true))) {
				metadataCache.EnsureLoaded();
				string cacheCatalog = Driver.Current.GetBool(DriverSetting.SupportsCatalogs, false) ? catalogName : GetCatalogName();
				string cacheSchema = Driver.Current.GetBool(DriverSetting.SupportsSchemas, false) ? schemaName : GetSchemaName();
				objects = metadataCache.GetTables(new SchemaInfo(cacheCatalog, cacheSchema, null), tableName, kind);
			}

			if (objects == null) {
				TypedList<SchemaInfo> schemas = GetSchemaList(catalogName, schemaName);
				TableList list = new TableList();
				try {
					using (ItemIterator<SchemaInfo> it = schemas.GetIterator()) {
						while (it.MoveNext()) {
							SchemaInfo info = it.Current;
							if (kind == ObjectKind.View)
								list.AddRange(new TableList(GetViewsFromProvider(info.GetCatalog(), info.GetSchema(), tableName)));
							else
								list.AddRange(new TableList(GetTablesFromProvider(info.GetCatalog(), info.GetSchema(), tableName)));
						}
					}
					objects = list.ToArray();
				} catch (Exception e) {
					throw new APIServerException("ConnectionException", DriverException.Wrap(e));
				}

				if (GetBooleanConnectionProperty("cachemetadatatable", Driver.Current.GetBool(DriverSetting.CacheTables, true))) {
					metadataCache.SaveTables(catalogName, schemaName, tableName, objects, kind);
				}

				// Filtering is skipped only when hidden objects are wanted and no name was given,
				// because nothing would be removed.
				if (!(includeHidden && tableName == null)) {
					TypedList<TableInfo> filtered = new TypedList<TableInfo>();
					foreach (TableInfo info in objects) {
						if (includeHidden || !info.IsHidden()) {
							if (tableName == null || StringUtil.Matches(tableName, info.GetName()))
								filtered.Add(info);
						}
					}
					objects = (TableInfo[])filtered.ToArray(typeof(TableInfo));
				}
			}

			TableList result = new TableList(objects);
			if (Driver.Current.GetBool(DriverSetting.SortTables, true))
				result.Sort();
			return result;
		}

		/// <summary>
		/// Drops hidden columns and, unless includePseudoColumns is set, columns whose
		/// IsPseudoColumn extended property is true. Only unfiltered together with
		/// includePseudoColumns skips the filter, and that path returns hidden columns too.
		/// </summary>
		internal ColumnList ListColumnsInternal(string catalogName, string schemaName, string tableName, bool unfiltered, bool includePseudoColumns) {
			ColumnInfo[] columns;
			try {
				columns = GetColumns(catalogName, schemaName, tableName);
				if (!(unfiltered && includePseudoColumns)) {
					TypedList<ColumnInfo> list = new TypedList<ColumnInfo>();
					foreach (ColumnInfo column in columns) {
						if (includePseudoColumns || !Util.ToBool(column.GetExtendedProperty("IsPseudoColumn"), false)) {
							if (!column.IsHidden())
								list.Add(column);
						}
					}
					columns = (ColumnInfo[])list.ToArray(typeof(ColumnInfo));
				}
			} catch (Exception e) {
				throw new APIServerException("ConnectionException", DriverException.Wrap(e));
			}
			return new ColumnList(columns);
		}

		/// <summary>
		/// When procedureName is given, the provider result is narrowed with StringUtil.Matches.
		/// Provider failures become ConnectionExceptions, and sorting follows the driver's
		/// SortProcedures setting.
		/// </summary>
		internal ProcedureList ListProceduresInternal(string catalogName, string schemaName, string procedureName, bool log) {
			GenericStringBuilder message = new GenericStringBuilder();
			message.Append(Formatter.Format("Executing procedure schema query: [{0}],", new object[] { procedureName }));
			if (log)
				LogMessage(message.ToString(), 3);

			ProcedureInfo[] procedures;
			try {
				procedures = GetProceduresFromProvider(catalogName, schemaName, procedureName);
			} catch (Exception e) {
				throw new APIServerException("ConnectionException", DriverException.Wrap(e));
			}

			if (procedures != null && procedureName != null) {
				TypedList<ProcedureInfo> list = new TypedList<ProcedureInfo>();
				foreach (ProcedureInfo info in procedures) {
					if (procedureName == null || StringUtil.Matches(procedureName, info.GetName()))
						list.Add(info);
				}
				procedures = (ProcedureInfo[])list.ToArray(typeof(ProcedureInfo));
			}

			ProcedureList result = new ProcedureList(procedures);
			if (Driver.Current.GetBool(DriverSetting.SortProcedures, true))
				result.Sort();
			return result;
		}

		internal ParameterList ListProcedureParametersInternal(string catalogName, string schemaName, string procedureName, bool log) {
			ParameterInfo[] parameters;
			try {
				parameters = GetProcedureParameters(catalogName, schemaName, procedureName);
			} catch (Exception e) {
				throw new APIServerException("ConnectionException", DriverException.Wrap(e));
			}
			return new ParameterList(parameters);
		}

		/// <summary>
		/// Fetched once from the driver and kept until ResetState.
		/// </summary>
		protected internal virtual ProviderInfo GetProviderInfo() {
			if (state.ProviderInfo == null)
				state.ProviderInfo = Driver.Current.GetProviderInfo();
			return state.ProviderInfo;
		}

		/// <summary>
		/// Releases the resource and the cache factory, resets the metadata cache and removes the
		/// connection from ConnectionRegistry. It then discards all properties and provider-related
		/// state, so a reopened connection needs its properties set again.
		/// </summary>
		internal void ResetState() {
			ConnectionResource current = this.GetResource();
			if (current != null)
				current.Release();
			metadataCache.Reset();
			if (state.CacheFactory != null)
				state.CacheFactory.Release();
			ConnectionRegistry.Remove(this);
			state.Properties = new PropertyMap<string, object>();
			isOpen = false;
			state.Provider = null;
			cultureFormatter = null;
			state.SettingsFormatter = null;
			state.ProviderInfo = null;
			state.CacheFactory = null;
		}

		internal void SetResource(ConnectionResource value) {
			resource = value;
		}

		/// <summary>
		/// Only a non-empty Location is checked. Its full path must exist according to
		/// Util.PathExists, or a ConnectionException is thrown.
		/// </summary>
		internal void CheckLocation() {
			string location = GetLocation();
			if (!Util.IsEmpty(location)) {
				string fullPath = Util.GetFullPath(location);
				if (!Util.PathExists(fullPath))
					throw ExceptionFactory.Create("ConnectionException", "The file or the folder provided in the connection string does not exist. Location: {0}", new object[] { location });
			}
		}

		/// <summary>
		/// Step order matters. Embedded settings and the runtime settings file load before
		/// descriptor defaults, which fill only absent names, so defaults never override given
		/// values. Cultures, the location check and provider info come before logging setup. The
		/// provider connects before the initial catalog and schema are chosen and the metadata
		/// cache is loaded. isOpen becomes true last, so every step sees fallback catalog and
		/// schema names, and a failure at any step leaves the connection closed.
		/// </summary>
		private void InitializeConnection() {
			LoadOtherSettings();
			state.Settings.SetCurrentCulture(this.GetCultureInfo());
			state.Settings.SetSettingsCulture(this.GetCultureInfoSetting());
			CheckLocation();
			state.ProviderInfo = GetProviderInfo();
			this.LoadRuntimeSettings();
			LoadDefaultConnectionProperties();
			metadataCache.Initialize();
			metadataCache.SetInitialized(true);
			this.LoadEmptyValueNullValueModes();
			this.SetupLogging();
			this.InternalConnect();
			SetInitialCatalogAndSchema();
			metadataCache.Load();
			ApplyFunctionSettings();
			isOpen = true;
		}

		/// <summary>
		/// Normalizes the name and removes all whitespace from the key. A null value stores nothing
		/// but still clears the metadata cache's initialized flag, as every call does. When the key
		/// equals the driver's catalog or schema alias ignoring case, the value is also stored as
		/// "catalog" or "schema". The names "uid" and "pwd" are copied to "user" and "password"
		/// only when passed in exactly that case.
		/// </summary>
		public void SetConnectionPropertyValue(string name, object value) {
			string key = Util.NormalizeKey(name);
			key = Util.RegexReplace(key, "\\s+", "");
			if (state.Properties == null)
				state.Properties = new PropertyMap<string, object>();

			if (value != null) {
				string catalogAlias = Driver.Current.GetText(DriverSetting.CatalogAlias);
				string schemaAlias = Driver.Current.GetText(DriverSetting.SchemaAlias);
				if (!Util.IsEmpty(catalogAlias) && Util.EqualsIgnoreCase(key, catalogAlias)) {
					state.Properties.Set("catalog", value);
				} else if (!Util.IsEmpty(schemaAlias) && Util.EqualsIgnoreCase(key, schemaAlias)) {
					state.Properties.Set("schema", value);
				}
				state.Properties.Set(key, value);
				if (string.Equals(name, "uid"))
					state.Properties.Set("user", value);
				if (string.Equals(name, "pwd"))
					state.Properties.Set("password", value);
			}
			metadataCache.SetInitialized(false);
		}

		/// <summary>
		/// Turns each argument into a NamePattern and passes only exact names on. A pattern like
		/// "ord%" therefore fetches every object in scope, which Filter then narrows on the
		/// matching column; null and "%" add no filter.
		/// </summary>
		private TableList FilterTableObjects(string catalogName, string schemaName, string tableName, ObjectKind kind, bool includeHidden) {
			NamePattern catalogPattern = new NamePattern(catalogName);
			NamePattern schemaPattern = new NamePattern(schemaName);
			NamePattern tablePattern = new NamePattern(tableName);
			TableList result = ListTableObjects(catalogPattern.Exact, schemaPattern.Exact, tablePattern.Exact, kind, includeHidden);
			if (catalogPattern.Kind != 0)
				result.Filter(catalogPattern.Kind, catalogPattern.Value, "CatalogName");
			if (schemaPattern.Kind != 0)
				result.Filter(schemaPattern.Kind, schemaPattern.Value, "SchemaName");
			if (tablePattern.Kind != 0)
				result.Filter(tablePattern.Kind, tablePattern.Value, "TableName");
			return result;
		}

		/// <summary>
		/// Runs during Open when no catalog or schema property is set, and only for drivers without
		/// catalog or schema support. The first entry from GetCatalogs or GetSchemas becomes the
		/// property, and each assignment clears the metadata cache's initialized flag again.
		/// </summary>
		private void SetInitialCatalogAndSchema() {
			if (GetConnectionProperty("catalog") == null) {
				if (!Driver.Current.GetBool(DriverSetting.SupportsCatalogs, false)) {
					string[] catalogs = this.GetCatalogs();
					if (catalogs != null && catalogs.Length > 0)
						SetConnectionPropertyValue("catalog", catalogs[0]);
				}
			}
			if (GetConnectionProperty("schema") == null) {
				if (!Driver.Current.GetBool(DriverSetting.SupportsSchemas, false)) {
					SchemaInfo[] schemas = GetSchemas(GetCatalogName());
					if (schemas != null && schemas.Length > 0)
						SetConnectionPropertyValue("schema", schemas[0].GetSchema());
				}
			}
		}

		private void SetupLogging() {
			try {
				state.Logger = null;
				string logFile = ResolveLogFileName();
				int verbosity = GetVerbosity();

				if (Util.IsEmpty(logFile) && logEventHandler != null)
					logFile = "SINKEVENT://" + GetConnectionId();

				if (logFile is string && logFile.Length > 0) {
					if (logEventHandler != null) {
						SetConnectionPropertyValue("logfile", logFile);
						int level = Util.ToInt(GetConnectionProperty("Verbosity"), 3);
						if (level < 3)
							level = 3;
						SetConnectionPropertyValue("verbosity", Util.IntToString(level));
					}
					LogFile log = LogFile.Open(logFile, verbosity, GetMaxLogFileSize());
					if (logEventHandler != null)
						log.AddHandler(logEventHandler);
					string path = log.GetPath();
					state.Logger = new FileLogger(path, verbosity);
				}
			} catch (Exception) {
			}
		}

		/// <summary>
		/// A relative Logfile is resolved against GetDirBase.
		/// </summary>
		private string ResolveLogFileName() {
			string logFile = GetLogFile();
			if (logFile != null && logFile.Length > 0) {
				string dirBase = this.GetDirBase();
				if (!Path.IsPathRooted(logFile))
					logFile = Util.CombinePath(dirBase, logFile);
			}
			return logFile;
		}

		private string GetDirBase() {
			string location = GetLocation();
			string dirBase;
			if (location != null)
				dirBase = location;
			else
				dirBase = AppDomain.CurrentDomain.BaseDirectory;
			return dirBase;
		}

		private CultureInfo GetCultureInfo()
		{
			// The runtime culture is always looked up by the name "Current".
			return CultureFormatter.FromName("Current");
		}

		/// <summary>
		/// The culture property wins; when it is empty, the driver's DefaultCulture is used.
		/// </summary>
		private CultureInfo GetCultureInfoSetting()
		{
			string culture = GetConnectionProperty("culture");

			if (Util.IsEmpty(culture))
				culture = Driver.Current.GetText(DriverSetting.DefaultCulture);

			return CultureFormatter.FromSetting(culture);
		}

		/// <summary>
		/// Passed to LogFile.Open as text, or null when unset.
		/// </summary>
		private string GetMaxLogFileSize()
		{
			object size = GetConnectionProperty("maxlogfilesize");

			return (string)size;
		}

		/// <summary>
		/// Reads the file named by runtimesettings as a property list with one setting per line; a
		/// file that does not exist throws a ConnectionException. The text is trimmed and line
		/// breaks become ";", so "a=1\r\nb=2\n" becomes "a=1;b=2" before parsing. Each pair then
		/// goes through SetConnectionPropertyValue.
		/// </summary>
		private void LoadRuntimeSettings()
		{
			string settingsFile = (string)state.Properties.Get("runtimesettings");

			if (!(settingsFile is string && settingsFile.Length > 0))
				return;

			FileLocation properties = new FileLocation(settingsFile);
			if (!properties.Exists())
				throw ExceptionFactory.Create("ConnectionException", "Loading runtime settings failed. The file specified does not exist. File: {0}.", new object[] { settingsFile });

			string data = Util.ReadAllText(settingsFile);

			// Trims leading and trailing whitespace by index. All-whitespace text ends with x
			// equal to the length and yields an empty string.
			int x = 0;
			while (x < data.Length && char.IsWhiteSpace(data[x])) x++;
			int y = data.Length - 1;
			while (y > x && char.IsWhiteSpace(data[y])) y--;
			data = StringUtil.Slice(data, x, y + 1).Replace("\r\n", "\n").Replace("\n", ";");

			PropertyTable settings = PropertyParser.Parse(data);
			KeyIterator keys = settings.GetKeys();
			while (keys.MoveNext()) {
				string key = (string)keys.Current();
				SetConnectionPropertyValue(key, (string)settings.Get(key));
			}
		}

		/// <summary>
		/// Runs only for providers whose info supports a descriptor. Each entry's info:name,
		/// lowercased and stripped of whitespace, is added with its info:default (or "") unless
		/// that property already exists.
		/// </summary>
		private void LoadDefaultConnectionProperties() {
			if (!state.ProviderInfo.SupportsDescriptor())
				return;

			TypedList<DescriptorEntry> entries = this.GetDescriptor();
			using (ItemIterator<DescriptorEntry> it = entries.GetIterator()) {
				while (it.MoveNext()) {
					DescriptorEntry entry = it.Current;
					string name = entry.GetAttribute("info:name");
					if (name != null) {
						name = Util.RegexReplace(name.ToLower(), "\\s+", "");
						if (!state.Properties.ContainsKey(name)) {
							string defaultValue = entry.GetAttribute("info:default");
							state.Properties.Set(name, defaultValue == null ? "" : defaultValue);
						}
					}
				}
			}
		}

		/// <summary>
		/// Reads the sys_connect.rsd descriptor through this connection; an APIServerException
		/// gives an empty list. Entries whose info:type is SUMMARY, ignoring case, are dropped.
		/// </summary>
		internal TypedList<DescriptorEntry> GetDescriptor()
		{
			TypedList<DescriptorEntry> entries;
			try {
				DescriptorReader reader = new DescriptorReader(null);
				reader.SetConnection(this);
				entries = (TypedList<DescriptorEntry>)reader.Read("sys_connect.rsd", true);
			} catch (APIServerException) {
				entries = null;
			}

			TypedList<DescriptorEntry> result = new TypedList<DescriptorEntry>();
			if (entries != null) {
				using (ItemIterator<DescriptorEntry> it = entries.GetIterator()) {
					while (it.MoveNext()) {
						DescriptorEntry key = it.Current;
						if (!Util.EqualsIgnoreCase("SUMMARY", key.GetAttribute("info:type")))
							result.Add(key);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Performs the actual connecting of the server.
		/// </summary>
		private void InternalConnect()
		{
			// Creates the provider if needed and connects. A failure is logged at level 0 and
			// rethrown as an APIServerException with an empty code, which Open wraps again.
			// Success is logged at level 4 with the elapsed milliseconds.
			GenericStringBuilder logmessage = new GenericStringBuilder();
			logmessage.Append("Executed connect: ");
			long t0 = StopWatch.GetTimeMillis();
			try
			{
				if (state.Provider == null)
				{
					state.Provider = CreateProvider();
				}
				state.Provider.Connect();
			}
			catch(Exception e)
			{
				logmessage.Append(" Error: " + Util.GetMessage(e));
				LogMessage(logmessage.ToString(), 0);
				throw new APIServerException("", DriverException.Wrap(e));
			}
			long t1 = StopWatch.GetTimeMillis();
			logmessage.Append("Success: (" + (t1 - t0) + " ms)");
			LogMessage(logmessage.ToString(), 4);
		}

		/// <summary>
		/// Performs the actual disconnecting of the server.
		/// </summary>
		private void InternalDisconnect()
		{
			// Disconnect errors are logged at level 0 and swallowed, so Close still goes on to
			// ResetState.
			GenericStringBuilder logmessage = new GenericStringBuilder();
			logmessage.Append("Executed sys_disconnect: ");
			long t0 = StopWatch.GetTimeMillis();
			try
			{
				IProvider network = GetProvider();
				network.Disconnect();
			}
			catch(Exception e)
			{
				logmessage.Append(" Error: " + Util.GetMessage(e));
				LogMessage(logmessage.ToString(), 0);
				return;
			}
			long t1 = StopWatch.GetTimeMillis();
			logmessage.Append("Success: (" + (t1 - t0) + " ms)");
			LogMessage(logmessage.ToString(), 4);
		}

		/// <summary>
		/// Uppercases only when UpperCaseIdentifiers is true and the value is non-empty; null and
		/// "" are returned as given. Because it checks the property itself, calling it
		/// unconditionally changes nothing when the option is off.
		/// </summary>
		private string UpperCaseCorrect( string s )
		{
			if (UseUpperCaseIdentifiers() && !Util.IsEmpty(s))
			{
				s = s.ToUpper();
			}
			return s;
		}

		/// <summary>
		/// Custom functions are disabled unless allowcustomfunctions is true.
		/// </summary>
		private void ApplyFunctionSettings() {
			state.FunctionResolver.SetAllowCustomFunctions(GetBooleanConnectionProperty("allowcustomfunctions", false));
		}

		private void LoadEmptyValueNullValueModes()
		{
			// Load the behavior for empty and NULL values.
			if (state.Properties.ContainsKey( "emptyvaluemode" ))
				EmptyValueMode = ValueMode.ParseEmptyValueMode( (string)state.Properties.Get( "emptyvaluemode" ) );
			if (state.Properties.ContainsKey( "nullvaluemode" ))
				NullValueMode = ValueMode.ParseNullValueMode( (string)state.Properties.Get( "nullvaluemode" ) );
		}

		/// <summary>
		/// Decides which properties GetConnectionString keeps when excludeInternal is set. With a
		/// CacheKeyProperties list, a key qualifies when its lowercased form appears anywhere in
		/// the list text as a substring. Without the list, every key except schemacacheduration and
		/// other qualifies.
		/// </summary>
		private bool IsATableFilter( string key )
		{
			bool found = false;
			string list = Driver.Current.GetText(DriverSetting.CacheKeyProperties);

			if (!Util.IsEmpty( list ))
			{
				if (list.IndexOf( key.ToLower() ) != -1)
					found = true;
			}
			else
			{
				if (!(key.ToLower() == "schemacacheduration" || key.ToLower().Equals( "other" )))
					found = true;
			}
			return found;
		}

		/// <summary>
		/// Concatenates the column lists of all known tables in map order. Two columns clash only
		/// when both name and table alias match, and a clash throws a DriverException.
		/// </summary>
		private ColumnList MergeColumns(PropertyMap<string, ColumnList> tables) {
			ColumnList merged = new ColumnList();
			KeyIterator keys = tables.GetKeys();
			while (keys.MoveNext()) {
				ColumnList columns = tables.Get(keys.Current().ToString());
				for (int i = 0; i < columns.GetCount(); i++) {
					ColumnInfo column = columns.Get(i);
					if (!merged.Contains(column.GetColumnName(), column.GetTableAlias()))
						merged.Add(column);
					else
						throw new DriverException(ExceptionFactory.FormatMessage("The column name [{0}] already exists.", new object[] { column.GetColumnName() }));
				}
			}
			return merged;
		}

		/// <summary>
		/// Maps each selected column to known table columns. An unqualified wildcard takes the
		/// default table's columns, or all tables merged when that table is unknown; a qualified
		/// wildcard takes that table's columns. Plain columns are looked up in the main table or,
		/// when qualified, in the table the alias resolves to, via ResolveColumn. Columns that
		/// cannot be found are skipped without error.
		/// </summary>
		private ColumnList ResolveStatementColumns(QueryStatement statement, PropertyMap<string, ColumnList> tables) {
			ColumnList columns = new ColumnList();
			using (NodeIterator<ColumnExpression> it = statement.GetColumns().GetIterator()) {
				while (it.MoveNext()) {
					ColumnExpression column = it.Current;
					TableReference reference = column.GetTable();
					if (column is WildcardColumn) {
						if (reference == null) {
							string defaultTable = statement.GetDefaultTableName();
							if (!tables.ContainsKey(defaultTable.ToLower()))
								columns.AddRange(MergeColumns(tables));
							else
								columns.AddRange(tables.Get(defaultTable.ToLower()));
						} else {
							if (tables.ContainsKey(reference.GetName().ToLower()))
								columns.AddRange(tables.Get(reference.GetName().ToLower()));
						}
					} else {
						if (reference == null) {
							TableReference mainTable = statement.GetMainTable();
							if (mainTable != null && tables.ContainsKey(mainTable.GetName().ToLower())) {
								ColumnList tableColumns = tables.Get(mainTable.GetName().ToLower());
								if (tableColumns.Contains(column.GetName(), column.GetTableQualifier()))
									columns.Add(tableColumns.Find(column.GetName(), column.GetTableQualifier()));
							}
						} else {
							string tableName = statement.ResolveAlias(reference.GetName());
							if (tables.ContainsKey(tableName.ToLower())) {
								ColumnList tableColumns = tables.Get(tableName.ToLower());
								if (tableColumns.Contains(statement.ResolveColumn(tableName, column.GetName()).GetName(), column.GetTableQualifier()))
									columns.Add(tableColumns.Find(statement.ResolveColumn(tableName, column.GetName()).GetName(), column.GetTableQualifier()));
							}
						}
					}
				}
			}
			return columns;
		}

		/// <summary>
		/// Fills the map depth-first: subqueries are resolved first and stored under their
		/// lowercased alias, so outer references find their columns. A statement with more than one
		/// source or any join clause counts as a join, and its base tables are then converted to
		/// pseudo columns. Join tables, sources and the main table are collected in that order, and
		/// the first list stored for an alias wins.
		/// </summary>
		private void CollectColumns(QueryStatement statement, PropertyMap<string, ColumnList> tables) {
			if (statement.GetSubqueries() != null) {
				using (NodeIterator<TableReference> it = statement.GetSubqueries().GetIterator()) {
					while (it.MoveNext()) {
						TableReference reference = it.Current;
						if (reference.GetSubquery() != null) {
							CollectColumns((QueryStatement)reference.GetSubquery(), tables);
							tables.Set(reference.GetAlias().ToLower(), ResolveStatementColumns((QueryStatement)reference.GetSubquery(), tables));
						}
					}
				}
			}

			bool isJoin = false;
			NodeList<JoinClause> joins = null;
			NodeList<TableReference> sources = null;
			if (statement is SelectStatement) {
				joins = ((SelectStatement)statement).GetJoins();
				if (statement is MultiTableStatement)
					sources = ((MultiTableStatement)statement).GetSources();
			}
			if ((sources != null && sources.GetCount() > 1) || (joins != null && joins.GetCount() > 0))
				isJoin = true;

			if (joins != null) {
				using (NodeIterator<JoinClause> it = joins.GetIterator()) {
					while (it.MoveNext()) {
						JoinClause join = it.Current;
						if (join.GetTable() != null)
							CollectTableColumns(join.GetTable(), tables, isJoin);
					}
				}
			}

			if (sources != null) {
				using (NodeIterator<TableReference> it = sources.GetIterator()) {
					while (it.MoveNext()) {
						CollectTableColumns(it.Current, tables, isJoin);
					}
				}
			}

			if (statement.GetMainTable() != null)
				CollectTableColumns(statement.GetMainTable(), tables, isJoin);
		}

		/// <summary>
		/// Follows subquery, nested join and next-table links recursively. For a named base table
		/// with no source, it lists the table's columns and adds pseudo columns from the
		/// PseudoColumns property. Each alias is fetched once; an existing entry is kept.
		/// </summary>
		private void CollectTableColumns(TableReference table, PropertyMap<string, ColumnList> tables, bool isJoin) {
			if (table.GetSubquery() != null) {
				CollectColumns((QueryStatement)table.GetSubquery(), tables);
				tables.Set(table.GetAlias().ToLower(), ResolveStatementColumns((QueryStatement)table.GetSubquery(), tables));
			}
			if (table.GetJoin() != null) {
				TableReference joined = table.GetJoin().GetTable();
				if (joined != null)
					CollectTableColumns(joined, tables, isJoin);
			}
			if (table.GetNext() != null) {
				object next = table.GetNext();
				if (next is TableReference)
					CollectTableColumns((TableReference)next, tables, isJoin);
			}
			if (table.GetSource() == null) {
				if (!Util.IsEmpty(table.GetName())) {
					string key = table.GetAlias().ToLower();
					if (!tables.ContainsKey(key)) {
						string pseudoColumns = GetConnectionProperty("PseudoColumns");
						// Lists the columns with includePseudoColumns=true; WithPseudoColumns then
						// adds the ones named in the PseudoColumns property for this table.
						ColumnList columns = ListColumns(table.GetCatalog(), table.GetSchema(), table.GetName(), true).WithPseudoColumns(table.GetName(), false, pseudoColumns);
						if (isJoin)
							columns = ToPseudoColumns(columns);
						tables.Set(key, columns);
					}
				}
			}
		}

		/// <summary>
		/// Queries the provider wrapped in FilteredTableProvider, and in CachingProvider when
		/// cachemetadata is true, so the Tables property limits and extends the list. Names are
		/// then rewritten for UpperCaseIdentifiers, ReturnCatalog and ReturnSchema. The start is
		/// logged at level 2 and the result count with elapsed milliseconds at level 1; errors are
		/// logged and rethrown unchanged.
		/// </summary>
		private TableInfo[] GetTablesFromProvider(string catalogName, string schemaName, string tableName) {
			GenericStringBuilder message = new GenericStringBuilder();
			message.Append(Formatter.Format("Executed table schema query: Table: [{0}],", new object[] { tableName }));
			long t0 = StopWatch.GetTimeMillis();
			TableInfo[] tables;
			try {
				LogMessage(Formatter.Format("Executing table schema query: [{0}].", new object[] { tableName }), 2);
				IProvider provider = GetProvider();
				if (GetBooleanConnectionProperty("cachemetadata", false))
					provider = new CachingProvider(this, provider);
				provider = new FilteredTableProvider(provider, this);

				TypedList<TableInfo> adjusted = new TypedList<TableInfo>();
				tables = provider.GetTables(catalogName, schemaName, tableName);
				bool upperCase = UseUpperCaseIdentifiers();
				bool returnCatalog = GetBooleanConnectionProperty("ReturnCatalog", true);
				bool returnSchema = GetBooleanConnectionProperty("ReturnSchema", true);

				if (upperCase || !returnCatalog || !returnSchema) {
					foreach (TableInfo info in tables) {
						string tableCatalog = info.GetCatalog();
						string tableSchema = info.GetSchema();
						string name = info.GetName();
						if (!returnCatalog)
							tableCatalog = null;
						if (!returnSchema)
							tableSchema = null;
						if (upperCase) {
							tableCatalog = UpperCaseCorrect(tableCatalog);
							tableSchema = UpperCaseCorrect(tableSchema);
							name = UpperCaseCorrect(name);
						}
						adjusted.Add(new TableInfo(tableCatalog, tableSchema, name, info.GetTableType(), info.GetDescription(), info.GetRemarks(), info.IsHidden(), info.GetProperties()));
					}
					tables = (TableInfo[])adjusted.ToArray(typeof(TableInfo));
				}

				long t1 = StopWatch.GetTimeMillis();
				message.Append(" ").Append(Formatter.Format("Success: {0} results ({1} ms).", new object[] { tables.Length, t1 - t0 }));
				LogMessage(message.ToString(), 1);
			} catch (Exception e) {
				message.Append(" ").Append(Formatter.Format("Error: {0}", new object[] { Util.GetMessage(e) }));
				LogMessage(message.ToString(), 1);
				throw;
			}
			return tables;
		}

		/// <summary>
		/// Same path as GetTablesFromProvider for views, governed by the Views property; no start
		/// message is logged.
		/// </summary>
		private TableInfo[] GetViewsFromProvider(string catalogName, string schemaName, string viewName) {
			GenericStringBuilder message = new GenericStringBuilder();
			message.Append(Formatter.Format("Executed table schema query: Table: [{0}],", new object[] { viewName }));
			long t0 = StopWatch.GetTimeMillis();
			TableInfo[] views;
			try {
				IProvider provider = GetProvider();
				if (GetBooleanConnectionProperty("cachemetadata", false))
					provider = new CachingProvider(this, provider);
				provider = new FilteredTableProvider(provider, this);

				TypedList<TableInfo> adjusted = new TypedList<TableInfo>();
				views = provider.GetViews(catalogName, schemaName, viewName);
				bool upperCase = UseUpperCaseIdentifiers();
				bool returnCatalog = GetBooleanConnectionProperty("ReturnCatalog", true);
				bool returnSchema = GetBooleanConnectionProperty("ReturnSchema", true);

				if (upperCase || !returnCatalog || !returnSchema) {
					foreach (TableInfo info in views) {
						string viewCatalog = info.GetCatalog();
						string viewSchema = info.GetSchema();
						string name = info.GetName();
						if (!returnCatalog)
							viewCatalog = null;
						if (!returnSchema)
							viewSchema = null;
						if (upperCase) {
							viewCatalog = UpperCaseCorrect(viewCatalog);
							viewSchema = UpperCaseCorrect(viewSchema);
							name = UpperCaseCorrect(name);
						}
						adjusted.Add(new TableInfo(viewCatalog, viewSchema, name, info.GetTableType(), info.GetDescription(), info.GetRemarks(), info.IsHidden(), info.GetProperties()));
					}
					views = (TableInfo[])adjusted.ToArray(typeof(TableInfo));
				}

				long t1 = StopWatch.GetTimeMillis();
				message.Append(" ").Append(Formatter.Format("Success: {0} results ({1} ms).", new object[] { views.Length, t1 - t0 }));
				LogMessage(message.ToString(), 1);
			} catch (Exception e) {
				message.Append(" ").Append(Formatter.Format("Error: {0}", new object[] { Util.GetMessage(e) }));
				LogMessage(message.ToString(), 1);
				throw;
			}
			return views;
		}

		/// <summary>
		/// Checks the procedure cache under cachemetadataprocedures, using the current catalog and
		/// schema names when the driver lacks support for them. On a miss, the provider result is
		/// rewritten like table results and cached, with a null result stored as an empty array.
		/// </summary>
		private ProcedureInfo[] GetProceduresFromProvider(string catalogName, string schemaName, string procedureName) {
			GenericStringBuilder message = new GenericStringBuilder();
			message.Append(Formatter.Format("Executed procedure schema query: [{0}],", new object[] { procedureName }));
			long t0 = StopWatch.GetTimeMillis();
			ProcedureInfo[] procedures;
			try {
				IProvider provider = GetProvider();
				procedures = null;
				if (GetBooleanConnectionProperty("cachemetadataprocedures", Driver.Current.GetBool(DriverSetting.CacheProcedures, true))) {
					metadataCache.EnsureLoaded();
					string cacheCatalog = Driver.Current.GetBool(DriverSetting.SupportsCatalogs, false) ? catalogName : GetCatalogName();
					string cacheSchema = Driver.Current.GetBool(DriverSetting.SupportsSchemas, false) ? schemaName : GetSchemaName();
					procedures = metadataCache.GetProcedures(new SchemaInfo(cacheCatalog, cacheSchema, null), procedureName);
				}

				if (procedures == null) {
					if (GetBooleanConnectionProperty("cachemetadata", false))
						provider = new CachingProvider(this, provider);

					TypedList<ProcedureInfo> adjusted = new TypedList<ProcedureInfo>();
					procedures = provider.GetProcedures(catalogName, schemaName, procedureName);
					bool upperCase = UseUpperCaseIdentifiers();
					bool returnCatalog = GetBooleanConnectionProperty("ReturnCatalog", true);
					bool returnSchema = GetBooleanConnectionProperty("ReturnSchema", true);

					if (upperCase || !returnCatalog || !returnSchema) {
						foreach (ProcedureInfo info in procedures) {
							string procedureCatalog = info.GetCatalog();
							string procedureSchema = info.GetSchema();
							string name = info.GetName();
							if (!returnCatalog)
								procedureCatalog = null;
							if (!returnSchema)
								procedureSchema = null;
							if (upperCase) {
								procedureCatalog = UpperCaseCorrect(procedureCatalog);
								procedureSchema = UpperCaseCorrect(procedureSchema);
								name = UpperCaseCorrect(name);
							}
							adjusted.Add(new ProcedureInfo(procedureCatalog, procedureSchema, name, info.GetDescription(), info.GetProcedureType(), info.GetProperties()));
						}
						procedures = (ProcedureInfo[])adjusted.ToArray(typeof(ProcedureInfo));
					}

					if (GetBooleanConnectionProperty("cachemetadataprocedures", Driver.Current.GetBool(DriverSetting.CacheProcedures, true))) {
						if (procedures == null)
							procedures = new ProcedureInfo[0];
						metadataCache.SaveProcedures(catalogName, schemaName, procedureName, procedures);
					}
				}

				long t1 = StopWatch.GetTimeMillis();
				message.Append(" ").Append(Formatter.Format("Success: {0} results ({1} ms).", new object[] { procedures.Length, t1 - t0 }));
				LogMessage(message.ToString(), 1);
			} catch (Exception e) {
				message.Append(" ").Append(Formatter.Format("Error: {0}", new object[] { Util.GetMessage(e) }));
				LogMessage(message.ToString(), 1);
				throw;
			}
			return procedures;
		}

		/// <summary>
		/// Replaces a null catalog or schema with the current one, so cache keys always carry both
		/// parts: (null, null, "orders") becomes (GetCatalogName(), GetSchemaName(), "orders").
		/// </summary>
		private TableReference MakeTableReference(string catalogName, string schemaName, string tableName) {
			string catalog = catalogName;
			if (catalogName == null)
				catalog = GetCatalogName();
			string schema = schemaName;
			if (schema == null)
				schema = GetSchemaName();
			return new TableReference(catalog, schema, tableName);
		}

		/// <summary>
		/// Expands the arguments into concrete SchemaInfo pairs according to driver support. Null
		/// names are first filled from the catalog and schema properties, but only at supported
		/// levels. With both levels supported, each catalog is paired with the given schema, or
		/// with every schema from GetSchemas: catalogs A and B with schema "sales" give (A, sales)
		/// and (B, sales). With catalogs only, there is one pair per catalog; with schemas only,
		/// every schema or the given one; with neither, one pair. Any failure becomes a
		/// ConnectionException.
		/// </summary>
		private TypedList<SchemaInfo> GetSchemaList(string catalogName, string schemaName) {
			string[] catalogs = null;
			TypedList<SchemaInfo> result = new TypedList<SchemaInfo>();
			bool supportsCatalogs = Driver.Current.GetBool(DriverSetting.SupportsCatalogs, false);
			bool supportsSchemas = Driver.Current.GetBool(DriverSetting.SupportsSchemas, false);

			if (supportsCatalogs && catalogName == null && !Util.IsEmpty(GetConnectionProperty("catalog")))
				catalogName = GetConnectionProperty("catalog");
			if (supportsSchemas && schemaName == null && !Util.IsEmpty(GetConnectionProperty("schema")))
				schemaName = GetConnectionProperty("schema");

			try {
				if (supportsCatalogs && supportsSchemas) {
					if (catalogName != null)
						catalogs = new string[] { catalogName };
					else
						catalogs = this.GetCatalogs();

					if (catalogs != null && catalogs.Length > 0) {
						if (schemaName == null) {
							foreach (string catalog in catalogs) {
								SchemaInfo[] schemas = GetSchemas(catalog);
								if (schemas != null) {
									foreach (SchemaInfo info in schemas)
										result.Add(info);
								}
							}
						} else {
							foreach (string catalog in catalogs)
								result.Add(new SchemaInfo(catalog, schemaName, null));
						}
					}
				} else if (supportsCatalogs && !supportsSchemas) {
					if (catalogName == null) {
						catalogs = this.GetCatalogs();
						for (int i = 0; catalogs != null && i < catalogs.Length; i++)
							result.Add(new SchemaInfo(catalogs[i], schemaName, null));
					} else {
						result.Add(new SchemaInfo(catalogName, schemaName, null));
					}
				} else if (!supportsCatalogs && supportsSchemas) {
					if (schemaName == null) {
						SchemaInfo[] schemas = GetSchemas((string)null);
						if (schemas != null) {
							foreach (SchemaInfo info in schemas)
								result.Add(info);
						}
					} else {
						result.Add(new SchemaInfo(catalogName, schemaName, null));
					}
				} else {
					result.Add(new SchemaInfo(catalogName, schemaName, null));
				}
			} catch (Exception e) {
				throw new APIServerException("ConnectionException", DriverException.Wrap(e));
			}
			return result;
		}

		/// <summary>
		/// Parses the full, unmasked connection string; a parse failure falls back to default
		/// options.
		/// </summary>
		public DriverOptions GetDriverOptions() {
			DriverOptions options;
			try {
				options = DriverOptions.Parse(GetConnectionString(false));
			} catch (Exception) {
				options = new DriverOptions();
			}
			return options;
		}

		/// <summary>
		/// Rebuilds each column with ordinals renumbered from 0, the fixed flag values shown and no
		/// reference, keeping names, alias, types and properties.
		/// </summary>
		private static ColumnList ToPseudoColumns(ColumnList columns) {
			TypedList<ColumnInfo> list = new TypedList<ColumnInfo>();
			if (columns != null) {
				for (int i = 0; i < columns.GetCount(); i++) {
					ColumnInfo column = columns.GetItem(i);
					list.Add(new ColumnInfo(i, column.GetDataType(), column.GetCatalog(), column.GetSchema(), column.GetTableName(), column.GetSourceName(),
						column.GetColumnName(), column.GetTableAlias(), column.GetColumnSize(), column.GetPrecision(), column.GetScale(), column.IsNullable(),
						column.GetDescription(), false, false, false, true, false, false, false, column.GetDefaultValue(), (string)null, column.GetProperties()));
				}
			}
			return new ColumnList(list.ToArray());
		}

		/// <summary>
		/// Lowercases the key; a null value removes any existing entry instead of storing null.
		/// </summary>
		private static void SetOrRemove(PropertyTable properties, string name, string value) {
			string key = name.ToLower();
			if (value == null) {
				if (properties.ContainsKey(key))
					properties.Remove(key);
			} else {
				properties.Set(key, value);
			}
		}

		/// <summary>
		/// Under the SyncRoot lock, each call returns the counter as text and advances it, so names
		/// run "1", "2", ... in creation order across all connections.
		/// </summary>
		internal static string NextConnectionName() {
			string name = "";
			lock (SyncRoot) {
				long id = connectionCounter;
				connectionCounter = id + 1L;
				name = "" + id;
			}
			return name;
		}

		/// <summary>
		/// Expands environment variables in a non-empty path; null and "" are returned unchanged.
		/// </summary>
		internal static string ExpandPath(string path) {
			if (path != null && path.Length > 0) {
				path = PathUtil.ExpandEnvironment(path);
				if (path[0] == '~') {
					string resolved = ResolveVirtualPath(path);
					if (resolved != null)
						path = resolved;
				}
			}
			return path;
		}

		private static string ResolveVirtualPath(string path) {
			return null;
		}

		/// <summary>
		/// Classifies a name by its % wildcards. Null or "%" give Kind 0 (no filter); a name
		/// without % gives Kind 1 with Exact set; a trailing % gives Kind 2, a leading % Kind 3 and
		/// both Kind 4, with the % signs removed. Example: "%ord%" gives Kind 4 and Value "ord",
		/// and "ord%" gives Kind 2 and Value "ord". Value is unescaped, while Exact keeps the name
		/// as given.
		/// </summary>
		internal sealed class NamePattern {
			public int Kind;
			public string Value;
			public string Exact = null;

			public NamePattern(string name) {
				if (name == null) {
					Kind = 0;
				} else if (string.Equals(name, "%")) {
					Kind = 0;
				} else if (name.StartsWith("%") && name.EndsWith("%")) {
					Kind = 4;
					name = StringUtil.Slice(name, 1, name.Length - 1);
				} else if (name.EndsWith("%")) {
					Kind = 2;
					name = StringUtil.Slice(name, 0, name.Length - 1);
				} else if (name.StartsWith("%")) {
					Kind = 3;
					name = StringUtil.From(name, 1);
				} else {
					Kind = 1;
					Exact = name;
				}
				if (name != null)
					name = Util.Unescape(name);
				Value = name;
			}
		}

		/// <summary>
		/// Applies the comma-separated Tables or Views property to provider results. "*" keeps
		/// everything found; any other entry names one object and is dropped when qualified with a
		/// catalog or schema other than the current one. Listed objects are taken from the results
		/// when found, or synthesized with type TABLE or VIEW when not. Without "*", unlisted
		/// objects disappear: Tables="A,Z" over found A and B gives A and a synthesized Z.
		/// </summary>
		internal sealed class FilteredTableProvider : ProviderWrapper {
			private ConnectionBase connection;

			public FilteredTableProvider(IProvider provider, ConnectionBase connection) : base(provider) {
				this.connection = connection;
			}

			public override TableInfo[] GetTables(string catalogName, string schemaName, string tableName) {
				return FilterTables(catalogName, schemaName, tableName, ObjectKind.Table);
			}

			public override TableInfo[] GetViews(string catalogName, string schemaName, string viewName) {
				return FilterTables(catalogName, schemaName, viewName, ObjectKind.View);
			}

			/// <summary>
			/// Null provider results count as empty, and when the filter property is empty, the
			/// results pass through unchanged.
			/// </summary>
			public TableInfo[] FilterTables(string catalogName, string schemaName, string tableName, ObjectKind kind) {
				TableList found;
				if (kind == ObjectKind.Table) {
					TableInfo[] tables = Inner.GetTables(catalogName, schemaName, tableName);
					found = new TableList(tables == null ? new TableInfo[0] : tables);
				} else {
					TableInfo[] views = Inner.GetViews(catalogName, schemaName, tableName);
					found = new TableList(views == null ? new TableInfo[0] : views);
				}

				string filter;
				if (kind == ObjectKind.Table)
					filter = connection.GetConnectionProperty("Tables");
				else
					filter = connection.GetConnectionProperty("Views");

				TableInfo[] result;
				if (Util.IsEmpty(filter)) {
					result = found.ToArray();
				} else {
					bool supportsCatalogs = Driver.Current.GetBool(DriverSetting.SupportsCatalogs, false);
					bool supportsSchemas = Driver.Current.GetBool(DriverSetting.SupportsSchemas, false);
					// When the driver lacks catalog or schema support, the current names
					// (uppercased when configured) are used, so unqualified entries match the
					// connection's own scope.
					string filterCatalog = supportsCatalogs ? catalogName : connection.UpperCaseCorrect(connection.GetCatalogName());
					string filterSchema = supportsSchemas ? schemaName : connection.UpperCaseCorrect(connection.GetSchemaName());
					string[] names = Util.Split(filter, true, ',', true, true);
					TypedList<TableReference> requested = new TypedList<TableReference>();
					bool includeAll = false;

					foreach (string name in names) {
						if (string.Equals(name, "*")) {
							includeAll = true;
						} else {
							// parts holds catalog, schema and name at positions 0 to 2; an empty
							// qualifier matches the current scope.
							string[] parts = IdentifierParser.Parse(new SqlTokenizer(name));
							bool otherCatalog = !Util.IsEmpty(parts[0]) && !Util.EqualsIgnoreCase(parts[0], filterCatalog);
							bool otherSchema = !Util.IsEmpty(parts[1]) && !Util.EqualsIgnoreCase(parts[1], filterSchema);
							if (!otherCatalog && !otherSchema)
								requested.Add(new TableReference(filterCatalog, filterSchema, parts[2], parts[2]));
						}
					}

					TableList filtered = new TableList();
					if (includeAll)
						filtered.AddRange(found);

					using (ItemIterator<TableReference> it = requested.GetIterator()) {
						while (it.MoveNext()) {
							TableReference reference = it.Current;
							string name = connection.UpperCaseCorrect(reference.GetName());
							TableInfo info = null;
							int index = found.IndexOf(filterCatalog, filterSchema, name);
							if (index > -1) {
								TableInfo existing = found.GetItem(index);
								// With "*" the found object is already in the list, so it is not
								// added a second time; objects that were not found are still
								// synthesized.
								if (includeAll)
									continue;
								info = existing;
							}
							if (info == null) {
								if (kind == ObjectKind.Table)
									info = new TableInfo(filterCatalog, filterSchema, name, "TABLE", null, null, false, null);
								else
									info = new TableInfo(filterCatalog, filterSchema, name, "VIEW", null, null, false, null);
							}
							filtered.Add(info);
						}
					}
					result = filtered.ToArray();
				}
				return result;
			}
		}
	}
}
