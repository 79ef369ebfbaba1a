/*
 * Executes cached UPDATE statements, and DELETE and upsert through subclasses, by finding the key
 * values of the affected rows and then changing those rows by key. PrepareQuery checks the SET
 * columns and calls ApplyKeyCriteria. That method either narrows the WHERE to key columns or
 * stores in m_BaseQuery a SELECT of the key columns matching the original criteria.
 * CreateResultSet runs that select when present. The key rows are then applied one at a time with
 * parameterized statements, or in bulk mode staged in a #TEMP table. The virtual Build methods
 * supply the generated SQL.
 */
using System;
#pragma warning disable 1591
namespace SqlFunctions
{
    using EvdeFen.Sql;
    using System.Text;

    internal class CachedUpdateCommand : BaseCommand
    {
        /// <summary>
        /// Set by ApplyKeyCriteria during PrepareQuery. When it is not null, CreateResultSet takes
        /// the key-driven path, and ExecuteBasicRowset clears it after use.
        /// </summary>
        private SqlParser m_BaseQuery;

        protected internal override IResultSet CreateResultSet()
        {
            IResultSet rs;
            if(m_BaseQuery != null)
            {
                rs = this.ExecuteBasicRowset();
            }
            else
            {
                rs = base.CreateResultSet();
            }

            return rs;
        }

        protected internal override void PrepareQuery()
        {
            // Rewrites may change the target table, so the metadata check and key criteria run
            // afterwards on the updated Table and TableCache.
            this.ApplyDateFormats();
            if(this.ApplyRewrites())
                Table = GetTable2();
            UpdateKeyColumnMetadata(Context, ParsedQuery.GetUpdate(), TableCache);
            if(!Context.ShouldParseSql())
                ApplyKeyCriteria();
        }

        public override bool ApplyRewrites()
        {
            // Loads the statement's column metadata only when none is set, so a cache supplied
            // earlier is kept.
            if(null == TableCache)
                TableCache = Context.GetStatementColumns(ParsedQuery.GetStatement());
            return base.ApplyRewrites();
        }

        protected internal override bool HasSourceSelect()
        {
            // An UPDATE whose values come from a SELECT skips the key-select step in
            // ApplyKeyCriteria.
            bool result = (ParsedQuery != null)
                && (ParsedQuery.GetUpdate() != null)
                && (ParsedQuery.GetUpdate().GetSelect() != null);
            return result;
        }

        /// <summary>
        /// Builds UPDATE &lt;table&gt; (cols) (SELECT cols FROM [&lt;name&gt;#TEMP]), where cols
        /// lists the update columns followed by each bracketed column of allColumns. With update
        /// column Name and key Id, cols ends in ', [Id]'.
        /// </summary>
        protected internal virtual string BuildUpdateFromTempSql(SqlCollection<SqlColumn> updateColumns, ColumnInfo[] allColumns)
        {
            SqlBuilder builder = SqlBuilder.CreateBuilder();

            // Build the column list
            string columns = builder.BuildColumns(updateColumns);
            System.Text.StringBuilder sb = new System.Text.StringBuilder(columns);
            foreach (ColumnInfo column in allColumns)
            {
                sb.Append(", ").Append("[").Append(column.GetColumnName()).Append("]");
            }
            columns = sb.ToString();
            sb.Length = 0;

            var table = builder.BuildTable(Table);
            sb.Append("UPDATE ").Append(table).Append(" (").Append(columns)
                .Append(") (").Append("SELECT ").Append(columns).Append(" FROM ")
                .Append("[").Append(Table.GetName() + "#TEMP").Append("]").Append(")");

            // Update the table using the results from the select statement
            var sql = sb.ToString();
            return sql;
        }

        protected internal virtual string BuildUpdateSql(SqlCollection<SqlColumn> updateColumns)
        {
            // Reuses the parsed UPDATE with its SET list replaced and its criteria cleared,
            // because ExecuteUpdate appends its own WHERE on key values.
            SqlUpdateStatement statement = GetQuery().GetUpdate();
            SqlBuilder builder = SqlBuilder.CreateBuilder();
            builder.SetUpdateStatement(statement);
            builder.SetUpdateColumns(updateColumns);
            builder.SetCriteria(null);
            var sql = builder.Build();
            return sql;
        }

