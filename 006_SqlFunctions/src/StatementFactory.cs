/*
 * Builds the object that will run a piece of SQL. The choice depends on the command type and on
 * what the SQL parser found in the text. CreateStatement may first double backslashes, then parses
 * the text. For select-type commands it passes each parsed statement to CreateCommand and wraps
 * several in a CompositeStatement; exec-type commands always get a CallableCommand. CreateCommand
 * runs an ordered chain of checks on the parser and connection properties, so the first match wins
 * and hides any later check.
 */
using System;
using System.Configuration;
using System.Data;
namespace SqlFunctions
{
    internal class StatementFactory : CommandFactory
    {
        /// <summary>
        /// Only these two command types are handled; any other value leaves the statement null and
        /// ends in the "Invalid statement" error below.
        /// </summary>
        private const int SelectCommandType = 1;
        private const int ExecCommandType = 4;

        public StatementBase CreateStatement(CacheDataConnection config, int commandType, string sql)
        {
            StatementBase create = null;

            // Here offline only decides whether a failed parse is rethrown further down;
            // CreateCommand reads the same property again to pick a command class.
            bool offline = config.GetBooleanProperty("offline", false);

            // Is this an escaped command?
            bool escaped = config.GetBooleanProperty("EscapedSQL", true);
            // EscapedSQL defaults to true, so this runs only when it is set false. Each backslash
            // is then doubled and every other character is copied as is, so a\b becomes a\\b
            // before parsing.
            if (escaped == false && sql != null)
            {
                System.Text.StringBuilder buf = new System.Text.StringBuilder();
                for (int i = 0; i < sql.Length; i++)
                {
                    char ch = sql[i];
                    if (ch == '\\')
                    {
                        buf.Append('\\');
                    }
                    buf.Append(ch);
                }
                sql = buf.ToString();
            }
            EvdeFen.Sql.SqlParser parser = null;

            if (commandType == SelectCommandType)
            {
                // One parser gives a single command; several give one command per parser inside a
                // composite. An empty result leaves create null and throws below. In both
                // non-empty cases the first parser becomes ParsedQuery.
                EvdeFen.Sql.SqlParser[] parsers = EvdeFen.Sql.SqlParser.ParseAll(sql);
                if ((parsers.Length) == 1)
                {
                    parser = parsers[0];
                    create = CreateCommand(config, parsers[0]);
                }
                else if ((parsers.Length) > 1)
                {
                    parser = parsers[0];
                    StatementBase[] uniontosql = new StatementBase[parsers.Length];
                    for (int i = 0; i < uniontosql.Length; i++)
                    {
                        uniontosql[i] = CreateCommand(config, parsers[i]);
                    }
                    create = new CompositeStatement(config, uniontosql);
                }
            }
            else if (commandType == ExecCommandType)
            {
                create = new CallableCommand();
                // Text wrapped in braces, such as {call p(1)}, is parsed from its inner part taken
                // by StringUtil.Substring and trimmed. Anything else gets a parser built directly
                // from the raw text and marked as a stored procedure.
                if ((sql != null) && (sql.Length > 2) && (sql.Trim().StartsWith("{")) && (sql.EndsWith("}")))
                {
                    string extracted = StringUtil.Substring(sql, 1, sql.Length - 1).Trim();
                    parser = EvdeFen.Sql.SqlParser.Parse(extracted);
                }
                else
                {
                    parser = new EvdeFen.Sql.SqlParser(sql, (EvdeFen.Sql.SqlStatement)null, EvdeFen.Sql.StatementType.SP);
                }
            }

            if (create == null)
            {
                throw ErrorFactory.GetError("EvdeFenStatement", "Invalid statement for the command type specified. " + sql, new object[0]);
            }

            // A recorded parse failure is rethrown only when online and ShouldParseSql returns
            // false. Even then, a failure on a stored-procedure parser is passed over.
            if (offline == false && config.ShouldParseSql() == false)
            {
                if (parser != null)
                {
                    if (parser.GetFailedParseException() != null && parser.GetStatementType() != EvdeFen.Sql.StatementType.SP)
                    {
                        throw parser.GetFailedParseException();
                    }
                }
            }

            // These are assigned only after every check has passed. For a composite, the wrapper
            // gets the first parser and the outer command type.
            create.Context = config;
            create.ParsedQuery = parser;
            create.CommandType = commandType;
            return create;
        }

