/*
 * Lays a layer of schema script files (.rsd and .mirorel) over a wrapped IDataAccess source.
 * Metadata calls merge what these files describe with what the wrapped source reports. The files
 * come from the schema location or working directory on disk and from the provider's resource
 * names. getTableOrViewList is the shared listing step: it gathers file infos through
 * getRSDListByEmbeddedAccess and getInfoByEmbeddedAccess and sorts .rsd files into tables or views
 * by their declared methods. GetTablesOrViews and GetProcedures then repeat each entry for every
 * schema that getSchemas yields. Queries on a table with a schema file run through the base
 * class's script execution; connection and transaction calls go straight to the wrapped source.
 */
#region Namespaces

using System;
using System.IO;

using EvdeFen.Sql;

#endregion

namespace SqlFunctions
{
    /// <summary>
    /// Every forwarding member tests inner for null first, so the proxy keeps working with no
    /// wrapped source; metadata then comes only from schema files, and connection calls do nothing
    /// or return fixed defaults.
    /// </summary>
    internal class ConnectionProxy : DataAccessBase
    {
        /// <summary>
        /// Value of the GenerateSchemaFiles property that turns schema file generation off;
        /// GetColumns substitutes it when the property is empty or suppressed, and compares against
        /// it ignoring case.
        /// </summary>
        const string NO_VALIDATION = "Never";

        #region Initialization

        /// <summary>
        /// All setup is left to the base constructor with the wrapped source; this class adds no
        /// instance state of its own.
        /// </summary>
        public ConnectionProxy(IDataAccess source)
            : base(source)
        {
            
        }

        #endregion

        #region Connection

        /// <summary>
        /// With no wrapped source, auto-commit is reported as on, which fits the transaction calls
        /// below becoming no-ops.
        /// </summary>
        public override bool GetAutoCommit()
        {
            if (inner != null)
            {
                return inner.GetAutoCommit();
            }

            return true;
        }

        /// <summary>
        /// Ignored when there is no wrapped source, so a later GetAutoCommit still returns true.
        /// </summary>
        public override void SetAutoCommit(bool enable)
        {
            if (inner != null)
            {
                inner.SetAutoCommit(enable);
            }
        }

        /// <summary>
        /// Transaction calls reach only the wrapped source; this class keeps no transaction state
        /// of its own.
        /// </summary>
        public override void BeginTransaction()
        {
            if (inner != null)
            {
                inner.BeginTransaction();
            }
        }

        public override void CommitTransaction()
        {
            if (inner != null)
            {
                inner.CommitTransaction();
            }
        }

        public override void RollbackTransaction()
        {
            if (inner != null)
            {
                inner.RollbackTransaction();
            }
        }

        /// <summary>
        /// -1 stands for no known isolation level because there is no source to ask.
        /// </summary>
        public override int GetIsolationLevel()
        {
            if (inner != null)
            {
                return inner.GetIsolationLevel();
            }
            return -1;
        }

        public override void SetIsolationLevel(int level)
        {
            if (inner != null)
            {
                inner.SetIsolationLevel(level);
            }
        }

        #endregion

        #region Metadata

        /// <summary>
        /// Catalog listing has no schema-file fallback: with no wrapped source it throws a
        /// ConnectionException that names 'Catalog'.
        /// </summary>
        public override string[] GetCatalogs()
        {
            if (inner != null)
            {
                return inner.GetCatalogs();
            }
            else
            {
                throw ErrorFactory.Create("ConnectionException", "Invalid object name '{0}'.", new object[] { "Catalog" });
            }
        }

        /// <summary>
        /// Like GetCatalogs, this has no fallback; without a wrapped source it throws with 'Schema'
        /// as the object name.
        /// </summary>
        public override SchemaInfo[] GetSchemas(string catalog)
        {
            if (inner != null)
            {
                return inner.GetSchemas(catalog);
            }
            else
            {
                throw ErrorFactory.Create("ConnectionException", "Invalid object name '{0}'.", new object[] { "Schema" });
            }
        }

        /// <summary>
        /// Tables and views share one path; the CacheScope value decides which .rsd files qualify
        /// and which type label each TableInfo gets.
        /// </summary>
        public override TableInfo[] GetTables(string catalog, string schema, string table)
        {
            return GetTablesOrViews(catalog, schema, table, CacheScope.Table);
        }

        /// <summary>
        /// Views pass CacheScope.View, so only .rsd scripts whose methods are a lone GET, or empty,
        /// are listed, along with the wrapped source's views.
        /// </summary>
        public override TableInfo[] GetViews(string catalog, string schema, string table)
        {
            return GetTablesOrViews(catalog, schema, table, CacheScope.View);
        }

        public override ColumnInfo[] GetColumns(string catalog, string schema, string table)
        {
            // Schema file generation holds the write lock only when the property is set
            // and not "Never"; the finally block releases it even if reading the file
            // throws.
            string generateSchemaFiles = connection.GetConnectionProperty("GenerateSchemaFiles");
            // A true _ignore_generateschemafiles forces the no-generation path even when
            // GenerateSchemaFiles holds another value.
            bool _ignoreSchemaResolve = connection.GetBooleanProperty("_ignore_generateschemafiles", false);
            if (Utilities.IsNullOrEmpty(generateSchemaFiles) || _ignoreSchemaResolve)
            {
                generateSchemaFiles = NO_VALIDATION;
            }
            // started records whether the write lock was entered, so the finally block releases it
            // only in that case; for example GenerateSchemaFiles = "never" equals NO_VALIDATION
            // ignoring case and leaves it false.
            bool started = false;
            if (!Utilities.EqualsIgnoreCase2(NO_VALIDATION, generateSchemaFiles))
            {
                started = true;
            }
            if (started)
            {
                GenerateSchemaFilesOption.EnterWriteDefault();
            }

            // Only ResolvedTableKind.Script is answered from the script here; any other result
            // falls through, after the lock is released, to the wrapped source or to an empty
            // array.
            ResolvedTableKind mode = SqlMetadataHelper.GetColumnSource(connection.GetSchemaLocation(), GetProvider(), table);
            try
            {
                if (mode == ResolvedTableKind.Script)
                {
                    // The table's script is executed and its info rows are handed to
                    // ProcessColumns, which turns them into ColumnInfo in row order.
                    ExpressionList<Binding> rsdList = ExecuteFile(table, true);
                    return ProcessColumns(table, rsdList);
                }
            }
            finally
            {
                if (started)
                {
                    GenerateSchemaFilesOption.ExitWrite();
                }
            }

            // The lock has already been released at this point, so the wrapped-source call runs
            // outside it.
            if (inner != null)
            {
                return inner.GetColumns(catalog, schema, table);
            }
            else
            {
                // With no script and no wrapped source, the table has no columns rather than
                // raising an error.
                return new ColumnInfo[] { };
            }
        }

