/*
 * Routes transaction control, catalog metadata, queries and DDL for a connection to .rsd script
 * files. A script is used when it exists under the connection's schema location or when
 * GetProvider().a accepts its name; otherwise the call falls back to the inherited inner data
 * access object where one is set. Each method builds the script path, fills an ExtraInfoMap of
 * named inputs, runs it through ExecuteRows and turns the returned Binding rows into TableInfo,
 * ColumnInfo, IndexInfo, SpInfo or SpParameterInfo values. ExecuteQuery sends CREATE, DROP and
 * ALTER TABLE to sys_tables.rsd and other statements to sys_data.rsd or sys_call.rsd, and asks
 * inner only when no result is produced. Connect and GetColumns can also generate per-table schema
 * files, sharing the isGeneratingSchema flag so generation is not started again while it runs.
 */
using System;
using System.Resources;
using System.Security.Cryptography;

using EvdeFen.Sql;

#pragma warning disable 0183

namespace SqlFunctions
{
    #region Data

    /// <summary>
    /// Metadata lookups combine their two sources in different ways. GetTables, GetViews,
    /// GetColumns and GetProcedureParameters use inner only when their script is absent.
    /// GetCatalogs and GetSchemas put inner's results first and then require the script.
    /// GetProcedures puts script rows first and appends inner's. GetIndexes and TestConnection
    /// throw when their script is absent.
    /// </summary>
    class SysCatalogConnection : DataAccessBase
    {
        /// <summary>
        /// Set only inside the try blocks of GetColumns and Connect and cleared in their finally
        /// blocks; while it is true, a nested call of either method on this instance skips
        /// schema-file generation.
        /// </summary>
        private bool isGeneratingSchema = false;

        /// <summary>
        /// Hands inner_ida to the DataAccessBase constructor; the connection and inner members used
        /// throughout are inherited from the base class, not declared here.
        /// </summary>
        public SysCatalogConnection(EvdeFen.Sql.IDataAccess inner_ida) : base (inner_ida)
        {
        }

        #region Overridden methods

