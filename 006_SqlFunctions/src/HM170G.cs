/*
 * Runs the statement types for the local query cache and for XML updategrams. It writes inserted
 * rows into a SQLite-backed cache database, turns cache statements into SELECTs over local tables,
 * checks, kills and resets caches, and applies sync blocks as parameterized SQL. Most classes
 * override PrepareQuery and/or CreateResultSet, and CreateResultSet depends on state that
 * PrepareQuery leaves in fields, so PrepareQuery must run first. Commands that produce no rows
 * return an EmptyDataReader carrying a row count. ColumnBehavior separately parses comma-separated
 * mode names into one packed bit mask.
 */
#pragma warning disable 1591

namespace SqlFunctions
{
    internal class CacheWriteCommand : CacheLoaderBase
    {
        /// <summary>
        /// Parameterizes literal values in the parsed query, then resolves the target table before
        /// the base preparation runs.
        /// </summary>
        protected internal override void PrepareQuery()
        {
            ParameterizingModifier modifier = default(ParameterizingModifier);
            EvdeFen.Sql.SqlBuilder sqlBuilder = default(EvdeFen.Sql.SqlBuilder);
            // The modifier below writes into Parameters, so there must be a collection even when
            // the caller supplied none.
            if (Parameters == null)
            {
                Parameters = new EvdeFen.Sql.QueryParameterCollection();
            }
            modifier = new ParameterizingModifier(Context, Parameters);
            // When the modifier changed the statement, it is rendered to SQLite text and parsed
            // again. ParsedQuery then matches the rewritten statement, including its original text
            // used in error messages.
            if (modifier.Modify(ParsedQuery))
            {
                sqlBuilder = EvdeFen.Sql.SqlBuilder.CreateBuilder("Sqlite");
                ParsedQuery = EvdeFen.Sql.SqlParser.Parse(sqlBuilder.Build(ParsedQuery.GetStatement()));
            }
            // Table is resolved after any re-parse so that it comes from the final statement.
            Table = GetTable2();
            base.PrepareQuery();
        }

        /// <summary>
        /// Runs the prepared statement against the configured cache database. For INSERTs it first
        /// creates the target table if it is missing.
        /// </summary>
        protected internal override EvdeFen.Sql.IResultSet CreateResultSet()
        {
            CacheManager2 cacheManager = Context.GetSchemaCache();
            CacheDataAccess dataAccess = default(CacheDataAccess);
            EvdeFen.Sql.IResultSet cacheData = default(EvdeFen.Sql.IResultSet);
            // The cache database is optional on the schema cache manager. Without one nothing can
            // run, so an ExecutionException is thrown before any connection is touched.
            if (cacheManager.CacheDatabase == null)
            {
                throw ErrorFactory.W("ExecutionException", "Cannot execute command: Cache has not been configured.", new object[0]);
            }
            dataAccess = cacheManager.CacheDatabase;
            dataAccess.OpenConnection();
            try
            {
                // Only INSERTs can create the cache table, because their column list is what
                // EnsureCacheTable builds the table from.
                if (ParsedQuery.GetInsert() != null)
                {
                    EnsureCacheTable(Context, dataAccess, Table, ParsedQuery.GetInsert().GetColumns(), Parameters);
                }
                try
                {
                    cacheData = dataAccess.ExecuteQuery(new EvdeFen.Sql.SQLQuery(ParsedQuery, CommandType), Parameters, base.Behavior);
                }
                catch (System.Exception exception)
                {
                    // Both the failing query text and the cause are stored on the context before
                    // the exception is wrapped and rethrown.
                    Context.SetAttribute("Executed query: " + ParsedQuery.GetOriginal() + ". ", 0);
                    Context.SetAttribute("Cache failed: " + Utilities.GetMessage(exception) + ".", 0);
                    throw ErrorMessages7.AsException(exception);
                }
            }
            finally
            {
                // For a SELECT the connection is not released here. It stays open after the
                // return, together with the result set handed back.
                if (!ParsedQuery.IsSelect())
                {
                    dataAccess.ReleaseConnection();
                }
            }
            return cacheData;
        }

