/*
 * Serves SQL statements from an in-memory map of named tables and sends transaction, catalog and
 * most metadata calls to an optional next data access. ExecuteQuery chooses a path from the parsed
 * statement. SELECT copies a table's rows under a lock, filters them by the WHERE tree and wraps
 * them with resolved column metadata. INSERT builds one row of snake-cased string fields and
 * appends it, creating the table and its columns as needed. CREATE TABLE and DROP add or remove
 * map entries. Table names are lower-cased for every lookup, and one static lock guards the map
 * during selects, inserts and drops.
 */
namespace SqlFunctions
{
    using System;
    using EvdeFen.Sql;

    internal class TableCacheAccess : IDataAccess, IDataNode
    {
        private CacheDataConnection connection;
        private IDataAccess next;
        private IDataNode parent;
        /// <summary>
        /// Keys are lower-cased table names, so lookups ignore case. Each value holds one table's
        /// columns and rows.
        /// </summary>
        private TypedHashtable<string, CachedTable> tables = new TypedHashtable<string, CachedTable>();

        public TableCacheAccess(IDataAccess next)
        {
            this.next = next;
        }

        public void SetParent(IDataNode parent)
        {
            this.parent = parent;
        }

        public IDataNode GetParent()
        {
            return parent;
        }

        /// <summary>
        /// Needs SetConnection to have been called first, because connection starts as null.
        /// </summary>
        public DbOption GetDbOption()
        {
            return connection.GetDbOption();
        }

        public void SetConnection(IDataConnection connection)
        {
            // Because of the cast, only a CacheDataConnection can be set; any other type throws
            // InvalidCastException.
            this.connection = (CacheDataConnection)connection;
        }

        /// <summary>
        /// The transaction members below go to the next access when there is one. Without it, the
        /// setters do nothing and the getters report auto-commit true and isolation level 0.
        /// </summary>
        public bool GetAutoCommit()
        {
            if (next != null)
            {
                return next.GetAutoCommit();
            }
            return true;
        }

        public void SetAutoCommit(bool autoCommit)
        {
            if (next != null)
            {
                next.SetAutoCommit(autoCommit);
            }
        }

        public void BeginTransaction()
        {
            if (next != null)
            {
                next.BeginTransaction();
            }
        }

        public void CommitTransaction()
        {
            if (next != null)
            {
                next.CommitTransaction();
            }
        }

        public void RollbackTransaction()
        {
            if (next != null)
            {
                next.RollbackTransaction();
            }
        }

        public int GetIsolationLevel()
        {
            if (next != null)
            {
                return next.GetIsolationLevel();
            }
            return 0;
        }

        public void SetIsolationLevel(int level)
        {
            if (next != null)
            {
                next.SetIsolationLevel(level);
            }
        }

        /// <summary>
        /// Catalog, schema, table, view, index and procedure lookups come from the next access.
        /// Without one, they return empty arrays.
        /// </summary>
        public string[] GetCatalogs()
        {
            if (next != null)
            {
                return next.GetCatalogs();
            }
            return new string[0];
        }

        public SchemaInfo[] GetSchemas(string catalog)
        {
            if (next != null)
            {
                return next.GetSchemas(catalog);
            }
            return new SchemaInfo[0];
        }

        public TableInfo[] GetTables(string catalog, string schema, string table)
        {
            if (next != null)
            {
                return next.GetTables(catalog, schema, table);
            }
            return new TableInfo[0];
        }

        public TableInfo[] GetViews(string catalog, string schema, string view)
        {
            if (next != null)
            {
                return next.GetViews(catalog, schema, view);
            }
            return new TableInfo[0];
        }

        /// <summary>
        /// Columns are the only metadata answered from the cache. An unknown table gives an empty
        /// array, and catalog and schema are ignored.
        /// </summary>
        public ColumnInfo[] GetColumns(string catalog, string schema, string table)
        {
            CachedTable cached = FindTable(table, false);
            if (cached == null)
            {
                return new ColumnInfo[0];
            }
            return cached.GetColumnInfos();
        }

        public IndexInfo[] GetIndexes(string catalog, string schema, string table)
        {
            if (next != null)
            {
                return next.GetIndexes(catalog, schema, table);
            }
            return new IndexInfo[0];
        }

        public SpInfo[] GetProcedures(string catalog, string schema, string procedure)
        {
            if (next != null)
            {
                return next.GetProcedures(catalog, schema, procedure);
            }
            return new SpInfo[0];
        }