        /// <summary>
        /// Asks sys_transaction.rsd with the verb GETAUTOCOMMIT and reads the autocommit column of
        /// the first returned row. A null or empty result counts as true. Without the script the
        /// answer comes from inner, and with neither the script nor inner it is true.
        /// </summary>
        public override bool GetAutoCommit()
        {
            const string sys_file = "sys_transaction.rsd";
            bool result;

            // Every script-backed method opens with this test: the file under the schema location
            // is checked first, and GetProvider().a is consulted only when that file is absent,
            // because || short-circuits.
            if (Utilities.FileExists(Utilities.CombinePath(connection.GetSchemaLocation(), sys_file)) || GetProvider().a(sys_file)) {
                ExtraInfoMap native_properties = new ExtraInfoMap();
                native_properties.a("Verb", "GETAUTOCOMMIT");

                string _stmt = Utilities.CombinePath(connection.GetSchemaLocation(), sys_file);
                // The script path itself is passed as the statement, with no query and no
                // parameters, in ExecuteQuery mode.
                ExpressionList<Binding> rs = ExecuteRows(null, null, 0, _stmt, native_properties, 0, ExecuteMode.ExecuteQuery);

                if (rs != null && rs.GetCount() > 0) {
                    // Only row 0 is read; Utilities.ParseBool is given true as its second
                    // argument, and a row holding the text false yields false.
                    result = Utilities.ParseBool(rs.GetAt(0).GetString("autocommit"), true);
                } else {
                    result = true;
                }
            } else {
                if (inner != null) {
                    result = inner.GetAutoCommit();
                } else {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Sends the verb SETAUTOCOMMIT with AutoCommit as the text true or false; any rows the
        /// script returns are ignored. Without the script the call goes to inner, and with neither
        /// it does nothing.
        /// </summary>
        public override void SetAutoCommit(bool autocommit)
        {
            const string sys_file = "sys_transaction.rsd";

            if (Utilities.FileExists(Utilities.CombinePath(connection.GetSchemaLocation(), sys_file)) || GetProvider().a(sys_file)) {
                ExtraInfoMap native_properties = new ExtraInfoMap();
                native_properties.a("Verb", "SETAUTOCOMMIT");
                native_properties.a("AutoCommit", autocommit ? "true" : "false");

                string _stmt = Utilities.CombinePath(connection.GetSchemaLocation(), sys_file);
                ExecuteRows(null, null, 0, _stmt, native_properties, 0, ExecuteMode.ExecuteQuery);
            } else {
                if (inner != null) {
                    inner.SetAutoCommit(autocommit);
                }
            }
        }

        /// <summary>
        /// BeginTransaction, CommitTransaction and RollbackTransaction share this shape and differ
        /// only in the verb given to sys_transaction.rsd (BEGIN, COMMIT, ROLLBACK). When the script
        /// is absent the call defers to inner, and with neither the call does nothing.
        /// </summary>
        public override void BeginTransaction()
        {
            const string sys_file = "sys_transaction.rsd";

            if (Utilities.FileExists(Utilities.CombinePath(connection.GetSchemaLocation(), sys_file)) || GetProvider().a(sys_file)) {
                ExtraInfoMap native_properties = new ExtraInfoMap();
                native_properties.a("Verb", "BEGIN");

                string _stmt = Utilities.CombinePath(connection.GetSchemaLocation(), sys_file);
                ExecuteRows(null, null, 0, _stmt, native_properties, 0, ExecuteMode.ExecuteQuery);
            } else {
                if (inner != null) {
                    inner.BeginTransaction();
                }
            }
        }

        /// <summary>
        /// Same routing as BeginTransaction with the COMMIT verb; any rows the script returns are
        /// discarded.
        /// </summary>
        public override void CommitTransaction()
        {
            const string sys_file = "sys_transaction.rsd";

            if (Utilities.FileExists(Utilities.CombinePath(connection.GetSchemaLocation(), sys_file)) || GetProvider().a(sys_file)) {
                ExtraInfoMap native_properties = new ExtraInfoMap();
                native_properties.a("Verb", "COMMIT");

                string _stmt = Utilities.CombinePath(connection.GetSchemaLocation(), sys_file);
                ExecuteRows(null, null, 0, _stmt, native_properties, 0, ExecuteMode.ExecuteQuery);
            } else {
                if (inner != null) {
                    inner.CommitTransaction();
                }
            }
        }

        /// <summary>
        /// Same routing as BeginTransaction with the ROLLBACK verb.
        /// </summary>
        public override void RollbackTransaction()
        {
            const string sys_file = "sys_transaction.rsd";

            if (Utilities.FileExists(Utilities.CombinePath(connection.GetSchemaLocation(), sys_file)) || GetProvider().a(sys_file)) {
                ExtraInfoMap native_properties = new ExtraInfoMap();
                native_properties.a("Verb", "ROLLBACK");

                string _stmt = Utilities.CombinePath(connection.GetSchemaLocation(), sys_file);
                ExecuteRows(null, null, 0, _stmt, native_properties, 0, ExecuteMode.ExecuteQuery);
            } else {
                if (inner != null) {
                    inner.RollbackTransaction();
                }
            }
        }

        /// <summary>
        /// Unlike the setter, no script is consulted: the level comes from inner, or is -1 without
        /// it. -1 is the value of System.Data.IsolationLevel.Unspecified, which SetIsolationLevel
        /// maps to REPEATABLE READ when the transaction script exists.
        /// </summary>
        public override int GetIsolationLevel()
        {
            int result;
            if (inner != null) {
                result = inner.GetIsolationLevel();
            } else {
                result = -1;
            }
            return result;
        }

        /// <summary>
        /// The int is matched against System.Data.IsolationLevel values and turned into an SQL
        /// level name for the script; for example 4096 (ReadCommitted) becomes READ COMMITTED.
        /// Other values, such as Chaos or Snapshot, raise ConnectionException before the script
        /// runs. Without the script, level goes unchanged to inner, so that path does not reject
        /// those values here.
        /// </summary>
        public override void SetIsolationLevel(int level)
        {
            const string sys_file = "sys_transaction.rsd";

            if (Utilities.FileExists(Utilities.CombinePath(connection.GetSchemaLocation(), sys_file)) || GetProvider().a(sys_file)) {
                ExtraInfoMap native_properties = new ExtraInfoMap();
                native_properties.a("Verb", "SETISOLATIONLEVEL");

                switch (level) {
                    case (int)System.Data.IsolationLevel.ReadUncommitted:
                        native_properties.a("IsolationLevel", "READ UNCOMMITTED");
                        break;
                    // Unspecified shares the REPEATABLE READ case.
                    case (int)System.Data.IsolationLevel.Unspecified:
                    case (int)System.Data.IsolationLevel.RepeatableRead:
                        native_properties.a("IsolationLevel", "REPEATABLE READ");
                        break;
                    case (int)System.Data.IsolationLevel.Serializable:
                        native_properties.a("IsolationLevel", "SERIALIZABLE");
                        break;
                    case (int)System.Data.IsolationLevel.ReadCommitted:
                        native_properties.a("IsolationLevel", "READ COMMITTED");
                        break;
                    default:
                        // Thrown before ExecuteRows, so an unmatched level never reaches the
                        // script.
                        throw new NamedException("ConnectionException", ErrorFactory.f("Feature is not supported.", ""));
                }

                string _stmt = Utilities.CombinePath(connection.GetSchemaLocation(), sys_file);
                ExecuteRows(null, null, 0, _stmt, native_properties, 0, ExecuteMode.ExecuteQuery);
            } else {
                if (inner != null) {
                    inner.SetIsolationLevel(level);
                }
            }
        }

        /// <summary>
        /// Catalog names from inner come first, followed by the BaseCatalogName of each row from
        /// sys_catalogs.rsd. The script is required: when it is absent the method throws even if
        /// inner already supplied names.
        /// </summary>
        public override string[] GetCatalogs()
        {
            ExpressionList <string> catalogs = new ExpressionList<string>();

            if (inner != null) {
                string[] aikiant_cat = inner.GetCatalogs();

                // A null array from inner is treated as no catalogs, not as an error.
                if (aikiant_cat != null) {
                    foreach (string cat in aikiant_cat) {
                        catalogs.Add(cat);
                    }
                }
            }

            const string sys_file = "sys_catalogs.rsd";

            if (Utilities.FileExists(Utilities.CombinePath(connection.GetSchemaLocation(), sys_file)) || GetProvider().a(sys_file)) {
                string _stmt = Utilities.CombinePath(connection.GetSchemaLocation(), sys_file);
                // Runs in ExecuteDirect mode with no property map, so no filter is passed to the
                // script.
                ExpressionList<Binding> rs = ExecuteRows(null, null, 0, _stmt, null, 0, ExecuteMode.ExecuteDirect);

                if (rs != null) {
                    foreach (Binding row in rs) {
                        catalogs.Add(row.GetString("BaseCatalogName"));
                    }
                }
            } else {
                throw ErrorFactory.W("ConnectionException", "Invalid object name '{0}'.", sys_file);
            }
            return catalogs.ToTypedArray(typeof(string));
        }

        /// <summary>
        /// Works like GetCatalogs. Inner's SchemaInfo entries come first, then one entry for each
        /// sys_schemas.rsd row, built from BaseCatalogName, BaseSchemaName and the row's non-null
        /// values collected by ToExtraInfo. A null catalog sends no CatalogName to the script, and
        /// the method throws when the script is absent.
        /// </summary>
        public override SchemaInfo[] GetSchemas(string catalog)
        {
            ExpressionList<SchemaInfo> schemas = new ExpressionList<SchemaInfo>();

            if (inner != null) {
                SchemaInfo[] aikiant_schema = inner.GetSchemas(catalog);

                if (aikiant_schema != null) {
                    foreach (SchemaInfo schema in aikiant_schema) {
                        schemas.Add(schema);
                    }
                }
            }

            const string sys_file = "sys_schemas.rsd";

            if (Utilities.FileExists(Utilities.CombinePath(connection.GetSchemaLocation(), sys_file)) || GetProvider().a(sys_file)) {
                string _stmt = Utilities.CombinePath(connection.GetSchemaLocation(), sys_file);
                ExtraInfoMap native_properties = new ExtraInfoMap();
                if (catalog != null) {
                    native_properties.a("CatalogName", catalog);
                }

                ExpressionList<Binding> rs = ExecuteRows(null, null, 0, _stmt, native_properties, 0, ExecuteMode.ExecuteDirect);
                if (rs != null) {
                    foreach (Binding row in rs) {
                        ExtraInfoMap dv = ToExtraInfo(row);
                        schemas.Add(new SchemaInfo(row.GetString("BaseCatalogName"), row.GetString("BaseSchemaName"), dv));
                    }
                }
            } else {
                throw ErrorFactory.W("ConnectionException", "Invalid object name '{0}'.", sys_file);
            }
            return schemas.ToTypedArray(typeof(SchemaInfo));
        }

        /// <summary>
        /// When sys_tables.rsd is present it alone decides the answer, even if it returns no rows,
        /// because GetTablesFromScript then yields an empty array rather than null. Inner is asked
        /// only when the script is absent, and an empty array is the last resort.
        /// </summary>
        public override TableInfo[] GetTables(string catalog, string schema, string like)
        {
            TableInfo[] _tables = GetTablesFromScript(catalog, schema, like, ObjectKind.Table);

            if (_tables != null) {
                return _tables;

            } else if (inner != null) {
                return inner.GetTables(catalog, schema, like);

            } else {
                return new TableInfo[0];
            }
        }

        /// <summary>
        /// Mirrors GetTables through sys_views.rsd, with VIEW written as the type of each
        /// TableInfo.
        /// </summary>
        public override TableInfo[] GetViews(string catalog, string schema, string like)
        {
            TableInfo[] _tables = GetTablesFromScript(catalog, schema, like, ObjectKind.View);

            if (_tables != null) {
                return _tables;

            } else if (inner != null) {
                return inner.GetViews(catalog, schema, like);

            } else {
                return new TableInfo[0];
            }
        }

        /// <summary>
        /// Columns come from sys_tablecolumns.rsd, or from inner only when that script is absent.
        /// Afterwards a schema file is generated for this table when the GenerateSchemaFiles
        /// connection property equals OnUse, ignoring case, and _ignore_generateschemafiles is
        /// false. This happens whether or not any columns were found, and before the result is
        /// returned.
        /// </summary>
        public override ColumnInfo[] GetColumns(string catalog, string schema, string table)
        {
            ColumnInfo[] cols = GetColumnsFromScript(catalog, schema, table);

            if (null == cols) {
                if (inner != null) {
                    cols = inner.GetColumns(catalog, schema, table);
                }
            }

            // The flag keeps generation from starting again while it runs on this instance; the
            // finally clears it even when GenerateSchemaFile throws, so a later call can generate
            // again.
            if (!this.isGeneratingSchema) {
                try {
                    this.isGeneratingSchema = true;

                    string generate_sfd = connection.GetConnectionProperty("GenerateSchemaFiles");
                    bool ignore = connection.GetBooleanProperty("_ignore_generateschemafiles", false);

                    if (Utilities.EqualsIgnoreCase2("OnUse", generate_sfd) && !ignore) {
                        GenerateSchemaFile(catalog, schema, table);
                    }
                } finally {
                    this.isGeneratingSchema = false;
                }
            }

            // Never returns null: with neither source, an empty array comes back.
            if (cols != null) {
                return cols;

            } else {
                return new ColumnInfo[0];
            }
        }

        /// <summary>
        /// Each sys_indexes.rsd row describes one column of one index, and rows become IndexInfo
        /// entries in row order. There is no fallback to inner: when the script is absent the
        /// method throws MetaQueryException.
        /// </summary>
        public override IndexInfo[] GetIndexes(string catalog, string schema, string table)
        {
            ExpressionList<IndexInfo> aik_indexes = new ExpressionList<IndexInfo>();

            const string sys_file = "sys_indexes.rsd";

            if (Utilities.FileExists(Utilities.CombinePath(connection.GetSchemaLocation(), sys_file)) || GetProvider().a(sys_file)) {
                string _stmt = Utilities.CombinePath(connection.GetSchemaLocation(), sys_file);
                ExpressionList<Binding> rs = null;
                ExtraInfoMap native_properties = new ExtraInfoMap();

                if (catalog != null) {
                    native_properties.a("CatalogName", catalog);
                }
                if (schema != null) {
                    native_properties.a("SchemaName", schema);
                }
                if (table != null) {
                    native_properties.a("TableName", table);
                }

                rs = ExecuteRows(null, null, 0, _stmt, native_properties, 0, ExecuteMode.ExecuteQuery);

                // Catalog and schema names from the row replace the connection's own only when the
                // provider options report multiple schemas or catalogs; a schema name is taken
                // from the row only under SupportsMultipleSchemas.
                bool supports_schema = MySqlDbOptions.optionBuilder.GetConfigAsBoolean(DbOptions.SupportsMultipleSchemas);
                bool supports_catalog = MySqlDbOptions.optionBuilder.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs);
                TypedHashtable<string, int> index_ordinals = new TypedHashtable<string, int>();
                int ordinal = 0;

                foreach (Binding row in rs) {
                    string cat = connection.GetCatalogName();
                    string sch = connection.GetSchemaName();

                    if (supports_schema || supports_catalog) {
                        if (row.GetString("BaseCatalogName") != null) {
                            cat = row.GetString("BaseCatalogName");
                        }
                        if (supports_schema && row.GetString("BaseSchemaName") != null) {
                            sch = row.GetString("BaseSchemaName");
                        }
                    }

                    // table carries over between iterations, so a row without TableName keeps the
                    // name from the previous row or, for the first row, the caller's argument.
                    if (row.GetString("TableName") != null) {
                        table = row.GetString("TableName");
                    }

                    string column_name = row.GetString("ColumnName");
                    string index_name = row.GetString("IndexName");
                    // IndexType is read through Utilities.ParseInt with 3 as its second argument;
                    // IsKey and IsUnique are parsed with false as theirs.
                    int index_type = Utilities.ParseInt(row.GetString("IndexType"), 3);

                    bool iskey = Utilities.ParseBool(row.GetString("IsKey"), false);
                    bool isunique = Utilities.ParseBool(row.GetString("IsUnique"), false);

                    // An index without a name is named after its column, so column Id gives
                    // Id_Index.
                    if (Utilities.IsNullOrEmpty(index_name)) {
                        index_name = column_name + "_Index";
                    }

                    // index_ordinals counts columns for each index name to give each column its
                    // position. For example, rows (PK, Id), (PK, Code) and (IX, Name) get ordinals
                    // 1, 2 and 1: PK is found with 1 stored and advances to 2, while IX starts
                    // again at 1.
                    if (index_ordinals.Contains(index_name)) {
                        ordinal = index_ordinals.Get(index_name) + 1;
                    } else {
                        ordinal = 1;
                    }

                    index_ordinals.Replace(index_name, ordinal);

                    ExtraInfoMap dv = new ExtraInfoMap();
                    // ordinal++ passes the current value. The increment does not carry to the next
                    // row, because ordinal is recomputed from the map in each iteration. The
                    // direction is fixed at A and the extra info map is empty.
                    aik_indexes.Add(new IndexInfo(
                        GetCatalogOrDefault(cat), GetSchemaOrDefault(sch), table,
                        index_name, column_name,
                        isunique, iskey, index_type, "A",
                        ordinal++,
                        dv)
                    );
                }

            } else {
                throw new MetaQueryException("Get_indexes is not supported.");
            }
            
            return aik_indexes.ToTypedArray(typeof(IndexInfo));
        }

        /// <summary>
        /// Script rows come first and inner's procedures are appended after them. Unlike
        /// GetCatalogs, an absent sys_sps.rsd is not an error and leaves only inner's results. like
        /// is sent to the script as ProcedureName but is not applied to the rows here.
        /// </summary>
        public override SpInfo[] GetProcedures(string catalog, string schema, string like)
        {
            ExpressionList<SpInfo> procedures = new ExpressionList<SpInfo>();

            const string sys_file = "sys_sps.rsd";

            if (Utilities.FileExists(Utilities.CombinePath(connection.GetSchemaLocation(), sys_file)) || GetProvider().a(sys_file)) {
                string _stmt = Utilities.CombinePath(connection.GetSchemaLocation(), sys_file);
                ExpressionList<Binding> rs = null;
                ExtraInfoMap native_properties = new ExtraInfoMap();

                if (catalog != null) {
                    native_properties.a("CatalogName", catalog);
                }
                if (schema != null) {
                    native_properties.a("SchemaName", schema);
                }
                if (like != null) {
                    native_properties.a("ProcedureName", like);
                }

                rs = ExecuteRows(null, null, 0, _stmt, native_properties, 0, ExecuteMode.ExecuteQuery);

                foreach (Binding row in rs) {
                    string p_cat = row.GetString("BaseCatalogName");
                    string p_schema = row.GetString("BaseSchemaName");
                    string p_name = row.GetString("ProcedureName");
                    string p_type = row.GetString("ProcedureType");

                    // An empty or null ProcedureType defaults to PROCEDURE.
                    if (Utilities.IsNullOrEmpty(p_type)) {
                        p_type = "PROCEDURE";
                    }

                    string p_desc = row.GetString("Description");
                    // A row is kept when the caller gave no catalog, the row has none, or
                    // StringUtil.n holds for the pair. The schema test works the same way, and
                    // both must pass.
                    bool b_type = (catalog == null || p_cat == null || StringUtil.n(catalog, p_cat));
                    bool b_schema = (schema == null || p_schema == null || StringUtil.n(schema, p_schema));

                    if (b_type && b_schema) {
                        ExtraInfoMap dv = ToExtraInfo(row);
                        procedures.Add(new SpInfo(
                            GetCatalogOrDefault(p_cat), GetSchemaOrDefault(p_schema),
                            p_name, p_type,
                            p_desc, dv)
                        );
                    }
                }
            }

            if (inner != null) {
                SpInfo[] aikiant_sp = inner.GetProcedures(catalog, schema, like);

                if (aikiant_sp != null) {
                    foreach (SpInfo sp in aikiant_sp) {
                        procedures.Add(sp);
                    }
                }
            }

            return procedures.ToTypedArray(typeof(SpInfo));
        }

        /// <summary>
        /// Reads parameters from the same sys_sps.rsd script as GetProcedures and always sends
        /// ProcedureName, even when procedure is null. Rows with an empty ProcedureName are
        /// skipped, and ordinals count only the kept rows, starting at 0: rows for p, an empty
        /// name, and p get ordinals 0 and 1. Without the script, inner answers, or an empty array
        /// is returned.
        /// </summary>
        public override SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
        {
            const string sys_file = "sys_sps.rsd";

            if (Utilities.FileExists(Utilities.CombinePath(connection.GetSchemaLocation(), sys_file)) || GetProvider().a(sys_file)) {
                ExtraInfoMap native_properties = new ExtraInfoMap();
                Binding info = ReaderFactory.CreateReader();
                info.SetStringField("description", "Stored procedure listing from sys script.");

                string _stmt = Utilities.CombinePath(connection.GetSchemaLocation(), sys_file);

                native_properties.a("ProcedureName", procedure);
                if (catalog != null) {
                    native_properties.a("CatalogName", catalog);
                }
                if (schema != null) {
                    native_properties.a("SchemaName", schema);
                }

                ExpressionList<Binding> rs = ExecuteRows(null, null, 0, _stmt, native_properties, 0, ExecuteMode.ExecuteQuery);
                int ordinal = 0;

                ExpressionList<SpParameterInfo> aik_sps = new ExpressionList<SpParameterInfo>();
                foreach (Binding row in rs) {
                    string p_cat = row.GetString("BaseCatalogName");
                    string p_schema = row.GetString("BaseSchemaName");
                    string procedure_name = row.GetString("ProcedureName");

                    if (!Utilities.IsNullOrEmpty(procedure_name)) {

                        string param_name = row.GetString("ParameterName");
                        string direction = row.GetString("Direction");
                        string aikiant_type_name = row.GetString("SystemDataType");
                        string length = row.GetString("ColumnSize");

                        // A missing ColumnSize becomes the text 2000 before CreateSpParameter sees
                        // it; NumericScale is passed through unchanged, null included.
                        if (Utilities.IsNullOrEmpty(length)) {
                            length = "2000";
                        }

                        string scale = row.GetString("NumericScale");
                        string desc = row.GetString("Description");

                        ExtraInfoMap col_props = ToExtraInfo(row);

                        aik_sps.Add(SqlMetadataHelper.CreateSpParameter(
                            GetCatalogOrDefault(p_cat), GetSchemaOrDefault(p_schema),
                            procedure_name, param_name, direction,
                            aikiant_type_name, length, scale, desc,
                            ordinal++, col_props)
                        );
                    }
                }

                return aik_sps.ToTypedArray(typeof(SpParameterInfo));
            } else {
                if (inner != null) {
                    return inner.GetProcedureParameters(catalog, schema, procedure);
                } else {
                    return new SpParameterInfo[0];
                }
            }
        }

        /// <summary>
        /// Parses and dispatches one statement. DDL goes to the private Execute*Table methods, and
        /// anything else goes to ExecuteInternal with a sys_data.rsd or sys_call.rsd script. A null
        /// result from any path, such as a DDL method finding no sys_tables.rsd, is handed to inner
        /// with the original arguments; with no inner, null is returned.
        /// </summary>
        public override IResultSet ExecuteQuery(SQLQuery query, QueryParameterCollection parameters, int options)
        {
            IResultSet result = null;
            SqlParser stmt = query.GetQuery();

            // Unless CacheFlags.HasBitTwo reports that bit in options, parameters are first bound
            // into the parsed statement, using the PreferredDateFormats option or, if it is unset,
            // an empty array.
            if (!CacheFlags.HasBitTwo(options)) {
                SchemaHelper.BindParameters(stmt, parameters, MySqlDbOptions.optionBuilder.GetConfigAsStringArray(DbOptions.PreferredDateFormats, new string[0]));
            }

            // create table handled by sys_tables
            if (stmt.GetCreateTable() != null) {
                result = ExecuteCreateTable(query);

            } else if (stmt.GetDrop() != null) {
                // The checks run in the order CREATE, DROP, ALTER, and the first match decides the
                // route.
                result = ExecuteDropTable(query);

            } else if (stmt.GetAlterTable() != null) {
                result = ExecuteAlterTable(query);

            } else {
                int command_type = query.GetCommandType();
                // The target table name is derived from the parsed statement and the command type.
                // A name that SqlUtilities.IsDeletedTable flags has its suffix removed by
                // StripTableSuffix, so the script receives the base table name.
                string virtual_table = DataAccessBase.GetTableName2(stmt, command_type);

                if (EvdeFen.Sql.SqlUtilities.IsDeletedTable(virtual_table)) {
                    virtual_table = SqlMetadataHelper.StripTableSuffix(virtual_table);
                }

                // Only command type 1 without a stored-procedure call counts as a plain query and
                // uses sys_data.rsd; every other combination uses sys_call.rsd. Both are full
                // paths under the schema location, unlike the bare names the DDL helpers pass to
                // ExecuteRows.
                bool is_plain_query = (command_type == 1 && !stmt.IsStoredProcedure());

                string sys_file;
                if (is_plain_query) {
                    sys_file = Utilities.CombinePath(connection.GetSchemaLocation(), "sys_data.rsd");
                } else {
                    sys_file = Utilities.CombinePath(connection.GetSchemaLocation(), "sys_call.rsd");
                }

                // ParameterBuilder turns the statement and parameters into script inputs, and
                // Table adds the resolved table name to them.
                ExtraInfoMap native_properties = new ParameterBuilder(connection).Build(stmt, command_type, parameters);
                native_properties.a("Table", virtual_table);

                result = this.ExecuteInternal(query, parameters, options, sys_file, native_properties);
            }

            if (result == null) {
                if (inner != null) {
                    result = inner.ExecuteQuery(query, parameters, options);
                }
            }

            return result;
        }

        /// <summary>
        /// Inner is tested first, so its failure propagates before the script runs. The script's
        /// rows are not examined: success means only that running sys_connect.rsd did not throw. An
        /// absent script raises error 600 even when inner passed.
        /// </summary>
        public override void TestConnection()
        {
            if (inner != null) {
                inner.TestConnection();
            }

            const string sys_file = "sys_connect.rsd";

            if (Utilities.FileExists(Utilities.CombinePath(connection.GetSchemaLocation(), sys_file)) || GetProvider().a(sys_file)) {
                string _stmt = Utilities.CombinePath(connection.GetSchemaLocation(), sys_file);
                ExecuteRows(null, null, 0, _stmt, null, 0, ExecuteMode.ExecuteDirect);
            } else {
                throw ErrorFactory.W("600", "This provider does not support testing connections.");
            }
        }

        /// <summary>
        /// Connection runs in a fixed order. Inner connects first. Then sys_connect.rsd runs if
        /// UseConnectionPooling is on and the script exists. Last, schema files for all tables and
        /// views are generated when GenerateSchemaFiles equals OnStart and
        /// _ignore_generateschemafiles is false. Unlike TestConnection, an absent script is not an
        /// error here.
        /// </summary>
        public override void Connect()
        {
            if (inner != null) {
                inner.Connect();
            }

            if (MySqlDbOptions.optionBuilder.GetConfigAsBoolean(DbOptions.UseConnectionPooling)) {
                const string sys_file = "sys_connect.rsd";

                if (Utilities.FileExists(Utilities.CombinePath(connection.GetSchemaLocation(), sys_file)) || GetProvider().a(sys_file)) {
                    string _stmt = Utilities.CombinePath(connection.GetSchemaLocation(), sys_file);
                    ExecuteRows(null, null, 0, _stmt, null, 0, ExecuteMode.ExecuteDirect);
                }
            }

            // Guarded like GetColumns; if GetColumns on this instance is reached while
            // GenerateSchemaFiles runs, the set flag stops it from generating a file of its own.
            if (!this.isGeneratingSchema) {
                try {
                    this.isGeneratingSchema = true;

                    string generate_sfd = connection.GetConnectionProperty("GenerateSchemaFiles");
                    bool ignore = connection.GetBooleanProperty("_ignore_generateschemafiles", false);

                    if (Utilities.EqualsIgnoreCase2("OnStart", generate_sfd) && !ignore) {
                        GenerateSchemaFiles(null, null);
                    }
                } finally {
                    this.isGeneratingSchema = false;
                }
            }
        }

        /// <summary>
        /// Inner disconnects first and is not wrapped in the try, so its exceptions propagate.
        /// Failures of sys_disconnect.rsd are caught and passed through ErrorFormatter.k to
        /// connection.SetAttribute with 0, so Disconnect does not throw for them.
        /// </summary>
        public override void Disconnect()
        {
            if (inner != null) {
                inner.Disconnect();
            }

            try {
                const string sys_file = "sys_disconnect.rsd";

                if (Utilities.FileExists(Utilities.CombinePath(connection.GetSchemaLocation(), sys_file)) || GetProvider().a(sys_file)) {
                    string _stmt = Utilities.CombinePath(connection.GetSchemaLocation(), sys_file);
                    ExtraInfoMap native_properties = new ExtraInfoMap();
                    // Uses an empty property map and the Disconnect mode rather than ExecuteQuery.
                    ExecuteRows(null, null, 0, _stmt, native_properties, 0, ExecuteMode.Disconnect);
                }
            } catch (Exception ex) {
                connection.SetAttribute(ErrorFormatter.k(ex), 0);
            }
        }

        #endregion

        #region Virtual methods

        /// <summary>
        /// Declared protected virtual so a subclass can change how non-DDL statements run.
        /// ExecuteQuery calls it through this, and this version passes every argument unchanged to
        /// the base implementation.
        /// </summary>
        protected virtual IResultSet ExecuteInternal(SQLQuery query, QueryParameterCollection parameters, int options, string sys_file, ExtraInfoMap native_properties)
        {
            IResultSet result = base.ExecuteInternal(query, parameters, options, sys_file, native_properties);
            return result;
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Turns script rows for one table into ColumnInfo values. Visible columns take ordinals 0,
        /// 1, and so on in row order, and hidden columns follow them: rows A (visible), H (hidden)
        /// and B (visible) give A 0, B 1 and H 2. With include_hidden false, hidden rows are
        /// dropped, and an empty rs gives an empty array.
        /// </summary>
        internal ColumnInfo[] BuildColumnInfos(string table_name, ExpressionList<Binding> rs, bool include_hidden)
        {
            ExpressionList<ColumnInfo> infos = new ExpressionList<ColumnInfo>();
            ExpressionList<ColumnInfo> aikiant_hidden = new ExpressionList<ColumnInfo>();

            int ordinal = 0;

            bool supports_multiple_schemas = MySqlDbOptions.optionBuilder.GetConfigAsBoolean(DbOptions.SupportsMultipleSchemas);
            bool supports_multiple_catalogs = MySqlDbOptions.optionBuilder.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs);

            bool normalize_schema = connection.GetBooleanProperty("Normalizeschema", false);

            for (int i = 0; i < rs.GetCount(); i++) {
                Binding _row = rs.GetAt(i);

                string data_type = _row.GetString("SystemDataType");
                // ResolveColumnType converts the SystemDataType text before length and scale are
                // worked out, so FormatValue and ResolveScale see the converted type.
                data_type = ResolveColumnType(data_type);

                string scale = _row.GetString("NumericScale");

                // The scale is the first non-null value of NumericScale, decimal_digits and scale,
                // in that order.
                if (scale == null) {
                    scale = _row.GetString("NumericScale");
                }
                if (scale == null) {
                    scale = _row.GetString("decimal_digits");
                }
                if (scale == null) {
                    scale = _row.GetString("scale");
                }

                string length = _row.GetString("ColumnSize");

                // The length is formatted for the data type first, and ResolveScale then works
                // from the formatted length.
                length = FormatValue(length, data_type);

                scale = DataAccessBase.ResolveScale(length, scale, data_type);

                string is_nullable = _row.GetString("IsNullable");

                // IsNullable falls back to the lower-case is_nullable column; the text is passed
                // on without being parsed here.
                if (is_nullable == null) {
                    is_nullable = _row.GetString("is_nullable");
                }

                string base_table_name;

                // Take BaseTableName if supported
                if (supports_multiple_schemas || supports_multiple_catalogs) {
                    base_table_name = _row.GetString("TableName");
                    if (Utilities.IsNullOrEmpty(base_table_name)) {
                        base_table_name = table_name;
                    }
                } else {
                    // Otherwise use the provided table_name
                    base_table_name = table_name;
                }

                string owned_by_db = _row.GetString("IsOwnedByDB");
                // A column is hidden when IsHidden parses true. With the Normalizeschema
                // connection property on, it is also hidden when a non-empty Normalized value
                // parses false; ParseBool is given true as its second argument there.
                bool isHidden = Utilities.ParseBool(_row.GetString("IsHidden"), false);

                // Normalize hidden columns.
                if (!isHidden && normalize_schema) {
                    string normalized = _row.GetString("Normalized");

                    if (!Utilities.IsNullOrEmpty(normalized) && !Utilities.ParseBool(normalized, true)) {
                        isHidden = true;
                    }
                }

                // Skipped rows use up no ordinal.
                if (!include_hidden && isHidden) {
                    continue;
                }

                string colname = _row.GetString("ColumnName");

                // With upper-case identifiers, the column and table names are upper-cased here; a
                // non-null TableName or ColumnName in the row replaces them again further down.
                if (connection.IsUpperCaseIdentifiers()) {
                    if (colname != null) {
                        colname = colname.ToUpper();
                    }
                    if (base_table_name != null) {
                        base_table_name = base_table_name.ToUpper();
                    }
                }

                // Catalog and schema default to the connection's own and are replaced by row
                // values only under the provider options, as in GetIndexes.
                string cat = connection.GetCatalogName();
                string sch = connection.GetSchemaName();

                // Take BaseCatalogName and BaseSchemaName if supported
                if (supports_multiple_schemas || supports_multiple_catalogs) {
                    if (_row.GetString("BaseCatalogName") != null) {
                        cat = _row.GetString("BaseCatalogName");
                    }

                    if (supports_multiple_schemas && _row.GetString("BaseSchemaName") != null) {
                        sch = _row.GetString("BaseSchemaName");
                    }
                }

                // A non-null TableName in the row wins at this point, whichever branch above set
                // base_table_name.
                if (_row.GetString("TableName") != null) {
                    base_table_name = _row.GetString("TableName");
                }

                if (_row.GetString("ColumnName") != null) {
                    colname = _row.GetString("ColumnName");
                }

                bool iskey = Utilities.ParseBool(_row.GetString("IsKey"), false);
                bool isreadonly = Utilities.ParseBool(_row.GetString("IsReadOnly"), false);
                bool isdbgenerated = Utilities.ParseBool(_row.GetString("IsDBGenerated"), false);

                bool isautoincrement = Utilities.ParseBool(_row.GetString("IsAutoIncrement"), false);

                string desc = _row.GetString("Description");
                string strproperties = _row.GetString("Properties");
                string reference = _row.GetString("references");

                ExtraInfoMap extra = ToExtraInfo(_row);

                // Visible columns are built at once with the next ordinal; hidden ones are held
                // with ordinal 0 and rebuilt after the loop.
                if (!isHidden) {
                    infos.Add(SqlMetadataHelper.BuildColumn(
                        cat, sch, base_table_name, colname,
                        length, ordinal++,
                        data_type, iskey, isreadonly, is_nullable,
                        desc, strproperties, scale, isdbgenerated, owned_by_db, isHidden, isautoincrement,
                        reference, extra));
                } else {
                    aikiant_hidden.Add(SqlMetadataHelper.BuildColumn(
                        cat, sch, base_table_name, colname,
                        length, 0,
                        data_type, iskey, isreadonly, is_nullable,
                        desc, strproperties, scale, isdbgenerated, owned_by_db, isHidden, isautoincrement,
                        reference, extra));
                }
            }

            // Rebuilding gives hidden columns ordinals after every visible one. Values are read
            // back from each ColumnInfo and turned into text again through IntToString and
            // ToTrueFalseString. Properties are passed as an empty string, and the hidden flag is
            // set to true.
            foreach (ColumnInfo ci in aikiant_hidden) {
                infos.Add(SqlMetadataHelper.BuildColumn(
                    ci.GetCatalogName(), ci.GetSchemaName(), ci.GetTableName(), ci.GetColumnName(),
                    Utilities.IntToString(ci.GetColumnSize()), ordinal++,
                    Utilities.IntToString(ci.GetDataType()), ci.GetIsKey(), ci.GetIsReadonly(), Utilities.ToTrueFalseString(ci.GetIsNullable()),
                    ci.GetDescription(), "", Utilities.IntToString(ci.GetScale()), ci.GetIsDbGenerated(), Utilities.ToTrueFalseString(ci.GetIsOwnedByDB()), true, ci.GetIsAutoIncrement(),
                    ci.GetReference(), ci.GetExtraInfo()));
            }

            return infos.ToTypedArray(typeof(ColumnInfo));
        }

        #endregion

        #region Private functions

        /// <summary>
        /// Returns null only when sys_tablecolumns.rsd is absent, which is what lets GetColumns ask
        /// inner. With the script present, TableName is always sent, catalog and schema only when
        /// given, and hidden columns are included. When the offline connection property is true the
        /// script does not run, rs stays empty and an empty array comes back, so inner is not
        /// consulted.
        /// </summary>
        private ColumnInfo[] GetColumnsFromScript(string catalog, string schema, string table)
        {
            ExpressionList<Binding> rs = new ExpressionList<Binding>();

            const string sys_file = "sys_tablecolumns.rsd";

            if (Utilities.FileExists(Utilities.CombinePath(connection.GetSchemaLocation(), sys_file)) || GetProvider().a(sys_file)) {
                string _stmt = Utilities.CombinePath(connection.GetSchemaLocation(), sys_file);
                ExtraInfoMap native_properties = new ExtraInfoMap();

                native_properties.a("TableName", table);

                if (catalog != null) {
                    native_properties.a("CatalogName", catalog);
                }
                if (schema != null) {
                    native_properties.a("SchemaName", schema);
                }

                // rs was just created empty, so only the offline property decides whether the
                // script runs.
                if (rs.GetCount() == 0 && !connection.GetBooleanProperty("offline", false)) {
                    rs = ExecuteRows(null, null, 0, _stmt, native_properties, 0, ExecuteMode.ExecuteQuery);
                }

                return this.BuildColumnInfos(table, rs, true);

            } else {
                return null;
            }
        }

        /// <summary>
        /// ObjectKind.View selects sys_views.rsd and the VIEW type; every other kind selects
        /// sys_tables.rsd and TABLE. Returns null only when the chosen script is absent. Otherwise
        /// it returns the rows that pass the catalog and schema tests, possibly none.
        /// </summary>
        private TableInfo[] GetTablesFromScript(string catalog, string schema, string like, ObjectKind type)
        {
            string sys_file;
            string sys_type;

            if (type == ObjectKind.View) {
                sys_file = "sys_views.rsd";
                sys_type = "VIEW";
            } else {
                sys_file = "sys_tables.rsd";
                sys_type = "TABLE";
            }

            if (Utilities.FileExists(Utilities.CombinePath(connection.GetSchemaLocation(), sys_file)) || GetProvider().a(sys_file)) {
                string _stmt = Utilities.CombinePath(connection.GetSchemaLocation(), sys_file);

                ExtraInfoMap native_properties = new ExtraInfoMap();
                if (catalog != null) {
                    native_properties.a("CatalogName", catalog);
                }

                if (schema != null) {
                    native_properties.a("SchemaName", schema);
                }

                if (like != null) {
                    native_properties.a("TableName", like);
                }

                ExpressionList<Binding> rs = null;

                ExpressionList<TableInfo> result = new ExpressionList<TableInfo>();

                // rs is null at this point, so the script runs on every call.
                if (rs == null || rs.GetCount() < 1) {
                    rs = ExecuteRows(null, null, 0, _stmt, native_properties, 0, ExecuteMode.ExecuteQuery);
                }

                ExtraInfoMap table_props = new ExtraInfoMap();
                // Table names listed in the ReplicationSkipGetDeleted option are lower-cased into
                // table_props, so the test on each row ignores case.
                string[] skip_get_deleted = MySqlDbOptions.optionBuilder.GetConfigAsStringArray(DbOptions.ReplicationSkipGetDeleted);
                foreach (string table in skip_get_deleted) {
                    table_props.a(table.ToLower(), true);
                }

                foreach (Binding row in rs) {
                    string base_cat = row.GetString("BaseCatalogName");
                    string base_sch = row.GetString("BaseSchemaName");
                    string name = row.GetString("TableName");
                    string desc = row.GetString("Description");
                    bool isHidden = Utilities.ParseBool(row.GetString("IsHidden"), false);

                    // The catalog and schema filters work as in GetProcedures: a null on either
                    // side passes, otherwise StringUtil.n must hold for the pair.
                    bool b_catalog = (catalog == null || base_cat == null || StringUtil.n(catalog, base_cat));
                    bool b_schema = (schema == null || base_sch == null || StringUtil.n(schema, base_sch));

                    if (b_catalog && b_schema) {
                        ExtraInfoMap dv = ToExtraInfo(row);

                        // Check skip get deleted settings.
                        bool get_deleted = Utilities.ParseBool(row.GetString("SupportGetDeleted"), true);

                        // The row's SupportGetDeleted value, parsed with true as the second
                        // argument, is forced to false for tables named in the option. For
                        // example, if the option lists Orders and a row names ORDERS, both
                        // lower-case to orders, so the row's extra info gets supportgetdeleted set
                        // to false.
                        if (get_deleted) {
                            string lcase_table = Utilities.ToLowerInvariant(name);
                            if (table_props.ContainsKey(lcase_table)) {
                                get_deleted = false;
                            }
                        }

                        dv.a(("SupportGetDeleted").ToLower(), get_deleted ? "true" : "false");

                        // The type string comes from the script choice above, not from the row.
                        result.Add(new TableInfo(GetCatalogOrDefault(base_cat), GetSchemaOrDefault(base_sch), name, sys_type, null, desc, isHidden, dv));
                    }
                }

                return result.ToTypedArray(typeof(TableInfo));
            } else {
                return null;
            }
        }

        /// <summary>
        /// Runs CREATE TABLE through sys_tables.rsd. It returns an empty reader on success, and
        /// null when the script is absent so ExecuteQuery can try inner. The inputs are the table
        /// name, the original SQL text and the column definition lists. When the SupportDDL option
        /// is off, the script must list post among its methods, and the table must not exist yet
        /// unless IF NOT EXISTS was given, in which case nothing runs.
        /// </summary>
        private ResultSetBase ExecuteCreateTable(SQLQuery query)
        {
            SqlParser stmt = query.GetQuery();

            string sys_file = "sys_tables.rsd";
            string file = Utilities.CombinePath(connection.GetSchemaLocation(), sys_file);

            // The full path is used only for this presence test; sys_file stays a bare name when
            // handed to ExecuteFile and ExecuteRows.
            if (new FileHandle(file).IsPresent() || GetProvider().a(sys_file)) {
                SqlCreateTableStatement create_stmt = stmt.GetCreateTable();
                ExtraInfoMap props = new ExtraInfoMap();

                props.a("table", create_stmt.GetTableName());
                props.a("query", stmt.GetOriginal());

                AddColumnDefinitions(props, create_stmt.GetColumnDefinitions(), false);

                if (!MySqlDbOptions.optionBuilder.GetConfigAsBoolean(DbOptions.SupportDDL)) {
                    // The first row returned by ExecuteFile supplies info:methods, which is
                    // lower-cased before the search, so POST and Post pass as well.
                    ExpressionList<Binding> rs = ExecuteFile(sys_file, true);
                    Binding _row = rs.GetAt(0);

                    string methods = _row.GetString("info:methods");

                    if (methods == null || !methods.ToLower().Contains("post")) {
                        throw ErrorFactory.W("ExecuteException", "The query cannot be executed: [CREATE TABLE] is not supported.");
                    }

                    // This existence check passes null catalog and schema, so only the table name
                    // is given; the drop and alter checks pass the catalog and schema of the
                    // parsed table.
                    TableInfoList ba = connection.GetTableSet(null, null, create_stmt.GetTableName());
                    int ret = ba.Count();

                    // For example, CREATE TABLE IF NOT EXISTS for a table that GetTableSet already
                    // finds returns an empty reader without running the script; the same statement
                    // without IF NOT EXISTS throws.
                    if (ret > 0) {
                        if (create_stmt.GetCreateIfNotExists()) {
                            return new EmptyDataReader(0);
                        } else {
                            throw ErrorFactory.W("ExecuteException", "The table [{0}] already exists.", create_stmt.GetTableName());
                        }
                    }
                }

                SQLQuery custom_query = new SQLQuery(stmt, 1);

                // The parsed statement is wrapped in a new SQLQuery with command type 1 and run in
                // ExecuteUpdate mode; create passes 1 where drop passes 3 and alter passes 2.
                ExecuteRows(custom_query, null, 0, sys_file, props, 1, ExecuteMode.ExecuteUpdate);

                return new EmptyDataReader(0);
            } else {
                return null;
            }
        }

        /// <summary>
        /// Same flow as ExecuteCreateTable for DROP TABLE, but no column lists are sent and the
        /// methods list must contain delete. The existence check is reversed: a table that is not
        /// found returns an empty reader under IF EXISTS and throws otherwise.
        /// </summary>
        private ResultSetBase ExecuteDropTable(SQLQuery query)
        {
            SqlParser stmt = query.GetQuery();

            string sys_file = "sys_tables.rsd";
            string file = Utilities.CombinePath(connection.GetSchemaLocation(), sys_file);

            if (new FileHandle(file).IsPresent() || GetProvider().a(sys_file)) {
                SqlDropStatement drop_stmt = stmt.GetDrop();
                ExtraInfoMap props = new ExtraInfoMap();

                props.a("table", drop_stmt.GetTableName());
                props.a("query", stmt.GetOriginal());

                if (!MySqlDbOptions.optionBuilder.GetConfigAsBoolean(DbOptions.SupportDDL)) {
                    ExpressionList<Binding> rs = ExecuteFile(sys_file, true);
                    Binding _row = rs.GetAt(0);

                    string methods = _row.GetString("info:methods");

                    if (methods == null || !methods.ToLower().Contains("delete")) {
                        throw ErrorFactory.W("ExecuteException", "The query cannot be executed: [DROP TABLE] is not supported.");
                    }

                    SqlTable virtual_table = drop_stmt.GetTable();

                    TableInfoList ba = connection.GetTableSet(virtual_table.GetCatalog(), virtual_table.GetSchema(), virtual_table.GetName());
                    int ret = ba.Count();

                    if (ret <= 0) {
                        if (drop_stmt.GetDropIfExist()) {
                            return new EmptyDataReader(0);
                        } else {
                            throw ErrorFactory.W("ExecuteException", "The table [{0}] does not exist.", drop_stmt.GetTableName());
                        }
                    }
                }

                SQLQuery custom_query = new SQLQuery(stmt, 1);

                ExecuteRows(custom_query, null, 0, sys_file, props, 3, ExecuteMode.ExecuteUpdate);

                return new EmptyDataReader(0);
            } else {
                return null;
            }
        }

        /// <summary>
        /// Same flow for ALTER TABLE: merge must be among the script's methods, and the table must
        /// exist unless IF EXISTS was given. The alter option is sent as text, and the column
        /// definitions are sent with the MIROREL type conversion skipped for DROP COLUMN.
        /// </summary>
        private ResultSetBase ExecuteAlterTable(SQLQuery query)
        {
            SqlParser stmt = query.GetQuery();

            string sys_file = "sys_tables.rsd";
            string file = Utilities.CombinePath(connection.GetSchemaLocation(), sys_file);

            if (new FileHandle(file).IsPresent() || GetProvider().a(sys_file)) {
                SqlAlterTableStatement alter_stmt = stmt.GetAlterTable();
                ExtraInfoMap props = new ExtraInfoMap();

                props.a("table", alter_stmt.GetTableName());
                props.a("query", stmt.GetOriginal());

                AlterTableAction action = alter_stmt.GetAlterTableAction() as AlterTableAction;

                // Only add, alter and drop column are named; any other option leaves alteroption
                // unset and still runs.
                switch (action.GetAlterOption()) {
                    case SqlAlterOptions.ADD_COLUMN:
                        props.a("alteroption", "ADD COLUMN");
                        break;
                    case SqlAlterOptions.ALTER_COLUMN:
                        props.a("alteroption", "ALTER COLUMN");
                        break;
                    case SqlAlterOptions.DROP_COLUMN:
                        props.a("alteroption", "DROP COLUMN");
                        break;
                }

                AddColumnDefinitions(props, action.GetColumnDefinitions(), action.GetAlterOption() == SqlAlterOptions.DROP_COLUMN);

                if (!MySqlDbOptions.optionBuilder.GetConfigAsBoolean(DbOptions.SupportDDL)) {
                    ExpressionList<Binding> rs = ExecuteFile(sys_file, true);
                    Binding _row = rs.GetAt(0);

                    string methods = _row.GetString("info:methods");

                    if (methods == null || !methods.ToLower().Contains("merge")) {
                        throw ErrorFactory.W("ExecuteException", "The query cannot be executed: [ALTER TABLE] is not supported.");

                    }

                    SqlTable virtual_table = alter_stmt.GetTable();

                    TableInfoList ba = connection.GetTableSet(virtual_table.GetCatalog(), virtual_table.GetSchema(), virtual_table.GetName());
                    int ret = ba.Count();

                    if (ret <= 0) {
                        if (alter_stmt.HasIfExists()) {
                            return new EmptyDataReader(0);
                        } else {
                            throw ErrorFactory.W("ExecuteException", "The table [{0}] does not exist.", alter_stmt.GetTableName());
                        }
                    }
                }

                SQLQuery custom_query = new SQLQuery(stmt, 1);

                ExecuteRows(custom_query, null, 0, sys_file, props, 2, ExecuteMode.ExecuteUpdate);

                return new EmptyDataReader(0);
            } else {
                return null;
            }
        }

        /// <summary>
        /// Splits the definitions into parallel lists with one entry per column in statement order,
        /// so index i of every list describes the same column, and booleans become the text true or
        /// false. A null collection adds nothing, leaving the map with only table and query.
        /// </summary>
        private static void AddColumnDefinitions(ExtraInfoMap props, SqlCollection<SqlColumnDefinition> coldefs, bool isDropColumn)
        {
            if (coldefs != null) {
                ExpressionList<string> col_names = new ExpressionList<string>();
                ExpressionList<string> data_types = new ExpressionList<string>();
                ExpressionList<string> mirorel_data_types = new ExpressionList<string>();
                ExpressionList<string> iskey = new ExpressionList<string>();
                ExpressionList<string> max_length = new ExpressionList<string>();
                ExpressionList<string> scale = new ExpressionList<string>();
                ExpressionList<string> isnullable = new ExpressionList<string>();
                ExpressionList<string> defaults = new ExpressionList<string>();
                ExpressionList<string> autos = new ExpressionList<string>();

                foreach (SqlColumnDefinition coldef in coldefs) {
                    col_names.Add(coldef.ColumnName);
                    data_types.Add(coldef.DataType);

                    string mirorel_data_type = null;
                    // A dropped column has no type to convert, so its MIROREL type stays null. A
                    // failed conversion is raised again as an unnamed exception that carries the
                    // formatted message.
                    if (!isDropColumn) {
                        try {
                            mirorel_data_type = coldef.GetDataTypeAsMIRORELType();
                        } catch (Exception ex) {
                            throw new NamedException("", ErrorFormatter.k(ex));
                        }
                    }
                    // Added even when null, so every list keeps the same length.
                    mirorel_data_types.Add(mirorel_data_type);

                    iskey.Add((coldef.IsKey) ? "true" : "false");
                    max_length.Add(coldef.ColumnSize);
                    scale.Add(coldef.Scale);
                    isnullable.Add((coldef.IsNullable) ? "true" : "false");
                    defaults.Add(coldef.DefaultValue);
                    autos.Add(coldef.AutoIncrement);
                }

                props.a("columnname", col_names);
                props.a("datatype", data_types);
                props.a("rsbdatatype", mirorel_data_types);
                props.a("iskey", iskey);
                props.a("columnsize", max_length);
                props.a("scale", scale);
                props.a("isnullable", isnullable);
                props.a("columndefault", defaults);
                props.a("autoincrement", autos);
            }
        }
 
        /// <summary>
        /// Copies each named value of the row at index 0 into a new map and leaves out names whose
        /// value is null. The extra info maps of schemas, procedures, parameters, tables and
        /// columns are built here.
        /// </summary>
        private static ExtraInfoMap ToExtraInfo(Binding dlo)
        {
            ExtraInfoMap props = new ExtraInfoMap();
            foreach (string s in dlo.GetNames()) {
                if (dlo.GetStringAt(s, 0) != null) {
                    props.a(s, dlo.GetStringAt(s, 0));
                }
            }
            return props;
        }

        /// <summary>
        /// Writes a schema file named after the table, for example Orders.rsd under the schema
        /// location for table Orders, by running CreateSchema.mirorel in ExecuteUpdate mode.
        /// Nothing happens when SqlMetadataHelper.GetColumnSource returns ResolvedTableKind.Script,
        /// and an exception from that check is ignored so generation goes on. Generation failures
        /// are not thrown but recorded through connection.SetAttribute.
        /// </summary>
        private void GenerateSchemaFile(string catalog, string schema, string table)
        {
            const string name = "CreateSchema";
            string sfd = table + ".rsd";

            try {
                if (SqlMetadataHelper.GetColumnSource(connection.GetSchemaLocation(), GetProvider(), table) == ResolvedTableKind.Script)
                    return;
            } catch (Exception) { }

            ExtraInfoMap props = new ExtraInfoMap();
            string key_sfd = "FileName";

            props.a("TableName", table);
            props.a(key_sfd, Utilities.CombinePath(connection.GetSchemaLocation(), sfd));

            // Schema and catalog are sent only under the matching provider option, falling back to
            // the schema and catalog connection properties when the argument is null or empty.
            if (MySqlDbOptions.optionBuilder.GetConfigAsBoolean(DbOptions.SupportsMultipleSchemas)) {
                if (Utilities.IsNullOrEmpty(schema)) {
                    schema = connection.GetConnectionProperty("schema");
                }
                props.a("SchemaName", schema);
            }

            if (MySqlDbOptions.optionBuilder.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs)) {
                if (Utilities.IsNullOrEmpty(catalog)) {
                    catalog = connection.GetConnectionProperty("catalog");
                }
                props.a("CatalogName", catalog);
            }

            try {
                // EnterWriteDefault and ExitWrite bracket the script run, and the finally makes
                // ExitWrite run on success and on failure alike.
                DataAccessBase.GenerateSchemaFilesOption.EnterWriteDefault();
                ExecuteRows(null, null, 0, name + ".mirorel", props, 1, ExecuteMode.ExecuteUpdate);
            } catch (Exception ex) {
                connection.SetAttribute(Utilities.GetMessage(ex), 0);
            } finally {
                DataAccessBase.GenerateSchemaFilesOption.ExitWrite();
            }
        }

        /// <summary>
        /// Lists tables and views through the connection, each in its own try: a failed listing is
        /// recorded and keeps its empty array, while the other listing still runs. Only entries
        /// whose type equals TABLE or VIEW respectively, ignoring case, get a schema file.
        /// </summary>
        private void GenerateSchemaFiles(string catalog, string schema)
        {
            TableInfo[] tables = new TableInfo[0];
            TableInfo[] views = new TableInfo[0];

            try {
                tables = connection.GetTables(catalog, schema, null);
            } catch (Exception ex) {
                connection.SetAttribute(Utilities.GetMessage(ex), 0);
            }
            try {
                views = connection.GetViews(catalog, schema, null);
            } catch (Exception ex) {
                connection.SetAttribute(Utilities.GetMessage(ex), 0);
            }

            for (int i = 0; i < tables.Length; i++) {
                TableInfo table_info = tables[i];
                if (Utilities.EqualsIgnoreCase2("TABLE", table_info.GetTableType())) {
                    GenerateSchemaFile(table_info.GetCatalogName(), table_info.GetSchemaName(), table_info.GetTableName());
                }
            }
            for (int i = 0; i < views.Length; i++) {
                TableInfo table_info = views[i];
                if (Utilities.EqualsIgnoreCase2("VIEW", table_info.GetTableType())) {
                    GenerateSchemaFile(table_info.GetCatalogName(), table_info.GetSchemaName(), table_info.GetTableName());
                }
            }
        }

        #endregion
    }

    #endregion
}