        /// <summary>
        /// Indexes come only from the wrapped source; schema files never add any, and an empty
        /// array stands for none.
        /// </summary>
        public override IndexInfo[] GetIndexes(string catalog, string schema, string table)
        {
            if (inner != null)
            {
                return inner.GetIndexes(catalog, schema, table);
            }
            else
            {
                return new IndexInfo[] { };
            }
        }

        /// <summary>
        /// Lists the non-.rsd schema files once for each schema from getSchemas and then appends
        /// every procedure the wrapped source reports. The procedure argument is passed only to the
        /// wrapped source, so schema-file entries are not filtered by name.
        /// </summary>
        public override SpInfo[] GetProcedures(string catalog, string schema, string procedure)
        {
            ExpressionList<SpInfo> procedures = new ExpressionList<SpInfo>();

            // With CacheScope.Procedure and a null name, getTableOrViewList returns every non-.rsd
            // schema file without any method check.
            ExpressionList<Binding> rsdList = getTableOrViewList(CacheScope.Procedure, null);
            SchemaInfo[] schemas = getSchemas(catalog, schema);
            // Each file is emitted once per matching schema, so two schemas and three files give
            // up to six SpInfo entries.
            foreach (SchemaInfo schemaInfo in schemas)
            {
                string _catalog = schemaInfo.GetCatalogName();
                string _schema = schemaInfo.GetSchemaName();
                using (ItemEnumerator<Binding> cursor = rsdList.GetCursor())
                {
                    while (cursor.MoveNext())
                    {
                        Binding dataModel = cursor.Current;
                        // A file's own BaseCatalogName and BaseSchemaName take priority; when they
                        // are empty, the names of the schema being iterated fill in.
                        string catalogName = dataModel.GetString("BaseCatalogName");
                        if (Utilities.IsNullOrEmpty(catalogName))
                        {
                            catalogName = _catalog;
                        }
                        string schemaName = dataModel.GetString("BaseSchemaName");
                        if (Utilities.IsNullOrEmpty(schemaName))
                        {
                            schemaName = _schema;
                        }
                        string tableName = dataModel.GetString("TableName");
                        string description = dataModel.GetString("Description");
                        ExtraInfoMap extraInfo = new ExtraInfoMap();
                        // The file's Properties string travels in the extra info so callers can
                        // read it from the SpInfo.
                        extraInfo.Add("Properties", dataModel.GetString("Properties"));

                        // A null filter, or a null resolved name, matches anything; otherwise
                        // names compare ignoring case, so catalog "Sales" matches "SALES".
                        bool bCat = (catalog == null || catalogName == null || StringUtil.EqualsIgnoreCase(catalog, catalogName));
                        bool bSch = (schema == null || schemaName == null || StringUtil.EqualsIgnoreCase(schema, schemaName));
                        if (bCat && bSch)
                        {
                            procedures.Add(new SpInfo(catalogName, schemaName, tableName, "PROCEDURE", description, extraInfo));
                        }
                    }
                }
            }
            // Wrapped-source procedures are appended as they are, with no check against names
            // already taken from schema files.
            if (inner != null)
            {
                SpInfo[] fromSource = inner.GetProcedures(catalog, schema, procedure);
                if (fromSource != null)
                {
                    foreach (SpInfo fsp in fromSource)
                    {
                        procedures.Add(fsp);
                    }
                }
            }

            return procedures.ToTypedArray(typeof(SpInfo));
        }

        /// <summary>
        /// Parameters come from the procedure's script when a schema file of that name is listed,
        /// and otherwise from running the name as SQL. Any failure yields no rows, and with no
        /// parameters the wrapped source is asked instead, or an empty array is returned.
        /// </summary>
        public override SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
        {
            ExpressionList<Binding> rsdList = getTableOrViewList(CacheScope.Procedure, null);
            // Names are upper-cased so the lookup below ignores case; file orders.mirorel is
            // listed as "orders" and matches procedure ORDERS.
            ExpressionList<string> tableNames = new ExpressionList<string>();
            using (ItemEnumerator<Binding> cursor = rsdList.GetCursor())
            {
                while (cursor.MoveNext())
                {
                    Binding rsdModel = cursor.Current;
                    string tableName = rsdModel.GetString("TableName");
                    if (!Utilities.IsNullOrEmpty(tableName))
                    {
                        tableNames.Add(tableName.ToUpper());
                    }
                }
            }

            ExpressionList<Binding> mirorelList;
            try
            {
                // A null procedure makes ToUpper throw inside the try, so it too ends with an
                // empty list and falls back to the wrapped source.
                if (tableNames.Contains(procedure.ToUpper()))
                {
                    mirorelList = ExecuteFile(procedure, false);
                }
                else
                {
                    mirorelList = ExecuteSql(procedure);
                }
            }
            catch (Exception)
            {
                // Read and execution errors are swallowed; the empty list sends control to the
                // wrapped-source fallback after the loop.
                mirorelList = new ExpressionList<Binding>();
            }

            ExpressionList<SpParameterInfo> parameters = new ExpressionList<SpParameterInfo>();
            // title starts as the procedure name and is replaced by a summary row's info:title;
            // parameters on rows after that summary carry the new title.
            string title = procedure;
            int index = 0;
            using (ItemEnumerator<Binding> cursor = mirorelList.GetCursor())
            {
                while (cursor.MoveNext())
                {
                    Binding info = cursor.Current;
                    string type = info.GetString("info:type");
                    // Summary rows only supply the title and never become parameters or advance
                    // index.
                    if (type != null && StringUtil.EqualsIgnoreCase(type, "summary"))
                    {
                        title = info.GetString("info:title");
                        continue;
                    }

                    string colName = info.GetString("info:name");
                    string colDataType = info.GetString("info:datatype");
                    string colDescription = info.GetString("info:description");

                    // Wildcard rows produce no parameter and do not advance index.
                    if (colName.Equals("*"))
                    {
                        continue;
                    }
                    // A trailing '#' is dropped from the name, so "ids#" becomes "ids".
                    if (colName.EndsWith("#"))
                    {
                        colName = StringUtil.Slice(colName, 0, colName.Length - 1);
                    }

                    string columnsize = info.GetString("info:columnsize");
                    // A missing or empty size defaults to "2000" for every parameter.
                    if (null == columnsize || (columnsize.Length <= 0))
                    {
                        columnsize = "2000";
                    }

                    string dir;
                    // Only a type of "input" in any case gives IN; every other type, including
                    // null, output or data, gives OUT.
                    if (StringUtil.EqualsIgnoreCase(type != null ? type.ToUpper() : type, "input"))
                    {
                        dir = "IN";
                    }
                    else
                    {
                        dir = "OUT";
                    }
                    ExtraInfoMap parameterExtra = new ExtraInfoMap();
                    // Each other:* tag is copied under its full name, prefix included.
                    string[] otherTags = info.GetNamesMatching("other:*");
                    foreach (string otherTag in otherTags)
                    {
                        parameterExtra.Add(otherTag, info.GetString(otherTag));
                    }
                    // Unless multiple catalogs are supported and a catalog was given, the
                    // connection's catalog is used. The overwrite only affects parameters built in
                    // this loop, because any row that reaches it adds a parameter, and that skips
                    // the wrapped-source fallback.
                    if (Utilities.IsNullOrEmpty(catalog) || (MySqlDbOptions.Config.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs, false) == false))
                    {
                        catalog = connection.GetCatalogName();
                    }
                    // The same rule applies to schemas, using the SupportsMultipleSchemas option
                    // and the connection's schema name.
                    if (Utilities.IsNullOrEmpty(schema) || (MySqlDbOptions.Config.GetConfigAsBoolean(DbOptions.SupportsMultipleSchemas, false) == false))
                    {
                        schema = connection.GetSchemaName();
                    }
                    // index++ numbers emitted parameters from 0, so a summary row followed by two
                    // inputs gives positions 0 and 1.
                    parameters.Add(SqlMetadataHelper.CreateSpParameter(catalog, schema, title, colName, dir, colDataType, columnsize, null, colDescription, index++, parameterExtra));
                }
            }

