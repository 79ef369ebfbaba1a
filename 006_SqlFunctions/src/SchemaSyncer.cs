using System;
using System.Data;
using EvdeFen.Sql;
namespace SqlFunctions {
    /// <summary>
    /// The base class for the caching data operations.
    /// </summary>
    internal class SchemaSyncer : BaseSyncer {
        /// <summary>
        /// Embedded connection.
        /// </summary>
        protected internal DataAccessBase3 database;
        /// <summary>
        /// The logger.
        /// </summary>
        protected internal ILogger logger;
        /// <summary>
        /// Current cache state.
        /// </summary>
        protected internal TableCacheState cacheState;
        /// <summary>
        /// Current cache action.
        /// </summary>
        private int defaultAction;
        /// <summary>
        /// Indicate whether the row writers use batch updates.
        /// </summary>
        private bool batchUpdates;
        /// <summary>
        /// Instantiates a new instance of the cache generator for the specified caching connection.
        /// </summary>
        /// <param name="database">The caching connection that instantiate this instance.</param>
        /// <param name="logger">The logger implementing the logging data.</param>
        public SchemaSyncer(DataAccessBase3 database, ILogger logger) : this(database, logger, 0) {
        }
        /// <summary>
        /// Instantiates a new instance of the cache generator for the specified caching connection.
        /// </summary>
        /// <param name="database">The caching connection that instantiate this instance.</param>
        /// <param name="logger">The logger implementing the logging data.</param>
        /// <param name="defaultAction">The default cache action.</param>
        public SchemaSyncer(DataAccessBase3 database, ILogger logger, int defaultAction) {
            this.database = database;
            this.logger = logger;
            this.defaultAction = defaultAction;
            cacheState = null;
            // Batch updates start on and are handed to every writer created later.
            batchUpdates = true;
        }
        /// <summary>
        /// Indicate whether the row writers use batch updates.
        /// </summary>
        /// <param name="enabled">True to use batch updates.</param>
        public void SetCacheEnabled(bool enabled) {
            // The flag only takes effect for writers created after this call.
            batchUpdates = enabled;
        }
        /// <summary>
        /// Synchronizes the cache table schema and writes the rows of the specified result set.
        /// </summary>
        /// <param name="resultSet">The result set.</param>
        /// <param name="table">The table name.</param>
        /// <param name="options">The caching options.</param>
        /// <returns>The batch result.</returns>
        public virtual BatchResult ExecuteBulkCopy(IResultSet resultSet, SqlTable table, ExecutionOptions options) {
            // The state is created once and kept for the life of this instance, so created and
            // truncated flags carry over between calls; a cleaned-up backup does not.
            if (cacheState == null) {
                cacheState = new TableCacheState();
            }
            BatchResult result = new BatchResult();
            if (options.HasCategory(1)) {
                // The cached columns are set only when category 1 is present; otherwise they keep
                // the value from an earlier call, or stay null.
                cacheState.cachedColumns = PrepareColumns(cacheState, table, resultSet.GetMetadata(), options);
            }
            // Any category value above 1 leads to writing rows, even when category 1 was also set.
            if (options.CategoryFlags > 1) {
                result = ProcessQuery(resultSet, table, options);
            }
            // The backup is cleaned up only after the write has returned; on failure ProcessQuery
            // has already restored it and rethrown, so this line is not reached.
            if (!options.IsReadOnly && cacheState.backupTable != null) {
                cacheState.backupTable.Cleanup(table);
                cacheState.backupTable = null;
            }
            return result;
        }
        /// <summary>
        /// Generates cache with the specific result set.
        /// </summary>
        /// <param name="resultSet">The result set.</param>
        /// <param name="table">The table name.</param>
        /// <param name="options">The caching options.</param>
        /// <returns>The batch result.</returns>
        protected internal virtual BatchResult ProcessQuery(IResultSet resultSet, SqlTable table, ExecutionOptions options) {
            // Each call starts from the default action given at construction, so an optimized
            // action never carries over.
            int action = defaultAction;
            // Rows are deleted only when category 1 is excluded and the table was not just created
            // in this run.
            if (options.HasExcluded(1) && !cacheState.tableCreated) {
                TruncateTable(cacheState, table);
            }
            try {
                if (options.HasCategory(2)) {
                    // Action optimization runs only for category 2, the same category that makes
                    // CreateRowWriter pick a writer by action.
                    action = OptimizeAction(logger, table, cacheState, action);
                }
                RowWriterBase writer = CreateRowWriter(options, action);
                writer.SetBatchUpdates(batchUpdates);
                return writer.Write(resultSet, table, cacheState.cachedColumns, options);
            } catch (Exception) {
                if (cacheState.backupTable != null) {
                    cacheState.backupTable.Restore(table);
                }
                throw;
            }
        }
        /// <summary>
        /// Validate cache table definition and update the cache table definition accordingly.
        /// </summary>
        /// <param name="state">The cache state.</param>
        /// <param name="table">The table name.</param>
        /// <param name="columns">Cache schema for creating cache tables.</param>
        /// <param name="options">Caching options.</param>
        /// <returns>The current table schema with columns metadata.</returns>
        protected internal virtual ColumnInfo[] PrepareColumns(TableCacheState state, SqlTable table, ColumnInfo[] columns, ExecutionOptions options) {
            ColumnInfo[] existing;
            try {
                existing = database.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
            } catch (Exception) {
                existing = null;
            }
            bool tableExists = existing != null && existing.Length > 0;
            // With scope 1 an existing table is renamed away as a backup and then treated as
            // absent, so a fresh table is built from the result-set columns.
            if (tableExists && options.HasScope(1)) {
                state.backupTable = new RenameTableBackup(database, logger);
                Log(4, "", "Backup the table '{0}'", new string[] { table.GetFullName() });
                state.backupTable.Backup(table);
                // Clearing this flag sends the flow into the create branch below.
                tableExists = false;
            }
            bool changed = false;
            if (tableExists) {
                if (SyncSchema(table, columns, existing, options)) {
                    changed = true;
                }
            } else {
                // CreateTable returns the same table instance it was given, so the reload below
                // reads back the table just created.
                table = CreateTable(table, columns);
                changed = true;
                // Marking the table as created lets OptimizeAction switch to plain inserts and
                // keeps ProcessQuery from truncating a table that is already empty.
                state.tableCreated = true;
            }
            if (changed) {
                // The columns are read back from the database after a change, so the caller always
                // gets the stored schema rather than the result-set metadata.
                existing = database.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
            }
            return existing;
        }
        /// <summary>
        /// Backs up the table and deletes all of its rows.
        /// </summary>
        /// <param name="state">The cache state.</param>
        /// <param name="table">The table name.</param>
        protected internal virtual void TruncateTable(TableCacheState state, SqlTable table) {
            // A backup taken earlier, such as the rename backup from PrepareColumns, is kept; a
            // copy backup is made only when none exists.
            if (state.backupTable == null) {
                state.backupTable = new CopyTableBackup(database, logger);
                Log(4, "", "Backup the table '{0}'", new string[] { table.GetFullName() });
                state.backupTable.Backup(table);
            }
            Log(4, "", "Truncate the table '{0}'.", new string[] { table.GetFullName() });
            try {
                SqlTableHelpers.DeleteAllRows(database, table);
                // The truncated flag is set only after all rows were deleted, so a failure leaves
                // OptimizeAction working with the old action.
                state.tableTruncated = true;
            } catch (Exception) {
                Log(4, "", "Unable to truncate the table '{0}'.", new string[] { table.GetFullName() });
                throw;
            }
        }
        /// <summary>
        /// Creates new cache table with the specified table name and definition.
        /// </summary>
        /// <param name="table">The cache table name.</param>
        /// <param name="columns">The column definition to be added to the cache table.</param>
        /// <returns>The created table.</returns>
        protected internal virtual SqlTable CreateTable(SqlTable table, ColumnInfo[] columns) {
            // An empty column list is rejected because a table needs at least one column.
            if (table == null || columns == null || columns.Length < 1) {
                throw new Exception("Lack of table name or the column information for creating table.");
            }
            SqlCollection<SqlColumnDefinition> definitions = new SqlCollection<SqlColumnDefinition>();
            foreach (ColumnInfo column in columns) {
                SqlColumnDefinition definition = new SqlColumnDefinition();
                // The alias is preferred over the column name, so the cache columns carry the
                // names the query exposes.
                definition.ColumnName = column.GetColumnAlias() == null ? column.GetColumnName() : column.GetColumnAlias();
                definition.DataType = SqlUtilities.GetSqlType(column.GetDataType());
                definition.ColumnSize = column.GetColumnSize().ToString();
                definition.Scale = column.GetScale().ToString();
                definition.IsNullable = column.GetIsNullable();
                definition.IsKey = column.GetIsKey();
                // Uniqueness is never declared; only key, null and auto-increment settings come
                // from the source.
                definition.IsUnique = false;
                definition.AutoIncrement = column.GetIsAutoIncrement() ? "AutoIncrement" : "";
                definitions.Add(definition);
            }
            SqlCreateTableStatement statement = new SqlCreateTableStatement((Dialect)null);
            statement.SetTable(table);
            statement.SetColumnDefinition(definitions);
            // The statement is rendered in the SQLite dialect and then parsed again, so the
            // executed text is what gets logged.
            SqlBuilder builder = SqlBuilder.CreateBuilder("Sqlite");
            SQLQuery query = new SQLQuery(SqlParser.Parse(builder.Build(statement)), 1);
            LogQuery(logger, 4, query.GetQuery(), null);
            IResultSet result = null;
            try {
                result = database.ExecuteQuery(query, new QueryParameterCollection(), 0);
            } finally {
                // Closing errors are swallowed so they cannot hide an error from the query itself.
                if (result != null) {
                    try {
                        result.Close();
                    } catch (Exception) {
                    }
                }
            }
            return table;
        }
        /// <summary>
        /// Updates cache table structure.
        /// </summary>
        /// <param name="table">The cache table name.</param>
        /// <param name="columns">The columns of the result set.</param>
        /// <param name="cachedColumns">The columns of the cache table.</param>
        /// <param name="options">Caching options.</param>
        /// <returns>True to indicate the cache structure has been modified.</returns>
        protected internal virtual bool SyncSchema(SqlTable table, ColumnInfo[] columns, ColumnInfo[] cachedColumns, ExecutionOptions options) {
            if (columns == null || cachedColumns == null) {
                return false;
            }
            ColumnDiff diff = CompareSchemas(columns, cachedColumns, options.IsStrict);
            bool modified = false;
            // Result-set columns missing from the cache are added only when scope 2 allows;
            // otherwise the whole sync fails with a schema-changed error before any further
            // change.
            foreach (ColumnInfo column in diff.droppedColumns) {
                // The check runs per column, so with an empty list no error is raised even without
                // scope 2.
                if (!options.HasScope(2)) {
                    throw ErrorFactory.Create("", "Unable to cache data. The table schema has been modified.", new object[0]);
                }
                try {
                    AddColumn(table, column);
                    if (logger != null) {
                        logger.Log(DataAccessBase3.InfoLogLevel, "", "The column [{0}] has been added to the schema.", new string[] { column.GetColumnAlias() });
                    }
                    modified = true;
                } catch (Exception ex) {
                    if (logger != null) {
                        logger.Log(DataAccessBase3.ErrorLogLevel, "", "Unable to add the column [{0}] to the schema. {1}", new string[] { column.GetColumnAlias(), Utilities.GetMessage(ex) });
                    }
                    // A failed add is rethrown, so earlier columns may already be altered when the
                    // exception leaves this method.
                    throw;
                }
            }
            foreach (ColumnMatch match in diff.matchedColumns) {
                if (match.HasDifference(4)) {
                    if (!options.HasScope(8)) {
                        // Skipping a rename with continue also skips the type and size checks for
                        // this column.
                        continue;
                    }
                    if (logger != null) {
                        logger.Log(DataAccessBase3.TraceLogLevel, "", "Column name '{0}' does not match the name '{1}' found in the cache.", new string[] { match.sourceColumn.GetColumnAlias(), match.targetColumn.GetColumnName() });
                    }
                    try {
                        RenameColumn(table, match.targetColumn, match.sourceColumn);
                        if (logger != null) {
                            logger.Log(DataAccessBase3.InfoLogLevel, "", "The column [{0}] has been modify from the schema.", new string[] { match.sourceColumn.GetColumnAlias() });
                        }
                        modified = true;
                    } catch (Exception ex) {
                        if (logger != null) {
                            logger.Log(DataAccessBase3.ErrorLogLevel, "", "Unable to modify the column [{0}] from the schema. {1}", new string[] { match.sourceColumn.GetColumnAlias(), Utilities.GetMessage(ex) });
                        }
                        throw;
                    }
                }
                // A type difference takes precedence over a size difference; when flag 2 is set,
                // the size branch is never reached for that column.
                if (match.HasDifference(2)) {
                    // Without scope 32 the column is left untouched and the loop moves to the next
                    // match.
                    if (!options.HasScope(32)) {
                        continue;
                    }
                    if (logger != null) {
                        logger.Log(DataAccessBase3.TraceLogLevel, "", "Column {0} datatype '{1}' does not match the datatype found in the cache ({2}).", new string[] { match.sourceColumn.GetColumnAlias(), match.sourceColumn.GetDataTypeName(), match.targetColumn.GetDataTypeName() });
                    }
                } else if (match.HasDifference(1)) {
                    if (!options.HasScope(16)) {
                        continue;
                    }
                    if (logger != null) {
                        logger.Log(DataAccessBase3.TraceLogLevel, "", "Column {0} size ({1}) does not match the column size found in the cache ({2}).", new string[] { match.sourceColumn.GetColumnAlias(), match.sourceColumn.GetColumnSize().ToString(), match.targetColumn.GetColumnSize().ToString() });
                    }
                    try {
                        AlterColumnType(table, match.targetColumn, match.sourceColumn);
                        if (logger != null) {
                            logger.Log(DataAccessBase3.InfoLogLevel, "", "The column [{0}] has been modify from the schema.", new string[] { match.sourceColumn.GetColumnAlias() });
                        }
                        modified = true;
                    } catch (Exception ex) {
                        if (logger != null) {
                            logger.Log(DataAccessBase3.ErrorLogLevel, "", "Unable to modify the column [{0}] from the schema. {1}", new string[] { match.sourceColumn.GetColumnAlias(), Utilities.GetMessage(ex) });
                        }
                        throw;
                    }
                }
            }
            // Cache-only columns are removed only with scope 4; a successful drop sets modified, so
            // the columns are reloaded.
            foreach (ColumnInfo column in diff.addedColumns) {
                if (options.HasScope(4)) {
                    try {
                        DropColumn(table, column);
                        modified = true;
                        if (logger != null) {
                            logger.Log(DataAccessBase3.InfoLogLevel, "", "The column [{0}] has been drop from the schema.", new string[] { column.GetColumnAlias() });
                        }
                    } catch (Exception ex) {
                        if (logger != null) {
                            logger.Log(DataAccessBase3.ErrorLogLevel, "", "Unable to drop the column [{0}] from the schema. {1}", new string[] { column.GetColumnAlias(), Utilities.GetMessage(ex) });
                        }
                        throw;
                    }
                }
            }
            return modified;
        }
        /// <summary>
        /// Adds new column to the specific table.
        /// </summary>
        /// <param name="table">The table name to be added.</param>
        /// <param name="column">The column information to be added.</param>
        protected internal virtual void AddColumn(SqlTable table, ColumnInfo column) {
            if (table == null || column == null) {
                throw new Exception("Lack of table name or the column information for adding column.");
            }
            SqlColumnDefinition definition = new SqlColumnDefinition();
            // The same alias-first naming as in CreateTable keeps added columns consistent with
            // created ones.
            definition.ColumnName = column.GetColumnAlias() == null ? column.GetColumnName() : column.GetColumnAlias();
            definition.DataType = SqlUtilities.GetSqlType(column.GetDataType());
            definition.ColumnSize = column.GetColumnSize().ToString();
            definition.Scale = column.GetScale().ToString();
            definition.IsNullable = column.GetIsNullable();
            definition.IsKey = column.GetIsKey();
            definition.IsUnique = false;
            definition.AutoIncrement = column.GetIsAutoIncrement() ? "AutoIncrement" : "";
            SqlCollection<SqlColumnDefinition> definitions = new SqlCollection<SqlColumnDefinition>();
            definitions.Add(definition);
            AddColumnAction action = new AddColumnAction(definitions, false, false);
            SqlAlterTableStatement statement = new SqlAlterTableStatement(false, action);
            statement.SetTable(table);
            SqlBuilder builder = SqlBuilder.CreateBuilder("Sqlite");
            SQLQuery query = new SQLQuery(SqlParser.Parse(builder.Build(statement)), 1);
            LogQuery(logger, 4, query.GetQuery(), null);
            IResultSet result = null;
            try {
                result = database.ExecuteQuery(query, new QueryParameterCollection(), 0);
            } finally {
                if (result != null) {
                    try {
                        result.Close();
                    } catch (Exception) {
                    }
                }
            }
        }
        /// <summary>
        /// Alters specified cache table column.
        /// </summary>
        /// <param name="table">The cache table name.</param>
        /// <param name="cachedColumn">The cache column information.</param>
        /// <param name="column">The column information with the new type, size and scale.</param>
        protected internal virtual void AlterColumnType(SqlTable table, ColumnInfo cachedColumn, ColumnInfo column) {
            if (table == null || cachedColumn == null || column == null) {
                throw new Exception("Lack of the table name or the column information for changing column data type or column size or scale.");
            }
            TextBuilder text = new TextBuilder();
            // Names are bracket-quoted by hand and every closing bracket inside a name is doubled.
            text.Append("ALTER TABLE ").Append(table.GetFullName('[', ']'));
            text.Append(" ALTER COLUMN [").Append(EscapeIdentifier(cachedColumn.GetColumnName())).Append("] ");
            // Size and scale are always written, as in VARCHAR(100, 0) for size 100 and scale 0.
            text.Append(column.GetDataTypeName()).Append("(").Append(column.GetColumnSize().ToString()).Append(", ").Append(column.GetScale().ToString()).Append(")");
            SQLQuery query = new SQLQuery(SqlParser.Parse(text.ToString()), 1);
            LogQuery(logger, 4, query.GetQuery(), null);
            IResultSet result = null;
            try {
                result = database.ExecuteQuery(query, new QueryParameterCollection(), 0);
            } finally {
                if (result != null) {
                    try {
                        result.Close();
                    } catch (Exception) {
                    }
                }
            }
        }
        /// <summary>
        /// Renames the cache column.
        /// </summary>
        /// <param name="table">The cache table name.</param>
        /// <param name="cachedColumn">The cache column information.</param>
        /// <param name="column">The column information with the new name.</param>
        protected internal virtual void RenameColumn(SqlTable table, ColumnInfo cachedColumn, ColumnInfo column) {
            if (table == null || cachedColumn == null || column == null) {
                throw new Exception("Lack of the table name or the column information for changing column name.");
            }
            TextBuilder text = new TextBuilder();
            text.Append("ALTER TABLE ").Append(table.GetFullName('[', ']'));
            // The old name comes from the cache column and the new name is the result-set alias.
            text.Append(" RENAME COLUMN [").Append(EscapeIdentifier(cachedColumn.GetColumnName())).Append("] TO [").Append(EscapeIdentifier(column.GetColumnAlias())).Append("]");
            SQLQuery query = new SQLQuery(SqlParser.Parse(text.ToString()), 1);
            IResultSet result = null;
            try {
                result = database.ExecuteQuery(query, new QueryParameterCollection(), 0);
            } finally {
                if (result != null) {
                    try {
                        result.Close();
                    } catch (Exception) {
                    }
                }
            }
        }
        /// <summary>
        /// Drops specified table column.
        /// </summary>
        /// <param name="table">The table name.</param>
        /// <param name="column">The table column information.</param>
        protected internal virtual void DropColumn(SqlTable table, ColumnInfo column) {
            // The column name is read before the null check, so a null column throws before the
            // check is reached.
            string columnName = column.GetColumnName();
            if (table == null || Utilities.IsNullOrEmpty(columnName)) {
                throw new Exception("Lack of the table name or the column name for dropping column.");
            }
            SqlColumnDefinition definition = new SqlColumnDefinition();
            SqlCollection<SqlColumnDefinition> definitions = new SqlCollection<SqlColumnDefinition>();
            definitions.Add(definition);
            definition.ColumnName = columnName;
            DropColumnAction action = new DropColumnAction(definitions, false);
            SqlAlterTableStatement statement = new SqlAlterTableStatement(false, action);
            statement.SetTable(table);
            SqlBuilder builder = SqlBuilder.CreateBuilder("Sqlite");
            SQLQuery query = new SQLQuery(SqlParser.Parse(builder.Build(statement)), 1);
            LogQuery(logger, 4, query.GetQuery(), null);
            IResultSet result = null;
            try {
                result = database.ExecuteQuery(query, new QueryParameterCollection(), 0);
            } finally {
                if (result != null) {
                    try {
                        result.Close();
                    } catch (Exception) {
                    }
                }
            }
        }
        /// <summary>
        /// Escapes the closing bracket in a bracket-quoted identifier.
        /// </summary>
        /// <param name="name">The identifier.</param>
        /// <returns>The escaped identifier.</returns>
        private static string EscapeIdentifier(string name) {
            // Doubling each closing bracket keeps the name inside the brackets; for example, a]b
            // becomes a]]b. Null is passed through as null.
            return name == null ? null : name.Replace("]", "]]");
        }
        /// <summary>
        /// Gets the difference between the specified column types.
        /// </summary>
        /// <param name="source">The column information.</param>
        /// <param name="target">The column information to be compared for the types differences with.</param>
        /// <returns>Difference between the specified column types.</returns>
        protected internal virtual int CompareDataType(ColumnInfo source, ColumnInfo target) {
            if (source.GetDataType() == target.GetDataType()) {
                return 0;
            }
            // Any data type mismatch yields flag 2, which is separate from the size flag 1 and the
            // name flag 4 so they can be combined.
            return 2;
        }
        /// <summary>
        /// Gets the difference between the specified column sizes.
        /// </summary>
        /// <param name="source">The column information.</param>
        /// <param name="target">The column information to be compared for the sizes differences with.</param>
        /// <returns>Difference between the specified column sizes.</returns>
        protected internal virtual int CompareColumnSize(ColumnInfo source, ColumnInfo target) {
            // Flag 1 is set only for data type 16 and only when the source is wider than the
            // cache; a narrower or equal source never forces a resize.
            if (source.GetDataType() == 16 && source.GetColumnSize() > target.GetColumnSize()) {
                return 1;
            }
            return 0;
        }
        /// <summary>
        /// Gets the comparison result between the specified column informations.
        /// </summary>
        /// <param name="source">The column information.</param>
        /// <param name="target">The column information to be compared for the difference with.</param>
        /// <param name="strict">The name comparison flag.</param>
        /// <returns>The comparison result between the specified column informations.</returns>
        protected internal virtual ColumnMatch MatchColumn(ColumnInfo source, ColumnInfo target, bool strict) {
            int differences = 0;
            string name = source.GetColumnName();
            string alias = source.GetColumnAlias();
            string cachedName = target.GetColumnName();
            // Only a column found by its underlying name but not by its alias gets flag 4, meaning
            // the cache holds the name and must be renamed to the alias.
            if (!SqlTableHelpers.NamesMatch(alias, cachedName, strict) && SqlTableHelpers.NamesMatch(name, cachedName, strict)) {
                differences |= 4;
            }
            differences |= CompareDataType(source, target);
            differences |= this.CompareColumnSize(source, target);
            return new ColumnMatch(source, target, differences);
        }
        /// <summary>
        /// Logs the specific message.
        /// </summary>
        /// <param name="level">The log level.</param>
        /// <param name="code">The error code.</param>
        /// <param name="message">The log message.</param>
        /// <param name="args">The log arguments.</param>
        protected internal void Log(int level, string code, string message, string[] args) {
            // Messages are silently dropped when there is no logger.
            if (logger != null) {
                logger.Log(level, code, message, args);
            }
        }
        /// <summary>
        /// Converts the parameter collection object to a string.
        /// </summary>
        /// <param name="parameters">The parameter collection object to be converted.</param>
        /// <returns>The parameters converted to a string.</returns>
        protected internal static string BuildParameterText(QueryParameterCollection parameters) {
            TextBuilder text = new TextBuilder();
            if (parameters != null) {
                int index = 1;
                foreach (QueryParameter parameter in parameters) {
                    if (text.GetLength() > 0) {
                        text.Append(",");
                    }
                    // Parameters without a name are numbered from 1, as in p1='x',p2='NULL'.
                    string name = parameter.GetName() == null ? "p" + index : parameter.GetName();
                    string value = parameter.GetValueAsString();
                    if (value == null) {
                        // A null value is written as the text NULL inside quotes, the same as a
                        // value that holds that text.
                        value = "NULL";
                    }
                    text.Append(name).Append("=").Append("'").Append(value).Append("'");
                    index++;
                }
            }
            return text.ToString();
        }
        /// <summary>
        /// Logs the specific SQL query.
        /// </summary>
        /// <param name="logger">Logger for writing log.</param>
        /// <param name="level">The log level.</param>
        /// <param name="query">The SQL query to be logged.</param>
        /// <param name="parameters">The parameters of the query.</param>
        protected internal static void LogQuery(ILogger logger, int level, SqlParser query, QueryParameterCollection parameters) {
            if (logger == null || query == null) {
                return;
            }
            TextBuilder text = new TextBuilder();
            text.Append(MessageCatalog.Format("Executing cache query: [{0}]", new object[] { query.GetOriginal() }));
            string args = BuildParameterText(parameters);
            // The argument part is left out when there are no parameters, which is always so for
            // the schema queries here since they pass null.
            if (!Utilities.IsNullOrEmpty(args)) {
                text.Append(" ").Append(MessageCatalog.Format("Args: [{0}].", new object[] { args }));
            }
            logger.Log(level, "", text.ToString());
        }
        /// <summary>
        /// Validates and optimized the specific caching action.
        /// </summary>
        /// <param name="logger">The log writer.</param>
        /// <param name="table">The table name.</param>
        /// <param name="state">The cache state of the table.</param>
        /// <param name="action">The desired caching action.</param>
        /// <returns>The optimized caching action.</returns>
        private static int OptimizeAction(ILogger logger, SqlTable table, TableCacheState state, int action) {
            // Only actions 0 and 1 may be narrowed; any other action is returned unchanged.
            if (action == 0 || action == 1) {
                // A table that was just created or emptied cannot hold matching rows, so plain
                // inserts are enough.
                if (state.tableCreated || state.tableTruncated) {
                    return 2;
                }
                bool hasKey = false;
                // This loop needs cachedColumns to be set, which happens in Execute when category
                // 1 is present.
                foreach (ColumnInfo column in state.cachedColumns) {
                    if (column.GetIsKey()) {
                        hasKey = true;
                        break;
                    }
                }
                // Without a key column rows cannot be matched, so the action falls back to insert
                // only.
                if (!hasKey) {
                    if (logger != null) {
                        logger.Log(DataAccessBase3.InfoLogLevel, "Info", "Optimize the action to Insert Only since there's no primary key found in the table '" + table.GetFullName('[', ']') + "'");
                    }
                    return 2;
                }
            }
            return action;
        }
        /// <summary>
        /// Gets the comparison result between the specified columns.
        /// </summary>
        /// <param name="columns">The current table schema.</param>
        /// <param name="cachedColumns">The current cached schema.</param>
        /// <param name="strict">The name comparison flag.</param>
        /// <returns>The comparison result between the specified columns.</returns>
        private ColumnDiff CompareSchemas(ColumnInfo[] columns, ColumnInfo[] cachedColumns, bool strict) {
            ExpressionList<ColumnInfo> missing = new ExpressionList<ColumnInfo>();
            ExpressionList<ColumnMatch> changed = new ExpressionList<ColumnMatch>();
            ColumnInfoCollection remaining = new ColumnInfoCollection(cachedColumns);
            foreach (ColumnInfo column in columns) {
                // The alias is tried first and the plain name second, so a cache column named
                // after either one counts as a match.
                int index = SqlTableHelpers.FindColumnIndex(cachedColumns, column.GetColumnAlias(), strict);
                if (index == -1) {
                    index = SqlTableHelpers.FindColumnIndex(cachedColumns, column.GetColumnName(), strict);
                }
                if (index > -1) {
                    ColumnInfo cached = cachedColumns[index];
                    ColumnMatch match = MatchColumn(column, cached, strict);
                    // Each matched cache column is taken out of the remaining set; whatever is
                    // left afterwards exists only in the cache table.
                    remaining.Remove(cached);
                    // Matches with no differences are left out, so the schema pass only touches
                    // columns that need work.
                    if (match.differences > 0) {
                        changed.Add(match);
                    }
                } else {
                    missing.Add(column);
                }
            }
            ColumnDiff diff = new ColumnDiff();
            // This list holds result-set columns with no counterpart in the cache; the schema pass
            // adds them to the table.
            diff.droppedColumns = missing.ToArray();
            diff.matchedColumns = changed.ToArray();
            // This list holds cache-table columns with no counterpart in the result set; the
            // schema pass drops them when scope 4 allows.
            diff.addedColumns = remaining.ToColumnArray();
            return diff;
        }
        /// <summary>
        /// Gets the row writer based on the specified caching action.
        /// </summary>
        /// <param name="options">The caching mode.</param>
        /// <param name="action">The caching action.</param>
        /// <returns>The row writer.</returns>
        private RowWriterBase CreateRowWriter(ExecutionOptions options, int action) {
            // Category 2 picks a writer by action; any unknown action falls back to the temp-table
            // writer.
            if (options.HasCategory(2)) {
                switch (action) {
                case 0:
                    return new TempTableRowWriter(database, logger);
                case 1:
                    return new UpsertRowWriter(database, logger);
                case 2:
                    return new InsertRowWriter(database, logger);
                default:
                    return new TempTableRowWriter(database, logger);
                }
            }
            // Category 4 is checked only when category 2 is absent, so category 2 wins when both
            // are set.
            if (options.HasCategory(4)) {
                return new DeleteRowWriter(database, logger);
            }
            return new TempTableRowWriter(database, logger);
        }