        /// <summary>
        /// Creates sqlTable in the cache database only if it does not exist yet, using one of two
        /// strategies chosen by the FlexibleSchema option.
        /// </summary>
        private static void EnsureCacheTable(CacheDataConnection connection, CacheDataAccess dataAccess, EvdeFen.Sql.SqlTable sqlTable, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> sqlCollection, EvdeFen.Sql.QueryParameterCollection queryParameterCollection)
        {
            DbSession session = null;
            bool isFlexible = false;
            TextBuilder columnDefinitions = null;
            int i = 0;
            EvdeFen.Sql.SqlColumn sqlColumn = null;
            EvdeFen.Sql.SqlValue sqlValue = null;
            EvdeFen.Sql.SqlValueType sqlValueType = default(EvdeFen.Sql.SqlValueType);
            string text = null;
            TextBuilder createSql = null;
            string text2 = null;
            StatementBase convertedQueryInfo = null;
            EvdeFen.Sql.IResultSet iResultSet = null;
            if (!dataAccess.TableExists(sqlTable))
            {
                session = dataAccess.GetDriver();
                isFlexible = MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.FlexibleSchema, false);
                // With a flexible schema the table is built directly from the INSERT's columns.
                // The column types are guessed from the values being inserted.
                if (isFlexible)
                {
                    columnDefinitions = new TextBuilder();
                    for (i = 0; i < sqlCollection.Size(); i++)
                    {
                        sqlColumn = sqlCollection.Get(i);
                        // Only general columns add a definition. Other column kinds are skipped
                        // and get no column in the new table.
                        if (sqlColumn is EvdeFen.Sql.SqlGeneralColumn)
                        {
                            // The column's value is evaluated to pick its native type. A NUMBER
                            // value gets type code 8, and every other value gets code 16 with a
                            // length of 65535.
                            sqlValue = sqlColumn.EvaluateValue();
                            sqlValueType = sqlValue.GetValueType();
                            if (sqlValueType == EvdeFen.Sql.SqlValueType.NUMBER)
                            {
                                text = session.GetNativeType(false, 8, -1, -1, -1);
                            }
                            else if (sqlValueType == EvdeFen.Sql.SqlValueType.NUMBER)
                            {
                                text = session.GetNativeType(false, 6, -1, -1, -1);
                            }
                            else
                            {
                                text = session.GetNativeType(false, 16, 65535, -1, -1);
                            }
                            // A comma goes before every definition except the first. For columns
                            // a=1 and b='x' this gives a quoted name, a space and a native type
                            // for each, joined by ", ".
                            if (columnDefinitions.W() > 0)
                            {
                                columnDefinitions.TO(", ");
                            }
                            columnDefinitions.TO(session.QuoteName(sqlColumn.GetColumnName())).TO(" ")
                                .TO(text);
                        }
                    }
                    createSql = new TextBuilder();
                    createSql.TO("CREATE TABLE ").TO(session.GetTableReference(sqlTable)).TO(" (")
                        .TO(columnDefinitions)
                        .TO(")");
                    // The CREATE TABLE runs with an empty parameter collection, since the
                    // statement has no placeholders.
                    dataAccess.ExecuteNonQuery(createSql.ToString(), new EvdeFen.Sql.QueryParameterCollection());
                }
                else
                {
                    // Without a flexible schema, the table's structure is produced by running a
                    // CACHE SCHEMA ONLY statement through the normal statement pipeline, under the
                    // caller's connection context.
                    text2 = "CACHE SCHEMA ONLY SELECT * FROM [" + sqlTable.GetName() + "]";
                    convertedQueryInfo = new StatementFactory().CreateStatement(connection, 1, text2);
                    try
                    {
                        // The result set is closed at once, because only the side effect of
                        // creating the schema matters.
                        iResultSet = convertedQueryInfo.Execute(null);
                        iResultSet.Close();
                    }
                    finally
                    {
                        // Auto-commit is restored and the statement state is cleared even if the
                        // schema statement threw.
                        dataAccess.GetDriver().SetAutoCommit(true);
                        convertedQueryInfo.ClearState();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Serves a cached query by rewriting its inner statement into a SELECT over the cached local
    /// table. That SELECT is then handed to the query cache together with an operation code.
    /// </summary>
    internal sealed class QueryCacheCommand : StatementBase
    {
        /// <summary>
        /// Created lazily on the first PrepareQuery and then reused for later runs of this command.
        /// </summary>
        private QueryCache2 cache = null;

        /// <summary>
        /// Prefixed to the connection string to form the lookup key, so each connection string gets
        /// its own cache.
        /// </summary>
        private string cacheKeyPrefix = "LocalCache:";

        private EvdeFen.Sql.SqlParser cachedQuery = null;

        /// <summary>
        /// Chooses the cache operation. It is 0 for SELECT and CACHE statements, 2 for UPDATE and 3
        /// for DELETE.
        /// </summary>
        private int operationType = 0;

        /// <summary>
        /// Unwraps the query-cache statement, picks the operation from the inner statement's kind
        /// and stores the parsed SELECT in cachedQuery for CreateResultSet.
        /// </summary>
        protected internal override void PrepareQuery()
        {
            EvdeFen.Sql.SqlStatement sqlStatement = null;
            string text = null;
            EvdeFen.Sql.SqlStatement statement = null;
            if (cache == null)
            {
                cache = QueryCache2.GetOrCreate(cacheKeyPrefix + Context.GetConnectionString(true));
            }
            // The fixed lifetime is reset to -1 on every preparation, not only when the cache is
            // first created.
            cache.SetFixedLifetime(-1);
            sqlStatement = ParsedQuery.GetStatement();
            if (sqlStatement is EvdeFen.Sql.SqlQueryCacheStatement)
            {
                text = ((EvdeFen.Sql.SqlQueryCacheStatement)sqlStatement).GetQuery();
                statement = EvdeFen.Sql.SqlParser.Parse(text).GetStatement();
                // A CACHE statement evicts the table from the cache first. Its SELECT is built
                // without a WHERE clause, so the whole table is read.
                if (statement is EvdeFen.Sql.SqlCacheStatement)
                {
                    statement = ((EvdeFen.Sql.SqlCacheStatement)statement).GetCacheStatement();
                    cache.RemoveTable(statement.GetTable().GetName());
                    operationType = 0;
                    text = BuildCacheQuery(statement, false, operationType);
                }
                else if (statement is EvdeFen.Sql.SqlSelectStatement)
                {
                    operationType = 0;
                    text = BuildCacheQuery(statement, true, operationType);
                }
                else if (statement is EvdeFen.Sql.SqlUpdateStatement)
                {
                    // UPDATE and DELETE also become SELECTs. BuildCacheQuery expands them to every
                    // visible column and keeps their WHERE criteria, so the cache receives the
                    // affected rows.
                    operationType = 2;
                    text = BuildCacheQuery(statement, true, operationType);
                }
                else
                {
                    // Any other inner statement kind, or an outer statement that is not a
                    // query-cache statement, is rejected with the same error.
                    if (!(statement is EvdeFen.Sql.SqlDeleteStatement))
                    {
                        throw new NamedException("QueryCacheStatement", "Not Implemented.");
                    }
                    operationType = 3;
                    text = BuildCacheQuery(statement, true, operationType);
                }
            }
            else
            {
                throw new NamedException("QueryCacheStatement", "Not Implemented.");
            }
            cachedQuery = EvdeFen.Sql.SqlParser.Parse(text);
        }

        /// <summary>
        /// Wraps cachedQuery in a fresh query command that shares this context and parameters, and
        /// lets the cache run it for operationType.
        /// </summary>
        protected internal override EvdeFen.Sql.IResultSet CreateResultSet()
        {
            StatementBase query = new QueryCommandBase();
            query.ParsedQuery = cachedQuery;
            query.Context = Context;
            query.CommandType = 1;
            query.SetBehavior(0);
            query.SetParameters(Parameters);
            EvdeFen.Sql.IResultSet iResultSet = cache.Execute(operationType, query);
            // The cache may return null. Callers then get an empty reader with zero rows instead.
            EvdeFen.Sql.IResultSet result = ((iResultSet == null) ? new EmptyDataReader(0) : iResultSet);
            return result;
        }

        /// <summary>
        /// Builds a SQLite SELECT over the unqualified table name. The column list depends on the
        /// statement, and the WHERE clause is included only when addCriteria is set.
        /// </summary>
        private string BuildCacheQuery(EvdeFen.Sql.SqlStatement sqlStatement, bool addCriteria, int columnType)
        {
            EvdeFen.Sql.SqlBuilder sqlBuilder = EvdeFen.Sql.SqlBuilder.CreateBuilder("Sqlite");
            EvdeFen.Sql.SqlTable table = sqlStatement.GetTable();
            TextBuilder sql = new TextBuilder();
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> sqlCollection = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
            string criteria = null;
            sql.TO("SELECT ");
            // A lone * or any non-zero operation expands to the table's columns from metadata.
            // Hidden columns and columns flagged IsPseudoColumn are left out.
            if ((sqlStatement.GetColumns().Size() == 1 && sqlStatement.GetColumns().Get(0) is EvdeFen.Sql.SqlWildcardColumn) || columnType != 0)
            {
                EvdeFen.Sql.ColumnInfo[] columns = Context.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
                EvdeFen.Sql.ColumnInfo[] array = columns;
                foreach (EvdeFen.Sql.ColumnInfo columnInfo in array)
                {
                    if (!columnInfo.GetIsHidden() && !Utilities.ParseBool(columnInfo.GetExtraInfo("IsPseudoColumn"), false))
                    {
                        EvdeFen.Sql.SqlColumn sqlColumn3 = new EvdeFen.Sql.SqlGeneralColumn(columnInfo.GetColumnName());
                        sqlCollection.Add(sqlColumn3);
                    }
                }
            }
            else
            {
                EvdeFen.Sql.SqlCollectionEnum<EvdeFen.Sql.SqlColumn> enumerator = sqlStatement.GetColumns().GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        EvdeFen.Sql.SqlColumn current = enumerator.Current;
                        EvdeFen.Sql.SqlColumn sqlColumn;
                        // ISNULL formulas are renamed to IFNULL with the same alias and
                        // parameters. Other formulas pass through unchanged.
                        if (current is EvdeFen.Sql.SqlFormulaColumn)
                        {
                            if (Utilities.EqualsIgnoreCase("ISNULL", current.GetColumnName()))
                            {
                                sqlColumn = new EvdeFen.Sql.SqlFormulaColumn("IFNULL", current.GetAlias(), ((EvdeFen.Sql.SqlFormulaColumn)current).GetParameters());
                            }
                            else
                            {
                                sqlColumn = current;
                            }
                        }
                        else
                        {
                            // Plain columns are rebuilt from their name alone, so an alias on them
                            // is not carried into the cached query.
                            sqlColumn = new EvdeFen.Sql.SqlGeneralColumn(current.GetColumnName());
                        }
                        sqlCollection.Add(sqlColumn);
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((System.IDisposable)enumerator).Dispose();
                    }
                }
            }
            sql.TO(sqlBuilder.BuildColumns(sqlCollection));
            sql.TO(" FROM ");
            // Catalog and schema are dropped, so db.dbo.Orders is read as Orders from the local
            // cache.
            sql.TO(sqlBuilder.BuildTable(new EvdeFen.Sql.SqlTable(table.GetName())));
            if (addCriteria)
            {
                criteria = sqlBuilder.BuildCriteria(sqlStatement.GetCriteria());
                // An empty criteria string adds no WHERE, so a statement without conditions
                // selects every row.
                if (criteria.Length > 0)
                {
                    sql.TO(" WHERE ");
                    sql.TO(criteria);
                }
            }
            string result = sql.ToString();
            return result;
        }
    }

    internal sealed class CheckCacheCommand : StatementBase
    {
        protected internal override EvdeFen.Sql.IResultSet CreateResultSet()
        {
            // Hands the parsed CHECK CACHE statement to a CacheChecker bound to this context and
            // returns its result directly.
            EvdeFen.Sql.IResultSet iResultSet = new CacheChecker(Context).RunCheck(ParsedQuery.GetCheckCache());
            return iResultSet;
        }
    }

    /// <summary>
    /// Single-bit tests on an integer flag word. Each returns true when the named bit is set,
    /// whatever the other bits are.
    /// </summary>
    internal class CacheFlags
    {
        public static bool HasBitTwo(int value)
        {
            // For value 10 (binary 1010), value & 2 is 2, so this returns true. HasBitEight would
            // also be true, and HasBitSixteen false.
            bool result = (value & 2) > 0;
            return result;
        }

        public static bool HasBitEight(int value)
        {
            bool result = (value & 8) > 0;
            return result;
        }

        public static bool HasBitSixteen(int value)
        {
            bool result = (value & 16) > 0;
            return result;
        }
    }

    internal class CacheNullHelper
    {

    }

    /// <summary>
    /// Packs three column modes into one int. Read modes sit in bits 16 to 23, update modes in bits
    /// 8 to 15, and insert modes in bits 0 to 7, and each group allows at most one bit.
    /// </summary>
    internal sealed class ColumnBehavior
    {
        /// <summary>
        /// Maps upper-case mode names to their bits. AddMode uses it to check and translate names.
        /// </summary>
        private static TypedHashtable<string, int> modesByName = new TypedHashtable<string, int>();

        /// <summary>
        /// Reverse of modesByName, from bit value back to mode name.
        /// </summary>
        private static TypedHashtable<int, string> namesByMode = new TypedHashtable<int, string>();

        /// <summary>
        /// 65793 is 65536 + 256 + 1, that is READASNULL, UPDATETONULL and INSERTASNULL together.
        /// </summary>
        public static ColumnBehavior NullMode = new ColumnBehavior(65793);

        /// <summary>
        /// 131586 is 131072 + 512 + 2, that is READASEMPTY, UPDATETOEMPTY and INSERTASEMPTY
        /// together.
        /// </summary>
        public static ColumnBehavior EmptyMode = new ColumnBehavior(131586);

        internal int modeValue;

        static ColumnBehavior()
        {
            modesByName.Replace("READASNULL", 65536);
            modesByName.Replace("READASEMPTY", 131072);
            modesByName.Replace("UPDATETONULL", 256);
            modesByName.Replace("UPDATETOEMPTY", 512);
            modesByName.Replace("IGNOREINUPDATE", 1024);
            modesByName.Replace("INSERTASNULL", 1);
            modesByName.Replace("INSERTASEMPTY", 2);
            modesByName.Replace("IGNOREININSERT", 4);
            namesByMode.Replace(65536, "READASNULL");
            namesByMode.Replace(131072, "READASEMPTY");
            namesByMode.Replace(256, "UPDATETONULL");
            namesByMode.Replace(512, "UPDATETOEMPTY");
            namesByMode.Replace(1024, "IGNOREINUPDATE");
            namesByMode.Replace(1, "INSERTASNULL");
            namesByMode.Replace(2, "INSERTASEMPTY");
            namesByMode.Replace(4, "IGNOREININSERT");
        }

        private ColumnBehavior(int mode)
        {
            modeValue = mode;
        }

        /// <summary>
        /// Null or empty text gives the shared EmptyMode. Otherwise the text is parsed, and any
        /// group it leaves unset defaults to the matching empty mode.
        /// </summary>
        public static ColumnBehavior ParseEmpty(string text)
        {
            ColumnBehavior result = default(ColumnBehavior);
            if (text == null || text.Length <= 0)
            {
                result = EmptyMode;
            }
            else
            {
                string modesAsString = text;
                int[] defaultModes = new int[3]
                {
                    modesByName.Get("READASEMPTY"),
                    modesByName.Get("UPDATETOEMPTY"),
                    modesByName.Get("INSERTASEMPTY")
                };
                result = Create(modesAsString, defaultModes);
            }
            return result;
        }

        /// <summary>
        /// Same as ParseEmpty, except that the shared instance and the defaults for unset groups
        /// are the null modes.
        /// </summary>
        public static ColumnBehavior ParseNull(string text)
        {
            ColumnBehavior result = default(ColumnBehavior);
            if (text == null || text.Length <= 0)
            {
                result = NullMode;
            }
            else
            {
                string modesAsString = text;
                int[] defaultModes = new int[3]
                {
                    modesByName.Get("READASNULL"),
                    modesByName.Get("UPDATETONULL"),
                    modesByName.Get("INSERTASNULL")
                };
                result = Create(modesAsString, defaultModes);
            }
            return result;
        }

        /// <summary>
        /// Collects every named mode, then checks each of the three groups in turn. An empty group
        /// takes its default, and a group with more than one bit throws.
        /// </summary>
        private static ColumnBehavior Create(string text, int[] defaultModes)
        {
            ColumnBehavior behavior = new ColumnBehavior(0);
            behavior.AddModes(text);
            int readMode = behavior.GetReadMode();
            // Example: "ReadAsEmpty,IgnoreInInsert" with the null defaults gives read 2 (one bit),
            // update 0, which adds 256, and insert 4 (one bit). The final value is 131332.
            if (readMode == 0)
            {
                behavior.modeValue |= defaultModes[0];
            }
            else if (CountBits(readMode) > 1)
            {
                throw ErrorFactory.W("ConnectionException", "Only one value can be specified. Possible values are ReadAsNull and ReadAsEmpty.", new object[0]);
            }
            int writeMode = behavior.GetUpdateMode();
            if (writeMode == 0)
            {
                behavior.modeValue |= defaultModes[1];
            }
            else if (CountBits(writeMode) > 1)
            {
                throw ErrorFactory.W("ConnectionException", "Only one value can be specified. Possible values are UpdateToNull, UpdateToEmpty, and IgnoreInUpdate.", new object[0]);
            }
            int insertMode = behavior.GetInsertMode();
            if (insertMode == 0)
            {
                behavior.modeValue |= defaultModes[2];
            }
            else if (CountBits(insertMode) > 1)
            {
                throw ErrorFactory.W("ConnectionException", "Only one value can be specified. Possible values are InsertAsNull, InsertAsEmpty, and IgnoreInInsert.", new object[0]);
            }
            ColumnBehavior result = behavior;
            return result;
        }

        /// <summary>
        /// Each pass clears the lowest set bit. For mode 6 (110), 6 &amp; 5 is 4 and 4 &amp; 3 is
        /// 0, so the count is 2.
        /// </summary>
        private static int CountBits(int mode)
        {
            int num = 0;
            while (mode != 0)
            {
                num++;
                mode &= mode - 1;
            }
            int result = num;
            return result;
        }

        public void AddModes(string text)
        {
            // Names are separated by commas. Each piece is looked up separately, so a bad name
            // anywhere fails the whole parse.
            string[] array = Utilities.SplitChar(text, true, ',');
            string[] array2 = array;
            foreach (string text2 in array2)
            {
                AddMode(text2);
            }
        }

        private void AddMode(string text)
        {
            // Matching is case-insensitive because names are upper-cased first. The error message
            // still shows the name as the caller wrote it.
            string text2 = text.ToUpper();
            if (!modesByName.ContainsKey(text2))
            {
                throw ErrorFactory.W("ConnectionException", "Unknown mode encountered: [{0}]", new object[1]
                {
                    text
                });
            }
            // Repeating a name ORs in the same bit again, so duplicates do not raise the bit
            // count.
            modeValue |= modesByName.Get(text2);
        }

        private int GetReadMode()
        {
            // Shifting by 16 and masking with 0xFF isolates the read group. READASEMPTY (131072)
            // becomes 2.
            int result = (modeValue >> 16) & 0xFF;
            return result;
        }

        private int GetUpdateMode()
        {
            int result = (modeValue >> 8) & 0xFF;
            return result;
        }

        private int GetInsertMode()
        {
            int result = modeValue & 0xFF;
            return result;
        }
    }

    /// <summary>
    /// Applies an XML updategram. Each sync block is turned into SQL statements, which are run
    /// through the normal statement factory, and the affected rows are counted.
    /// </summary>
    internal sealed class UpdategramCommand : StatementBase
    {
        protected internal override void MarkStart()
        {
        }

        /// <summary>
        /// Returns the result set it is given, without wrapping it.
        /// </summary>
        protected internal EvdeFen.Sql.IResultSet WrapResult(EvdeFen.Sql.IResultSet set)
        {
            EvdeFen.Sql.IResultSet result = set;
            return result;
        }

        /// <summary>
        /// Runs every sync block and collects each block's failure instead of stopping. If any
        /// block failed it throws one combined error, and otherwise it returns the total rows
        /// affected.
        /// </summary>
        protected internal override EvdeFen.Sql.IResultSet CreateResultSet()
        {
            EvdeFen.Sql.SqlXmlStatement xml = ParsedQuery.GetXml();
            SyncBlockReader xmlParser = new SyncBlockReader(xml.GetXmlString());
            TextBuilder tError = new TextBuilder();
            int num = 1;
            SyncBlock[] array = xmlParser.GetBlocks();
            // More than one block is allowed only when EnableMultipleSyncs is not turned off. When
            // the property is absent it counts as enabled.
            if (array.Length > 1 && !IsMultipleSyncsEnabled())
            {
                throw ErrorFactory.W("ExecutionException", "Multiple sync blocks were detected but EnableMultipleSyncs was set to false.", new object[0]);
            }
            int num2 = 0;
            SyncBlock[] array2 = array;
            foreach (SyncBlock block in array2)
            {
                try
                {
                    // Blocks with several changes need bulk-mode support. Without it the block
                    // fails, and that failure is caught below like any other block error.
                    if (block.ChangeCount() > 1 && !MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.IsBulkModeSupport))
                    {
                        throw ErrorFactory.W("ExecutionException", "Batch operations are not supported.", new object[0]);
                    }
                    if (block.ChangeCount() > 1)
                    {
                        // Changes are grouped, and each group runs its prepared statements first
                        // and then its final SQL.
                        ExpressionList<BulkChangeBuilder> groups = BulkChangeBuilder.GroupChanges(block);
                        for (int j = 0; j < groups.GetCount(); j++)
                        {
                            BulkChangeBuilder group = groups.GetAt(j);
                            // The temp table name comes from the group's table. It is dropped
                            // after the group's final statement.
                            string text = group.TableName + "#Temp";
                            for (int k = 0; k < group.ParameterSets.GetCount(); k++)
                            {
                                ExpressionList<NameValuePair> parameterSet = group.ParameterSets.GetAt(k);
                                // Parameters is shared across all statements, so it is cleared and
                                // refilled from this statement's own parameter set before each
                                // run.
                                Parameters.Clear();
                                ItemEnumerator<NameValuePair> enumerator = parameterSet.GetCursor();
                                try
                                {
                                    while (enumerator.MoveNext())
                                    {
                                        NameValuePair item = enumerator.Current;
                                        Parameters.Add(new EvdeFen.Sql.QueryParameter(item.Name, item.Value));
                                    }
                                }
                                finally
                                {
                                    if (enumerator != null)
                                    {
                                        ((System.IDisposable)enumerator).Dispose();
                                    }
                                }
                                string text2 = group.Statements.GetAt(k);
                                // With AllowNormalizeSQL on, the text is parsed and rebuilt with
                                // the standard builder before it is executed.
                                if (MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.AllowNormalizeSQL, false))
                                {
                                    text2 = StatementBase.CreateBuilder().Build(EvdeFen.Sql.SqlParser.Parse(text2).GetStatement());
                                }
                                ExecuteSql(text2, Parameters);
                            }
                            // The group's final SQL runs with an emptied parameter collection, and
                            // its row count is added to the total.
                            Parameters.Clear();
                            string text3 = group.BuildSql();
                            if (MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.AllowNormalizeSQL, false))
                            {
                                text3 = StatementBase.CreateBuilder().Build(EvdeFen.Sql.SqlParser.Parse(text3).GetStatement());
                            }
                            num2 += ExecuteAndDropTemp(text3, Parameters, text);
                        }
                    }
                    else if (block.ChangeCount() == 1)
                    {
                        ChangeRecord change = block.ChangeAt(0);
                        string text4 = change.BuildSql(false);
                        if (MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.AllowNormalizeSQL, false))
                        {
                            text4 = StatementBase.CreateBuilder().Build(EvdeFen.Sql.SqlParser.Parse(text4).GetStatement());
                        }
                        ExpressionList<NameValuePair> changeParameters = change.Parameters;
                        Parameters.Clear();
                        ItemEnumerator<NameValuePair> enumerator2 = changeParameters.GetCursor();
                        try
                        {
                            while (enumerator2.MoveNext())
                            {
                                NameValuePair item2 = enumerator2.Current;
                                Parameters.Add(new EvdeFen.Sql.QueryParameter(item2.Name, item2.Value));
                            }
                        }
                        finally
                        {
                            if (enumerator2 != null)
                            {
                                ((System.IDisposable)enumerator2).Dispose();
                            }
                        }
                        EvdeFen.Sql.IResultSet iResultSet = ExecuteSql(text4, Parameters);
                        // Only positive row counts are added, so a negative count reported by a
                        // statement does not lower the total.
                        if (iResultSet.GetRowsAffected() > 0)
                        {
                            num2 += iResultSet.GetRowsAffected();
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // Messages are numbered by block from 1 and separated by newlines, for example
                    // "Sync[2]: ...".
                    if (tError.W() > 0)
                    {
                        tError.TO(System.Environment.NewLine);
                    }
                    tError.TO("Sync[" + num + "]: " + Utilities.GetMessage(ex));
                }
                num++;
            }
            // A single failed block makes the whole command throw, and the rows changed by the
            // successful blocks are not reported.
            if (tError.W() > 0)
            {
                throw ErrorFactory.W("ExecutionException", "Updategrams error: {0}", new object[1]
                {
                    tError.ToString()
                });
            }
            EvdeFen.Sql.IResultSet result = new EmptyDataReader(num2);
            return result;
        }

