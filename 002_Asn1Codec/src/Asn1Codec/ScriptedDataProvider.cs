/*
 * Answers transaction, catalog, schema, table, view, column, index and procedure requests by
 * running named .rsd scripts through ExecuteCore, and forwards to, or merges with, the provider
 * held in next when a script cannot be used. Each script-backed method fills an ObjectHashtable
 * with a Verb or with filter names, passes StringUtil.P(connection.UG(), file) to ExecuteCore, and
 * turns the returned item list into TableInfo, ColumnInfo, IndexInfo, SchemaInfo or SpInfo values.
 * ExecuteQuery sends CREATE, DROP and ALTER TABLE to sys_tables.rsd and all other statements to
 * sys_data.rsd or sys_call.rsd. Connect and GetColumns can also write schema files, as set by the
 * GenerateSchemaFiles connection property, and a shared flag stops that generation from starting
 * again while it is already running.
 */
using MelmeTro;
using MelmeTro.help.odata;
using System;
using System.Collections;
using EvdeFen.Sql;
using MelmeTro.includes;

namespace Asn1Codec
{
	/// <summary>
	/// connection, next, ExecuteCore, GetSchemaCache, GetCatalogOrDefault and GetSchemaOrDefault
	/// are not declared in this class, so they come from DataAccessBase.
	/// </summary>
	public class ScriptedDataProvider : DataAccessBase
    {
		/// <summary>
		/// Accepted values of the GenerateSchemaFiles connection property. Only OnUse (checked in
		/// GetColumns) and OnStart (checked in Connect) are tested; Never is never compared
		/// against.
		/// </summary>
		public const string SchemaGenerationNever = "Never";
		public const string SchemaGenerationOnUse = "OnUse";
		public const string SchemaGenerationOnStart = "OnStart";

		/// <summary>
		/// Re-entrancy flag. GetColumns and Connect set IsEnabled to true before schema generation
		/// and reset it in a finally block, so any call that comes back into this provider during
		/// generation skips the generation step.
		/// </summary>
		private execmodel.Debug.AssertState _ignore_getschema;

        public ScriptedDataProvider(IDataAccess data_access_object)
            : base(data_access_object)
        {
			// The flag starts disabled, so the first GetColumns or Connect call is allowed to
			// generate.
			_ignore_getschema = new execmodel.Debug.AssertState();
			bool is_ignoring_gs = false;
			_ignore_getschema.IsEnabled = is_ignoring_gs;
        }

		/// <summary>
		/// Runs sys_transaction.rsd with Verb GETAUTOCOMMIT and reads the autocommit attribute of
		/// the first returned item. With no usable script it asks next, and with neither it reports
		/// true.
		/// </summary>
		public override bool GetAutoCommit()
		{
			// Every transaction method uses this same script and differs only in the Verb and the
			// extra keys it puts into htProps.
			var @file = "sys_transaction.rsd";

			// The script is used when either StringUtil.P on the combined path or
			// GetSchemaCache().a(@file) returns true; otherwise the request goes to next.
			if (StringUtil.P(StringUtil.P(connection.UG(), @file)) || GetSchemaCache().a(@file))
			{
				var htProps = new ObjectHashtable();
				htProps.Put("Verb", "GETAUTOCOMMIT");

				var strRSD = StringUtil.P(connection.UG(), @file);

				var ret_val = this.ExecuteCore(null, null, 0, strRSD, htProps, 0, LookupMode.r);

				// A result that is not an item list, or an empty list, leaves the answer at true,
				// the same default used when no provider can answer.
				if (ret_val is TypedList<MelmeTro.MIRORELItem> && ret_val.GetCount() > 0)
				{
					// StringUtil.rg is given true as its second argument, so true is used for the
					// attribute read from the first row.
					return StringUtil.rg(ret_val.Get(0).GetAttr("autocommit"), true);
				}

				return true;
			}
			else if (next != null)
			{
				return next.GetAutoCommit();
			}

			return true;
		}

		/// <summary>
		/// Sends the flag as the string "true" or "false" under AutoCommit; the script's result is
		/// discarded.
		/// </summary>
		public override void SetAutoCommit(bool autoCommit)
		{
			var @file = "sys_transaction.rsd";

			if (StringUtil.P(StringUtil.P(connection.UG(), @file)) || GetSchemaCache().a(@file))
			{
				var htProps = new ObjectHashtable();
				htProps.Put("Verb", "SETAUTOCOMMIT");
				htProps.Put("AutoCommit", autoCommit ? "true" : "false");

				var strRSD = StringUtil.P(connection.UG(), @file);

				this.ExecuteCore(null, null, 0, strRSD, htProps, 0, LookupMode.r);
			}
			else if (next != null)
			{
				next.SetAutoCommit(autoCommit);
			}

			return;
		}

		/// <summary>
		/// Sends Verb BEGIN to the script, or forwards to next when the script cannot be used; with
		/// neither, nothing happens.
		/// </summary>
		public override void BeginTransaction()
		{
			var @file = "sys_transaction.rsd";

			if (StringUtil.P(StringUtil.P(connection.UG(), @file)) || GetSchemaCache().a(@file))
			{
				var htProps = new ObjectHashtable();
				htProps.Put("Verb", "BEGIN");

				var strRSD = StringUtil.P(connection.UG(), @file);

				this.ExecuteCore(null, null, 0, strRSD, htProps, 0, LookupMode.r);
			}
			else if (next != null)
			{
				next.BeginTransaction();
			}

			return;
		}

		/// <summary>
		/// Sends Verb COMMIT in the same way as BeginTransaction, with the same fallback to next.
		/// </summary>
		public override void CommitTransaction()
		{
			var @file = "sys_transaction.rsd";

			if (StringUtil.P(StringUtil.P(connection.UG(), @file)) || GetSchemaCache().a(@file))
			{
				var htProps = new ObjectHashtable();
				htProps.Put("Verb", "COMMIT");

				var strRSD = StringUtil.P(connection.UG(), @file);

				this.ExecuteCore(null, null, 0, strRSD, htProps, 0, LookupMode.r);
			}
			else if (next != null)
			{
				next.CommitTransaction();
			}

			return;
		}

		/// <summary>
		/// Sends Verb ROLLBACK in the same way as BeginTransaction, with the same fallback to next.
		/// </summary>
		public override void RollbackTransaction()
		{
			var @file = "sys_transaction.rsd";

			if (StringUtil.P(StringUtil.P(connection.UG(), @file)) || GetSchemaCache().a(@file))
			{
				var htProps = new ObjectHashtable();
				htProps.Put("Verb", "ROLLBACK");

				var strRSD = StringUtil.P(connection.UG(), @file);

				this.ExecuteCore(null, null, 0, strRSD, htProps, 0, LookupMode.r);
			}
			else if (next != null)
			{
				next.RollbackTransaction();
			}

			return;
		}
		
		/// <summary>
		/// No script is consulted here, so only next can report a level; otherwise -1 is returned.
		/// SetIsolationLevel accepts -1, so that value can be passed back to it.
		/// </summary>
		public override int GetIsolationLevel()
		{
			if (next != null)
			{
				return next.GetIsolationLevel();
			}
			return -1;
		}

		public override void SetIsolationLevel(int isolationLevel)
		{
			var @file = "sys_transaction.rsd";

			if (StringUtil.P(StringUtil.P(connection.UG(), @file)) || GetSchemaCache().a(@file))
			{
				var htProps = new ObjectHashtable();
				htProps.Put("Verb", "SETISOLATIONLEVEL");

				// Maps the numeric level to the name the script receives: 256 gives READ
				// UNCOMMITTED, 4096 gives READ COMMITTED, 65536 or -1 gives REPEATABLE READ, and
				// 1048576 gives SERIALIZABLE. Any other number, for example 8, reaches default and
				// throws before the script runs.
				switch(isolationLevel)
				{
				case 256:
					htProps.Put("IsolationLevel", "READ UNCOMMITTED");
					break;
				case 4096:
					htProps.Put("IsolationLevel", "READ COMMITTED");
					break;
				case -1:
				case 65536:
					htProps.Put("IsolationLevel", "REPEATABLE READ");
					break;
				case 1048576:
					htProps.Put("IsolationLevel", "SERIALIZABLE");
					break;
				default:
					// The throw happens inside the script branch, so an unsupported level is
					// rejected only when the script can be used.
					throw new MIRORELException("ConnectionException", ErrorFactory2.a("Feature is not supported.", new object[]{ ""}));
				}

				var strRSD = StringUtil.P(connection.UG(), @file);

				this.ExecuteCore(null, null, 0, strRSD, htProps, 0, LookupMode.r);
			}
			else if (next != null)
			{
				// Without a usable script, next receives the raw number without the mapping check
				// above.
				next.SetIsolationLevel(isolationLevel);
			}

			return;
		}
		