            if (parameters.GetCount() > 0)
            {
                return parameters.ToTypedArray(typeof(SpParameterInfo));
            }
            if (inner != null)
            {
                return inner.GetProcedureParameters(catalog, schema, procedure);
            }
            return new SpParameterInfo[] { };
        }

        #endregion

        #region Query Management

        /// <summary>
        /// Runs a query through a schema file when one exists for its table, either on disk in the
        /// schema location or accepted by the provider's check. Otherwise it forwards to the
        /// wrapped source, or returns null when there is none.
        /// </summary>
        public override IResultSet ExecuteQuery(SQLQuery query, QueryParameterCollection parameters, int timeout)
        {
            SqlParser parser = query.GetQuery();
            // Writes to a table whose script allows only get are rejected before any parameter
            // binding or file lookup.
            verifyUpdateability(parser);

            // timeout is tested as a flag value here; when HasBitTwo reports that bit, binding is
            // skipped, and timeout is passed on unchanged below.
            if (!CacheFlags.HasBitTwo(timeout))
            {
                // Preferred date formats default to an empty array when the option is not
                // configured.
                SchemaHelper.BindParameters(parser, parameters, MySqlDbOptions.Config.GetConfigAsStringArray(DbOptions.PreferredDateFormats, new string[] { }));
            }

            int commandType = query.GetCommandType();
            
            // Deleted-table names are reduced by StripTableSuffix, so the schema file lookup uses
            // the plain table name.
            string tableName = GetTableName2(parser, commandType);
            if (SqlUtilities.IsDeletedTable(tableName))
            {
                tableName = SqlMetadataHelper.StripTableSuffix(tableName);
            }

            // Command type 1 on a non-procedure statement reads an .rsd file; everything else
            // reads an .mirorel file, e.g. table "Orders" gives "Orders.rsd".
            bool refCursor = (commandType == 1 && !parser.IsStoredProcedure());
            string resSchemaFile = tableName + "." + (refCursor ? "rsd" : "mirorel");
            // The file is looked for only directly under the schema location, not in
            // subdirectories.
            string embeddedRSD = Utilities.CombinePath(connection.GetSchemaLocation(), resSchemaFile);
            bool embeddedSchemaResolve = Utilities.FileExists(embeddedRSD);
            // _ignoreRSD being true selects the script path; it is true when the file exists on
            // disk or when the provider's check accepts the file name.
            bool _ignoreRSD = embeddedSchemaResolve || GetProvider().a(resSchemaFile);

            if (_ignoreRSD)
            {
                // mayHaveSubquery stays true unless an on-disk .rsd script declares no methods.
                // Only in that case are its set:* settings attached to the query, after which the
                // wrapped source runs it instead of the script.
                bool mayHaveSubquery = true;
                if (refCursor)
                {
                    if (embeddedSchemaResolve)
                    {
                        try
                        {
                            // getMIROREL reads the file's info header and set entries into one
                            // reader under mirorel:*, other:* and set:* keys.
                            Binding model = getMIROREL(embeddedRSD);
                            if (model != null)
                            {
                                // A non-empty mirorel:methods keeps the script path; a null model
                                // leaves mayHaveSubquery true as well.
                                mayHaveSubquery = !Utilities.IsNullOrEmpty(model.GetString("mirorel:methods"));
                            }
                            
                            if (!mayHaveSubquery)
                            {
                                Asn1Codec.TypedHashtable<string, object> settings = new Asn1Codec.TypedHashtable<string, object>();
                                string[] settingsKeys = model.GetNamesMatching("set:*");
                                foreach (string settingsKey in settingsKeys)
                                {
                                    string setting = settingsKey;
                                    // Keys look like set:name, and the text after the first ':'
                                    // becomes the setting name, so set:pagesize becomes pagesize.
                                    int index = settingsKey.IndexOf(":");
                                    if (index != -1)
                                    {
                                        setting = StringUtil.SubstringFrom(settingsKey, index + 1);
                                    }
                                    // Keys with several values are stored as a string array, and
                                    // single-valued keys as a plain string.
                                    int indexCount = model.GetValueCount(settingsKey);
                                    if (indexCount > 1)
                                    {
                                        string[] indexedSettings = new string[indexCount];
                                        for (int i = 0; i < indexCount; ++i)
                                        {
                                            indexedSettings[i] = model.GetStringAt(settingsKey, i);
                                        }
                                        settings.Put(setting, indexedSettings);
                                    }
                                    else
                                    {
                                        settings.Put(setting, model.GetString(settingsKey));
                                    }
                                }
                                // The settings reach the query before it is forwarded to the
                                // wrapped source below.
                                query.SetSettings(settings);
                            }
                        }
                        catch (Exception)
                        {
                            // no embedded method resolution; caught to permit normal processing to continue
                        }
                    }
                }

                if (mayHaveSubquery)
                {
                    // The extra info built from the parsed statement, command type and parameters
                    // goes with the schema file path into the base class's script execution. The
                    // path is passed even when only the provider's check, not the disk, found the
                    // file.
                    ParameterBuilder resolver = new ParameterBuilder(connection);
                    ExtraInfoMap subqueryResolver = resolver.Build(parser, commandType, parameters);
                    return base.ExecuteInternal(query, parameters, timeout, embeddedRSD, subqueryResolver);
                }
            }

            if (inner != null)
            {
                return inner.ExecuteQuery(query, parameters, timeout);
            }
            // null is returned only when no script path was taken and there is no wrapped source.
            return null;
        }

        #endregion

        #region Connection Management

        /// <summary>
        /// Connection tests, connects and disconnects reach only the wrapped source and are no-ops
        /// without one.
        /// </summary>
        public override void TestConnection()
        {
            if (inner != null)
            {
                inner.TestConnection();
            }
        }

        public override void Connect()
        {
            if (inner != null)
            {
                inner.Connect();
            }
        }

        public override void Disconnect()
        {
            if (inner != null)
            {
                inner.Disconnect();
            }
        }