        /// <summary>
        /// Creates a statement for the text under this context, with command type 1, and executes
        /// it with the given parameters.
        /// </summary>
        private EvdeFen.Sql.IResultSet ExecuteSql(string text, EvdeFen.Sql.QueryParameterCollection queryParameterCollection)
        {
            StatementFactory factory = new StatementFactory();
            StatementBase statement = factory.CreateStatement(Context, 1, text);
            EvdeFen.Sql.IResultSet iResultSet = statement.Execute(queryParameterCollection);
            return iResultSet;
        }

        /// <summary>
        /// Runs the group's final SQL and returns its affected rows, or 0 when the count is not
        /// positive. The temp table is always dropped afterwards.
        /// </summary>
        private int ExecuteAndDropTemp(string sql, EvdeFen.Sql.QueryParameterCollection queryParameterCollection, string cachedTable)
        {
            EvdeFen.Sql.IResultSet iResultSet = null;
            try
            {
                iResultSet = ExecuteSql(sql, queryParameterCollection);
                if (iResultSet.GetRowsAffected() > 0)
                {
                    int rowsAffected = iResultSet.GetRowsAffected();
                    return rowsAffected;
                }
            }
            finally
            {
                // Errors from the DROP are swallowed, so the row count or the exception from the
                // main statement is what the caller sees.
                try
                {
                    if (!Utilities.IsNullOrEmpty(cachedTable))
                    {
                        ExecuteSql("DROP TABLE " + cachedTable, queryParameterCollection);
                    }
                }
                catch (System.Exception)
                {
                }
            }
            return 0;
        }