		/// <summary>
		/// Reset leaves this provider unchanged.
		/// </summary>
		public override void Reset()
		{
		}

		// Maps to the INFORMATION_SCHEMA.CATALOGS view for SQL Schema. Most of the remaining schema commands map similarly to the appropriate INFORMATION_SCHEMA view

		public override string[] GetCatalogs()
		{
			// Starts with next's catalogs, then appends the BaseCatalogName of each row from
			// sys_catalogs.rsd. Entries found in both sources appear twice.
			TypedList<string> ret = new TypedList<string>();
			if(next != null)
			{
				var cats = next.GetCatalogs();
				if(cats != null && cats is string[])
				{
					foreach(var c in cats)
					{
						ret.Add(c);
					}
				}
			}
			var @file = "sys_catalogs.rsd";


			// Unlike the transaction methods, this branch throws when the script cannot be used,
			// even if next has already supplied catalogs.
			if (StringUtil.P(StringUtil.P(connection.UG(), @file)) || GetSchemaCache().a(@file))
			{
				var strRSD = StringUtil.P(connection.UG(), @file);
				var tmp = ExecuteCore(null, null, 0, strRSD, null, 0, LookupMode.E);
				// A result that is not an item list adds nothing, so the array may hold only
				// next's entries or be empty.
				if (tmp is TypedList<MelmeTro.MIRORELItem>)
				{
					using(var itr = tmp.GetTypedEnumerator())
					{

						while (itr.MoveNext())
						{
							var current = itr.Current;
						
							ret.Add(current.GetAttr("BaseCatalogName"));
						}
					}
				}
			}
			else
			{
				throw ErrorFactory2.Y("ConnectionException", "Invalid object name '{0}'.", new object[] { @file });
			}

			return ret.ToArrayOf(typeof(string));
		}

		public override SchemaInfo[] GetSchemas(string catalog)
		{
			// Same merge pattern as GetCatalogs: next's schemas first, then one SchemaInfo per
			// script row, built from BaseCatalogName, BaseSchemaName and all of the row's non-null
			// attributes.
			TypedList<SchemaInfo> ret = new TypedList<SchemaInfo>();
			if(next != null)
			{
				var schs = next.GetSchemas(catalog);
				if(schs != null && schs is SchemaInfo[])
				{
					foreach(var s in schs)
					{
						ret.Add(s);
					}
				}
			}

			var @file = "sys_schemas.rsd";


			if (StringUtil.P(StringUtil.P(connection.UG(), @file)) || GetSchemaCache().a(@file))
			{
				var strRSD = StringUtil.P(connection.UG(), @file);
				var htProps = new ObjectHashtable();

				// The catalog filter reaches the script only when it is given; a null catalog asks
				// for all schemas.
				if (catalog != null)
				{
					htProps.Put("CatalogName", catalog);
				}

				var tmp = ExecuteCore(null, null, 0, strRSD, htProps, 0, LookupMode.E);

				if (tmp is TypedList<MelmeTro.MIRORELItem>)
				{
					using(var itr = tmp.GetTypedEnumerator())
					{
						while (itr.MoveNext())
						{
							var current = itr.Current;

							var props = TransformProps(current);

							ret.Add(new SchemaInfo(current.GetAttr("BaseCatalogName"), current.GetAttr("BaseSchemaName"), props));
						}
					}
				}
			}
			else
			{
				throw ErrorFactory2.Y("ConnectionException", "Invalid object name '{0}'.", new object[] { @file });
			}
			
			return ret.ToArrayOf(typeof(SchemaInfo));
		}

		/// <summary>
		/// Results from the script replace next's results entirely. GetTableOrView returns null
		/// only when sys_tables.rsd cannot be used, and only then is next asked; with neither, an
		/// empty array is returned.
		/// </summary>
		public override TableInfo[] GetTables(string catalog, string schema, string table)
		{
			var ret = this.GetTableOrView(catalog, schema, table, CacheObjectKind.n);
			// An empty array from the script also passes this test, so an empty script result does
			// not fall through to next.
			if(ret is TableInfo[])
			{
				return ret;
			}

			if(next != null)
			{
				return next.GetTables(catalog, schema, table);
			}
			return new TableInfo[0];
		}

		/// <summary>
		/// Same rule as GetTables, but uses sys_views.rsd and rows typed VIEW.
		/// </summary>
		public override TableInfo[] GetViews(string catalog, string schema, string table)
		{
			var ret = this.GetTableOrView(catalog, schema, table, CacheObjectKind.v);
			if(ret is TableInfo[])
			{
				return ret;
			}

			if(next != null)
			{
				return next.GetViews(catalog, schema, table);
			}
			return new TableInfo[0];
		}

		public override ColumnInfo[] GetColumns(string catalog, string schema, string table)
		{
			// GetColumnsFromScript returns null only when sys_tablecolumns.rsd cannot be used; an
			// empty array from the script does not fall through to next.
			var columns = this.GetColumnsFromScript(catalog, schema, table);
			if(null == columns)
			{
				if(next != null)
				{
					columns = next.GetColumns(catalog, schema, table);
				}
			}

			// Schema generation runs after the columns are fetched and only when the re-entrancy
			// flag is off; the finally block resets the flag even if generation throws.
			if (!_ignore_getschema.IsEnabled)
			{
				try
				{
					_ignore_getschema.IsEnabled = true;

					var connectionType = connection.GetConnectionProperty("GenerateSchemaFiles");
					// The _ignore_generateschemafiles connection option defaults to false; when it
					// is true, generation is suppressed whatever GenerateSchemaFiles says.
					var ignore_connect_schema_fail = connection.P("_ignore_generateschemafiles", false);

					// Under OnUse, one schema file is produced for the table that was asked for.
					if (StringUtil.rP(SchemaGenerationOnUse, connectionType) && !ignore_connect_schema_fail)
					{
						this.CreateSchemaFile(catalog, schema, table);
					}
				}
				finally
				{
					_ignore_getschema.IsEnabled = false;
				}
			}

			// A null result (no script and no next) becomes an empty array, so callers never
			// receive null.
			return columns != null ? columns : new ColumnInfo[0];
		}

