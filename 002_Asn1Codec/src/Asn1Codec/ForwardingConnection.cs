/*
 * Answers metadata and query calls from matching scripts first and asks the inner data access in
 * next only afterwards. GetTables, GetViews and GetProcedures all go through GetScriptItems. It
 * merges the scripts that ListScriptFiles finds on disk with those from the schema cache found by
 * GetEmbeddedInfoItems, and it sorts .rsd scripts into tables or views by their declared methods.
 * Each item is then repeated for every schema that GetSchemaInfos yields, and next's answers are
 * appended. GetColumns and GetProcedureParameters turn the info items of one script into column or
 * parameter descriptions, and ExecuteQuery picks a .rsd or .mirorel file by table name and either
 * runs it through the base class or forwards the query. No field of this class keeps results
 * between calls, so each GetScriptItems call lists and opens the directory scripts again.
 */
using System;
using System.Collections;
using System.IO;
using EvdeFen.Sql;

namespace Asn1Codec
{
    /// <summary>
    /// Data access layer that serves tables, views and procedures from script files (.rsd/.mirorel)
    /// found in a directory or embedded in the schema cache, and hands every other call to the
    /// wrapped data access in next. Every forwarded member tolerates a null next and then falls
    /// back to a neutral result or does nothing.
    /// </summary>
    public class ForwardingConnection : DataAccessBase
    {
        /// <summary>
        /// The wrapped data access goes straight to the base constructor; this class sets no state
        /// of its own here.
        /// </summary>
        public ForwardingConnection(IDataAccess dataAccess) : base(dataAccess)
        {
        }