        /// <summary>
        /// The order of the branches is the routing rule. For example, updategram XML is checked
        /// before commit. System sys_ tables are checked before offline, so they reach
        /// ParameterizedCommand even offline. Offline in turn takes every statement that reaches
        /// it, so the cache-table, temp-table, select, update and later branches apply only online.
        /// </summary>
        public StatementBase CreateCommand(CacheDataConnection config, EvdeFen.Sql.SqlParser parser)
        {
            bool offline = config.GetBooleanProperty("offline", false);
            bool updategrams = config.GetBooleanProperty("allowupdategrams", false);
            config.GetSchemaCache();

            StatementBase create = null;
            if (updategrams && parser.GetXml() != null)
            {
                create = new UpdategramCommand();
            }
            else if ((parser.GetCommit() != null))
            {
                create = new EmptyResultCommand();
            }
            else if ((parser.GetReplicate() != null))
            {
                create = new ReplicateCommand();
            }
            else if ((parser.GetKill() != null))
            {
                create = new KillCacheCommand();
            }
            else if ((parser.GetMetaQuery() != null))
            {
                create = new MetaSchemaProvider();
            }
            else if ((parser.GetMemoryQuery() != null))
            {
                create = new OnlineCacheLoader();
            }
            else if ((parser.GetLoadMemoryQuery() != null))
            {
                create = new OfflineCacheLoader();
            }
            else if ((parser.GetQueryCacheQuery() != null))
            {
                create = new QueryCacheCommand();
            }
            else if ((parser.GetReset() != null))
            {
                create = new ResetCacheCommand();
            }
            else if (IsEvdefenTable(config, parser))
            {
                create = new ParameterizedCommand();
            }
            else if (offline)
            {
                create = new JsonQueryCommand();
            }
            else if (IsCacheTable(parser))
            {
                create = new CacheWriteCommand();
            }
            else if (IsTempTable(parser))
            {
                create = new SqliteTempTableCommand();
            }
            else if ((parser.GetCache() != null))
            {
                create = new CacheStatementExecutor();
            }
            else if ((parser.GetCheckCache() != null))
            {
                create = new CheckCacheCommand();
            }
            else if ((parser.GetSelectInto() != null))
            {
                create = new SelectIntoCommand();
            }
            else if ((parser.GetSelect() != null))
            {
                // Inside a select the checks run in order: a from-last select refreshes the cache,
                // then a SCOPE_IDENTITY lookup, then the dual table when enabled, and otherwise a
                // general query.
                if (parser.GetSelect().GetFromLast())
                {
                    create = new CacheRefreshCommand();
                }
                else if (IsLocalSelect(parser, parser.GetSelect().GetTableName()))
                {
                    create = new CacheSelectCommand();
                }
                else if (config.GetBooleanProperty("IncludeDualTable", false) && parser.GetSelect().GetTableName() != null && parser.GetSelect().GetTableName().ToLower().Equals("dual"))
                {               
                    create = new DualTableCommand();
                }
                else
                {
                    create = new QueryCommandBase();
                }
            }
            else if ((parser.GetUpdate() != null))
            {
                create = new CachedUpdateCommand();
            }
            else if ((parser.GetInsert() != null))
            {
                create = new BaseCommand();
            }
            else if ((parser.GetDelete() != null))
            {
                create = new CacheDeleteCommand();
            }
            else if ((parser.GetUpsert() != null))
            {
                create = new CacheUpsertCommand();
            }
            else if ((parser.GetExec() != null))
            {
                create = new ExecCommand();
            }
            else if ((parser.GetGetDeleted() != null))
            {
                create = new DirectQueryCommand();
            }
            else if ((parser.GetCreateTable() != null))
            {
                create = new PlainQueryCommand();
            }
            else if ((parser.GetDrop() != null))
            {
                create = new SysTablesQueryCommand();
            }
            else if ((parser.GetAlterTable() != null))
            {
                create = new SysTablesRawCommand();
            }
            else if (config.GetBooleanProperty("autocache", false))
            {
                create = new CacheStatementExecutor();
            }
            else if (parser.IsStoredProcedure())
            {
                create = new CallableCommand();
            }
            else if (config.GetBooleanProperty(ProviderSettings.PassthroughQueryName, false))
            {
                create = new FallbackCachingCommand();
            }

            // The parser's own parse exception is preferred when it has one. Otherwise a generic
            // error quoting the original text is raised.
            if (create == null)
            {
                if (parser.failedParseException != null)
                {
                    throw parser.failedParseException;
                }
                throw ErrorFactory.GetError("EvdeFenStatement", "Invalid statement for the command type specified. " + parser.GetOriginal(), new object[0]);
            }

            create.Initialize(config, parser, 1);
            return create;
        }