		public override IndexInfo[] GetIndexes(string catalog, string schema, string table)
		{
			// Builds one IndexInfo per index-column row from sys_indexes.rsd, filtered by
			// whichever of catalog, schema and table are not null.
			TypedList<IndexInfo> ret = new TypedList<IndexInfo>();
			var @file = "sys_indexes.rsd";


			if (StringUtil.P(StringUtil.P(connection.UG(), @file)) || GetSchemaCache().a(@file))
			{
				var strRSD = StringUtil.P(connection.UG(), @file);
				var htProps = new ObjectHashtable();
				if (catalog != null)
				{
					htProps.Put("CatalogName", catalog);
				}
				if (schema != null)
				{
					htProps.Put("SchemaName", schema);
				}
				if (table != null)
				{
					htProps.Put("TableName", table);
				}
				
				var tmp = ExecuteCore(null, null, 0, strRSD, htProps, 0, LookupMode.r);

				// These two configuration options decide whether row-level catalog and schema
				// names may replace the connection's own names.
				var useMultiSchema = ConfigReader.i.GetConfigAsBoolean(DbOptions.SupportsMultipleSchemas);
				var useMultiCatalog = ConfigReader.i.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs);

				var cnt = new TypedHashtable<string, int>();
				var i = 0;

				using (var itr = tmp.GetTypedEnumerator())
				{
					while (itr.MoveNext())
					{
						var item = itr.Current;
						// Catalog and schema start as the connection's values. BaseCatalogName
						// replaces the catalog when either option is on, but BaseSchemaName
						// replaces the schema only when SupportsMultipleSchemas is on.
						var thisCatalog = connection.GetCatalogName();
						var thisSchema = connection.GetSchemaName();

						if(useMultiSchema || useMultiCatalog)
						{
							if(item.GetAttr("BaseCatalogName") != null)
							{
								thisCatalog = item.GetAttr("BaseCatalogName");
							}
							if(useMultiSchema && item.GetAttr("BaseSchemaName") != null)
							{
								thisSchema = item.GetAttr("BaseSchemaName");
							}
						}

						// A row's TableName overwrites the table parameter, so a later row without
						// TableName keeps the previous row's table, not the table that was
						// requested.
						if(item.GetAttr("TableName") != null)
						{
							table = item.GetAttr("TableName");
						}

						var columnName = item.GetAttr("ColumnName");
						var indexName = item.GetAttr("IndexName");
						var indexType = StringUtil.rW(item.GetAttr("IndexType"), 3);
						var is_key = StringUtil.rg(item.GetAttr("IsKey"), false);
						var is_unique = StringUtil.rg(item.GetAttr("IsUnique"), false);

						// An empty IndexName is replaced by a name built by ConcatPair from the
						// column name and _Index, giving each unnamed single-column index its own
						// name.
						if(StringUtil.aR(indexName))
						{
							indexName = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(columnName, "_Index", 246, '\u00CF');
						}

						// cnt counts the rows seen so far for each index name, which gives each
						// column its 1-based position within its index. For rows IX_A, IX_A, IX_B,
						// the positions are 1, 2, 1.
						if(AttributeEncoder.ContainsItem<object, Hashtable>(cnt, indexName, 186, '\u00E1'))
						{
							i = cnt.Get2(indexName) + 1;
						}
						else
						{
							i = 1;
						}

						cnt.Put(indexName, i);

						var extraOpts = new ObjectHashtable();

						// Each row becomes one IndexInfo. Catalog and schema go through
						// GetCatalogOrDefault and GetSchemaOrDefault, and the literal "A", the
						// per-index position i and an empty options table are also passed.
						ret.Add(new IndexInfo(GetCatalogOrDefault(thisCatalog),
											  GetSchemaOrDefault(thisSchema),
											  table,
											  indexName,
											  columnName,
											  is_unique,
											  is_key,
											  indexType,
											  "A",
											  i, extraOpts
											 )
						);
					}
				}

				return ret.ToArrayOf(typeof(IndexInfo));
			}

			// Without a usable script this method throws and never asks next, unlike GetTables and
			// GetProcedures.
			throw new BridgeException("Get_indexes is not supported.");
		}

		public override SpInfo[] GetProcedures(string catalog, string schema, string storedprocedure)
		{
			// Procedures from the script and from next are joined together. The script is
			// optional: when it cannot be used, only next's list is returned.
			TypedList<SpInfo> ret = new TypedList<SpInfo>();
			var @file = "sys_sps.rsd";


			if (StringUtil.P(StringUtil.P(connection.UG(), @file)) || GetSchemaCache().a(@file))
			{
				var strRSD = StringUtil.P(connection.UG(), @file);
				ObjectHashtable htProps = null;
				htProps = new ObjectHashtable();

				if (catalog != null)
				{
					htProps.Put("CatalogName", catalog);
				}
				if (schema != null)
				{
					htProps.Put("SchemaName", schema);
				}
				if (storedprocedure != null)
				{
					htProps.Put("ProcedureName", storedprocedure);
				}
				var tmp = ExecuteCore(null, null, 0, strRSD, htProps, 0, LookupMode.r);

				using (var itr = tmp.GetTypedEnumerator())
				{
					while (itr.MoveNext())
					{
						var s = itr.Current;
						var thisCatalog = s.GetAttr("BaseCatalogName");
						var thisSchema = s.GetAttr("BaseSchemaName");
						var thisName = s.GetAttr("ProcedureName");
						var thisType = s.GetAttr("ProcedureType");
						// An empty ProcedureType defaults to PROCEDURE.
						if(StringUtil.aR(thisType))
						{
							thisType = "PROCEDURE";
						}
						var thisDesc = s.GetAttr("Description");

						// A row passes the catalog filter when no catalog was requested, when the
						// row has no BaseCatalogName or it is not a string, or when
						// EqualsOrdinalIgnoreCase matches it to the request. The schema filter
						// follows the same rule.
						var filter_catalog = catalog == null || thisCatalog == null || !(thisCatalog is string)   || ByteConverter.EqualsOrdinalIgnoreCase(catalog, thisCatalog);
						var filter_schema = schema == null || thisSchema == null  || !(thisSchema is string)  || ByteConverter.EqualsOrdinalIgnoreCase(schema, thisSchema);

						if(filter_catalog && filter_schema)
						{
							// Every non-null attribute of the row is copied into the SpInfo's
							// extra properties.
							var props = TransformProps(s);
							ret.Add(new SpInfo(GetCatalogOrDefault(thisCatalog), GetSchemaOrDefault(thisSchema), thisName, thisType, thisDesc, props));
						}
					}
				}
			}

			if(next != null)
			{
				// next's procedures are added after the script rows, with no de-duplication.
				var hadProcs = next.GetProcedures(catalog, schema, storedprocedure);
				if(hadProcs is SpInfo[])
				{
					foreach(var p in hadProcs)
					{
						ret.Add(p);
					}
				}
			}

			return ret.ToArrayOf(typeof(SpInfo));
		}