        /// <summary>
        /// The connection property decides the result only when it is present and non-empty. The
        /// default is true.
        /// </summary>
        private bool IsMultipleSyncsEnabled()
        {
            string connectionProperty = Context.GetConnectionProperty("enablemultiplesyncs");
            bool result = true;
            if (connectionProperty != null && connectionProperty.Length > 0)
            {
                // A value that cannot be parsed counts as false.
                result = Utilities.ParseBool(connectionProperty, false);
            }
            return result;
        }
    }

    internal sealed class EmptyResultCommand : StatementBase
    {
        protected internal override void MarkStart()
        {
        }

        protected internal EvdeFen.Sql.IResultSet WrapResult(EvdeFen.Sql.IResultSet set)
        {
            EvdeFen.Sql.IResultSet result = set;
            return result;
        }

        /// <summary>
        /// Always returns an empty reader with zero rows affected, whatever the statement was.
        /// </summary>
        protected internal override EvdeFen.Sql.IResultSet CreateResultSet()
        {
            EvdeFen.Sql.IResultSet result = new EmptyDataReader(0);
            return result;
        }
    }

    internal sealed class KillCacheCommand : StatementBase
    {
        protected internal override void MarkStart()
        {
        }

        protected internal EvdeFen.Sql.IResultSet WrapResult(EvdeFen.Sql.IResultSet set)
        {
            EvdeFen.Sql.IResultSet result = set;
            return result;
        }