        public SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
        {
            if (next != null)
            {
                return next.GetProcedureParameters(catalog, schema, procedure);
            }
            return new SpParameterInfo[0];
        }

        /// <summary>
        /// Returns null when there is no next access.
        /// </summary>
        public IResultSet PrepareQuery(SQLQuery query)
        {
            if (next != null)
            {
                return next.PrepareQuery(query);
            }
            return null;
        }

        /// <summary>
        /// Only SELECT returns rows. INSERT reports one affected row, and CREATE TABLE, DROP and
        /// any other statement report zero.
        /// </summary>
        public IResultSet ExecuteQuery(SQLQuery query, QueryParameterCollection parameters, int behavior)
        {
            SqlParser parser = query.GetQuery();
            int affected = 0;
            if (parser.GetSelect() != null)
            {
                return ExecuteSelect(parser);
            }
            if (parser.GetInsert() != null)
            {
                affected = ExecuteInsert(parser.GetInsert(), behavior);
            }
            else if (parser.GetCreateTable() != null)
            {
                CreateTable(parser.GetCreateTable());
            }
            else if (parser.GetDrop() != null)
            {
                DropTable(parser.GetDrop());
            }
            return CreateAffectedResult(affected);
        }

        public void TestConnection()
        {
        }

        public void Connect()
        {
        }

        public void Disconnect()
        {
        }

        public IDataAccess GetNext()
        {
            return next;
        }

        /// <summary>
        /// Replaces the map with a new empty one, which discards every cached table.
        /// </summary>
        public void ResetTables()
        {
            tables = new TypedHashtable<string, CachedTable>();
        }

        /// <summary>
        /// Replace overwrites any table already stored under the same lower-cased name.
        /// </summary>
        private void RegisterTable(CachedTable table)
        {
            lock (syncRoot)
            {
                string key = table.GetName().ToLower();
                tables.Replace(key, table);
            }
        }

        /// <summary>
        /// Column ordinals count up from 0 in definition order, and nullability is passed as the
        /// text "true" or "false". The new table starts with an empty row list.
        /// </summary>
        private void CreateTable(SqlCreateTableStatement statement)
        {
            SqlTable table = statement.GetTable();
            string key = table.GetName().ToLower();
            // With IF NOT EXISTS, no error is raised and the existing table is kept with its rows.
            if (tables.ContainsKey(key) && !statement.GetCreateIfNotExists())
            {
                throw ErrorFactory.W("ExecuteException", "The table [{0}] already exists.", new object[] { table.GetName() });
            }
            if (tables.ContainsKey(key))
            {
                return;
            }
            ExpressionList<ColumnInfo> columns = new ExpressionList<ColumnInfo>();
            int ordinal = 0;
            foreach (SqlColumnDefinition definition in statement.GetColumnDefinitions())
            {
                ColumnInfo column = SqlMetadataHelper.CreateColumnFull(null, null, table.GetName(), definition.ColumnName, definition.ColumnSize, ordinal++, definition.GetDataTypeAsMIRORELType(), definition.IsKey, false, definition.IsNullable ? "true" : "false", "", "", definition.Scale, false, "false", false);
                columns.Add(column);
            }
            RegisterTable(new CachedTable(table.GetName(), columns, new ExpressionList<Binding>()));
        }

        /// <summary>
        /// Dropping a table that does not exist is silently ignored.
        /// </summary>
        private void DropTable(SqlDropStatement statement)
        {
            SqlTable table = statement.GetTable();
            lock (syncRoot)
            {
                string key = table.GetName().ToLower();
                if (tables.ContainsKey(key))
                {
                    tables.Take(key);
                }
            }
        }