        /// <summary>
        /// Container class for compared schema informations.
        /// </summary>
        internal sealed class ColumnDiff {
            /// <summary>
            /// The columns missing from the cache table.
            /// </summary>
            public ColumnInfo[] droppedColumns;
            /// <summary>
            /// The cache table columns missing from the result set.
            /// </summary>
            public ColumnInfo[] addedColumns;
            /// <summary>
            /// The changed columns information.
            /// </summary>
            public ColumnMatch[] matchedColumns;

            /// <summary>
            /// Instantiate a new instance of the container class.
            /// </summary>
            public ColumnDiff() {
            }
        }

        /// <summary>
        /// Cache state container class.
        /// </summary>
        internal sealed class TableCacheState {
            /// <summary>
            /// The data backup facade.
            /// </summary>
            public TableBackupBase backupTable;

            /// <summary>
            /// The cache columns information.
            /// </summary>
            public ColumnInfo[] cachedColumns;

            /// <summary>
            /// True to indicate the cache table has been created.
            /// </summary>
            public bool tableCreated;

            /// <summary>
            /// True to indicate the cache table has been truncated.
            /// </summary>
            public bool tableTruncated;

            /// <summary>
            /// Instantiate a new instance of the container class.
            /// </summary>
            public TableCacheState() {
                backupTable = null;
                cachedColumns = null;
                tableCreated = false;
                tableTruncated = false;
            }
        }
    }