        /// <summary>
        /// With no inner data access, auto-commit is reported as on.
        /// </summary>
        public override bool GetAutoCommit()
        {
            bool result;
            if(next != null)
            {
                result = next.GetAutoCommit();
            } else {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// The flag is only handed on and not stored here, so with a null next it is dropped and
        /// GetAutoCommit keeps returning true.
        /// </summary>
        public override void SetAutoCommit(bool autoCommit)
        {
            if(next != null)
            {
                next.SetAutoCommit(autoCommit);
            }
        }

        /// <summary>
        /// Transaction calls keep no state in this layer; each one is passed to next or does
        /// nothing when next is null.
        /// </summary>
        public override void BeginTransaction()
        {
            if(next != null)
            {
                next.BeginTransaction();
            }
        }

        public override void CommitTransaction()
        {
            if(next != null)
            {
                next.CommitTransaction();
            }
        }

        public override void RollbackTransaction()
        {
            if(next != null)
            {
                next.RollbackTransaction();
            }
        }

        /// <summary>
        /// -1 stands for the isolation level when there is no inner data access to ask.
        /// </summary>
        public override int GetIsolationLevel()
        {
            int result;
            if(next != null)
            {
                result = next.GetIsolationLevel();
            } else {
                result = -1;
            }

            return result;
        }

        /// <summary>
        /// Like SetAutoCommit, the level is not kept locally; a later GetIsolationLevel with a null
        /// next still answers -1.
        /// </summary>
        public override void SetIsolationLevel(int level)
        {
            if(next != null)
            {
                next.SetIsolationLevel(level);
            }
        }

        /// <summary>
        /// Reset does nothing here and is not passed on to next, even when next is set.
        /// </summary>
        public override void Reset()
        {
        }

        /// <summary>
        /// Catalogs come only from next; without it an "Invalid object name" ConnectionException
        /// naming Catalog is thrown instead of returning an empty array.
        /// </summary>
        public override string[] GetCatalogs()
        {
            if(next != null)
            {
                return next.GetCatalogs();
            } else {
                throw ErrorFactory2.Y("ConnectionException", "Invalid object name '{0}'.", new object[] { "Catalog" });
            }
        }

        /// <summary>
        /// Schemas likewise come only from next; a null next raises the same ConnectionException,
        /// this time naming Schema.
        /// </summary>
        public override SchemaInfo[] GetSchemas(string catalog)
        {
            if(next != null)
            {
                return next.GetSchemas(catalog);
            } else {
                throw ErrorFactory2.Y("ConnectionException", "Invalid object name '{0}'.", new object[] { "Schema" });
            }
        }

        /// <summary>
        /// Tables and views share GetTablesOfKind; kind n selects tables and kind v selects views,
        /// which also decides the TABLE or VIEW type string and which next method is called.
        /// </summary>
        public override TableInfo[] GetTables(string catalog, string schema, string table)
        {
            return GetTablesOfKind(catalog, schema, table, CacheObjectKind.n);
        }

        public override TableInfo[] GetViews(string catalog, string schema, string table)
        {
            return GetTablesOfKind(catalog, schema, table, CacheObjectKind.v);
        }

        public override ColumnInfo[] GetColumns(string catalog, string schema, string table)
        {
            // GenerateSchemaFiles decides whether the shared setting is bracketed around the
            // script lookup below; it is forced to Never when StringUtil.aR holds for it or when
            // _ignore_generateschemafiles is set.
            string generateSchemaFiles = connection.GetConnectionProperty("GenerateSchemaFiles");
            bool ignoreGenerateSchemaFiles = connection.P("_ignore_generateschemafiles", false);
            if(StringUtil.aR(generateSchemaFiles) || ignoreGenerateSchemaFiles)
            {
                generateSchemaFiles = "Never";
            }

            // For any value other than Never, GenerateSchemaFilesSetting.o is called before the
            // lookup and GenerateSchemaFilesSetting.r in the finally block, so the two calls stay
            // paired even when GetResultsWithInfo throws or the method returns from inside the
            // try.
            bool lockSchemaFiles = !StringUtil.rP("Never", generateSchemaFiles);
            if(lockSchemaFiles)
            {
                DataAccessBase.GenerateSchemaFilesSetting.o();
            }

            // Only a resolved kind of m is built from the script's items; any other kind falls
            // through to next or, without next, to an empty column array.
            ResolvedTableKind tableKind = SqlMetadataHelper.ResolveTableKind(connection.UG(), GetSchemaCache(), table);
            try
            {
                if(tableKind == ResolvedTableKind.m)
                {
                    // The items read for the named script become ColumnInfo objects in
                    // BuildColumns; the finally block still runs before this return.
                    TypedList<MelmeTro.MIRORELItem> items = GetResultsWithInfo(table, true);
                    return BuildColumns(table, items);
                }
            } finally {
                if(lockSchemaFiles)
                {
                    DataAccessBase.GenerateSchemaFilesSetting.r();
                }
            }

            ColumnInfo[] result;
            if(next != null)
            {
                result = next.GetColumns(catalog, schema, table);
            } else {
                result = new ColumnInfo[0];
            }

            return result;
        }

        /// <summary>
        /// Indexes are never built from scripts; they come from next, or an empty array when next
        /// is null.
        /// </summary>
        public override IndexInfo[] GetIndexes(string catalog, string schema, string table)
        {
            IndexInfo[] result;
            if(next != null)
            {
                result = next.GetIndexes(catalog, schema, table);
            } else {
                result = new IndexInfo[0];
            }

            return result;
        }

        public override SpInfo[] GetProcedures(string catalog, string schema, string procedure)
        {
            TypedList<SpInfo> procedures = new TypedList<SpInfo>();
            // Procedure items are the non-.rsd scripts that GetScriptItems returns for kind i; a
            // null name lists every one of them.
            TypedList<MelmeTro.MIRORELItem> items = GetScriptItems(CacheObjectKind.i, null);
            // Each procedure is emitted once per schema returned by GetSchemaInfos, so with two
            // schemas one script can appear twice, once under each schema name.
            SchemaInfo[] schemas = GetSchemaInfos(catalog, schema);
            for(int i = 0; i < schemas.Length; i++)
            {
                string catalogName = schemas[i].GetCatalogName();
                string schemaName = schemas[i].GetSchemaName();
                TypedEnumerator<MelmeTro.MIRORELItem> enumerator = items.GetTypedEnumerator();
                try
                {
                    while(enumerator.MoveNext())
                    {
                        MelmeTro.MIRORELItem item = enumerator.Current;
                        // An item's own BaseCatalogName and BaseSchemaName win; the current
                        // schema's names replace them only where StringUtil.aR holds for the
                        // item's value.
                        string baseCatalog = item.GetAttr("BaseCatalogName");
                        if(StringUtil.aR(baseCatalog))
                        {
                            baseCatalog = catalogName;
                        }

                        string baseSchema = item.GetAttr("BaseSchemaName");
                        if(StringUtil.aR(baseSchema))
                        {
                            baseSchema = schemaName;
                        }

                        string tableName = item.GetAttr("TableName");
                        string description = item.GetAttr("Description");
                        ObjectHashtable extraInfo = new ObjectHashtable();
                        // Properties is carried into the SpInfo's extra info so callers can read
                        // it without the script item.
                        extraInfo.Put("Properties", item.GetAttr("Properties"));
                        // A null filter or a null base name counts as a match; otherwise the names
                        // are compared ordinally ignoring case, so a catalog filter "Main" matches
                        // a base name "MAIN".
                        bool catalogMatches = catalog == null || baseCatalog == null || ByteConverter.EqualsOrdinalIgnoreCase(catalog, baseCatalog);
                        bool schemaMatches = schema == null || baseSchema == null || ByteConverter.EqualsOrdinalIgnoreCase(schema, baseSchema);
                        if(catalogMatches && schemaMatches)
                        {
                            procedures.Add(new SpInfo(baseCatalog, baseSchema, tableName, "PROCEDURE", description, extraInfo));
                        }
                    }
                } finally {
                    // The enumerator is disposed in finally whether the loop ends normally or by
                    // an exception.
                    if(enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
            }

            // Procedures from next are appended after the script procedures with no duplicate
            // check, unlike GetTablesOfKind, so a name defined in both places is listed twice.
            if(next != null)
            {
                SpInfo[] innerProcedures = next.GetProcedures(catalog, schema, procedure);
                if(innerProcedures != null)
                {
                    for(int i = 0; i < innerProcedures.Length; i++)
                    {
                        procedures.Add(innerProcedures[i]);
                    }
                }
            }

            return procedures.ToArrayOf(typeof(SpInfo));
        }

        public override SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
        {
            // The TableName of every procedure script is normalized with NormalizeName and
            // collected, so the requested name can be compared in the same normalized form.
            TypedList<MelmeTro.MIRORELItem> items = GetScriptItems(CacheObjectKind.i, null);
            TypedList<string> procedureNames = new TypedList<string>();
            TypedEnumerator<MelmeTro.MIRORELItem> enumerator = items.GetTypedEnumerator();
            try
            {
                while(enumerator.MoveNext())
                {
                    string tableName = enumerator.Current.GetAttr("TableName");
                    // Items for which StringUtil.aR holds on TableName add no name to the list.
                    if(!StringUtil.aR(tableName))
                    {
                        procedureNames.Add(MelmeTro.unauth_rst.NormalizeName<string>(tableName, 619, 573));
                    }
                }
            } finally {
                if(enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }

            TypedList<MelmeTro.MIRORELItem> results;
            try
            {
                // A name known as a procedure script is read with GetResultsWithInfo; any other
                // name goes to GetResultsByQuery.
                if(procedureNames.Contains(MelmeTro.unauth_rst.NormalizeName<string>(procedure, 273, 327)))
                {
                    results = GetResultsWithInfo(procedure, false);
                } else {
                    results = GetResultsByQuery(procedure);
                }
            } catch(Exception)
            {
                results = new TypedList<MelmeTro.MIRORELItem>();
            }

            TypedList<SpParameterInfo> parameters = new TypedList<SpParameterInfo>();
            string procedureName = procedure;
            int position = 0;
            enumerator = results.GetTypedEnumerator();
            try
            {
                // Each result item is either a summary, whose info:title replaces the procedure
                // name for the parameters that follow it, or a parameter described by its info:*
                // attributes.
                while(enumerator.MoveNext())
                {
                    MelmeTro.MIRORELItem item = enumerator.Current;
                    string type = item.GetAttr("info:type");
                    if(type != null && ByteConverter.EqualsOrdinalIgnoreCase(type, "summary"))
                    {
                        procedureName = item.GetAttr("info:title");
                    } else {
                        string name = item.GetAttr("info:name");
                        string dataType = item.GetAttr("info:datatype");
                        string description = item.GetAttr("info:description");
                        // An entry whose name StringsEqual matches to "*" is skipped and takes no
                        // position.
                        if(MelmeTro.unauth_rst.StringsEqual<string, string>(name, "*", 917, 1000))
                        {
                            continue;
                        }

                        // A trailing "#" is cut by keeping length minus one characters, so "ids#"
                        // becomes the parameter "ids".
                        if(AuthenticatedAesStream.CheckSuffix<string, string>(name, "#", 856, 871))
                        {
                            name = ByteConverter.Substring(name, 0, ValueHelper.MeasureStringLength<string>(name, 580, 593) - 1);
                        }

                        string columnSize = item.GetAttr("info:columnsize");
                        // A missing or zero-length column size becomes "2000".
                        if(!(columnSize != null && ValueHelper.MeasureStringLength<string>(columnSize, 83, 70) > 0))
                        {
                            columnSize = "2000";
                        }

                        // Direction is IN only when the normalized info:type equals "input"
                        // ignoring case; every other type is reported as OUT.
                        string direction = type == null ? null : MelmeTro.unauth_rst.NormalizeName<string>(type, 751, 697);
                        if(ByteConverter.EqualsOrdinalIgnoreCase(direction, "input"))
                        {
                            direction = "IN";
                        } else {
                            direction = "OUT";
                        }

                        // Each other:* attribute is copied unchanged into the extra info under its
                        // full attribute name.
                        ObjectHashtable extraInfo = new ObjectHashtable();
                        string[] otherAttributes = item.ListAttrs("other:*");
                        for(int k = 0; k < otherAttributes.Length; k++)
                        {
                            extraInfo.Put(otherAttributes[k], item.GetAttr(otherAttributes[k]));
                        }

                        // When StringUtil.aR holds for the catalog or the multiple-catalogs option
                        // is off (default false), the connection's catalog is used. This
                        // overwrites the parameter itself, so later iterations see the replaced
                        // value.
                        if(StringUtil.aR(catalog) || !ConfigReader.i.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs, false))
                        {
                            catalog = connection.GetCatalogName();
                        }

                        // The schema follows the same rule, using the multiple-schemas option and
                        // the connection's schema name.
                        if(StringUtil.aR(schema) || !ConfigReader.i.GetConfigAsBoolean(DbOptions.SupportsMultipleSchemas, false))
                        {
                            schema = connection.GetSchemaName();
                        }

                        // position counts only parameters actually added and starts at 0; skipped
                        // "*" entries and summaries do not advance it.
                        parameters.Add(SqlMetadataHelper.CreateSpParameterInfo(catalog, schema, procedureName, name, direction, dataType, columnSize, null, description, position++, extraInfo));
                    }
                }
            } finally {
                if(enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }

            SpParameterInfo[] result;
            // Script parameters win outright; next is asked only when the script produced none,
            // and an empty array is the result when there is also no next.
            if(parameters.GetCount() > 0)
            {
                result = parameters.ToArrayOf(typeof(SpParameterInfo));
            } else if(next != null) {
                result = next.GetProcedureParameters(catalog, schema, procedure);
            } else {
                result = new SpParameterInfo[0];
            }

            return result;
        }

        public override IResultSet ExecuteQuery(SQLQuery query, QueryParameterCollection parameters, int options)
        {
            SqlParser parser = query.GetQuery();
            // CheckUpdatable runs before any parameter binding, so a change aimed at a get-only
            // script fails before anything else is done.
            CheckUpdatable(parser);
            // Parameters are bound into the parser only when CacheOptionFlags.IsOptionAlpha is
            // false for options; dates use SourceDatetimeStringFormat or the format shown as
            // default.
            if(!CacheOptionFlags.IsOptionAlpha(options))
            {
                ParameterBinder.a(parser, parameters, ConfigReader.i.GetConfigAsString(DbOptions.SourceDatetimeStringFormat, "yyyy-MM-dd'T'HH:mm:ss.fffzzz"));
            }

            int commandType = query.GetCommandType();
            string tableName = DataAccessBase.GetTableNameFromQuery(parser, commandType);
            // For a table name flagged by SqlUtilities.IsDeletedTable, the name left after
            // StripTableMarkers is the one used to find the script file.
            if(SqlUtilities.IsDeletedTable(tableName))
            {
                tableName = SqlMetadataHelper.StripTableMarkers(tableName);
            }

            // Command type 1, when it is not a stored procedure, is served by a .rsd data script.
            // Every other command is served by a .mirorel script, so "Orders" maps to "Orders.rsd" or
            // to "Orders.mirorel".
            bool isDataScript = commandType == 1 && !parser.IsStoredProcedure();
            string fileName = MessageFormatter.y<string, string, string>(tableName, ".", isDataScript ? "rsd" : "mirorel", ',', 0);
            // Either a file on disk or a schema cache entry with the same file name makes the
            // script eligible, but only a file on disk can be read for settings below.
            string filePath = StringUtil.P(connection.UG(), fileName);
            bool fileExists = StringUtil.P(filePath);
            if(fileExists || GetSchemaCache().a(fileName))
            {
                bool hasMethods = true;
                // A .rsd file on disk with no mirorel:methods is treated as settings only. Its set:*
                // values are copied into the query settings, and the query then goes to the inner
                // data access instead of running the script. An error while reading the file is
                // swallowed and leaves hasMethods true.
                if(isDataScript && fileExists)
                {
                    try
                    {
                        // If ReadScriptInfo returns null, hasMethods stays true and the settings
                        // branch is skipped, so the script is executed.
                        MelmeTro.MIRORELItem info = ReadScriptInfo(filePath);
                        if(info != null)
                        {
                            hasMethods = !StringUtil.aR(info.GetAttr("mirorel:methods"));
                        }

                        if(!hasMethods)
                        {
                            TypedHashtable<string, object> settings = new TypedHashtable<string, object>();
                            string[] setAttributes = info.ListAttrs("set:*");
                            for(int i = 0; i < setAttributes.Length; i++)
                            {
                                string attribute = setAttributes[i];
                                string settingName = attribute;
                                // The setting name is the part after the colon position found for
                                // ":"; when no colon is found (-1), the full attribute name is
                                // kept.
                                int colon = StringIndexer.N<string, string>(attribute, ":", 236, 156);
                                if(colon != -1)
                                {
                                    settingName = ByteConverter.SubstringFrom(attribute, colon + 1);
                                }

                                int count = info.GetAttrCount(attribute);
                                object value;
                                // An attribute that occurs more than once becomes a string array
                                // of all its values in order; a single occurrence stays a plain
                                // string.
                                if(count > 1)
                                {
                                    string[] values = new string[count];
                                    for(int k = 0; k < count; k++)
                                    {
                                        values[k] = info.GetAttr(attribute, k);
                                    }

                                    value = values;
                                } else {
                                    value = info.GetAttr(attribute);
                                }

                                settings.Put(settingName, value);
                            }

                            query.SetSettings(settings);
                        }
                    } catch(Exception)
                    {
                    }
                }

                if(hasMethods)
                {
                    // BuildParameters turns the parser's values into script inputs; because of the
                    // as cast, a Hashtable that is not an ObjectHashtable is passed on as null.
                    SqlCommandExecutor executor = new SqlCommandExecutor(connection);
                    Hashtable inputs = executor.BuildParameters(parser, commandType, parameters);
                    return base.ExecuteQueryInternal(query, parameters, options, filePath, inputs as ObjectHashtable);
                }
            }

            IResultSet result;
            // Without a runnable script the query goes to next; with no next the result is null
            // rather than an empty result set.
            if(next != null)
            {
                result = next.ExecuteQuery(query, parameters, options);
            } else {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// TestConnection, Connect and Disconnect only pass the call to next and do nothing when
        /// next is null.
        /// </summary>
        public override void TestConnection()
        {
            if(next != null)
            {
                next.TestConnection();
            }
        }

        public override void Connect()
        {
            if(next != null)
            {
                next.Connect();
            }
        }

        public override void Disconnect()
        {
            if(next != null)
            {
                next.Disconnect();
            }
        }

        private void CheckUpdatable(SqlParser parser)
        {
            // Only statements whose parser exposes an insert, upsert, update or delete are
            // checked; any other statement returns at once.
            bool isModification = parser.GetInsert() != null || parser.GetUpsert() != null || parser.GetUpdate() != null || parser.GetDelete() != null;
            if(isModification)
            {
                string methods = "";
                try
                {
                    string tableName = parser.GetStatement().GetTableName();
                    // The .rsd file for the statement's table is looked for on disk and in the
                    // schema cache, and info:methods of the first info item is read.
                    string fileName = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(tableName, ".rsd", 58, '\u0003');
                    string filePath = StringUtil.P(connection.UG(), fileName);
                    if(StringUtil.P(filePath) || GetSchemaCache().a(fileName))
                    {
                        MelmeTro.MIRORELItem info = GetResultsWithInfo(fileName, true).Get(0);
                        methods = info.GetAttr("info:methods");
                    }
                } catch(Exception)
                {
                }

                // The statement is rejected only when methods is non-empty and the value
                // GetPathPart gives for it equals "get" as StringsEqual compares them.
                if(methods != null && ValueHelper.MeasureStringLength<string>(methods, 378, 367) > 0 && MelmeTro.unauth_rst.StringsEqual<string, string>("get", MelmeTro.includes.infoModal_rst.GetPathPart<string>(methods, 216, 239), 192, 189))
                {
                    throw ErrorFactory2.Y("ExecutionException", "Views cannot be updated.", new object[0]);
                }
            }
        }

        private ColumnInfo[] BuildColumns(string table, TypedList<MelmeTro.MIRORELItem> items)
        {
            TypedList<ColumnInfo> columns = new TypedList<ColumnInfo>();
            // position counts only emitted columns, so skipped items leave no gaps in the
            // ordinals.
            int position = 0;
            bool normalizeSchema = connection.P("Normalizeschema", false);
            for(int i = 0; i < items.GetCount(); i++)
            {
                string isList = "false";
                MelmeTro.MIRORELItem item = items.Get(i);
                bool isPseudoColumn = false;
                // The normalized info:type decides the role: SUMMARY items are skipped, OUTPUT and
                // DATA become ordinary columns, INPUT becomes a pseudo column, and any other type
                // is dropped.
                string type = MelmeTro.unauth_rst.NormalizeName<string>(item.GetAttr("info:type"), 320, 278);
                if(MelmeTro.unauth_rst.StringsEqual<string, string>(type, "SUMMARY", 675, 734))
                {
                    continue;
                }

                if(!MelmeTro.unauth_rst.StringsEqual<string, string>(type, "OUTPUT", 747, 662) && !MelmeTro.unauth_rst.StringsEqual<string, string>(type, "DATA", 532, 617))
                {
                    if(!MelmeTro.unauth_rst.StringsEqual<string, string>(type, "INPUT", 477, 416))
                    {
                        continue;
                    }

                    isPseudoColumn = true;
                }

                string name = item.GetAttr("info:name");
                // The rows@next item is never exposed as a column; the name is compared ignoring
                // case.
                if(ByteConverter.EqualsOrdinalIgnoreCase(name, "rows@next"))
                {
                    continue;
                }

                // A trailing "#" marks a list column: it is cut off and islist is set, so "tags#"
                // becomes column "tags" with islist "true".
                if(AuthenticatedAesStream.CheckSuffix<string, string>(name, "#", 188, 131))
                {
                    name = ByteConverter.Substring(name, 0, ValueHelper.MeasureStringLength<string>(name, 447, 426) - 1);
                    isList = "true";
                }

                string dataType = item.GetAttr("info:datatype");
                // A missing or empty data type is treated as string before GetIgnoredTypes is
                // applied.
                if(dataType == null || MelmeTro.unauth_rst.StringsEqual<string, string>(dataType, "", 225, 156))
                {
                    dataType = "string";
                }

                dataType = this.GetIgnoredTypes(dataType);
                bool isKey = StringUtil.rg(item.GetAttr("info:iskey"), false);
                bool isReadOnly = StringUtil.rg(item.GetAttr("info:isreadonly"), false);
                string isNullable = item.GetAttr("info:isnullable");
                string description = item.GetAttr("info:description");
                // A missing or empty description falls back to the column name, taken before any
                // NormalizeName below.
                if(!(description != null && ValueHelper.MeasureStringLength<string>(description, 70, 83) > 0))
                {
                    description = name;
                }

                string properties = item.GetAttr("info:properties");
                string columnSize = item.GetAttr("info:columnsize");
                // The column size is first adjusted by ApplyMaxPrecision for the data type, and
                // the scale is then rebuilt by BuildSizeSpec from that adjusted size, so these two
                // calls must stay in this order.
                columnSize = base.ApplyMaxPrecision(columnSize, dataType);
                string scale = item.GetAttr("info:scale");
                scale = DataAccessBase.BuildSizeSpec(columnSize, scale, dataType);
                // With Normalizeschema on, a column is kept only when StringUtil.aR holds for
                // info:normalized or StringUtil.rg reads it with true as the second argument; a
                // dropped column takes no position.
                if(normalizeSchema)
                {
                    string normalized = item.GetAttr("info:normalized");
                    if(!(StringUtil.aR(normalized) || StringUtil.rg(normalized, true)))
                    {
                        continue;
                    }
                }

                // When connection.Uh() is true the column name is normalized; the description
                // chosen above keeps the original spelling.
                if(connection.Uh())
                {
                    name = MelmeTro.unauth_rst.NormalizeName<string>(name, 705, 663);
                }

                // Extra info starts with islist and the normalized type, adds IsPseudoColumn for
                // INPUT items, then info:other, info:alias and info:required under short keys.
                ObjectHashtable extraInfo = new ObjectHashtable();
                extraInfo.Put("islist", isList);
                extraInfo.Put("info:type", type);
                if(isPseudoColumn)
                {
                    extraInfo.Put("IsPseudoColumn", "true");
                }

                string other = item.GetAttr("info:other");
                if(other != null)
                {
                    extraInfo.Put("other", other);
                }

                string alias = item.GetAttr("info:alias");
                if(alias != null)
                {
                    extraInfo.Put("alias", alias);
                }

                string required = item.GetAttr("info:required");
                if(required != null)
                {
                    extraInfo.Put("required", required);
                }

                // Every info:* attribute is also stored under its full name; a repeated attribute
                // is joined with commas, so two values A and B become "A,B" before the
                // ConvertToString call.
                string[] infoAttributes = item.ListAttrs("info:*");
                for(int k = 0; k < infoAttributes.Length; k++)
                {
                    int count = item.GetAttrCount(infoAttributes[k]);
                    string value;
                    if(count > 1)
                    {
                        TextBuilder builder = new TextBuilder();
                        for(int n = 0; n < count; n++)
                        {
                            if(builder.Length > 0)
                            {
                                builder.Append(",");
                            }

                            builder.Append(item.GetAttr(infoAttributes[k], n));
                        }

                        value = ValueHelper2.ConvertToString<object>(builder, '\u037D', 862);
                    } else {
                        value = item.GetAttr(infoAttributes[k]);
                    }

                    extraInfo.Put(infoAttributes[k], value);
                }

                // other:* attributes are copied as well, one value each.
                string[] otherAttributes = item.ListAttrs("other:*");
                for(int k = 0; k < otherAttributes.Length; k++)
                {
                    extraInfo.Put(otherAttributes[k], item.GetAttr(otherAttributes[k]));
                }

                string references = item.GetAttr("info:references");
                // The column takes the connection's catalog and schema, not any per-item base
                // names, and position++ gives ordinals from 0.
                ColumnInfo column = SqlMetadataHelper.BuildColumnInfo(connection.GetCatalogName(), connection.GetSchemaName(), table, name, columnSize, position++, dataType, isKey, isReadOnly, isNullable, description, properties, scale, false, null, false, false, references, extraInfo);
                columns.Add(column);
            }

            return columns.ToArrayOf(typeof(ColumnInfo));
        }

        /// <summary>
        /// Opens the script at the given path before handing it back; ReadScriptInfo and
        /// ListScriptFiles read RootKeyWord and RootElement only from documents opened here.
        /// </summary>
        private ScriptDocument LoadScript(string path)
        {
            ScriptDocument document = new ScriptDocument(path);
            document.OpenScript();
            return document;
        }

        /// <summary>
        /// Reads a script's operation header into mirorel:* and other:* attributes, and the attr/value
        /// pairs of each set element under top-level keywords into set:&lt;attr&gt;. A set with an
        /// empty attr or a missing value is ignored.
        /// </summary>
        private MelmeTro.MIRORELItem ReadScriptInfo(string path)
        {
            MelmeTro.MIRORELItem info = RowFactory.i();
            ScriptDocument document = LoadScript(path);
            // A script without operation info gets no mirorel:* or other:* attributes from this
            // block.
            OperationInfo operation = document.RootKeyWord.GetInfo();
            if(operation != null)
            {
                info.SetAttr("mirorel:methods", operation.methods);
                info.SetAttr("mirorel:properties", operation.properties);
                info.SetAttr("mirorel:description", operation.description);
                if(operation.otherAttributes != null && operation.otherAttributes.GetCount() > 0)
                {
                    // Each key in the operation's other attributes is stored with the other:
                    // prefix, next to the three mirorel:* values.
                    ArrayListEnumerator keys = operation.otherAttributes.GetKeyList();
                    while(keys.HasNext())
                    {
                        string key = (string)keys.Next();
                        info.SetAttr(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("other:", key, 218, '\u00E3'), (string)operation.otherAttributes.Get(key));
                    }
                }
            }

            if(document.RootElement != null)
            {
                // Only set elements that are direct children of keyword nodes under the root
                // element are read; deeper levels are not searched.
                for(int i = 0; i < document.RootElement.GetChildTotal(); i++)
                {
                    PathNode2 node = document.RootElement.GetChildAt(i);
                    if(node == null || !(node.tag is KeywordBase))
                    {
                        continue;
                    }

                    for(int k = 0; k < node.GetChildTotal(); k++)
                    {
                        PathNode2 child = node.GetChildAt(k);
                        if(child == null || !(child.tag is SetElement))
                        {
                            continue;
                        }

                        string attribute = null;
                        string value = null;
                        // Within one set element the last attr entry and the last value entry win;
                        // conditions that are not SettingEntry objects, or whose keys
                        // StringUtil.ru does not match to attr or value, are ignored.
                        IEnumerator conditions = MelmeTro.help.odata.pg_op_xmlclose_rst.GetArrayEnumerator<ArrayList>(child.conditions, '\u032E', 809);
                        try
                        {
                            while(conditions.MoveNext())
                            {
                                SettingEntry entry = conditions.Current as SettingEntry;
                                if(entry != null)
                                {
                                    if(StringUtil.ru("attr", entry.GetKey()))
                                    {
                                        attribute = entry.GetValue();
                                    } else if(StringUtil.ru("value", entry.GetKey())) {
                                        value = entry.GetValue();
                                    }
                                }
                            }
                        } finally {
                            IDisposable disposable = conditions as IDisposable;
                            if(disposable != null)
                            {
                                disposable.Dispose();
                            }
                        }

                        if(!StringUtil.aR(attribute) && value != null)
                        {
                            info.SetAttr(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("set:", attribute, 447, '\u0186'), value);
                        }
                    }
                }
            }

            return info;
        }

        /// <summary>
        /// Lists the .mirorel and .rsd scripts in the configured directory, skipping names that start
        /// with sys_. Each script is opened once to read its operation header, so a script that
        /// cannot be parsed makes the whole listing fail.
        /// </summary>
        private TypedList<MelmeTro.MIRORELItem> ListScriptFiles()
        {
            // When StringUtil.aR is false for connection.UD(), the directory comes from UG();
            // otherwise from Uf(). Both pass through StringUtil.Ru.
            string location = connection.UD();
            string directory = "";
            if(!StringUtil.aR(location))
            {
                directory = StringUtil.Ru(connection.UG());
            } else {
                directory = StringUtil.Ru(connection.Uf());
            }

            TypedList<MelmeTro.MIRORELItem> files = new TypedList<MelmeTro.MIRORELItem>();
            // A null or empty directory leaves the list empty without touching the file system.
            if(directory != null && !MelmeTro.unauth_rst.StringsEqual<string, string>(directory, "", 114, 15))
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(directory);
                FileInfo[] fileInfos = BreakOutsideLoopException.K<string, DirectoryInfo>(directoryInfo, "*.*", '\u03D4', 953);
                for(int i = 0; i < fileInfos.Length; i++)
                {
                    FileInfo file = fileInfos[i];
                    string fileName = MelmeTro.includes.infoModal_rst.GetPathPart<string>(file.Name, 764, 715);
                    // The suffix and sys_ tests run on the GetPathPart result, while
                    // mirorel:filename keeps file.Name as it is.
                    bool isScript = AuthenticatedAesStream.CheckSuffix<string, string>(fileName, ".mirorel", 995, 988) || AuthenticatedAesStream.CheckSuffix<string, string>(fileName, ".rsd", 76, 115);
                    if(isScript && !MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(fileName, "sys_", 949, 925))
                    {
                        MelmeTro.MIRORELItem item = RowFactory.i();
                        item.SetAttr("mirorel:fullpath", SqlSelectStatement.h<FileSystemInfo>(file, '\u0230', 540));
                        item.SetAttr("mirorel:filename", file.Name);
                        files.Add(item);
                    }
                }

                // Headers are read in a second pass, only after the whole directory listing has
                // been built.
                TypedEnumerator<MelmeTro.MIRORELItem> enumerator = files.GetTypedEnumerator();
                try
                {
                    while(enumerator.MoveNext())
                    {
                        MelmeTro.MIRORELItem item = enumerator.Current;
                        string fullPath = item.GetAttr("mirorel:fullpath");
                        ScriptDocument document = LoadScript(fullPath);
                        OperationInfo operation = document.RootKeyWord.GetInfo();
                        if(operation != null)
                        {
                            item.SetAttr("mirorel:methods", operation.methods);
                            item.SetAttr("mirorel:properties", operation.properties);
                            item.SetAttr("mirorel:description", operation.description);
                            if(operation.otherAttributes != null && operation.otherAttributes.GetCount() > 0)
                            {
                                ArrayListEnumerator keys = operation.otherAttributes.GetKeyList();
                                while(keys.HasNext())
                                {
                                    string key = (string)keys.Next();
                                    item.SetAttr(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("other:", key, 169, '\u0090'), (string)operation.otherAttributes.Get(key));
                                }
                            }
                        }
                    }
                } finally {
                    if(enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
            }

            return files;
        }

        /// <summary>
        /// Drops the directory part and the extension, so "scripts/Orders.rsd" gives "Orders".
        /// </summary>
        private string ToTableName(string fileName)
        {
            return Path.GetFileNameWithoutExtension(fileName);
        }

        private TableInfo[] GetTablesOfKind(string catalog, string schema, string table, CacheObjectKind kind)
        {
            TypedList<TableInfo> tables = new TypedList<TableInfo>();
            SchemaInfo[] schemas = GetSchemaInfos(catalog, schema);
            // knownTables holds the GetTableKey of everything already registered, and is used at
            // the end to drop duplicates coming from next.
            TypedHashtable<string, TableInfo> knownTables = new TypedHashtable<string, TableInfo>();
            // When tables are listed, view scripts are registered first without being added to the
            // result, so a view script also hides a table of the same key reported by next.
            if(kind == CacheObjectKind.n)
            {
                TypedList<MelmeTro.MIRORELItem> views = GetScriptItems(CacheObjectKind.v, null);
                for(int i = 0; i < schemas.Length; i++)
                {
                    string catalogName = schemas[i].GetCatalogName();
                    string schemaName = schemas[i].GetSchemaName();
                    TypedEnumerator<MelmeTro.MIRORELItem> enumerator = views.GetTypedEnumerator();
                    try
                    {
                        while(enumerator.MoveNext())
                        {
                            MelmeTro.MIRORELItem item = enumerator.Current;
                            string baseCatalog = item.GetAttr("BaseCatalogName");
                            if(StringUtil.aR(baseCatalog))
                            {
                                baseCatalog = catalogName;
                            }

                            string baseSchema = item.GetAttr("BaseSchemaName");
                            if(StringUtil.aR(baseSchema))
                            {
                                baseSchema = schemaName;
                            }

                            string tableName = item.GetAttr("TableName");
                            TableInfo view = new TableInfo(baseCatalog, baseSchema, tableName, null, null, null, false, null);
                            knownTables.Put(GetTableKey(view), view);
                        }
                    } finally {
                        if(enumerator != null)
                        {
                            ((IDisposable)enumerator).Dispose();
                        }
                    }
                }
            }

            // Each script of the requested kind is then emitted once per schema that passes the
            // catalog and schema filters.
            TypedList<MelmeTro.MIRORELItem> items = GetScriptItems(kind, null);
            for(int i = 0; i < schemas.Length; i++)
            {
                string catalogName = schemas[i].GetCatalogName();
                string schemaName = schemas[i].GetSchemaName();
                TypedEnumerator<MelmeTro.MIRORELItem> enumerator = items.GetTypedEnumerator();
                try
                {
                    while(enumerator.MoveNext())
                    {
                        MelmeTro.MIRORELItem item = enumerator.Current;
                        string baseCatalog = item.GetAttr("BaseCatalogName");
                        if(StringUtil.aR(baseCatalog))
                        {
                            baseCatalog = catalogName;
                        }

                        string baseSchema = item.GetAttr("BaseSchemaName");
                        if(StringUtil.aR(baseSchema))
                        {
                            baseSchema = schemaName;
                        }

                        string tableName = item.GetAttr("TableName");
                        string properties = item.GetAttr("Properties");
                        string description = item.GetAttr("Description");
                        string[] otherAttributes = item.ListAttrs("other:*");
                        ObjectHashtable extraInfo = new ObjectHashtable();
                        for(int k = 0; k < otherAttributes.Length; k++)
                        {
                            extraInfo.Put(otherAttributes[k], item.GetAttr(otherAttributes[k]));
                        }

                        // IsHidden is read by StringUtil.rg with false as the second argument and
                        // passed to TableInfo.
                        bool isHidden = StringUtil.rg(item.GetAttr("IsHidden"), false);
                        // The same rule as in GetProcedures: null filters or null base names
                        // match; otherwise names compare ordinally ignoring case.
                        bool catalogMatches = catalog == null || baseCatalog == null || ByteConverter.EqualsOrdinalIgnoreCase(catalog, baseCatalog);
                        bool schemaMatches = schema == null || baseSchema == null || ByteConverter.EqualsOrdinalIgnoreCase(schema, baseSchema);
                        if(catalogMatches && schemaMatches)
                        {
                            string tableType = kind == CacheObjectKind.n ? "TABLE" : "VIEW";
                            TableInfo info = new TableInfo(baseCatalog, baseSchema, tableName, tableType, properties, description, isHidden, extraInfo);
                            tables.Add(info);
                            knownTables.Put(GetTableKey(info), info);
                        }
                    }
                } finally {
                    if(enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
            }

            // Objects from next are appended only when their key is not already known, so a script
            // shadows an inner object with the same catalog, schema and name, and repeats within
            // next's own answer are dropped too.
            if(next != null)
            {
                TableInfo[] innerTables;
                if(kind == CacheObjectKind.v)
                {
                    innerTables = next.GetViews(catalog, schema, table);
                } else {
                    innerTables = next.GetTables(catalog, schema, table);
                }

                if(innerTables != null)
                {
                    for(int i = 0; i < innerTables.Length; i++)
                    {
                        TableInfo innerTable = innerTables[i];
                        if(!MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(knownTables, GetTableKey(innerTable), 867, 860))
                        {
                            tables.Add(innerTable);
                            knownTables.Put(GetTableKey(innerTable), innerTable);
                        }
                    }
                }
            }

            return tables.ToArrayOf(typeof(TableInfo));
        }

        /// <summary>
        /// Builds the key as catalog, schema and name joined by dots, leaving out parts for which
        /// StringUtil.aR holds, then lowercases it; InternalTableName in the extra info replaces
        /// the table name.
        /// </summary>
        private static string GetTableKey(TableInfo table)
        {
            TextBuilder key = new TextBuilder();
            if(!StringUtil.aR(table.GetCatalogName()))
            {
                key.Append(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(table.GetCatalogName(), ".", 410, '\u01A3'));
            }

            if(!StringUtil.aR(table.GetSchemaName()))
            {
                key.Append(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(table.GetSchemaName(), ".", 302, '\u0117'));
            }

            string tableName = table.GetExtraInfo("InternalTableName");
            if(tableName == null)
            {
                tableName = table.GetTableName();
            }

            key.Append(tableName);
            return key.ToString().ToLower();
        }

        /// <summary>
        /// Returns null for a null path, an empty string when no dot is found, and otherwise the
        /// substring starting at the last dot.
        /// </summary>
        private static string GetExtension(string path)
        {
            string extension;
            if(path == null)
            {
                extension = null;
            } else {
                int index = MelmeTro.Formatters.SqrtFormatter.LastIndexOfChar<string>(path, '.', 927, 931);
                if(index == -1)
                {
                    extension = "";
                } else {
                    extension = ByteConverter.Substring(path, index, ValueHelper.MeasureStringLength<string>(path, 812, 825));
                }
            }

            return extension;
        }

        /// <summary>
        /// A null extension stays null; otherwise the extension is passed through GetPathPart.
        /// </summary>
        private static string GetLowerExtension(string path)
        {
            string extension = GetExtension(path);
            return extension != null ? MelmeTro.includes.infoModal_rst.GetPathPart<string>(extension, 805, 786) : extension;
        }

        /// <summary>
        /// IsDataScript compares the extension from GetLowerExtension with ".rsd".
        /// </summary>
        private static bool IsDataScript(string path)
        {
            return MelmeTro.unauth_rst.StringsEqual<string, string>(GetLowerExtension(path), ".rsd", 368, 269);
        }

        /// <summary>
        /// Maps an .rsd script's methods to a kind: no methods or a single GET (any case) gives v,
        /// a list containing GET plus another method gives n, and a single other method or a list
        /// without GET throws "Invalid method". For example "get" gives v and "POST" throws.
        /// </summary>
        private static CacheObjectKind GetKindFromMethods(string methods)
        {
            ObjectStack2 methodList = new ObjectStack2();
            CacheObjectKind kind;
            if(methods == null || MelmeTro.unauth_rst.StringsEqual<string, string>(methods, "", 796, 866))
            {
                kind = CacheObjectKind.v;
            } else if(!DsaSubjectKey.ContainsText<string, string>(methods, ",", 163, 196)) {
                if(ByteConverter.EqualsOrdinalIgnoreCase(methods, "GET"))
                {
                    kind = CacheObjectKind.v;
                } else {
                    throw ErrorFactory2.Y("ConnectionException", "Invalid method {0} found in the script.", new object[] { methods });
                }
            } else {
                // The parts produced by StringUtil.gy for ", " are normalized and gathered;
                // ProbeState must find GET among them, and more than one part makes the script a
                // table.
                string[] parts = StringUtil.gy(methods, true, ", ");
                for(int i = 0; i < parts.Length; i++)
                {
                    EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(methodList, MelmeTro.unauth_rst.NormalizeName<string>(parts[i], 849, 775), 181, '\u00A3');
                }

                if(ResultSetAdapter.ProbeState<ArrayList, object>(methodList, "GET", 583, 610))
                {
                    if(methodList.GetCount() > 1)
                    {
                        kind = CacheObjectKind.n;
                    } else {
                        kind = CacheObjectKind.v;
                    }
                } else {
                    throw ErrorFactory2.Y("ConnectionException", "Invalid method {0} found in the script.", new object[] { methods });
                }
            }

            return kind;
        }

        private SchemaInfo[] GetSchemaInfos(string catalog, string schema)
        {
            TypedList<SchemaInfo> schemas = new TypedList<SchemaInfo>();
            string catalogName = connection.GetCatalogName();
            string schemaName = connection.GetSchemaName();
            // With both options on, every catalog from connection.B() that the catalog filter
            // accepts contributes all the schemas connection.x returns for it.
            if(ConfigReader.i.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs) && ConfigReader.i.GetConfigAsBoolean(DbOptions.SupportsMultipleSchemas))
            {
                string[] catalogNames = connection.B();
                // A null catalog list still runs one pass with a null catalog, so x(null) is asked
                // for schemas.
                int count = catalogNames == null ? 1 : catalogNames.Length;
                for(int i = 0; i < count; i++)
                {
                    string currentCatalog = null;
                    if(catalogNames != null)
                    {
                        currentCatalog = catalogNames[i];
                        if(!(catalog == null || StringUtil.ru(catalog, currentCatalog)))
                        {
                            continue;
                        }
                    }

                    SchemaInfo[] catalogSchemas = connection.x(currentCatalog);
                    for(int k = 0; catalogSchemas != null && k < catalogSchemas.Length; k++)
                    {
                        SchemaInfo info = catalogSchemas[k];
                        // A schema with no catalog name is re-created with the current catalog
                        // while keeping its schema name and extra info.
                        if(info.GetCatalogName() == null)
                        {
                            info = new SchemaInfo(currentCatalog, info.GetSchemaName(), info.GetExtraInfo());
                        }

                        schemas.Add(info);
                    }
                }
            } else if(ConfigReader.i.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs)) {
                string[] catalogNames = connection.B();
                if(catalogNames != null && catalogNames.Length > 0)
                {
                    for(int i = 0; i < catalogNames.Length; i++)
                    {
                        if(catalog == null || StringUtil.ru(catalog, catalogNames[i]))
                        {
                            schemas.Add(new SchemaInfo(catalogNames[i], schemaName, null));
                        }
                    }
                }
            } else if(ConfigReader.i.GetConfigAsBoolean(DbOptions.SupportsMultipleSchemas)) {
                SchemaInfo[] catalogSchemas = connection.x(catalogName);
                for(int k = 0; catalogSchemas != null && k < catalogSchemas.Length; k++)
                {
                    SchemaInfo info = catalogSchemas[k];
                    if(info.GetCatalogName() == null)
                    {
                        info = new SchemaInfo(catalogName, info.GetSchemaName(), info.GetExtraInfo());
                    }

                    if(schema == null || StringUtil.ru(schema, info.GetSchemaName()))
                    {
                        schemas.Add(info);
                    }
                }
            } else {
                schemas.Add(new SchemaInfo(catalogName, schemaName, null));
            }

            return schemas.ToArray();
        }

        private TypedList<MelmeTro.MIRORELItem> GetEmbeddedInfoItems(string name)
        {
            ObjectHashtable inputs = new ObjectHashtable();
            SqlFunctions.DbProvider store = GetSchemaCache();
            TypedList<MelmeTro.MIRORELItem> items = new TypedList<MelmeTro.MIRORELItem>();
            string[] embeddedNames = store.GetResourceNames();
            // "@info" set to "1" is the only input, and ExecuteCore is asked for each embedded
            // script's info item; the first row returned is used.
            inputs.Put("@info", "1");
            bool filterByName = !StringUtil.aR(name);
            for(int i = 0; i < embeddedNames.Length; i++)
            {
                string embeddedName = embeddedNames[i];
                string tableName = this.ToTableName(embeddedName);
                // With a name, only the resource whose table name matches is examined, and the
                // loop stops after that one resource.
                if(filterByName && !MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(tableName, 244, 195), MelmeTro.includes.infoModal_rst.GetPathPart<string>(name, 742, 721), 18, 111))
                {
                    continue;
                }

                TypedList<MelmeTro.MIRORELItem> results = this.ExecuteCore(null, null, 0, embeddedName, inputs, 1, LookupMode.x);
                MelmeTro.MIRORELItem info;
                // A script that returns no rows stops the whole listing with "Unable to get the
                // info item."
                if(results.GetCount() > 0)
                {
                    info = results.Get(0);
                } else {
                    throw ErrorFactory2.Y("ConnectionException", "Unable to get the info item.", new object[0]);
                }

                string infoName = info.GetAttr("info:name");
                // The embedded name is rebuilt from info:name with spaces removed, plus .RSD or
                // .MIROREL according to the resource's own suffix; later steps use it instead of
                // the resource name.
                infoName = ItemCollector2.ReplaceText<string, string, string>(infoName, " ", "", 548, 620);
                if(AuthenticatedAesStream.CheckSuffix<string, string>(embeddedName, ".RSD", 592, 623))
                {
                    infoName = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(infoName, ".RSD", 54, '\u000F');
                } else {
                    infoName = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(infoName, ".MIROREL", 910, '\u03B7');
                }

                info.SetAttr("embeddedname", infoName);
                items.Add(info);
                if(filterByName)
                {
                    break;
                }
            }

            return items;
        }

        private TypedList<MelmeTro.MIRORELItem> GetScriptItems(CacheObjectKind kind, string name)
        {
            // Kind i asks for procedures, meaning non-.rsd scripts; any other kind asks for .rsd
            // scripts whose GetKindFromMethods result equals kind.
            bool notProcedures = kind != CacheObjectKind.i;
            TypedList<string> addedNames = new TypedList<string>();
            TypedList<MelmeTro.MIRORELItem> items = new TypedList<MelmeTro.MIRORELItem>();
            TypedList<MelmeTro.MIRORELItem> files = new TypedList<MelmeTro.MIRORELItem>();
            // Directory scripts are listed only when StringUtil.aR is false for connection.Uf();
            // otherwise only embedded scripts count.
            if(!StringUtil.aR(connection.Uf()))
            {
                files = this.ListScriptFiles();
            }

            bool found = false;
            bool filterByName = !StringUtil.aR(name);
            // With a name, only the first matching file is handled; found is then set even when
            // that file was of the wrong kind and added nothing, which also skips the embedded
            // scripts.
            for(int i = 0; i < files.GetCount(); i++)
            {
                MelmeTro.MIRORELItem file = files.Get(i);
                string tableName = this.ToTableName(file.GetAttr("mirorel:filename"));
                if(filterByName && !MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(tableName, 361, 350), MelmeTro.includes.infoModal_rst.GetPathPart<string>(name, 293, 274), 303, 338))
                {
                    continue;
                }

                // When connection.Uh() is true the table name reported for the file is normalized.
                if(tableName != null && connection.Uh())
                {
                    tableName = MelmeTro.unauth_rst.NormalizeName<string>(tableName, 953, 1007);
                }

                bool isDataScript = IsDataScript(file.GetAttr("mirorel:filename"));
                if(notProcedures && isDataScript)
                {
                    // GetKindFromMethods throws for an unsupported method list, and that exception
                    // ends the whole listing, not just this file.
                    CacheObjectKind fileKind = GetKindFromMethods(file.GetAttr("mirorel:methods"));
                    MelmeTro.MIRORELItem item = RowFactory.i();
                    if(kind == fileKind)
                    {
                        // addedNames records each listed directory script so that an embedded
                        // script with the same name is skipped later.
                        addedNames.Add(MelmeTro.unauth_rst.NormalizeName<string>(tableName, 307, 357));
                        item.SetAttr("TableName", tableName);
                        item.SetAttr("Properties", file.GetAttr("mirorel:properties"));
                        item.SetAttr("Description", file.GetAttr("mirorel:description"));
                        string[] otherAttributes = file.ListAttrs("other:*");
                        for(int k = 0; k < otherAttributes.Length; k++)
                        {
                            item.SetAttr(otherAttributes[k], file.GetAttr(otherAttributes[k]));
                        }

                        items.Add(item);
                    }
                } else if(!notProcedures && !isDataScript) {
                    MelmeTro.MIRORELItem item = RowFactory.i();
                    addedNames.Add(MelmeTro.unauth_rst.NormalizeName<string>(tableName, 76, 26));
                    item.SetAttr("TableName", tableName);
                    item.SetAttr("Properties", file.GetAttr("mirorel:properties"));
                    item.SetAttr("Description", file.GetAttr("mirorel:description"));
                    string[] otherAttributes = file.ListAttrs("other:*");
                    for(int k = 0; k < otherAttributes.Length; k++)
                    {
                        item.SetAttr(otherAttributes[k], file.GetAttr(otherAttributes[k]));
                    }

                    items.Add(item);
                }

                if(filterByName)
                {
                    found = true;
                    break;
                }
            }

            // Embedded scripts are added unless a named file was already handled or
            // ExcludeEmbeddedSchemas is set.
            if(!found && !connection.P("ExcludeEmbeddedSchemas", false))
            {
                TypedList<MelmeTro.MIRORELItem> embedded = this.GetEmbeddedInfoItems(name);
                for(int i = 0; i < embedded.GetCount(); i++)
                {
                    string embeddedName = embedded.Get(i).GetAttr("embeddedname");
                    string tableName = this.ToTableName(embeddedName);
                    if(tableName != null && connection.Uh())
                    {
                        tableName = MelmeTro.unauth_rst.NormalizeName<string>(tableName, 638, 552);
                    }

                    // An embedded script whose normalized name without extension is already in
                    // addedNames is skipped, so a directory file takes precedence over a cached
                    // one.
                    if(addedNames.Contains(this.ToTableName(MelmeTro.unauth_rst.NormalizeName<string>(embeddedName, 244, 162))))
                    {
                        continue;
                    }

                    // Embedded names that begin with SYS_ after NormalizeName are skipped,
                    // matching the sys_ filter applied to directory files.
                    if(MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(MelmeTro.unauth_rst.NormalizeName<string>(embeddedName, 115, 37), "SYS_", 394, 418))
                    {
                        continue;
                    }

                    // Embedded .RSD items are classified by info:methods rather than
                    // mirorel:methods, and they carry only TableName and Properties, with no
                    // Description or other:* attributes.
                    if(notProcedures && AuthenticatedAesStream.CheckSuffix<string, string>(embeddedName, ".RSD", 134, 185))
                    {
                        MelmeTro.MIRORELItem item = RowFactory.i();
                        CacheObjectKind fileKind = GetKindFromMethods(embedded.Get(i).GetAttr("info:methods"));
                        if(kind == fileKind)
                        {
                            addedNames.Add(MelmeTro.unauth_rst.NormalizeName<string>(this.ToTableName(embeddedName), 603, 525));
                            item.SetAttr("TableName", tableName);
                            item.SetAttr("Properties", embedded.Get(i).GetAttr("info:properties"));
                            items.Add(item);
                        }
                    } else if(!notProcedures && !AuthenticatedAesStream.CheckSuffix<string, string>(embeddedName, ".RSD", 363, 340)) {
                        MelmeTro.MIRORELItem item = RowFactory.i();
                        addedNames.Add(MelmeTro.unauth_rst.NormalizeName<string>(this.ToTableName(embeddedName), 240, 166));
                        item.SetAttr("TableName", tableName);
                        item.SetAttr("Properties", embedded.Get(i).GetAttr("info:properties"));
                        items.Add(item);
                    }
                }
            }

            return items;
        }
    }
}