        /// <summary>
        /// Rows are copied under the lock and filtered after it is released, so inserts made in the
        /// meantime do not change the list being filtered. An unknown table gives no rows and no
        /// columns rather than an error.
        /// </summary>
        private IResultSet ExecuteSelect(SqlParser parser)
        {
            SqlQueryStatement select = parser.GetSelect();
            string tableName = select.GetTableName();
            ExpressionList<Binding> rows = new ExpressionList<Binding>();
            ColumnInfo[] columns = null;
            lock (syncRoot)
            {
                CachedTable table = FindTable(tableName, false);
                if (table != null)
                {
                    rows = table.CopyRows();
                    columns = table.GetColumnInfos();
                }
            }
            if (columns == null)
            {
                columns = new ColumnInfo[0];
            }
            rows = FilterRows(rows, select.GetCriteria());
            // A one-entry map from the lower-cased table name to its columns is used for column
            // resolution, wildcard expansion and the metadata visitor.
            TypedHashtable<string, ColumnInfoCollection> tableColumns = new TypedHashtable<string, ColumnInfoCollection>();
            tableColumns.Replace(tableName.ToLower(), new ColumnInfoCollection(columns));
            ColumnResolver resolver = new ColumnResolver(connection);
            resolver.Resolve(parser, tableColumns);
            // Wildcards are expanded against the cached columns. The metadata visitor then runs on
            // the expanded select, which also drives the paged result.
            SqlParser expanded = WildcardExpander.ExpandParserQuery(parser, tableColumns, null);
            ColumnMetadataVisitor visitor = new ColumnMetadataVisitor(connection, (FormulaResolverBase)resolver, (string)null, (string)null, select.GetTableName(), tableColumns);
            expanded.GetSelect().Accept(visitor);
            return new CachedResultSet(new PagedResultSet(rows, expanded.GetSelect(), connection, (StatementBase)null));
        }

        private int ExecuteInsert(SqlInsertStatement statement, int behavior)
        {
            string tableName = statement.GetTable().GetName();
            Binding row = ReaderFactory.CreateReader();
            ExpressionList<string> columnNames = new ExpressionList<string>();
            ColumnInfoCollection knownColumns = new ColumnInfoCollection();
            try
            {
                // The table suffix is stripped first and then any operation suffix, giving the
                // source name whose schema supplies the column types.
                string baseName = SqlMetadataHelper.StripTableSuffix(tableName);
                string sourceName = StripOperationSuffix(baseName);
                // When behavior is -100 and a cached table exists under the stripped name, that
                // table's columns are used; otherwise they come from the connection's schema. Any
                // exception here leaves knownColumns empty, so every column falls back to the
                // default below.
                if (behavior == -100 && tables.ContainsKey(baseName.ToLower()))
                {
                    knownColumns = new ColumnInfoCollection(tables.Get(baseName.ToLower()).GetColumnInfos());
                }
                else
                {
                    knownColumns = SchemaHelper.WrapColumns(connection, statement.GetTable().GetCatalog(), statement.GetTable().GetSchema(), sourceName);
                }
            }
            catch (Exception)
            {
            }
            ValueConverter2 formatter = connection.GetValueFormatter();
            ValueConverter2 converter = connection.GetIdentifierFormatter();
            foreach (SqlColumn column in statement.GetColumns())
            {
                // This default stays in use whenever Remove throws for this column name.
                ColumnInfo info = new ColumnInfo(column.GetColumnName(), 16, 2000);
                try
                {
                    info = knownColumns.Remove(column.GetColumnName());
                }
                catch (Exception)
                {
                }
                SqlValue value = column.EvaluateValue();
                // Keys are snake-cased the same way MatchesCondition builds keys, so a select
                // finds what an insert stored.
                string key = Utilities.ToSnakeCase(column.GetColumnName(), true);
                if (value.GetValueType() == SqlValueType.NULL)
                {
                    // SQL NULL is stored only as a "null:" marker field set to "true", never as a
                    // value field. CachedResultSet checks this marker when a read returns null.
                    row.SetStringField("null:" + key, "true");
                    columnNames.Add(key);
                }
                else
                {
                    string text;
                    // For these data type codes, string input is converted with the identifier
                    // formatter using the column's type and scale, then formatted with the value
                    // formatter. An empty string is kept as it is, and non-string input is
                    // formatted directly.
                    if (info.GetDataType() == 7 || info.GetDataType() == 8 || info.GetDataType() == 15 || info.GetDataType() == 6 || info.GetDataType() == 5)
                    {
                        object original = value.GetOriginalValue();
                        if (original is string)
                        {
                            text = (string)original;
                            if (text.Length > 0)
                            {
                                object converted = converter.ConvertValue((string)original, info.GetDataType(), info.GetScale());
                                text = formatter.FormatValue(converted);
                            }
                        }
                        else
                        {
                            text = formatter.FormatValue(original);
                        }
                    }
                    else
                    {
                        // Every other type uses the value's own string form.
                        text = value.GetValueAsString((string)null);
                    }
                    row.SetStringField(key, text);
                    columnNames.Add(key);
                }
            }
            // Creating the table, adding columns and appending the row happen under one lock, so a
            // select's copy never contains the row without its columns.
            lock (syncRoot)
            {
                // The row is stored under the full table name as given, while the column types
                // were looked up by the stripped name.
                CachedTable table = FindTable(tableName, true);
                table.AddColumns(columnNames);
                table.AddRow(row);
            }
            return 1;
        }