        #endregion

        #region Utilities

        /// <summary>
        /// Only INSERT, UPSERT, UPDATE and DELETE statements are checked. A table whose .rsd script
        /// reports exactly "get" as its methods, in any case, is treated as a view, and the write
        /// throws.
        /// </summary>
        private void verifyUpdateability(SqlParser parser)
        {
            if (parser.GetInsert() != null || parser.GetUpsert() != null || parser.GetUpdate() != null || parser.GetDelete() != null)
            {
                // Any failure while locating or reading the script leaves methodString empty, so
                // the write is allowed to continue.
                string methodString = "";
                try
                {
                    string tableName = parser.GetStatement().GetTableName();
                    string resSchemaFile = tableName + ".rsd";
                    string embeddedRSD = Utilities.CombinePath(connection.GetSchemaLocation(), resSchemaFile);
                    if (Utilities.FileExists(embeddedRSD) || GetProvider().a(resSchemaFile))
                    {
                        // Only the first row that ExecuteFile returns is consulted for
                        // info:methods.
                        Binding info = ExecuteFile(resSchemaFile, true).GetAt(0);
                        methodString = info.GetString("info:methods"); 
                    }
                }
                catch (Exception)
                {
                    // method resolution not available; carry on
                }
                // "GET" or "get" blocks the write, while "get,post" does not because the whole
                // string is compared.
                if ((methodString != null) && methodString.Length > 0 && "get".Equals(methodString.ToLower()))
                {
                    throw ErrorFactory.Create("ExecutionException", "Views cannot be updated.", new object[0]);
                }
            }
        }

        /// <summary>
        /// Turns script info rows into ColumnInfo. SUMMARY rows and types other than OUTPUT, DATA
        /// and INPUT are skipped, and INPUT rows become pseudo-columns. ordinal counts only the
        /// columns actually emitted.
        /// </summary>
        private ColumnInfo[] ProcessColumns(string schemaFile, ExpressionList<Binding> summaries)
        {
            ExpressionList<ColumnInfo> columns = new ExpressionList<ColumnInfo>();

            int ordinal = 0;
            bool normalize = connection.GetBooleanProperty("Normalizeschema", false);

            for (int i = 0; i < summaries.GetCount(); ++i)
            {
                string isList = "false";
                Binding info = summaries.GetAt(i);
                bool isPseudoColumn = false;
                // Types are compared in upper case, so "output" and "Output" count the same.
                string type = info.GetString("info:type").ToUpper();
                if (type.Equals("SUMMARY"))
                {
                    continue;
                }

                if (!type.Equals("OUTPUT") && !type.Equals("DATA"))
                {

                    if (!type.Equals("INPUT"))
                    {
                        continue;
                    }

                    isPseudoColumn = true;
                }
                
                string colName = info.GetString("info:name");
                // The paging row rows@next is never a column, whatever its case.
                if (StringUtil.EqualsIgnoreCase(colName, "rows@next"))
                {
                    continue;
                }
                // A trailing '#' marks a list column, so "items#" becomes "items" with islist set
                // to "true".
                if (colName.EndsWith("#"))
                {
                    colName = StringUtil.Slice(colName, 0, colName.Length - 1);
                    isList = "true";
                }
                string colDataType = info.GetString("info:datatype");
                // A missing or empty datatype defaults to "string" before ResolveColumnType maps
                // it.
                if (null == colDataType || colDataType.Equals(""))
                {
                    colDataType = "string";
                }
                colDataType = ResolveColumnType(colDataType);

                bool isKey = Utilities.ParseBool(info.GetString("info:iskey"), false);
                bool isReadOnly = Utilities.ParseBool(info.GetString("info:isreadonly"), false);
                string isNullableStr = info.GetString("info:isnullable");
                string colDescription = info.GetString("info:description");
                // An empty description falls back to the column name.
                if ((colDescription == null) || colDescription.Length <= 0)
                {
                    colDescription = colName;
                }
                
                string colPropertiesString = info.GetString("info:properties");
                string columnsize = info.GetString("info:columnsize");
                // The size is formatted for the type first, and the scale is then resolved from
                // that formatted size, so these two steps must stay in this order.
                columnsize = FormatValue(columnsize, colDataType);
                string scale = info.GetString("info:scale");
                scale = ResolveScale(columnsize, scale, colDataType);
                // With Normalizeschema on, a row whose info:normalized parses as false is dropped;
                // a missing or empty value keeps it. Dropped rows do not consume an ordinal,
                // because ordinal++ happens only when a column is built.
                if (normalize)
                {
                    string normalized = info.GetString("info:normalized");
                    if (!Utilities.IsNullOrEmpty(normalized))
                    {
                        if (!Utilities.ParseBool(normalized, true))
                        {
                            continue;
                        }
                    }
                }
                // Upper-casing happens after every skip check, so "rows@next" and the '#' suffix
                // are tested on the original name.
                if (connection.IsUpperCaseIdentifiers())
                {
                    colName = colName.ToUpper();
                }
                ExtraInfoMap colExtraInfo = new ExtraInfoMap();
                colExtraInfo.Add("islist", isList);
                // The stored info:type is the upper-cased value used for the checks above.
                colExtraInfo.Add("info:type", type);
                if (isPseudoColumn)
                {
                    colExtraInfo.Add("IsPseudoColumn", "true");
                }
                
                string colOtherString = info.GetString("info:other");
                if (colOtherString != null)
                {
                    colExtraInfo.Add("other", colOtherString);
                }
                string colAlias = info.GetString("info:alias");
                if (colAlias != null)
                {
                    colExtraInfo.Add("alias", colAlias);
                }
                string required = info.GetString("info:required");
                if (required != null)
                {
                    colExtraInfo.Add("required", required);
                }

                // Every info:* tag is added, including keys already added above such as info:type,
                // and multiple values are joined by commas, so values a and b become "a,b".
                string[] fields = info.GetNamesMatching("info:*"); // need to ensure that tags are pushed into the extraInfo
                foreach (string field in fields)
                {
                    // can be multi-valued
                    int indexCount = info.GetValueCount(field);
                    string fieldSetting;
                    if (indexCount > 1)
                    {
                        TextBuilder indexedSettingsBuilder = new TextBuilder();
                        for (int j = 0; j < indexCount; ++j)
                        {
                            if (indexedSettingsBuilder.GetLength() > 0)
                            {
                                indexedSettingsBuilder.Append(",");
                            }
                            indexedSettingsBuilder.Append(info.GetStringAt(field, j));
                        }
                        fieldSetting = indexedSettingsBuilder.ToString();
                    }
                    else
                    {
                        fieldSetting = info.GetString(field);
                    }
                    colExtraInfo.Add(field, fieldSetting);
                }

                // other:* tags are copied with their first value only.
                string[] otherValues = info.GetNamesMatching("other:*");
                foreach (string otherValue in otherValues)
                {
                    colExtraInfo.Add(otherValue, info.GetString(otherValue));
                }
                string colExport = info.GetString("info:references");
                // Catalog and schema always come from the connection, not from the request;
                // schemaFile, the table name, becomes the column's table.
                ColumnInfo column = SqlMetadataHelper.BuildColumn(connection.GetCatalogName(), connection.GetSchemaName(), schemaFile, colName, 
                        columnsize, ordinal++, colDataType, isKey, isReadOnly, isNullableStr, colDescription, colPropertiesString, scale,
                        false, null, false, false, colExport, colExtraInfo);
                columns.Add(column);
            }
            
            return columns.ToTypedArray(typeof(ColumnInfo));
        }