        protected internal virtual string BuildSelectForKey(SqlCollection<SqlColumn> pk)
        {
            // Without key columns no key select can be built, so this throws.
            if(pk.Size() == 0)
                throw new Exception("There is no PK to use by update, delete or upsert operation");

            SqlBuilder builder = SqlBuilder.CreateBuilder();

            // Get the criteria from the update query, if any
            SqlConditionNode criteria = GetQuery().GetStatement().GetCriteria();
            string where = null;
            if(criteria != null)
            {
                // If we already have the PK values then don't bother retrieving the criteria
                if(IsPrimaryKeyCriteria(criteria, pk))
                    return null; // PK is in the update criteria

                where = builder.BuildCriteria(criteria);
            }

            // Build the query using the PKs and the criteria (if any)
            // and select the required columns
            StringBuilder sb = new StringBuilder();
            // For UPDATE T SET Name='x' WHERE Price > 5 with key Id, this selects Id from T's
            // bracketed full name with the original WHERE. Without criteria it selects the key of
            // every row.
            sb.Append("SELECT ").Append(builder.BuildColumns(pk)).Append(" FROM ").Append(Table.GetFullName('[', ']'));
            if(where != null)
                sb.Append(" WHERE ").Append(where);

            var sql = sb.ToString();
            return sql;
        }