        /// <summary>
        /// The lookup lower-cases the name. When create is set, a missing table is added with no
        /// column list and an empty row list, and it keeps the caller's casing as its name.
        /// </summary>
        private CachedTable FindTable(string name, bool create)
        {
            string key = name.ToLower();
            if (tables.ContainsKey(key))
            {
                return tables.Get(key);
            }
            if (!create)
            {
                return null;
            }
            CachedTable table = new CachedTable(name, null, new ExpressionList<Binding>());
            tables.Replace(key, table);
            return table;
        }

        private string StripOperationSuffix(string name)
        {
            if (name.EndsWith("@INSERT"))
            {
                return StringUtil.h(name, 0, name.Length - "@INSERT".Length);
            }
            if (name.EndsWith("@UPDATE"))
            {
                return StringUtil.h(name, 0, name.Length - "@UPDATE".Length);
            }
            if (name.EndsWith("@DELETE"))
            {
                return StringUtil.h(name, 0, name.Length - "@DELETE".Length);
            }
            if (name.EndsWith("@UPSERT"))
            {
                return StringUtil.h(name, 0, name.Length - "@UPSERT".Length);
            }
            return name;
        }

        private ResultSetBase CreateAffectedResult(int affected)
        {
            // EmptyDataReader carries the affected-row count and no rows.
            ResultSetBase result = new EmptyDataReader(affected);
            return result;
        }

        /// <summary>
        /// Keeps matching rows in their original order. A null condition keeps every row, because
        /// MatchesCondition returns true for it.
        /// </summary>
        private ExpressionList<Binding> FilterRows(ExpressionList<Binding> rows, SqlConditionNode condition)
        {
            ExpressionList<Binding> result = new ExpressionList<Binding>();
            using (ItemEnumerator<Binding> cursor = rows.GetCursor())
            {
                while (cursor.MoveNext())
                {
                    Binding row = cursor.Current;
                    if (MatchesCondition(row, condition))
                    {
                        result.Add(row);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// And and Or recurse with short-circuit evaluation. A condition node with any other
        /// operator, or an expression of any other type, matches every row.
        /// </summary>
        private bool MatchesCondition(Binding row, SqlExpression expression)
        {
            if (expression is SqlCondition)
            {
                SqlCondition condition = (SqlCondition)expression;
                if (condition.GetLogicOp() == SqlLogicalOperator.And)
                {
                    return MatchesCondition(row, condition.GetLeft()) && MatchesCondition(row, condition.GetRight());
                }
                if (condition.GetLogicOp() == SqlLogicalOperator.Or)
                {
                    return MatchesCondition(row, condition.GetLeft()) || MatchesCondition(row, condition.GetRight());
                }
            }
            else if (expression is SqlCriteria)
            {
                SqlCriteria criteria = (SqlCriteria)expression;
                // A formula column on either side of the comparison raises an error instead of
                // being evaluated.
                if (criteria.GetLeft() is SqlFormulaColumn || criteria.GetRight() is SqlFormulaColumn)
                {
                    throw ErrorFactory.W("", "This query expression is not supported.", new object[0]);
                }
                string expected;
                try
                {
                    // A missing right side, or one that fails to evaluate, becomes null and then
                    // matches only rows that lack the field.
                    expected = criteria.GetRight() == null ? null : criteria.GetRight().Evaluate().GetValueAsString((string)null);
                }
                catch (Exception)
                {
                    expected = null;
                }
                // The resolved left column name is snake-cased just as ExecuteInsert does, so both
                // sides use the same key.
                string key = Utilities.ToSnakeCase(criteria.GetResolvedLeftName(), true);
                string actual = null;
                try
                {
                    actual = row.GetString(key);
                }
                catch (NamedException)
                {
                }
                // A NamedException from the lookup leaves actual as null, so a row missing the
                // field matches only a null expected value.
                if (expected == null)
                {
                    return actual == null;
                }
                // The final test passes the expected text first and the row's text second to
                // StringUtil.n.
                return StringUtil.n(expected, actual);
            }
            return true;
        }

        /// <summary>
        /// Static, so every TableCacheAccess instance shares this one lock.
        /// </summary>
        private static object syncRoot = new object();
    }
}