        /// <summary>
        /// The script is opened before it is returned, so callers can read RootKeyWord and
        /// RootElement right away.
        /// </summary>
        private Asn1Codec.ScriptDocument loadScript(string path)
        {
            Asn1Codec.ScriptDocument parser = new Asn1Codec.ScriptDocument(path);
            parser.OpenScript();
            return parser;
        }

        /// <summary>
        /// Reads the info and the settings of an .mirorel, .rsd, or other script file.
        /// </summary>
        /// <param name="name">name of .mirorel, .rsd, or other file</param>
        private Binding getMIROREL(string name)
        {
            // A fresh reader collects mirorel:* and other:* keys from the info header and set:*
            // keys from the set elements; ExecuteQuery reads mirorel:methods and set:* from it.
            Binding res = ReaderFactory.CreateReader();
            Asn1Codec.ScriptDocument sr = loadScript(name);
            Asn1Codec.OperationInfo rawMIROREL = sr.RootKeyWord.GetInfo();
            if (rawMIROREL != null)
            {
                res.SetStringField("mirorel:methods", rawMIROREL.methods);
                res.SetStringField("mirorel:properties", rawMIROREL.properties);
                res.SetStringField("mirorel:description", rawMIROREL.description);
                if (rawMIROREL.otherAttributes != null)
                {
                    if (rawMIROREL.otherAttributes.GetCount() > 0)
                    {
                        Asn1Codec.ArrayListEnumerator keys = rawMIROREL.otherAttributes.GetKeyList();
                        while (keys.HasNext())
                        {
                            string key = (string)keys.Next();
                            res.SetStringField("other:" + key, (string)rawMIROREL.otherAttributes.Get(key));
                        }
                    }
                }
            }

            if (sr.RootElement != null)
            {
                // Only two levels below the root are walked, element groups and then the set
                // elements inside each; anything nested deeper is not read.
                for (int iGrp = 0; iGrp < sr.RootElement.GetChildTotal(); iGrp++)
                {
                    Asn1Codec.PathNode2 grp = sr.RootElement.GetChildAt(iGrp);
                    if (grp != null && grp.tag is Asn1Codec.ElementBase)
                    {
                        for (int iSetting = 0; iSetting < grp.GetChildTotal(); iSetting++)
                        {
                            Asn1Codec.PathNode2 setting = grp.GetChildAt(iSetting);
                            if (setting != null && setting.tag is Asn1Codec.SetElement)
                            {
                                string attribute = null;
                                string value = null;
                                // attr and value entries are matched ignoring case; if either
                                // repeats, the last one wins.
                                foreach (object content in setting.conditions)
                                {
                                    if (content is Asn1Codec.SettingEntry)
                                    {
                                        Asn1Codec.SettingEntry element = (Asn1Codec.SettingEntry)content;
                                        if (Utilities.EqualsIgnoreCase("attr", element.GetKey()))
                                        {
                                            attribute = element.GetValue();
                                        }
                                        else if (Utilities.EqualsIgnoreCase("value", element.GetKey()))
                                        {
                                            value = element.GetValue();
                                        }
                                    }
                                }
                                // A setting needs a non-empty attr and a non-null value, and is
                                // stored as set:attr; a second set with the same attr goes to the
                                // same key.
                                if (!Utilities.IsNullOrEmpty(attribute) && value != null)
                                {
                                    res.SetStringField("set:" + attribute, value);
                                }
                            }
                        }
                    }
                }
            }
            return res;
        }