    /// <summary>
    /// The class that implements the column information comparison result.
    /// </summary>
    internal sealed class ColumnMatch {
        /// <summary>
        /// Current column information to be compared with.
        /// </summary>
        public ColumnInfo sourceColumn;

        /// <summary>
        /// The cached column information which has been compared with the current column.
        /// </summary>
        public ColumnInfo targetColumn;

        /// <summary>
        /// The comparison result.
        /// </summary>
        public int differences;

        /// <summary>
        /// Instantiate a new instance of the column information comparison result.
        /// </summary>
        /// <param name="sourceColumn">The current column information.</param>
        /// <param name="targetColumn">The column information to be compared with.</param>
        /// <param name="differences">The comparison result.</param>
        public ColumnMatch(ColumnInfo sourceColumn, ColumnInfo targetColumn, int differences) {
            this.sourceColumn = sourceColumn;
            this.targetColumn = targetColumn;
            this.differences = differences;
        }

        /// <summary>
        /// Indicate whether the specified comparison result option is enabled.
        /// </summary>
        /// <param name="flag">The comparison result to be tested.</param>
        /// <returns>True to indicate the comparison result is enabled.</returns>
        public bool HasDifference(int flag) {
            // Flags are tested with a bitwise AND, so several differences can be held at once; for
            // example, differences = 6 answers true for 4 and for 2 but false for 1.
            return (this.differences & flag) > 0;
        }
    }
}