        /// <summary>
        /// True only for a select whose lower-cased table name starts with sys_ and is recognised
        /// by SqlMetadataHelper.IsSystemTable. For example, SYS_Tables is checked as sys_tables.
        /// Any other statement kind, or a null or empty table name, gives false.
        /// </summary>
        private static bool IsEvdefenTable(CacheDataConnection config, EvdeFen.Sql.SqlParser parser)
        {
            if ((parser.GetSelect() != null))
            {
                string tableName = parser.GetSelect().GetTableName();
                if (!Utilities.IsNullOrEmpty(tableName))
                {
                    tableName = tableName.ToLower();
                    if (tableName.StartsWith("sys_"))
                    {
                        return SqlMetadataHelper.IsSystemTable(tableName);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True only for a select with an empty, non-null table name and exactly one formula column
        /// whose upper-cased name is SCOPE_IDENTITY, such as SELECT SCOPE_IDENTITY(). A null table
        /// name gives false.
        /// </summary>
        private static bool IsLocalSelect(EvdeFen.Sql.SqlParser parser, string table)
        {
            return ((((table != null) 
                        &&(table.Equals("")))
                       &&((parser.GetSelect() != null)
                          &&((parser.GetSelect().GetColumns().Size() == 1)
                             &&((parser.GetSelect().GetColumns().Get(0) is EvdeFen.Sql.SqlFormulaColumn)
                                &&(parser.GetSelect().GetColumns().Get(0).GetColumnName().ToUpper().Equals("SCOPE_IDENTITY")))))));
        }

        /// <summary>
        /// The table name comes from GetStatement, so any statement kind can be routed here, not
        /// only selects. A null statement or null table name gives false.
        /// </summary>
        private static bool IsCacheTable(EvdeFen.Sql.SqlParser parser)
        {
            if ((parser.GetStatement() == null))
            {
                return false;
            }
            string tableName = parser.GetStatement().GetTableName();
            return ((tableName != null) 
                       &&(EvdeFen.Sql.SqlUtilities.IsCacheTable(tableName)));
        }

        /// <summary>
        /// Works the same way as IsCacheTable, but asks SqlUtilities.IsTempTable. This check only
        /// runs after the cache-table check has failed.
        /// </summary>
        private static bool IsTempTable(EvdeFen.Sql.SqlParser parser)
        {
            if ((parser.GetStatement() == null))
            {
                return false;
            }
            string tableName = parser.GetStatement().GetTableName();
            return ((tableName != null) 
                       &&(EvdeFen.Sql.SqlUtilities.IsTempTable(tableName)));
        }
    }
}