        /// <summary>
        /// Disables the query-cache entry named by the KILL statement's query id, then returns an
        /// empty reader.
        /// </summary>
        protected internal override EvdeFen.Sql.IResultSet CreateResultSet()
        {
            EvdeFen.Sql.SqlKillStatement kill = ParsedQuery.GetKill();
            string queryId = kill.GetQueryId();
            // A null or empty id leaves every cache entry untouched, and the command still
            // succeeds.
            if (!Utilities.IsNullOrEmpty(queryId))
            {
                QueryCache.SetEnabled(queryId, false);
            }
            EvdeFen.Sql.IResultSet result = new EmptyDataReader(0);
            return result;
        }
    }

    internal sealed class ResetCacheCommand : StatementBase
    {
        /// <summary>
        /// When the RESET statement asks for it, drops the cached schema state. Without that flag
        /// the command does nothing.
        /// </summary>
        protected internal override EvdeFen.Sql.IResultSet CreateResultSet()
        {
            EvdeFen.Sql.SqlResetStatement reset = ParsedQuery.GetReset();
            CacheManager2 cacheManager = Context.GetSchemaCache();
            if (reset.GetResetSchemaCache())
            {
                // storesByKey is a static member, so this clears it for every cache manager, not
                // only this context's. This manager then gets a fresh MetadataCache.
                CacheManager2.storesByKey.Clear();
                cacheManager.LocalCache = new MetadataCache(Context);
            }
            EvdeFen.Sql.IResultSet result = new EmptyDataReader(0);
            return result;
        }
    }

}