        protected internal void ApplyKeyCriteria()
        {
            // When the connection property AllowNonKeyColumnInWhereClause is off (it defaults to
            // on), the WHERE is filtered down to key columns. The parsed query is replaced only
            // when the filter changed it.
            bool allowNonKey = Context.GetBooleanProperty("AllowNonKeyColumnInWhereClause", true);
            if(!allowNonKey)
            {
                if(new KeyColumnFilter(TableCache, GetTable2(), true).Modify(ParsedQuery))
                    ReplaceQuery(ParsedQuery);
            }
            else
            {
                // The key select is skipped for statements fed by a SELECT and when the global
                // option allows non-key columns in WHERE clauses.
                bool skipKeySelect = HasSourceSelect()
                    || MySqlDbOptions.Config.GetConfigAsBoolean(DbOptions.AllowNonKeyColumnInWhereClause, false);

                if(!skipKeySelect)
                {
                    m_BaseQuery = ConvertToUpdateSelectQuery();
                    // This is reached when no key select was built: empty table name, no key
                    // columns, or criteria that already match the key. The WHERE is then filtered,
                    // and the statement must have criteria and a keyed table.
                    if(null == m_BaseQuery)
                    {
                        if(new KeyColumnFilter(TableCache, GetTable2(), true).Modify(ParsedQuery))
                            ReplaceQuery(ParsedQuery);
                        UpdateKeyColumnMetadata(ParsedQuery.GetUpdate(), TableCache);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the parsed key select from TableCache's key columns for the current table.
        /// Returns null for an empty table name, a table with no key columns, or a null from
        /// BuildSelectForKey.
        /// </summary>
        private SqlParser ConvertToUpdateSelectQuery()
        {
            string tableName = Table.GetName();

            if(Utilities.IsNullOrEmpty(tableName))
                return null;

            ColumnInfoCollection tableMeta = TableCache.Get(tableName.ToLower());
            SqlCollection<SqlColumn> pkColumns = new SqlCollection<SqlColumn>();

            for(int i = 0; i < tableMeta.Count(); i++)
            {
                if(tableMeta.IsKeyAt(i))
                {
                    string columnName = tableMeta.GetColumnNameAt(i);
                    if(tableMeta.Contains(columnName))
                        pkColumns.Add(new SqlGeneralColumn(columnName, columnName));
                }
            }

            if(pkColumns.Size() == 0)
                return null;

            string pkQuery = BuildSelectForKey(pkColumns);
            return (pkQuery == null ? null : SqlParser.Parse(pkQuery));
        }

        /// <summary>
        /// Round-trips the statement through a fresh SqlBuilder before running it on the data
        /// access layer. It is used both for the key select and for the generated UPDATE or DELETE
        /// statements.
        /// </summary>
        private IResultSet ExecuteSelect(SqlParser generatedColumnsSelect, QueryParameterCollection parameters)
        {
            SqlStatement statement = generatedColumnsSelect.GetStatement();
            generatedColumnsSelect = SqlParser.Parse(SqlBuilder.CreateBuilder().Build(statement));
            IDataAccess da = Context.GetDataAccess();
            SQLQuery query = new SQLQuery(generatedColumnsSelect, GetCommandType());
            IResultSet results = da.ExecuteQuery(query, parameters, GetBehavior());
            return results;
        }

        /// <summary>
        /// Throws error 405 for an UPDATE or DELETE that has no WHERE. It also throws when the
        /// table metadata lists no key column, or lists a key column that Contains does not find.
        /// Statements fed by a SELECT, and other statement kinds, return without a check.
        /// </summary>
        private static void UpdateKeyColumnMetadata(SqlStatement statement, TypedHashtable<string, ColumnInfoCollection> metadata)
        {
            if(statement == null || metadata == null)
                return;

            bool updateSelect = statement is SqlUpdateStatement && ((SqlUpdateStatement)statement).GetSelect() != null;
            bool deleteSelect = statement is SqlDeleteStatement && ((SqlDeleteStatement)statement).GetSelect() != null;
            if(updateSelect || deleteSelect)
                return;

            if(!(statement is SqlUpdateStatement || statement is SqlDeleteStatement))
                return;

            ColumnInfoCollection tableInfo = metadata.Get(statement.GetTableName().ToLower());
            if(statement.GetCriteria() != null)
            {
                int pkCount = 0;
                bool hasNonKeyInCriteria = true;

                for(int i = 0; i < tableInfo.Count(); i++)
                {
                    if(tableInfo.IsKeyAt(i))
                    {
                        pkCount++;
                        string columnName = tableInfo.GetColumnNameAt(i);
                        if(!tableInfo.Contains(columnName))
                        {
                            hasNonKeyInCriteria = false;
                            break;
                        }
                    }
                }

                if(pkCount == 0 || !hasNonKeyInCriteria)
                    throw ErrorMessages7.CreateException(405);
            }
            else
                throw ErrorMessages7.CreateException(405);
        }

        /// <summary>
        /// Runs CheckWritable for every SET column when the table has metadata. UPDATE ... SELECT
        /// statements and tables without metadata are not checked.
        /// </summary>
        private static void UpdateKeyColumnMetadata(CacheDataConnection factor, SqlUpdateStatement statement, TypedHashtable<string, ColumnInfoCollection> metadata)
        {
            if(statement == null || metadata == null)
                return;

            bool select = (statement.GetSelect() != null);
            if(select)
                return;

            ColumnInfoCollection tableInfo = metadata.Get(statement.GetTableName().ToLower());
            if(tableInfo != null)
            {
                foreach(SqlColumn column in statement.GetColumns())
                {
                    CheckWritable(factor, column, tableInfo);
                }
            }
        }

        /// <summary>
        /// True only when the criteria reference exactly the key columns, compared
        /// case-insensitively with repeats counted once. With key Id, WHERE Id = 1 AND Id &lt; 5
        /// gives true. WHERE Id = 1 AND Name = 'x' gives false, because two distinct names are
        /// seen.
        /// </summary>
        private bool IsPrimaryKeyCriteria(SqlConditionNode criteria, SqlCollection<SqlColumn> pk)
        {
            ExpressionList<SqlColumn> criteriaColumns = ColumnCollector.CollectFromCondition(criteria);
            TypedHashtable<string, SqlColumn> criteriaMap = new TypedHashtable<string, SqlColumn>();
            using(ItemEnumerator<SqlColumn> cursor = criteriaColumns.GetCursor())
            {
                while(cursor.MoveNext())
                {
                    SqlColumn column = cursor.Current;
                    string columnName = column.GetColumnName();
                    criteriaMap.Replace(columnName.ToLower(), column);
                }
            }

            foreach(SqlColumn column in pk)
            {
                if(!criteriaMap.ContainsKey(column.GetColumnName().ToLower()))
                    return false;
            }

            return (pk.Size() == criteriaMap.Size());
        }

        /// <summary>
        /// Picks the table columns flagged as key, plus those whose names match a selectedPk column
        /// case-insensitively. These form the #TEMP table's columns.
        /// </summary>
        private ColumnInfo[] GetKeyColumns(SqlCollection<SqlColumn> selectedPk, ColumnInfo[] columns)
        {
            ExpressionList<ColumnInfo> keyColumns = new ExpressionList<ColumnInfo>();

            foreach(ColumnInfo column in columns)
            {
                if(column.GetIsKey())
                    keyColumns.Add(column);
                else if(selectedPk != null)
                {
                    foreach(SqlColumn pkColumn in selectedPk)
                    {
                        string pkName = pkColumn.GetColumnName();
                        if(StringUtil.EqualsIgnoreCase(pkName, column.GetColumnName()))
                        {
                            keyColumns.Add(column);
                            break;
                        }
                    }
                }
            }
            return keyColumns.ToTypedArray(typeof(ColumnInfo));
        }

        /// <summary>
        /// Writes each column's evaluated value into row as a string field under its snake-case
        /// name. A missing value, or a null from the formatter, is stored as the text NULL.
        /// </summary>
        private Binding MapColumnValues(SqlCollection<SqlColumn> columns, Binding row)
        {
            if(columns != null)
            {
                ValueConverter2 formatter = Context.GetValueFormatter();
                foreach(var column in columns)
                {
                    var val = column.EvaluateValue();
                    var value = (val == null ? "NULL" : formatter.FormatValue(val.GetOriginalValue()));
                    string columnName = Utilities.ToSnakeCase(column.GetColumnName());
                    row.SetStringField(columnName, (value == null ? "NULL" : value));
                }
            }
            return row;
        }

        /// <summary>
        /// Returns the pk columns whose names do not appear among columns (case-insensitive), or
        /// null when none remain or pk is null. SET columns Name and Id against result column Id
        /// give just Name.
        /// </summary>
        private SqlCollection<SqlColumn> MatchPrimaryKey(SqlCollection<SqlColumn> pk, ColumnInfo[] columns)
        {
            if(pk == null)
                return null;

            SqlCollection<SqlColumn> match = new SqlCollection<SqlColumn>();
            foreach(var col in pk)
            {
                string columnName = col.GetColumnName();
                bool isMatch = false;
                foreach(ColumnInfo column in columns)
                {
                    isMatch = StringUtil.EqualsIgnoreCase(columnName, column.GetColumnName());
                    if(isMatch)
                        break;
                }
                if(!isMatch)
                    match.Add(col);
            }

            return (match.Size() == 0 ? null : match);
        }

        /// <summary>
        /// Runs the key select, then applies the changes in bulk mode when the global option is on,
        /// otherwise row by row. The key result set is closed and m_BaseQuery cleared even when
        /// this throws.
        /// </summary>
        private IResultSet ExecuteBasicRowset()
        {
            IResultSet insertResults = null;
            try
            {
                insertResults = this.ExecuteSelect(m_BaseQuery, Parameters);

                if(MySqlDbOptions.Config.GetConfigAsBoolean(DbOptions.IsBulkModeSupport))
                {
                    return this.BulkModeExecute(insertResults);
                }

                return this.ExecuteUpdate(insertResults, null);
            }
            finally
            {
                if(insertResults != null)
                    insertResults.Close();
                m_BaseQuery = null;
            }
        }

        /// <summary>
        /// Copies every key row into a temporary table named &lt;table&gt;#TEMP, with columns taken
        /// from GetKeyColumns, then picks a strategy by row count.
        /// </summary>
        private IResultSet BulkModeExecute(IResultSet results)
        {
            BulkRowsTable bulkTable = Context.GetCommandFactory();
            try
            {
                ColumnInfo[] columns = results.GetMetadata();
                SqlCollection<SqlColumn> selectedPk = MatchPrimaryKey(GetQuery().GetStatement().GetColumns(), columns);
                ColumnInfo[] keys = this.GetKeyColumns(selectedPk, Context.GetColumns(Table.GetCatalog(), Table.GetSchema(), Table.GetName()));
                string tempTableName = Table.GetName() + "#TEMP";
                bulkTable.CreateTable(tempTableName, keys);
                var formatter = Context.GetValueFormatter();
                // Template row pre-filled with the SET values; each key row wraps it and adds its
                // own key fields.
                Binding row = MapColumnValues(selectedPk, ReaderFactory.CreateReader());

                var columnValues = new ExpressionList<object>();
                int rowCount = 0;
                while(results.Next())
                {
                    columnValues.Clear();
                    Binding kvRow = ReaderFactory.WrapReader(row);
                    for(int c = 0; c < results.GetColumnCount(); c++)
                    {
                        var colVal = results.GetValue(c);
                        columnValues.Add(colVal);
                        string value = formatter.FormatValue(colVal);
                        string columnName = Utilities.ToSnakeCase(columns[c].GetColumnName());
                        kvRow.SetStringField(columnName, value);
                    }
                    bulkTable.InsertRow(tempTableName, kvRow); // Store the row so the values are kept after the results object is closed
                    rowCount++;
                }

                if(rowCount == 0)
                    return new EmptyDataReader(0); // No results could be retrieved

                if(rowCount == 1) // A single row is updated with a parameterized query
                {
                    bulkTable.DropTable(tempTableName);
                    // The single row was already read from results, so its values are passed in
                    // rowValues for ExecuteUpdate to use as the first row.
                    return this.ExecuteUpdate(results, columnValues);
                }
                else // Multiple rows are updated from the temporary table
                {
                    var sqlText = BuildUpdateFromTempSql(selectedPk, columns);
                    return this.ExecuteSelect(SqlParser.Parse(sqlText), null);
                }
            }
            finally
            {
                // Release runs on every exit, including the early returns.
                bulkTable.Release();
            }
        }

        /// <summary>
        /// Runs the BuildUpdateSql statement once per key row, with a WHERE on every result column.
        /// Returns an empty reader carrying the summed rows affected.
        /// </summary>
        private IResultSet ExecuteUpdate(IResultSet results, ExpressionList<object> rowValues)
        {
            // Get the column metadata for the primary key
            ColumnInfo[] columns = results.GetMetadata();
            // Only SET columns that are not themselves key result columns go into the generated
            // statement.
            SqlCollection<SqlColumn> columnList = MatchPrimaryKey(GetQuery().GetStatement().GetColumns(), columns);
            string baseUpdate = BuildUpdateSql(columnList);

            int rowsAffected = 0;
            var sqlParams = Parameters;
            var rows = new ExpressionList<object[]>();

            if((rowValues != null) && (rowValues.GetCount() > 0))
                rows.Add(rowValues.ToArray());

            while(results.Next())
            {
                object[] curr = new object[columns.Length];
                for(int i = 0; i < columns.Length; i++)
                    curr[i] = results.GetValue(i);
                rows.Add(curr);
            }

            // Perform an update for each row retrieved.
            for(int r = 0; r < rows.GetCount(); r++)
            {
                var whereStmt = new StringBuilder(baseUpdate).Append(" WHERE ");
                var tempParams = new QueryParameterCollection();

                // Numbering restarts for each row after the command's own parameters. With 2
                // existing parameters and key values (5, null), the row gets WHERE [Id]=@3 AND
                // [Code] IS NULL, and only @3 is added.
                int p = sqlParams.Size() + 1; // ParamId must be unique

                foreach(QueryParameter param in sqlParams)
                    tempParams.Add(param);

                var curr = rows.GetAt(r);
                for(int i = 0; i < results.GetColumnCount(); i++)
                {
                    var o = curr[i];
                    if(i > 0) whereStmt.Append(" AND ");
                    whereStmt.Append("[").Append(columns[i].GetColumnName()).Append("]");
                    // Null keys use IS NULL, since = NULL matches no row in SQL.
                    if(o == null)
                        whereStmt.Append(" IS NULL");
                    else
                    {
                        var paramId = (p++).ToString();
                        var param = new QueryParameter(paramId, columns[i].GetDataType(), o);
                        tempParams.Add(param);
                        whereStmt.Append("=").Append("@" + paramId);
                    }
                }

                var updateQry = whereStmt.ToString();
                var result = this.ExecuteSelect(SqlParser.Parse(updateQry), tempParams);
                try
                {
                    rowsAffected += result.GetRowsAffected();
                }
                finally
                {
                    result.Close();
                }
            }

            var updateResults = new EmptyDataReader(rowsAffected);
            return updateResults;
        }
    }
}