		public override SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string storedprocedure)
		{
			// Reads parameters from sys_sps.rsd, the same script GetProcedures uses. ProcedureName
			// is put without a null check, unlike the catalog and schema filters.
			var @file = "sys_sps.rsd";


			if (StringUtil.P(StringUtil.P(connection.UG(), @file)) || GetSchemaCache().a(@file))
			{
				var htProps = new ObjectHashtable();
				
				var item = RowFactory.i();
				item.SetAttr("description", "Stored procedure listing from sys script.");

				var strRSD = StringUtil.P(connection.UG(), @file);
				htProps.Put("ProcedureName", storedprocedure);
				if (catalog != null)
				{
					htProps.Put("CatalogName", catalog);
				}
				if (schema != null)
				{
					htProps.Put("SchemaName", schema);
				}
				var tmp = ExecuteCore(null, null, 0, strRSD, htProps, 0, LookupMode.r);

				var cnt = 0;
				TypedList<SpParameterInfo> defs = new TypedList<SpParameterInfo>();
				using (var itr = tmp.GetTypedEnumerator())
				{
					while (itr.MoveNext())
					{
						var i = itr.Current;
						var thisCatName = i.GetAttr("BaseCatalogName");
						var thisSchName = i.GetAttr("BaseSchemaName");
						var thisSpName = i.GetAttr("ProcedureName");

						// Rows without a ProcedureName are skipped and do not use up an ordinal.
						if(!StringUtil.aR(thisSpName))
						{
							var param_name = i.GetAttr("ParameterName");
							var direction = i.GetAttr("Direction");
							var data_type = i.GetAttr("SystemDataType");
							var size = i.GetAttr("ColumnSize");
							// A missing ColumnSize defaults to "2000".
							if (StringUtil.aR(size))
							{
								size = "2000";
							}
							var scale = i.GetAttr("NumericScale");
							var desc = i.GetAttr("Description");

							var props = TransformProps(i);

							// cnt++ gives a 0-based ordinal that runs across all accepted rows in
							// script order; it does not restart for each procedure.
							defs.Add(SqlMetadataHelper.CreateSpParameterInfo(GetCatalogOrDefault(thisCatName), GetSchemaOrDefault(thisSchName), thisSpName, param_name, direction, data_type, size, scale, desc, cnt++, props));

						}
					}
				}
				
				// When the script can be used, its answer is final even if it is empty; next is
				// asked only when the script cannot be used.
				return defs.ToArrayOf(typeof(SpParameterInfo));
			}

			if(next != null)
			{
				return next.GetProcedureParameters(catalog, schema, storedprocedure);
			}
			return new SpParameterInfo[0];
		}

		
		public override IResultSet ExecuteQuery(SQLQuery query, QueryParameterCollection prms, int messageState)
        {
			object ret = null;
			var sql = query.GetQuery();

			// Unless CacheOptionFlags.IsOptionAlpha holds for messageState, ParameterBinder.a
			// receives the statement, the parameters and the SourceDatetimeStringFormat setting,
			// which falls back to the pattern shown.
			if (!CacheOptionFlags.IsOptionAlpha(messageState))
			{
				ParameterBinder.a(sql, prms, ConfigReader.i.GetConfigAsString(DbOptions.SourceDatetimeStringFormat, "yyyy-MM-dd'T'HH:mm:ss.fffzzz"));
			}

			// DDL is checked in the order CREATE, DROP, ALTER. Each helper returns null when
			// sys_tables.rsd cannot be used, and that null leads to the next fallback below.
			if(sql.GetCreateTable() != null)
			{
				ret = ConnectExecuteCreateTable(query);
			}
			else if (sql.GetDrop() != null)
			{
				ret = ConnectExecuteDropTable(query);
			}
			else if(sql.GetAlterTable() != null)
			{
				ret = ConnectExecuteAlterTable(query);
			}
			else
			{
				var commandType = query.GetCommandType();
				
				var rsdtable = DataAccessBase.GetTableNameFromQuery(sql, commandType);

				// A deleted-table name is passed to StripTableMarkers so the script receives the
				// bare table name.
				if(SqlUtilities.IsDeletedTable(rsdtable))
				{
					rsdtable = SqlMetadataHelper.StripTableMarkers(rsdtable);
				}

				// commandType 1 with a statement that is not a stored procedure goes to
				// sys_data.rsd. Every other combination, including commandType 1 stored-procedure
				// calls, uses sys_call.rsd.
				var SkipSP = commandType == 1 && !sql.IsStoredProcedure();
				var file = SkipSP ? StringUtil.P(connection.UG(), "sys_data.rsd") : StringUtil.P(connection.UG(), "sys_call.rsd");
				var tableMap = new SqlCommandExecutor(connection).BuildParameters(sql, commandType, prms);
				
				// Table is put after BuildParameters, so it replaces any Table entry those
				// parameters produced.
				tableMap.Put("Table", rsdtable);

				// The base implementation is called directly, so an override of
				// ExecuteQueryInternal in a subclass is not reached from this path.
				ret = base.ExecuteQueryInternal(query, prms, messageState, file, tableMap);
			}

			// Any result that is not an IResultSet, such as null from a DDL helper, is retried on
			// next. With no next, the cast returns null.
			if(!(ret is IResultSet))
			{
				if(next != null)
				{
					ret = next.ExecuteQuery(query, prms, messageState);
				}
			}

            return (IResultSet)ret;
        }

		public override void TestConnection()
		{
			// next is tested first, so a failure there surfaces before this provider's own test.
			if (null != next)
			{
				// passthru to any attached providers if there is one...
				next.TestConnection();
			}

			var @file = "sys_connect.rsd";
			if (StringUtil.P(StringUtil.P(connection.UG(), @file)) || GetSchemaCache().a(@file))
			{
				var strRSD = StringUtil.P(connection.UG(), @file);
				this.ExecuteCore(null, null, 0, strRSD, null, 0, LookupMode.E);
			}
			else
			{
				// A missing sys_connect.rsd throws, even if next's test has already succeeded.
				throw ErrorFactory2.Y("600", "This provider does not support testing connections.", new object[0]);
			}
		}

		public override void Connect()
		{
			// next connects before this provider runs its own steps.
			if (next != null)
			{
				next.Connect();
			}

			// sys_connect.rsd runs on connect only when UseConnectionPooling is set, and a missing
			// script is silently skipped here.
			var use_connection_pooling = ConfigReader.i.GetConfigAsBoolean(DbOptions.UseConnectionPooling);
			if(use_connection_pooling)
			{
				var @file = "sys_connect.rsd";
				if (StringUtil.P(StringUtil.P(connection.UG(), @file)) || GetSchemaCache().a(@file))
				{
					var strRSD = StringUtil.P(connection.UG(), @file);
					this.ExecuteCore(null, null, 0, strRSD, null, 0, LookupMode.E);
				}
			}

			// OnStart generation uses the same flag-and-finally pattern as GetColumns. The flag is
			// still set while the table and view listings run, so GetColumns calls made during
			// them do not start OnUse generation as well.
			if (!_ignore_getschema.IsEnabled)
			{
				try
				{
					_ignore_getschema.IsEnabled = true;

					var connectionType = connection.GetConnectionProperty("GenerateSchemaFiles");
					var ignore_connect_schema_fail = connection.P("_ignore_generateschemafiles", false);

					if (StringUtil.rP(SchemaGenerationOnStart, connectionType) && !ignore_connect_schema_fail)
					{
						// Null catalog and schema mean all tables and views are listed.
						this.DoGenerateSchemaBasedOnValueOf(null, null);
					}
				}
				finally
				{
					_ignore_getschema.IsEnabled = false;
				}
			}
		}

		public override void Disconnect()
		{
			// next disconnects first and outside the try, so its failures propagate while failures
			// of this provider's own script do not.
			if (next != null)
			{
				next.Disconnect();
			}

			try
			{
				var @file = "sys_disconnect.rsd";

				if (StringUtil.P(StringUtil.P(connection.UG(), @file)) || GetSchemaCache().a(@file))
				{
					var strRSD = StringUtil.P(connection.UG(), @file);

					var tablePropHash = new ObjectHashtable();
					this.ExecuteCore(null, null, 0, strRSD, tablePropHash, 0, LookupMode.F);
				}
			}
			catch(System.Exception e)
			{
                // Any exception from sys_disconnect.rsd is passed to connection.AR and swallowed,
                // so Disconnect does not throw for it.
                connection.AR(MimeCodecException.GetExceptionText(e), 0);
			}
		}

		/// <summary>
		/// Overridable hook that simply forwards to the base implementation.
		/// </summary>
		protected virtual IResultSet ExecuteQueryInternal(SQLQuery query, QueryParameterCollection prms, int messageState, string file, ObjectHashtable tableMap)
		{
			return base.ExecuteQueryInternal(query, prms, messageState, file, tableMap);
		}

		/// <summary>
		/// Turns column rows into ColumnInfo values. Visible columns get ordinals from 0 in row
		/// order, and hidden ones are appended afterwards with the following ordinals. For rows A
		/// visible, B hidden and C visible, the ordinals are A=0, C=1, B=2. With is_column_filter
		/// false, hidden rows are dropped instead.
		/// </summary>
		internal ColumnInfo[] BuildColumns(string table, TypedList<MelmeTro.MIRORELItem> aList, bool is_column_filter)
		{
			var cc = new TypedList<ColumnInfo>();
			var cc_hidden = new TypedList<ColumnInfo>();
			var cnt = 0;

			var useMultiSchema = ConfigReader.i.GetConfigAsBoolean(DbOptions.SupportsMultipleSchemas);
			var useMultiCatalog = ConfigReader.i.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs);
			var use_normalization = connection.P("Normalizeschema", false);

			for(var i = 0; i < aList.GetCount(); i++)
			{
				var item = aList.Get(i);
				object rsbiType = item.GetAttr("SystemDataType");
				// SystemDataType passes through GetIgnoredTypes before it is used for size and
				// scale.
				rsbiType = this.GetIgnoredTypes((string)rsbiType);
				object scale = item.GetAttr("NumericScale");

				// Scale is looked up under NumericScale, then decimal_digits, then scale, covering
				// scripts that use different attribute names.
				if (scale as string == null)
				{
					scale = item.GetAttr("NumericScale");
				}

				if ( scale == null)
				{
					scale = item.GetAttr("decimal_digits");
				}

				if (scale as string == null)
				{
					scale = item.GetAttr("scale");
				}

				object size = item.GetAttr("ColumnSize");
				// If the SystemDataType is string with no ColumnSize, it's varchar(max) now need to not map max.
				size = this.ApplyMaxPrecision((string)size, (string)rsbiType);

				// From here on, scale holds the BuildSizeSpec result built from size, scale and
				// type, not the raw attribute.
				scale = DataAccessBase.BuildSizeSpec((string)size, (string)scale, rsbiType as string);

				var is_nullable = item.GetAttr("IsNullable");

				// Nullability falls back from IsNullable to is_nullable.
				if (is_nullable == null)
				{
					is_nullable = item.GetAttr("is_nullable");
				}

				string tableName;
				if(useMultiSchema || useMultiCatalog)
				{
					tableName = item.GetAttr("TableName");
					if(StringUtil.aR(tableName))
					{
						tableName = table;
					}
				}
				else
				{
					tableName = table;
				}

				var is_owned_by_db = item.GetAttr("IsOwnedByDB");
				var is_hidden = StringUtil.rg(item.GetAttr("IsHidden"), false);

				// When the Normalizeschema option is on, a visible row whose Normalized value is
				// present and not read as true by StringUtil.rg is treated as hidden.
				if (!is_hidden && use_normalization)
				{
					var normal_or_not = item.GetAttr("Normalized");
					if (!(StringUtil.aR(normal_or_not) || StringUtil.rg(normal_or_not, true)))
					{
						is_hidden = true;
					}
				}

				if (!is_column_filter && is_hidden)
				{
					continue;
				}

				var columnName = item.GetAttr("ColumnName");
                // When connection.Uh() is true, the column and table names go through
                // NormalizeName, and the later reassignment from the raw ColumnName is skipped so
                // the normalized column name is kept.
                if (connection.Uh())
                {
                    if (columnName != null)
                    {
                        columnName = MelmeTro.unauth_rst.NormalizeName<string>(columnName, 813, 891);
                    }
                    if (tableName != null)
                    {
                        tableName = MelmeTro.unauth_rst.NormalizeName<string>(tableName, 679, 753);
                    }
                }



				// Same rule as in GetIndexes: row-level BaseCatalogName is used when either multi
				// option is on, and BaseSchemaName only when SupportsMultipleSchemas is on.
				var theCatalog = connection.GetCatalogName();
				var theSchema = connection.GetSchemaName();
				if(useMultiSchema || useMultiCatalog)
				{
					if(item.GetAttr("BaseCatalogName") != null)
					{
						theCatalog = item.GetAttr("BaseCatalogName");
					}
					if(useMultiSchema && item.GetAttr("BaseSchemaName") != null)
					{
						theSchema = item.GetAttr("BaseSchemaName");
					}
				}

				// The row's TableName overwrites the table parameter, and the new value carries
				// over to later rows that lack one.
				if(item.GetAttr("TableName") != null)
				{
					table = item.GetAttr("TableName");
				}

				if(item.GetAttr("ColumnName") != null && !connection.Uh())
				{
					columnName = item.GetAttr("ColumnName");
				}

				var is_key = StringUtil.rg(item.GetAttr("IsKey"), false);
				var is_readonly = StringUtil.rg(item.GetAttr("IsReadOnly"), false);
				var is_dbgenenerated = StringUtil.rg(item.GetAttr("IsDBGenerated"), false);
				var is_autoincrement = StringUtil.rg(item.GetAttr("IsAutoIncrement"), false);

				var my_descr = item.GetAttr("Description");
				var my_props = item.GetAttr("Properties");
				var my_refs = item.GetAttr("references");

				// Every non-null attribute of the row is copied into the column's extra options.
				var extraOps = TransformProps(item);


				// Hidden columns are built with ordinal 0 and held back in cc_hidden; they are
				// rebuilt after the loop so their ordinals follow all visible columns.
				if(is_hidden)
				{
					var c = SqlMetadataHelper.BuildColumnInfo(theCatalog, 
						      theSchema,
						      table,
						      columnName,
						      (string)size,
						      0,
						      rsbiType as string,
						      is_key,
						      is_readonly,
						      is_nullable,
						      my_descr, 
						      my_props,
						      scale as string,
						      is_dbgenenerated, 
						      is_owned_by_db, 
						      is_hidden, 
						      is_autoincrement, 
						      my_refs,
						      extraOps);
					cc_hidden.Add(c);
				}
				else
				{
					var c2 = SqlMetadataHelper.BuildColumnInfo(theCatalog,
					          theSchema,
					          table,
					          columnName,
					          size as string, 
					          cnt++,
					          rsbiType as string, 
					          is_key, 
					          is_readonly,
					          is_nullable,
					          my_descr, 
					          my_props, 
					          scale as string,
					          is_dbgenenerated, 
					          is_owned_by_db, 
					          is_hidden, 
					          is_autoincrement, 
					          my_refs, 
					          extraOps);
					cc.Add(c2);
				}
			}

			// The rebuild gives each hidden column the next ordinal, drops its properties and
			// forces the hidden flag to true.
			using(var m = cc_hidden.GetTypedEnumerator())
			{
				while(m.MoveNext())
				{
					var c = m.Current;
					var c2 = SqlMetadataHelper.BuildColumnInfo(c.GetCatalogName(), 
					          c.GetSchemaName(),
					          c.GetTableName(), 
					          c.GetColumnName(),
					          StringUtil.RG(c.GetColumnSize()), 
					          cnt++,
					          StringUtil.RG(c.GetDataType()), 
					          c.GetIsKey(), 
					          c.GetIsReadonly(),
					          StringUtil.RV(c.GetIsNullable()),
					          c.GetDescription(), 
					          "", // skip properties for hidden columns 
					          StringUtil.RG(c.GetScale()),
					          c.GetIsDbGenerated(), 
					          StringUtil.RV(c.GetIsOwnedByDB()),
					          // this should always be true..
					          true, 
					          c.GetIsAutoIncrement(), 
					          c.GetReference(), 
					          c.GetExtraInfo());
					cc.Add(c2);
				}
			}

			return cc.ToArrayOf(typeof(ColumnInfo));
		}

		/// <summary>
		/// Retrieve the columns found in the table that has been described by the table file and is filtered via the table map
		/// </summary>
		/// <param name="catalog">the catalog</param>
		/// <param name="schema">the schema</param>
		/// <param name="table">the table</param>
		/// <returns>all the columns</returns>
		private ColumnInfo[] GetColumnsFromScript(string catalog, string schema, string table)
		{
			// Returns null only when sys_tablecolumns.rsd cannot be used; otherwise it always
			// returns an array, which may be empty.
			object cols = new TypedList<MelmeTro.MIRORELItem>();
			var @file = "sys_tablecolumns.rsd";

			if (StringUtil.P(StringUtil.P(connection.UG(), @file)) || GetSchemaCache().a(@file))
			{
				var strRSD = StringUtil.P(connection.UG(), @file);

				var tablePropHash = new ObjectHashtable();
				// TableName is always sent, while catalog and schema are sent only when given.
				tablePropHash.Put("TableName", table);
				if (catalog != null)
				{
					tablePropHash.Put("CatalogName", catalog);
				}
				if (schema != null)
				{
					tablePropHash.Put("SchemaName", schema);
				}

				// The script runs only when the offline connection option is false. When offline,
				// an empty column array is returned rather than null, so GetColumns does not fall
				// back to next.
				if ((cols as TypedList<MelmeTro.MIRORELItem>).GetCount() == 0 && connection.P("offline", false) == false)
				{
					cols = this.ExecuteCore(null, null, 0, strRSD, tablePropHash, 0, LookupMode.r);
				}
				// true keeps hidden columns, which are placed after the visible ones.
				return this.BuildColumns(table, cols as TypedList<MelmeTro.MIRORELItem>, true);
			}

			return null;
		}


		/// <summary>
		/// Api to handle table filtering
		/// </summary>
		/// <param name="catalog">the catalog</param>
		/// <param name="schema">the schema</param>
		/// <param name="table">the table</param>
		/// <param name="views">if we are doing views or not</param>
		/// <returns>the results</returns>
		private TableInfo[] GetTableOrView(string catalog, string schema, string table, CacheObjectKind views)
		{
			string @file;
			String typeString;
			// CacheObjectKind.v selects sys_views.rsd and type VIEW; any other kind selects
			// sys_tables.rsd and type TABLE.
			if (views == CacheObjectKind.v)
			{
				@file = "sys_views.rsd";
				typeString = "VIEW";
			}
			else
			{
				@file = "sys_tables.rsd";
				typeString = "TABLE";
			}

			// A null return at the end of this method tells GetTables or GetViews to fall back to
			// next.
			if (StringUtil.P(StringUtil.P(connection.UG(), @file)) || GetSchemaCache().a(@file))
			{
				var strRSD = StringUtil.P(connection.UG(), @file);

				var tablePropHash = new ObjectHashtable();
				if (catalog != null)
				{
					tablePropHash.Put("CatalogName", catalog);
				}
				if (schema != null)
				{
					tablePropHash.Put("SchemaName", schema);
				}
				if (table != null)
				{
					tablePropHash.Put("TableName", table);
				}

				object cols = null;
				var props = new TypedList<TableInfo>();

				if (!(cols as TypedList<MelmeTro.MIRORELItem> != null && ((TypedList<MelmeTro.MIRORELItem>)cols).GetCount() >= 1))
				{
					cols = this.ExecuteCore(null, null, 0, strRSD, tablePropHash, 0, LookupMode.r);
				}

				var localProps = new ObjectHashtable();

				// Each ReplicationSkipGetDeleted entry is passed through GetPathPart and stored as
				// a key in localProps. Tables found there are later marked as not supporting
				// get-deleted.
				var tblsnd = ConfigReader.i.GetConfigAsStringArray(DbOptions.ReplicationSkipGetDeleted);
				foreach (var v in tblsnd)
				{
					localProps.Put(infoModal_rst.GetPathPart<string>(v, 234, 221), true);
				}

				using (var itr = (cols as TypedList<MelmeTro.MIRORELItem>).GetTypedEnumerator())
				{
					while (itr.MoveNext())
					{
						var i = itr.Current;
						var thisCatName = i.GetAttr("BaseCatalogName");
						var thisSchName = i.GetAttr("BaseSchemaName");
						var thisTbName = i.GetAttr("TableName");
						var thisDescription = i.GetAttr("Description");

						bool is_hidden = StringUtil.rg(i.GetAttr("IsHidden"), false);

						// A row passes when no catalog or schema was requested, when the row has
						// none (for schema, when the value is not a string), or when
						// EqualsOrdinalIgnoreCase matches it.
						var filter_catalog = catalog == null || !(thisCatName != null) || ByteConverter.EqualsOrdinalIgnoreCase(catalog, thisCatName);
						var filter_schema = schema == null || !(thisSchName is string) || ByteConverter.EqualsOrdinalIgnoreCase(schema, thisSchName);
					
						if (filter_catalog && filter_schema)
						{
						
							var extraOps = TransformProps(i);

							// SupportGetDeleted defaults to true. It is then turned off when the
							// table name, after StringUtil.Rl, appears in localProps.
							var get_deleted_supported = StringUtil.rg(i.GetAttr("SupportGetDeleted"), true);
							if (get_deleted_supported)
							{
								var sp = StringUtil.Rl(thisTbName);
								if (uiInputBox_rst.HasKey<Hashtable, object>(localProps, sp, 480, 479))
								{
									get_deleted_supported = false;
								}
							}

							// in the case where the prop isn't explicitely false, then go with true
							extraOps.Put(infoModal_rst.GetPathPart<string>("SupportGetDeleted", 991, 1000), get_deleted_supported ? "true" : "false");

							// Hidden rows are still returned, with their is_hidden value passed
							// on, rather than being filtered out.
							props.Add(new TableInfo(GetCatalogOrDefault( thisCatName), GetSchemaOrDefault(thisSchName),thisTbName, typeString, null, thisDescription, is_hidden, extraOps));
						}
					}
				}

				return props.ToArrayOf(typeof(TableInfo));
			}
			return null;
		}


		/// <summary>
		/// Api to handle processing of the 'CREATE TABLE' statement operation.
		/// </summary>
		/// <param name="query">the query</param>
		/// <returns>the results of the operation</returns>
		ResultSetBase ConnectExecuteCreateTable(SQLQuery query)
		{
			// Handles CREATE TABLE through sys_tables.rsd. It gathers the table name, the original
			// query text and per-column lists, checks permission, runs the script and returns an
			// empty result. It returns null when the script cannot be used.
			var sql = query.GetQuery();

			var @file = "sys_tables.rsd";
			var rsdFilePresent = StringUtil.P(connection.UG(), @file);

			// Availability is tested with FileItem.IsAccessible here, not with the StringUtil.P
			// test used by the other methods.
			if (new FileItem(rsdFilePresent).IsAccessible() || GetSchemaCache().a(@file))
			{
				var statementTree = sql.GetCreateTable();

				var tablePropsHash = new ObjectHashtable();
				tablePropsHash.Put("table", statementTree.GetTableName());
				tablePropsHash.Put("query", sql.GetOriginal());

				TransformIntoAttributes(tablePropsHash, statementTree.GetColumnDefinitions(), false);

				// Check first whether the configuration supports the (CREATE TABLE) statement.
				// Otherwise the methods declared in 'sys_tables.rsd' decide.
				var supports_this_method = false;
				
				// SupportedCommands defaults to a single FULL entry. So, unless configured
				// otherwise, the info:methods check and the existence check below are both
				// skipped.
				System.Array entry = ConfigReader.i.GetConfigAsStringArray(DbOptions.SupportedCommands, new string[] { "FULL" });
				foreach(var ent in entry as string[])
				{
					var sup = IfHelpPage.NormalizeValue<string>(ent, 940, '\u03CE');

					if (StringUtil.ru("CREATE", sup) || StringUtil.ru("FULL", sup))
					{
						supports_this_method = true;
						break;
					}
				}

				if (!supports_this_method)
				{
					// The first item from GetResultsWithInfo on sys_tables.rsd must list post in
					// its info:methods attribute; otherwise CREATE TABLE is refused.
					var tableInfo = GetResultsWithInfo(@file, true).Get(0);
					var supports_any_native_methods = tableInfo.GetAttr("info:methods");

					if (!(supports_any_native_methods != null && DsaSubjectKey.ContainsText<string, string>(infoModal_rst.GetPathPart<string>(supports_any_native_methods, 127, 72), "post", 1014, 913)))
					{
						throw ErrorFactory2.Y("ExecuteException", "The query cannot be executed: [CREATE TABLE] is not supported.", new object[0]);
					}


					// A non-empty result from connection.d for the table name means the table is
					// treated as existing. That check runs only on this path, so when CREATE or
					// FULL is configured the script receives the statement unchecked.
					var catalogAndSomething = connection.d(null, null, statementTree.GetTableName());

					if (catalogAndSomething.Count() > 0)
					{
						if (statementTree.GetCreateIfNotExists())
						{
							// Since the opertion is create if not exists and its already true just pretend that 
							// the operation was successful.
							return new ColumnLookup();
						}
						else
						{
							throw ErrorFactory2.Y("ExecuteException", "The table [{0}] already exists.", new object[] { statementTree.GetTableName() });
						}
					}
				}

				// The script result is ignored, and callers always receive an empty result set on
				// success.
				this.ExecuteCore(new SQLQuery(sql, 1), null, 0, @file, tablePropsHash, 1, LookupMode.b);

				return new EmptyResultSet(0);
			}

			return null;
		}


		/// <summary>
		/// Api to handle processing of the 'DROP TABLE' statement operation.
		/// </summary>
		/// <param name="query">the query</param>
		/// <returns>the results of the operation</returns>
		ResultSetBase ConnectExecuteDropTable(SQLQuery query)
		{
			// Handles DROP TABLE the same way as CREATE, but its script needs delete in
			// info:methods, and that attribute must be a string.
			var sql = query.GetQuery();

			var @file = "sys_tables.rsd";
			var defaultName = StringUtil.P(connection.UG(), @file);

			if (new FileItem(defaultName).IsAccessible() || GetSchemaCache().a(@file))
			{
				var statementTree = sql.GetDrop();

				var tablePropsHash = new ObjectHashtable();
				tablePropsHash.Put("table", statementTree.GetTableName());
				tablePropsHash.Put("query", sql.GetOriginal());

				
				// Check first whether the configuration supports the (DROP TABLE) statement.
				// Otherwise the methods declared in 'sys_tables.rsd' decide.
				var supports_this_method = false;
				
				System.Array entry = ConfigReader.i.GetConfigAsStringArray(DbOptions.SupportedCommands, new string[] { "FULL" });
				foreach(var ent in entry as string[])
				{
					var sup = IfHelpPage.NormalizeValue<string>(ent, 261, '\u0167');

					if (StringUtil.ru("DROP", sup) || StringUtil.ru("FULL", sup))
					{
						supports_this_method = true;
						break;
					}
				}			

				if (!supports_this_method)
				{
					var tableInfo = GetResultsWithInfo(@file, true).Get(0);
					var supports_any_native_methods = tableInfo.GetAttr("info:methods");

					if (!(supports_any_native_methods is string && DsaSubjectKey.ContainsText<string, string>(infoModal_rst.GetPathPart<string>(supports_any_native_methods, 325, 370), "delete", 975, 936)))
					{
						throw ErrorFactory2.Y("ExecuteException", "The query cannot be executed: [DROP TABLE] is not supported.", new object[0]);
					}


					var droppedTable = statementTree.GetTable();
					// Existence is checked using the dropped table's catalog, schema and name. A
					// missing table with IF EXISTS returns an empty ColumnLookup; without IF
					// EXISTS it throws.
					var catalogAndSomething = connection.d(droppedTable.GetCatalog(),
					                                        droppedTable.GetSchema(),
					                                        droppedTable.GetName());

					if (catalogAndSomething.Count() <= 0)
					{
						if (statementTree.GetDropIfExist())
						{
							// Since the opertion is drop if exists and its already true just pretend that 
							// the operation was successful.
							return new ColumnLookup();
						}
						else
						{
							throw ErrorFactory2.Y("ExecuteException", "The table [{0}] does not exist.", new object[] { statementTree.GetTableName() });
						}
					}

				}

				// Same call as for CREATE, but with 3 in place of 1.
				this.ExecuteCore(new SQLQuery(sql, 1), null, 0, @file, tablePropsHash, 3, LookupMode.b);

				return new EmptyResultSet(0);
			}

			return null;
		}


		/// <summary>
		/// Api to handle processing of the 'ALTER TABLE' statement operation.
		/// </summary>
		/// <param name="query">the query</param>
		/// <returns>the results of the operation</returns>
		ResultSetBase ConnectExecuteAlterTable(SQLQuery query)
		{
			// Handles ALTER TABLE like CREATE and DROP, adding an alteroption key; its script
			// needs merge in info:methods.
			var sql = query.GetQuery();

			var @file = "sys_tables.rsd";
			var test_still = StringUtil.P(connection.UG(), @file);

			if (new FileItem(test_still).IsAccessible() || GetSchemaCache().a(@file))
			{
				var statementTree = sql.GetAlterTable();

				var tablePropsHash = new ObjectHashtable();
				tablePropsHash.Put("table", statementTree.GetTableName());
				tablePropsHash.Put("query", sql.GetOriginal());

				
				var alter_action = statementTree.GetAlterTableAction();

				var alter_option = ((AlterTableAction)alter_action).GetAlterOption();

				// Options other than ADD, ALTER and DROP COLUMN put no alteroption key, and the
				// script still runs.
				switch (alter_option)
				{
					case SqlAlterOptions.ADD_COLUMN:
						tablePropsHash.Put("alteroption", "ADD COLUMN");
						break;
					case SqlAlterOptions.ALTER_COLUMN:
						tablePropsHash.Put("alteroption", "ALTER COLUMN");
						break;
					case SqlAlterOptions.DROP_COLUMN:
						tablePropsHash.Put("alteroption", "DROP COLUMN");
						break;
				}

				// For DROP COLUMN the definitions are passed with is_dropping true, so no type
				// conversion is tried for columns that are being removed.
				TransformIntoAttributes(tablePropsHash, ((AlterTableAction)alter_action).GetColumnDefinitions(), ((AlterTableAction)alter_action).GetAlterOption() == SqlAlterOptions.DROP_COLUMN);



				// Check first whether the configuration supports the (ALTER TABLE) statement.
				// Otherwise the methods declared in 'sys_tables.rsd' decide.
				var supports_this_method = false;
				
				System.Array entry = ConfigReader.i.GetConfigAsStringArray(DbOptions.SupportedCommands, new string[] { "FULL" });
				foreach(var ent in entry as string[])
				{
					var sup = IfHelpPage.NormalizeValue<string>(ent, 734, '\u02BC');

					if (StringUtil.ru("ALTER", sup) || StringUtil.ru("FULL", sup))
					{
						supports_this_method = true;
						break;
					}
				}

				if (!supports_this_method)
				{
					var tableInfo = GetResultsWithInfo(@file, true).Get(0);
					var supports_any_native_methods = tableInfo.GetAttr("info:methods");

					if (!(supports_any_native_methods != null && DsaSubjectKey.ContainsText<string, string>(infoModal_rst.GetPathPart<string>(supports_any_native_methods, 438, 385), "merge", 341, 306)))
					{
						throw ErrorFactory2.Y("ExecuteException", "The query cannot be executed: [ALTER TABLE] is not supported.", new object[0]);
					}


					var alteredTable = statementTree.GetTable();
					// A missing table with IF EXISTS returns an empty ColumnLookup; without IF
					// EXISTS it throws.
					var catalogAndSomething = connection.d(alteredTable.GetCatalog(),
					                                        alteredTable.GetSchema(),
					                                        alteredTable.GetName());

					if (catalogAndSomething.Count() <= 0)
					{
						if (statementTree.HasIfExists())
						{
							// Since the opertion is alter if exists and its already true just pretend that 
							// the operation was successful.
							return new ColumnLookup();
						}
						else
						{
							throw ErrorFactory2.Y("ExecuteException", "The table [{0}] does not exist.", new object[] { statementTree.GetTableName() });
						}
					}

				}

				// Same call as for CREATE, but with 2 in place of 1.
				this.ExecuteCore(new SQLQuery(sql, 1), null, 0, @file, tablePropsHash, 2, LookupMode.b);

				return new EmptyResultSet(0);
			}

			return null;
		}


		/// <summary>
		/// Flattens column definitions into parallel lists, so index k of every list describes the
		/// k-th column. For id (key) and name, columnname is [id, name] and iskey is ["true",
		/// "false"]. Null definitions add no keys at all.
		/// </summary>
		private static void TransformIntoAttributes(ObjectHashtable attributeHash, SqlCollection<SqlColumnDefinition> theDefinitions, bool is_dropping)
		{
			if (theDefinitions != null)
			{
				var columnNameList = new TypedList<string>();
				var dataTypeList = new TypedList<string>();
				var MIRORELTypeList = new TypedList<string>();
				var isKeyList = new TypedList<string>();
				var columnSizeList = new TypedList<string>();
				var scaleList = new TypedList<string>();
				var isNullableList = new TypedList<string>();
				var columnDefaultlList = new TypedList<string>();
				var autoIncrementlList = new TypedList<string>();

				using (var itr = theDefinitions.GetEnumerator())
				{
					while (itr.MoveNext())
					{
						var i = itr.Current;

						columnNameList.Add(i.ColumnName);
						dataTypeList.Add(i.DataType);

						String rsbiType = null;
						if (!is_dropping)
						{
							try
							{
								// Conversion failures are rethrown as a MIRORELException with an
								// empty code and the original exception's text.
								rsbiType = i.GetDataTypeAsMIRORELType();
							}
							catch(System.Exception e)
							{
								throw new MIRORELException("", MimeCodecException.GetExceptionText(e));
							}
						}

						// When dropping, a null is still added, so all lists keep the same length.
						MIRORELTypeList.Add(rsbiType);
						
						isKeyList.Add(i.IsKey ? "true" : "false");
						columnSizeList.Add(i.ColumnSize);
						scaleList.Add(i.Scale);
						isNullableList.Add(i.IsNullable ? "true" : "false");
						columnDefaultlList.Add(i.DefaultValue);
						autoIncrementlList.Add(i.AutoIncrement);
					}
				}

				attributeHash.Put("columnname", columnNameList);
				attributeHash.Put("datatype", dataTypeList);
				attributeHash.Put("rsbdatatype", MIRORELTypeList);
				attributeHash.Put("iskey", isKeyList);
				attributeHash.Put("columnsize", columnSizeList);
				attributeHash.Put("scale", scaleList);
				attributeHash.Put("isnullable", isNullableList);
				attributeHash.Put("columndefault", columnDefaultlList);
				attributeHash.Put("autoincrement", autoIncrementlList);
			}
		}


		/// <summary>
		/// Copies every attribute whose GetAttr(s, 0) value is not null, keyed by the names
		/// ListAttrs returns; attributes with null values are left out.
		/// </summary>
		private static ObjectHashtable TransformProps(MelmeTro.MIRORELItem item)
		{
			var ret = new ObjectHashtable();
			var attrs = item.ListAttrs();
			foreach(var s in attrs)
			{
				if(item.GetAttr(s, 0) != null)
				{
					ret.Put(s, item.GetAttr(s, 0));
				}
			}
			return ret;
		}


        /// <summary>
        /// Reads a method list. A null input, or one that StringsEqual matches to the empty string,
        /// gives v. A single entry must equal GET under EqualsOrdinalIgnoreCase, or it throws. A
        /// comma list is split, normalized and checked for GET with ProbeState: if GET is found,
        /// more than one entry gives n and one entry gives v; if not, it throws.
        /// </summary>
        private static CacheObjectKind str_to_tt(String txt)
        {

            var toTa = new ObjectStack2();

            if (txt == null || MelmeTro.unauth_rst.StringsEqual<string, string>(txt, "", 719, 689))
            {
                return CacheObjectKind.v;
            }
            else if (!DsaSubjectKey.ContainsText<string, string>(txt, ",", 897, 998))
            {
                if (ByteConverter.EqualsOrdinalIgnoreCase(txt, "GET"))
                {
                    return CacheObjectKind.v;
                }
                else
                {
                    throw ErrorFactory2.Y("ConnectionException", "Invalid method {0} found in the script.", new object[] { txt });
                }
            }
            else
            {

                var sz = StringUtil.gy(txt, true, ", ");
                foreach (var s in sz)
                {
                   EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(toTa, MelmeTro.unauth_rst.NormalizeName<string>(s, 342, 256), 491, '\u01FD');
                }

                if (ResultSetAdapter.ProbeState<ArrayList, object>(toTa, "GET", 378, 351))
                {
                    // more than one declared!
                    if (toTa.GetCount() > 1)
                    {
                        return CacheObjectKind.n;
                    }
                    else
                    {
                        return CacheObjectKind.v;
                    }
                }
                else
                {
                    throw ErrorFactory2.Y("ConnectionException", "Invalid method {0} found in the script.", new object[] { txt });
                }
            }

        }

		/// <summary>
		/// A null name gives null and a name without '.' gives an empty string. Otherwise Substring
		/// is called from the last '.' position, with the string length as its other argument.
		/// </summary>
		private static String GetNameSuffix(String name)
		{
            String localName;
			if (name == null)
			    localName = null;
            else
            {
                int idx = MelmeTro.Formatters.SqrtFormatter.LastIndexOfChar<string>(name, '.', 542, 546);
                if (idx == -1)
			        localName = "";
                else
                {
                    localName = ByteConverter.Substring(name, idx, ValueHelper.MeasureStringLength<string>(name, 174, 187));
                }
            }
			return localName;
		}

        /// <summary>
        /// A non-null suffix is passed through GetPathPart; null stays null.
        /// </summary>
        private static String GetTrimmedNameSuffix(string name)
		{
			String localName = null;

			localName = GetNameSuffix(name);

			return ((localName != null) ? infoModal_rst.GetPathPart<string>(localName, 611, 596) : localName);
		}

		/// <summary>
		/// Writes a schema file named after the table, by running the CreateSchema script with
		/// TableName and the target FileName taken from StringUtil.P(connection.UG(), ...).
		/// </summary>
		private void CreateSchemaFile(string catalog, string schema, string table)
		{
			var schemaScript = "CreateSchema";
			var fileCreatedHowever = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(table, ".rsd", 820, '\u030D');

			ResolvedTableKind cTypeHelper;

			try
			{
				// When ResolveTableKind returns m, no file is written. An exception from the
				// lookup is swallowed and generation goes ahead.
				cTypeHelper = SqlMetadataHelper.ResolveTableKind(connection.UG(), GetSchemaCache(), table);

				if (cTypeHelper == ResolvedTableKind.m)
					return;

			}
			catch(Exception)
			{

			}

			var htable = new ObjectHashtable();
			var fileName = "FileName";

			htable.Put("TableName", table);
			htable.Put(fileName, StringUtil.P(connection.UG(), fileCreatedHowever));
			var useMultiSchema = ConfigReader.i.GetConfigAsBoolean(DbOptions.SupportsMultipleSchemas);
			// With multi-schema support, a blank schema is replaced by the schema connection
			// property before it is sent; catalogs follow the same rule below.
			if(useMultiSchema)
			{
				if(StringUtil.aR(schema))
				{
                    schema = connection.GetConnectionProperty("schema");
				}
				htable.Put("SchemaName", schema);
			}

			var useMultiCatalog = ConfigReader.i.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs);
			if(useMultiCatalog)
			{
				if(StringUtil.aR(catalog))
				{
                    catalog = connection.GetConnectionProperty("catalog");
				}
				htable.Put("CatalogName", catalog);
			}

			try
			{

				try
				{
					// GenerateSchemaFilesSetting.l runs before the script and Q runs in the
					// finally block, so Q runs even when ExecuteCore throws.
					DataAccessBase.GenerateSchemaFilesSetting.l();
					this.ExecuteCore(null, null, 0, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(schemaScript, ".mirorel", 170, '\u0093'), htable, 1, LookupMode.b);
				}
				catch (Exception ee)
				{
					// Failures are passed to connection.AR and not rethrown, so one bad table does
					// not stop generation for the others.
					connection.AR(StringUtil.cP(ee), 0);
				}
			}
			finally
			{
				DataAccessBase.GenerateSchemaFilesSetting.Q();
			}
		}

        /// <summary>
        /// Lists tables and views through connection rather than directly through this provider. A
        /// failure in either listing is passed to connection.AR and leaves that list empty, and the
        /// other listing still runs.
        /// </summary>
        private void DoGenerateSchemaBasedOnValueOf(string catalog, string schema)
        {
            var tablesList = new TableInfo[0];
            var viewsList = new TableInfo[0];

            try
            {
                tablesList = connection.GetTables(catalog, schema, null);
            }
            catch(System.Exception e)
            {
                connection.AR(StringUtil.cP(e), 0);
            }

            try
            {

                viewsList = connection.GetViews(catalog, schema, null);
            }
            catch (System.Exception e)
            {
                connection.AR(StringUtil.cP(e), 0);
            }

            for (int i = 0; i < tablesList.Length; i++)
            {
                var prop = tablesList[i];

                // Only entries whose type StringUtil.rP matches to TABLE, or VIEW in the second
                // loop, get a schema file.
                if (StringUtil.rP("TABLE", prop.GetTableType()))
                {
                    this.CreateSchemaFile(prop.GetCatalogName(), prop.GetSchemaName(), prop.GetTableName());
                }
            }

            for (int i = 0; i < viewsList.Length; i++)
            {
                var prop = viewsList[i];

                if (StringUtil.rP("VIEW", prop.GetTableType()))
                {
                    this.CreateSchemaFile(prop.GetCatalogName(), prop.GetSchemaName(), prop.GetTableName());
                }
            }
        }
    }

}