        /// <summary> Returns a list of the schema files in the search path in metadata form. </summary>
        private ExpressionList<Binding> getRSDListByEmbeddedAccess()
        {
            // With a connection location set, the schema location is searched; otherwise the
            // working directory is searched.
            string location = connection.GetLocation();
            string searchPath = "";
            if (!Utilities.IsNullOrEmpty(location))
            {
                searchPath = Utilities.GetFullPathSafe(connection.GetSchemaLocation());
            }
            else
            {
                searchPath = Utilities.GetFullPathSafe(connection.GetWorkingDirectory());
            }
            ExpressionList<Binding> schemaInfos = new ExpressionList<Binding>();
            // An empty or null search path yields an empty list.
            if (searchPath != null && !searchPath.Equals(""))
            {
                DirectoryInfo searchPathDir = new DirectoryInfo(searchPath);
                // Only the top-level files of the directory are examined, since GetFiles with a
                // pattern does not recurse.
                foreach (FileInfo schema in searchPathDir.GetFiles("*.*"))
                {
                    String schemaFile = schema.Name.ToLower();
                    // Extensions are compared in lower case, and files starting with sys_ in any
                    // case are left out.
                    if ((schemaFile.EndsWith(".mirorel") || schemaFile.EndsWith(".rsd")) && !schemaFile.StartsWith("sys_"))
                    {
                        Binding schemaInfo = ReaderFactory.CreateReader();
                        schemaInfo.SetStringField("mirorel:fullpath", schema.FullName);
                        schemaInfo.SetStringField("mirorel:filename", schema.Name);
                        schemaInfos.Add(schemaInfo);
                    }
                }

                // The second pass opens each listed script and adds its methods, properties,
                // description and other:* attributes to the same entry.
                using (ItemEnumerator<Binding> cursor = schemaInfos.GetCursor())
                {
                    while (cursor.MoveNext())
                    {
                        Binding schemaInfo = cursor.Current;
                        string schemaPath = schemaInfo.GetString("mirorel:fullpath");
                        Asn1Codec.ScriptDocument sr = loadScript(schemaPath);

                        Asn1Codec.OperationInfo rawMIROREL = sr.RootKeyWord.GetInfo();
                        if (rawMIROREL != null)
                        {
                            schemaInfo.SetStringField("mirorel:methods", rawMIROREL.methods);
                            schemaInfo.SetStringField("mirorel:properties", rawMIROREL.properties);
                            schemaInfo.SetStringField("mirorel:description", rawMIROREL.description);
                            if (rawMIROREL.otherAttributes != null)
                            {
                                if (rawMIROREL.otherAttributes.GetCount() > 0)
                                {
                                    Asn1Codec.ArrayListEnumerator keys = rawMIROREL.otherAttributes.GetKeyList();
                                    while (keys.HasNext())
                                    {
                                        string key = (string)keys.Next();
                                        schemaInfo.SetStringField(String.Concat("other:", key), (string)rawMIROREL.otherAttributes.Get(key));
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return schemaInfos;
        }

        /// <summary>
        /// Drops the directory and the last extension, so dir/Orders.rsd becomes "Orders".
        /// </summary>
        private string getBaseSchemaFile(string schemaFile)
        {
            string baseSchemaFile = System.IO.Path.GetFileNameWithoutExtension(schemaFile);

            return baseSchemaFile;
        }

        /// <summary>
        /// Retrieves an array of TableInfo objects that represent the combined list of tables or views available
        /// at the specified catalog and schema.
        /// </summary>
        /// <param name="catalog">Retrieves tables available in the specified catalog (null to return all)</param>
        /// <param name="schema">Retrieves tables available in the specified schema (null to return all)</param>
        /// <returns>An array of TableInfo objects in the specified catalog/schema, prioritizing the definitions of the schema files</returns>
        private TableInfo[] GetTablesOrViews(string catalog, string schema, string table, CacheScope metadataType)
        {
            ExpressionList<TableInfo> tables = new ExpressionList<TableInfo>();
            SchemaInfo[] schemas = getSchemas(catalog, schema);
            TypedHashtable<string, TableInfo> tablesMap = new TypedHashtable<string, TableInfo>();
            // For tables, view scripts are first entered into tablesMap as placeholders that are
            // not listed. A wrapped-source table with the same qualified name is then not added
            // later, and the placeholders are never put into the returned list.
            if (CacheScope.Table == metadataType)
            {
                ExpressionList<Binding> getInfos = getTableOrViewList(CacheScope.View, null);

                foreach (SchemaInfo schemaInfo in schemas)
                {
                    string _catalog = schemaInfo.GetCatalogName();
                    string _schema = schemaInfo.GetSchemaName();
                    using (ItemEnumerator<Binding> cursor = getInfos.GetCursor())
                    {
                        while (cursor.MoveNext())
                        {
                            Binding dataModel = cursor.Current;
                            string catalogName = dataModel.GetString("BaseCatalogName");
                            if (Utilities.IsNullOrEmpty(catalogName))
                            {
                                catalogName = _catalog;
                            }
                            string schemaName = dataModel.GetString("BaseSchemaName");
                            if (Utilities.IsNullOrEmpty(schemaName))
                            {
                                schemaName = _schema;
                            }
                            string tableName = dataModel.GetString("TableName");

                            // Create non-listable table
                            TableInfo _table = new TableInfo(catalogName, schemaName, tableName, null, null, null, false, null);
                            tablesMap.Replace(getFullyQualifiedTableName(_table), _table);
                        }
                    }
                }
            }

            // The requested kind is listed next, and each entry is repeated per schema from
            // getSchemas, filtered by catalog and schema.
            ExpressionList<Binding> tableOrViewList = getTableOrViewList(metadataType, null);
            foreach (SchemaInfo schemaInfo in schemas)
            {
                string _catalog = schemaInfo.GetCatalogName();
                string _schema = schemaInfo.GetSchemaName();
                using (ItemEnumerator<Binding> cursor = tableOrViewList.GetCursor())
                {
                    while (cursor.MoveNext())
                    {
                        Binding dataModel = cursor.Current;
                        string catalogName = dataModel.GetString("BaseCatalogName");
                        if (Utilities.IsNullOrEmpty(catalogName))
                        {
                            catalogName = _catalog;
                        }
                        string schemaName = dataModel.GetString("BaseSchemaName");
                        if (Utilities.IsNullOrEmpty(schemaName))
                        {
                            schemaName = _schema;
                        }
                        string tableName = dataModel.GetString("TableName");
                        string tableProperties = dataModel.GetString("Properties");
                        string tableDescription = dataModel.GetString("Description");

                        string[] otherTags = dataModel.GetNamesMatching("other:*");
                        ExtraInfoMap tableInternalMap = new ExtraInfoMap();
                        foreach (string otherTag in otherTags)
                        {
                            tableInternalMap.Add(otherTag, dataModel.GetString(otherTag));
                        }

                        // IsHidden defaults to false when the entry has no such field.
                        bool isHidden = Utilities.ParseBool(dataModel.GetString("IsHidden"), false);
                        bool bCat = (catalog == null || catalogName == null || StringUtil.EqualsIgnoreCase(catalog, catalogName));
                        bool bSch = (schema == null || schemaName == null || StringUtil.EqualsIgnoreCase(schema, schemaName));
                        if (bCat && bSch)
                        {
                            // The type label follows the requested kind, so view scripts listed
                            // here are tagged "VIEW".
                            string type = (CacheScope.Table == metadataType) ? "TABLE" : "VIEW";
                            TableInfo tableInfo = new TableInfo(catalogName, schemaName, tableName, type, tableProperties, tableDescription, isHidden, tableInternalMap);
                            tables.Add(tableInfo);
                            // Replace overwrites any placeholder with the listable entry under the
                            // same key.
                            tablesMap.Replace(getFullyQualifiedTableName(tableInfo), tableInfo);
                        }
                    }
                }
            }

            // The table argument filters only the wrapped source. Its entries are added only when
            // their lower-cased qualified name is not yet present, so schema files win: file
            // Orders and source table ORDERS in the same catalog and schema give one entry.
            if (inner != null)
            {
                TableInfo[] fromSource;
                if (CacheScope.View == metadataType)
                {
                    fromSource = inner.GetViews(catalog, schema, table);
                }
                else
                {
                    fromSource = inner.GetTables(catalog, schema, table);
                }
                if (fromSource != null)
                {
                    foreach (TableInfo tableInfo in fromSource)
                    {
                        if (!tablesMap.ContainsKey(getFullyQualifiedTableName(tableInfo)))
                        {
                            tables.Add(tableInfo);
                            tablesMap.Replace(getFullyQualifiedTableName(tableInfo), tableInfo);
                        }
                    }
                }
            }

            return tables.ToTypedArray(typeof(TableInfo));            
        }

        /// <summary>
        /// Generates a canonically-represented fully-qualified table name.
        /// </summary>
        /// <param name="table"></param>
        private static string getFullyQualifiedTableName(TableInfo table)
        {
            // Empty catalog or schema parts are left out, so catalog Db, schema dbo and table
            // Orders give "db.dbo.orders", and with no catalog the result is "dbo.orders".
            TextBuilder fqtn = new TextBuilder();
            if (!Utilities.IsNullOrEmpty(table.GetCatalogName()))
            {
                fqtn.Append(table.GetCatalogName() + ".");
            }
            if (!Utilities.IsNullOrEmpty(table.GetSchemaName()))
            {
                fqtn.Append(table.GetSchemaName() + ".");
            }
            // An InternalTableName extra takes priority over the table name.
            string schemaLessName = table.GetExtraInfo("InternalTableName");
            if (schemaLessName == null)
            {
                schemaLessName = table.GetTableName();
            }
            fqtn.Append(schemaLessName);
            return fqtn.ToString().ToLower();
        }

        /// <summary>
        /// Returns the last extension including its dot, so "a.b.RSD" gives ".RSD"; a name with no
        /// dot gives "" and null gives null.
        /// </summary>
        private static string getExtension(string fileName)
        {
            if (fileName == null)
            {
                return null;
            }
            int index = fileName.LastIndexOf('.');
            if (index == -1)
            {
                return "";
            }
            return StringUtil.Slice(fileName, index, fileName.Length);
        }

        private static string getLowerExtension(string fileName)
        {
            string extension = getExtension(fileName);
            return extension != null ? extension.ToLower() : extension;
        }

        /// <summary>
        /// The comparison uses the lower-cased last extension, so Orders.RSD also counts as an .rsd
        /// file.
        /// </summary>
        private static bool isRSDFile(string fileName)
        {
            return getLowerExtension(fileName).Equals(".rsd");
        }

        /// <summary>
        /// Returns the info items of the embedded schemas, or only of the named one.
        /// </summary>
        /// <param name="name">file name, or null for all</param>
        private ExpressionList<Binding> getInfoByEmbeddedAccess(String name)
        {
            ExtraInfoMap optionalParameters = new ExtraInfoMap();
            DbProvider provider = GetProvider();
            ExpressionList<Binding> sInfos = new ExpressionList<Binding>();
            // Each resource name from the provider is run in Info mode, with @info set to "1" as
            // the single optional parameter.
            String[] fileLines = provider.GetResourceNames();
            optionalParameters.Add("@info", "1");

            bool _listSingle = !Utilities.IsNullOrEmpty(name);

            foreach (String str in fileLines)
            {
                String fileName = getBaseSchemaFile(str);
                // When a name is given, resources are matched by their base name ignoring case,
                // and all others are skipped.
                if (_listSingle && (!fileName.ToLower().Equals(name.ToLower())))
                {
                    continue;
                }

                ExpressionList<Binding> models = ExecuteRows(null, null, 0, str, optionalParameters, 1, ExecuteMode.Info);
                Binding model;
                if (models.GetCount() > 0)
                {
                    model = models.GetAt(0);
                }
                else
                {
                    // A resource that returns no info row aborts the whole listing with a
                    // ConnectionException.
                    throw ErrorFactory.Create("ConnectionException", "Unable to get the info item.", new object[0]);
                }

                String _name = model.GetString("info:name");
                // Spaces are removed from the info name, and the suffix comes from the resource
                // name's upper-case extension, so a lower-case ".rsd" resource is tagged .MIROREL.
                _name = _name.Replace(" ", "");
                if (str.EndsWith(".RSD"))
                {
                    _name += ".RSD";
                }
                else
                {
                    _name += ".MIROREL";
                }
                // embeddedname is what getTableOrViewList uses to classify and deduplicate
                // embedded entries.
                model.SetStringField("embeddedname", _name);
                sInfos.Add(model);
                // When one name was asked for, the first match ends the scan.
                if (_listSingle)
                {
                    break;
                }
            }

            return sInfos;
        }

        /// <summary>
        /// Maps a script's methods list to table or view. An empty list or a lone GET gives View,
        /// and a comma list containing GET plus more gives Table, so "get,post" is Table. A list
        /// without GET, or a single method other than GET such as "POST", throws.
        /// </summary>
        private static CacheScope GetSupportedScriptMethods(string methodString)
        {
            ObjectList methodSet = new ObjectList();
            CacheScope set;
            if (null == methodString || methodString == "")
            {
                set = CacheScope.View;
            }
            else if (methodString.Contains(","))
            {
                // Items are upper-cased so that the GET test ignores case.
                string[] methods = Utilities.SplitString(methodString, true, ", ");
                foreach (string method in methods)
                {
                    methodSet.Add(method.ToUpper());
                }
                if (methodSet.Contains("GET"))
                {
                    if (methodSet.GetCount() > 1)
                    {
                        set = CacheScope.Table;
                    }
                    else
                    {
                        set = CacheScope.View;
                    }
                }
                else
                {
                    throw ErrorFactory.Create("ConnectionException", "Invalid method {0} found in the script.", new object[] { methodString });
                }
            }
            else
            {
                if (StringUtil.EqualsIgnoreCase(methodString, "GET"))
                {
                    set = CacheScope.View;
                }
                else
                {
                    throw ErrorFactory.Create("ConnectionException", "Invalid method {0} found in the script.", new object[] { methodString });
                }
            }
            return set;
        }

        private SchemaInfo[] getSchemas(string _catalog, string _schema)
        {
            ExpressionList<SchemaInfo> schemas = new ExpressionList<SchemaInfo>();
            // The connection's catalog and schema are the defaults for branches that do not
            // enumerate them.
            string catalog = connection.GetCatalogName();
            string schema = connection.GetSchemaName();
            if (MySqlDbOptions.Config.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs) && MySqlDbOptions.Config.GetConfigAsBoolean(DbOptions.SupportsMultipleSchemas))
            {
                string[] catalogs = connection.GetCatalogNames();
                // A null catalog list still gives one pass with a null catalog, and that pass is
                // not filtered by catalog.
                int catalogCount = (null == catalogs) ? 1 : catalogs.Length;
                for (int ci = 0; ci < catalogCount; ci++)
                {
                    string cat = null;
                    if (null != catalogs)
                    {
                        cat = catalogs[ci];
                        // Catalogs are filtered ignoring case; the _schema filter is not applied
                        // in this branch.
                        if (_catalog != null)
                        {
                            if (!Utilities.EqualsIgnoreCase(_catalog, cat))
                            {
                                // skip this catalog because of filter
                                continue;
                            }
                        }
                    }

                    SchemaInfo[] catSchemas = connection.GetSchemas(cat);
                    for (int si = 0; catSchemas != null && si < catSchemas.Length; si++)
                    {
                        SchemaInfo catSchema = catSchemas[si];
                        // Schemas that report no catalog are rebuilt with the catalog being
                        // iterated.
                        if (catSchema.GetCatalogName() == null)
                        {
                            catSchema = new SchemaInfo(cat, catSchema.GetSchemaName(), catSchema.GetExtraInfo());
                        }
                        schemas.Add(catSchema);
                    }
                }
            }
            else if (MySqlDbOptions.Config.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs))
            {
                string[] catalogs = connection.GetCatalogNames();
                // An empty catalog list yields no schemas, so callers then list nothing from
                // schema files.
                if (catalogs != null && catalogs.Length > 0)
                {
                    foreach (string cat in catalogs)
                    {
                        if (_catalog != null)
                        {
                            if (!Utilities.EqualsIgnoreCase(_catalog, cat))
                            {
                                // skip this catalog because of filter
                                continue;
                            }
                        }
                        // Every matching catalog is paired with the connection's schema name.
                        schemas.Add(new SchemaInfo(cat, schema, null));
                    }
                }
            }
            else if (MySqlDbOptions.Config.GetConfigAsBoolean(DbOptions.SupportsMultipleSchemas))
            {
                string cat = catalog;
                SchemaInfo[] catSchemas = connection.GetSchemas(catalog);
                for (int si = 0; catSchemas != null && si < catSchemas.Length; si++)
                {
                    SchemaInfo catSchema = catSchemas[si];
                    if (catSchema.GetCatalogName() == null)
                    {
                        catSchema = new SchemaInfo(cat, catSchema.GetSchemaName(), catSchema.GetExtraInfo());
                    }

                    // Only this branch filters by schema name, ignoring case.
                    if (_schema != null)
                    {
                        if (!Utilities.EqualsIgnoreCase(_schema, catSchema.GetSchemaName()))
                        {
                            // skip this schema because of filter
                            continue;
                        }
                    }
                    schemas.Add(catSchema);
                }
            }
            else
            {
                // With neither option on, one entry with the connection's names is returned and
                // both filters are ignored.
                schemas.Add(new SchemaInfo(catalog, schema, null));
            }
            return schemas.ToArray();
        }

        /// <summary>
        /// Reads the infos of the schema files and of the embedded schemas that match the given kind.
        /// </summary>
        /// <param name="kind">procedures, tables or views</param>
        /// <param name="name">name of the single resource to list, or null for all</param>
        private ExpressionList<Binding> getTableOrViewList(CacheScope kind, string name)
        {
            // Procedures take the non-.rsd files with no method check; tables and views take the
            // .rsd files whose methods map to the requested kind.
            bool filterByMethod = kind != CacheScope.Procedure;
            ExpressionList<string> tableOrViewNames = new ExpressionList<string>();
            ExpressionList<Binding> infos = new ExpressionList<Binding>();
            ExpressionList<Binding> schemaInfos = new ExpressionList<Binding>();
            // Disk files are read only when the connection has a working directory.
            if (!Utilities.IsNullOrEmpty(connection.GetWorkingDirectory()))
            {
                schemaInfos = getRSDListByEmbeddedAccess();
            }

            bool hasNamedDiscovery = false;
            bool listSingle = !Utilities.IsNullOrEmpty(name);

            for (int i = 0; i < schemaInfos.GetCount(); i++)
            {
                Binding schemaInfo = schemaInfos.GetAt(i);
                string filename = getBaseSchemaFile(schemaInfo.GetString("mirorel:filename"));
                // When a name is given, other files are skipped by base name, ignoring case.
                if (listSingle && (!filename.ToLower().Equals(name.ToLower())))
                {
                    // skip any other resources except the named one
                    continue;
                }

                if (filename != null && connection.IsUpperCaseIdentifiers())
                {
                    filename = filename.ToUpper();
                }

                bool isRSD = isRSDFile(schemaInfo.GetString("mirorel:filename"));
                if (filterByMethod && isRSD)
                {
                    // An invalid methods list throws here and aborts the whole listing.
                    CacheScope methods = GetSupportedScriptMethods(schemaInfo.GetString("mirorel:methods"));
                    Binding info = ReaderFactory.CreateReader();
                    if (kind == methods)
                    {
                        // Names are recorded in upper case so that embedded resources with the
                        // same base name are skipped later.
                        tableOrViewNames.Add(filename.ToUpper());

                        info.SetStringField("TableName", filename);
                        info.SetStringField("Properties", schemaInfo.GetString("mirorel:properties"));
                        info.SetStringField("Description", schemaInfo.GetString("mirorel:description"));
                        string[] extraInfo = schemaInfo.GetNamesMatching("other:*");
                        foreach (string extra in extraInfo)
                        {
                            info.SetStringField(extra, schemaInfo.GetString(extra));
                        }
                        infos.Add(info);
                    }
                }
                else if (!filterByMethod && !isRSD)
                {
                    Binding info = ReaderFactory.CreateReader();
                    tableOrViewNames.Add(filename.ToUpper());

                    info.SetStringField("TableName", filename);
                    info.SetStringField("Properties", schemaInfo.GetString("mirorel:properties"));
                    info.SetStringField("Description", schemaInfo.GetString("mirorel:description"));
                    string[] extraInfo = schemaInfo.GetNamesMatching("other:*");
                    foreach (string extra in extraInfo)
                    {
                        info.SetStringField(extra, schemaInfo.GetString(extra));
                    }
                    infos.Add(info);
                }

                // quit once the named resource has been found
                if (listSingle)
                {
                    // The scan stops at the first file with the requested name even if its kind
                    // did not match, and embedded schemas are then not consulted.
                    hasNamedDiscovery = true;
                    break;
                }
            }

            // embedded schemas are discovered as well
            if (!hasNamedDiscovery && !connection.GetBooleanProperty("ExcludeEmbeddedSchemas", false))
            {
                ExpressionList<Binding> embeddedSchema = getInfoByEmbeddedAccess(name);
                for (int i = 0; i < embeddedSchema.GetCount(); i++)
                {
                    string embeddedMIROREL = embeddedSchema.GetAt(i).GetString("embeddedname");
                    string _name = getBaseSchemaFile(embeddedMIROREL);
                    if (_name != null && connection.IsUpperCaseIdentifiers())
                    {
                        _name = _name.ToUpper();
                    }
                    // Disk files take precedence: embedded "ORDERS.RSD" is skipped when orders.rsd
                    // on disk was already listed.
                    if (tableOrViewNames.Contains(getBaseSchemaFile(embeddedMIROREL.ToUpper())))
                    {
                        continue;
                    }

                    // Resources whose names start with sys_ in any case are never listed.
                    if (embeddedMIROREL.ToUpper().StartsWith("SYS_"))
                    {
                        continue;
                    }

                    // Embedded .RSD entries are classified by info:methods and, like embedded
                    // non-.RSD entries, carry only TableName and Properties, with no Description
                    // or other:* tags.
                    if (filterByMethod && embeddedMIROREL.EndsWith(".RSD"))
                    {
                        Binding info = ReaderFactory.CreateReader();
                        CacheScope methods = GetSupportedScriptMethods(embeddedSchema.GetAt(i).GetString("info:methods"));
                        if (kind == methods)
                        {
                            tableOrViewNames.Add(getBaseSchemaFile(embeddedMIROREL).ToUpper()); 
                            info.SetStringField("TableName", _name);
                            info.SetStringField("Properties", embeddedSchema.GetAt(i).GetString("info:properties"));
                            infos.Add(info);
                        }
                    }
                    else if (!filterByMethod && !embeddedMIROREL.EndsWith(".RSD"))
                    {
                        Binding info = ReaderFactory.CreateReader();
                        tableOrViewNames.Add(getBaseSchemaFile(embeddedMIROREL).ToUpper());
                        info.SetStringField("TableName", _name);
                        info.SetStringField("Properties", embeddedSchema.GetAt(i).GetString("info:properties"));
                        infos.Add(info);
                    }
                }
            }

            return infos;
        }

        #endregion
    }
}
