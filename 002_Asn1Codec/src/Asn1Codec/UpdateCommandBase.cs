/*
 * Runs UPDATE statements and serves as the base for the delete and upsert commands. Preparation
 * applies the date format and provider modifications, validates the SET columns, and then
 * ApplyWhereCheck either validates the where clause against key columns or builds a second parser,
 * Parser2, that selects the key values of the affected rows. When Parser2 is set, CreateResultSet
 * runs that select first and applies the statement either row by row with a WHERE clause per
 * selected row or, in bulk mode, through a temporary table. ExecuteUpdateFromSelect clears Parser2
 * afterwards, so this two-stage path runs once per preparation.
 */
using System;
using System.Collections;
using EvdeFen.Sql;
using MelmeTro;

namespace Asn1Codec
{
    /// <summary>
    /// The class is responsible for update statements, also those fed by a select.
    /// </summary>
    internal partial class UpdateCommandBase : DmlExecutor
    {
        /// <summary>
        /// Returns the key-select parser built by ApplyWhereCheck. It is null when none was built
        /// or after ExecuteUpdateFromSelect has cleared it.
        /// </summary>
        public SqlParser GetInnerParser()
        {
            return Parser2;
        }

        protected internal override IResultSet CreateResultSet()
        {
            // A pending key-select parser switches execution to the select-then-apply path;
            // without one, the base class handles the statement directly.
            return null != Parser2 ? ExecuteUpdateFromSelect() : base.CreateResultSet();
        }

        /// <summary>
        /// Prepare the query processor for an update operation.
        /// </summary>
        protected internal override void PrepareParser()
        {
            base.ApplyDateFormat();

            // ApplyProviderModifications also fills ColumnMap when it is missing, and both
            // ValidateUpdatedColumns and ApplyWhereCheck read ColumnMap next, so this call must
            // come first.
            if (ApplyProviderModifications())
            {
                Table = GetTable2();
            }

            ValidateUpdatedColumns(ConnectionContext, Parser.GetUpdate(), ColumnMap);

            // Passthrough queries skip every where-clause key check.
            if (!ConnectionContext.IsPassthroughQuery())
            {
                ApplyWhereCheck();
            }
        }

        public override bool ApplyProviderModifications()
        {
            // The column map is collected from the statement only once; a map that is already set
            // is kept as is.
            if (null == ColumnMap)
            {
                ColumnMap = ConnectionContext.CollectStatementColumns(Parser.GetStatement());
            }
            return base.ApplyProviderModifications();
        }

        protected internal override bool HasInsertSelect()
        {
            // True only when the update is fed by a select. ApplyWhereCheck uses this to skip its
            // key checks.
            return (Parser != null && Parser.GetUpdate() != null && Parser.GetUpdate().GetSelect() != null);
        }

        /// <summary>
        /// Builds the statement that applies the rows staged in the temporary table.
        /// </summary>
        /// <param name="columns"><br />
        /// </param>
        /// <param name="metadata"><br />
        /// </param>
        /// <returns>The update query</returns>
        protected internal virtual string BuildTempTableUpdate(SqlCollection<SqlColumn> columns, ColumnInfo[] metadata)
        {
            // The column list is whatever BuildColumns yields for the update columns, followed by
            // every metadata column in brackets, so for update columns giving "[Price]" and
            // metadata Id it becomes "[Price], [Id]". That one list serves both as the target list
            // and as the select list read from the temporary table named after the table with
            // "#TEMP".
            SqlBuilder builder = (SqlBuilder.CreateBuilder());

            string columnStr = builder.BuildColumns(columns);

            TextBuilder text = new TextBuilder(columnStr);

            foreach (var column in metadata)
            {
                text.Append(", [")
                    .Append(column.GetColumnName())
                    .Append("]");
            }

            columnStr = ValueHelper2.ConvertToString<object>(text, '͈', 875);
            text.SetLength(0);

            var table = builder.BuildTable(Table);

            text.Append("UPDATE ").Append(table)
                .Append(" (").Append(columnStr)
                .Append(") (SELECT ").Append(columnStr)
                .Append(" FROM ").Append("[").Append(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(Table.GetName(), "#TEMP", 834, 'ͻ')).Append("]")
                .Append(")");

            return text.ToString();
        }

        /// <summary>
        /// Construct a new update statement with columns provided.
        /// </summary>
        /// <param name="columns"><br />
        /// </param>
        /// <returns>The new update statement</returns>
        protected internal virtual string BuildUpdateSql(SqlCollection<SqlColumn> columns)
        {
            // Keeps the original UPDATE target but swaps in the given columns and drops the
            // criteria, because ApplyRowByRow appends its own WHERE clause built from each
            // selected row.
            SqlUpdateStatement update = GetQuery().GetUpdate();
            SqlBuilder builder = SqlBuilder.CreateBuilder();
            builder.SetUpdateStatement(update);
            builder.SetUpdateColumns(columns);
            builder.SetCriteria(null); // Remove criteria from statement.
            return builder.Build();
        }

        protected internal virtual string BuildKeySelect(SqlCollection<SqlColumn> keys)
        {
            // At least one key column is required; an empty list throws.
            if (keys.Size() == 0)
            {
                throw new System.Exception("There is no PK to use by update, delete or upsert operation");
            }

            SqlBuilder builder = (SqlBuilder.CreateBuilder());
            var criteria = GetQuery().GetStatement().GetCriteria();

            IEnumerable where = null;
            if (criteria != null)
            {
                // When the existing criteria already name exactly the key columns, null is
                // returned, which makes BuildKeyParser return null so ApplyWhereCheck validates
                // the statement directly instead of preselecting rows.
                if (CriteriaCoversKeys(criteria, keys))
                {
                    return null;
                }
                else
                {
                    where = builder.BuildCriteria((SqlConditionNode)(object)criteria);
                }
            }

            var text = new TextBuilder();
            // For a key Id and a WHERE clause on Name alone, the result selects the Id column from
            // the table's bracketed full name, filtered by the Name condition.
            text.Append("SELECT ").Append(builder.BuildColumns(keys)).Append(" FROM ").Append(Table.GetFullName('[', ']'));
            if (null != where)
            {
                text.Append(" WHERE ").Append(where as string);
            }

            return ValueHelper2.ConvertToString<object>(text, '\u0082', 161);
        }

        /// <summary>
        /// Validates the where clause of the statement against the key columns.
        /// </summary>
        protected internal void ApplyWhereCheck()
        {
            // This setting defaults to true, so this branch runs only when the connection sets it
            // to false; the statement is then rewritten by the key-column validator, and the
            // parser is replaced only if the validator reports a change.
            if (!ConnectionContext.GetConnectionBool("AllowNonKeyColumnInWhereClause", true))
            {
                if (new KeyColumnValidator(ColumnMap, GetTable2(), true).Modify(Parser))
                {
                    ReplaceParser(Parser);
                }
            }
            else if (HasInsertSelect() || AppConfig.ConfigReader.GetConfigAsBoolean(DbOptions.AllowNonKeyColumnInWhereClause, false))
            {
                // Select-fed statements, or a configuration that allows non-key columns, need no
                // key check at all.
                return;
            }
            else
            {
                // With no key parser, the statement is rewritten by the validator and then checked
                // by ValidateKeyCriteria, which throws error 405 when the key criteria are
                // missing.
                Parser2 = BuildKeyParser();
                if (Parser2 == null)
                {
                    if (new KeyColumnValidator(ColumnMap, GetTable2(), true).Modify(Parser))
                    {
                        ReplaceParser(Parser);
                    }
                    ValidateKeyCriteria((SqlStatement)(Parser.GetUpdate()), ColumnMap);
                }
            }
        }

        /// <summary>
        /// Returns null in three cases: when StringUtil.aR holds for the table name, when no key
        /// column passes both IsKeyAt and ContainsKey, or when BuildKeySelect returns null.
        /// Otherwise it returns a parser for the generated key select.
        /// </summary>
        private SqlParser BuildKeyParser()
        {
            ISqlCloneable parsed;
            string tableName = Table.GetName();

            if (StringUtil.aR(tableName))
            {
                parsed = null;
            }
            else
            {
                var columnInfo = ColumnMap.Get2(MelmeTro.includes.infoModal_rst.GetPathPart<string>(tableName, 148, 163));
                var keyColumns = new SqlCollection<SqlColumn>();
                for (int index = 0; index < columnInfo.Count(); index++)
                {
                    if (columnInfo.IsKeyAt(index))
                    {
                        string columnName = columnInfo.ColumnNameAt(index);
                        // A key column is collected only when the column info also reports its
                        // name through ContainsKey.
                        if (columnInfo.ContainsKey(columnName)) keyColumns.Add((SqlColumn)(new SqlGeneralColumn(columnName, columnName)));
                    }
                }

                if (keyColumns.Size() == 0)
                {
                    parsed = null;
                }
                else
                {
                    var sql = BuildKeySelect(keyColumns);

                    parsed = sql == null ? null : SqlParser.Parse(sql);
                }
            }

            return (SqlParser)parsed;
        }

        private IResultSet ExecuteParser(SqlParser parser, QueryParameterCollection parameters)
        {
            ISqlCloneable statement = parser.GetStatement();
            // The statement is rebuilt to SQL text and parsed again before it runs, and it keeps
            // this command's command type and behavior.
            var reparsed = SqlParser.Parse(SqlBuilder.CreateBuilder().Build((SqlStatement)statement));
            IDataAccess dataAccess = ConnectionContext.GetDataAccess();
            SQLQuery query = new SQLQuery(reparsed, base.GetCommandType());
            return dataAccess.ExecuteQuery(query, parameters, base.GetBehavior());
        }

        private static void ValidateKeyCriteria(SqlStatement statement, TypedHashtable<string, ColumnInfoCollection> columnMap)
        {
            // Returns without checking on null input, on a select-fed update or delete, and on any
            // other statement kind.
            if (statement == null || columnMap == null)
            {
                return;
            }

            bool updateWithSelect = statement is SqlUpdateStatement && (statement as SqlUpdateStatement).GetSelect() != null;
            bool deleteWithSelect = statement is SqlDeleteStatement && (statement as SqlDeleteStatement).GetSelect() != null;
            if (updateWithSelect || deleteWithSelect)
            {
                return;
            }
            bool isUpdateOrDelete = (statement is SqlUpdateStatement || statement is SqlDeleteStatement);
            if (!isUpdateOrDelete)
            {
                return;
            }

            var columnInfo = columnMap.Get2(MelmeTro.includes.infoModal_rst.GetPathPart<string>(statement.GetTableName(), 180, 131));
            // An update or delete with no WHERE clause fails with error 405.
            if (statement.GetCriteria() == null)
            {
                throw SqlErrors.CreateException(405);
            }

            int keyCount = 0;
            bool covered = true;
            // Counts key columns and stops at the first one that ContainsKey does not report. No
            // key at all, or one missing key, raises error 405; for keys Id and TenantId, a
            // missing TenantId throws.
            for (int index = 0; index < columnInfo.Count(); index++)
            {
                if (columnInfo.IsKeyAt(index))
                {
                    keyCount++;
                    string columnName = columnInfo.ColumnNameAt(index);
                    if (!columnInfo.ContainsKey(columnName))
                    {
                        covered = false;
                        break;
                    }
                }
            }

            if (keyCount == 0 || !covered)
            {
                throw SqlErrors.CreateException(405);
            }
        }

        /// <summary>
        /// Validates the updated columns against the column information of the table.
        /// </summary>
        /// <param name="connection"><br />
        /// </param>
        /// <param name="update"><br />
        /// </param>
        /// <param name="columnMap"><br />
        /// </param>
        private static void ValidateUpdatedColumns(ApiServerConnectionBase connection, SqlUpdateStatement update, TypedHashtable<string, ColumnInfoCollection> columnMap)
        {
            if (update == null || columnMap == null)
            {
                return;
            }

            // Select-fed updates and tables without column info found in the map are not
            // validated; otherwise, each SET column goes through
            // BaseDataStatement.ValidateColumnUpdate.
            if (update.GetSelect() != null)
            {
                return;
            }

            var columnInfo = columnMap.Get2(MelmeTro.includes.infoModal_rst.GetPathPart<string>(update.GetTableName(), 833, 886));
            if (columnInfo != null)
            {
                foreach (SqlColumn column in update.GetColumns())
                {
                    BaseDataStatement.ValidateColumnUpdate(connection, column, columnInfo);
                }
            }
        }

        private bool CriteriaCoversKeys(SqlConditionNode criteria, SqlCollection<SqlColumn> keys)
        {
            // Criteria columns are stored under their transformed names, so repeated references to
            // one column share one entry. Every key must be present, and the number of entries
            // must equal the key count. For key Id, "Id=1 AND Id<5" passes, while "Id=1 AND
            // Name='x'" fails because 2 does not equal 1.
            var found = ColumnCollector.CollectColumns(criteria);
            var byName = new TypedHashtable<string, SqlColumn>();
            using (var cursor = found.GetTypedEnumerator())
            {
                while (cursor.MoveNext())
                {
                    var column = cursor.Current;
                    byName.Put(MelmeTro.includes.infoModal_rst.GetPathPart<string>(column.GetColumnName(), 533, 546), column);
                }
            }

            foreach (SqlColumn key in keys)
            {
                bool present = MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(byName, MelmeTro.includes.infoModal_rst.GetPathPart<string>(key.GetColumnName(), 185, 142), 126, 65);

                if (!present) return false;
            }

            return (keys.Size() == byName.GetCount());
        }

        private ColumnInfo[] SelectTableColumns(SqlCollection<SqlColumn> columns, ColumnInfo[] tableColumns)
        {
            // Every key column of the table is kept, plus each table column whose name matches one
            // of the given columns, ignoring case. Table order is preserved, and a null column
            // list keeps only the keys.
            var selected = new TypedList<ColumnInfo>();
            foreach (ColumnInfo column in tableColumns)
            {
                if (column.GetIsKey())
                {
                    selected.Add(column);
                    continue;
                }
                if (columns != null)
                {
                    foreach (SqlColumn current in columns)
                    {
                        string columnName = current.GetColumnName();
                        if (ByteConverter.EqualsOrdinalIgnoreCase(columnName, column.GetColumnName()))
                        {
                            selected.Add(column);
                            break;
                        }
                    }
                }
            }
            return selected.ToArrayOf(typeof(ColumnInfo));
        }

        private MIRORELItem FillCriteriaValues(SqlCollection<SqlColumn> columns, MIRORELItem item)
        {
            // Each column's evaluated value is formatted by the SQL dialect, and any value that is
            // not an SqlValue becomes the text "NULL". The attributes are set on the passed item,
            // which is then returned, so a null column list leaves it untouched.
            if (columns != null)
            {
                var converter = ConnectionContext.GetSqlDialect();
                foreach (SqlColumn column in columns)
                {
                    var value = column.EvaluateValue();
                    var text = (value as SqlValue == null) ? (IConvertible)"NULL" : (IConvertible)(((SqlValueConverter)converter).FormatAsString(((SqlValue)value).GetOriginalValue()));
                    var name = StringUtil.aF(column.GetColumnName());
                    item.SetAttr((string)name, (text == null) ? "NULL" : (string)text);
                }
            }
            return item;
        }

        private SqlCollection<SqlColumn> ExcludeColumns(SqlCollection<SqlColumn> columns, ColumnInfo[] metadata)
        {
            // Keeps the statement columns whose names, compared case-insensitively, are not in the
            // metadata. For SET Price, Name with a select returning Name, only Price remains. The
            // result is null when the input is null or nothing remains.
            if (columns == null)
            {
                return null;
            }

            bool found;

            SqlCollection<SqlColumn> remaining = new SqlCollection<SqlColumn>();
            foreach (SqlColumn current in columns)
            {
                string columnName = current.GetColumnName();
                found = false;
                foreach (var info in metadata)
                {
                    found = ByteConverter.EqualsOrdinalIgnoreCase(columnName, info.GetColumnName());
                    if (found)
                    {
                        break;
                    }
                }
                if (found)
                {
                    continue;
                }
                else
                {
                    remaining.Add(current);
                }
            }

            return remaining.Size() == 0 ? null : remaining;
        }

        private IResultSet ExecuteUpdateFromSelect()
        {
            IResultSet source = null;
            IResultSet result;
            try
            {
                source = ExecuteParser(Parser2, Parameters);
                // The configured bulk mode decides between staging rows in a temporary table and
                // issuing one statement per selected row.
                result = AppConfig.ConfigReader.GetConfigAsBoolean(DbOptions.IsBulkModeSupport) ? ApplyInBulk(source) : ApplyRowByRow(source, null);
            }
            finally
            {
                // The source is closed and Parser2 cleared even when applying fails, so the next
                // CreateResultSet falls back to the base path.
                if (source != null)
                {
                    source.Close();
                }
                Parser2 = null;
            }
            return result;
        }

        /// <summary>
        /// Stages the selected rows in a temporary table and applies them in one statement.
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        private IResultSet ApplyInBulk(IResultSet source)
        {
            // The query builder holds the temporary table work and is released in the finally
            // block on every exit.
            var store = ConnectionContext.GetQueryBuilder();
            try
            {
                var metadata = source.GetMetadata();

                // SET columns that the source select already returns are excluded, and the
                // temporary table gets the table's key columns plus the remaining SET columns.
                SqlCollection<SqlColumn> columns = ExcludeColumns(GetQuery().GetStatement().GetColumns(), metadata);
                var tableColumns = SelectTableColumns(columns, ConnectionContext.GetColumns(Table.GetCatalog(), Table.GetSchema(), Table.GetName()));

                string tempTable = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(Table.GetName(), "#TEMP", 367, 'Ŗ');
                store.CreateTable(tempTable, tableColumns);
                var converter = ConnectionContext.GetSqlDialect();
                // The template carries the fixed SET values, and each source row copies it and
                // then adds its own values under the source column names.
                var template = FillCriteriaValues(columns, RowFactory.i());

                var firstRow = new TypedList<object>();
                int rowCount = 0;
                while (source.Next())
                {
                    // firstRow is cleared on each pass, so after the loop it holds the values of
                    // the last row read.
                    firstRow.Clear();
                    var row = RowFactory.P(template);
                    for (int index = 0; index < source.GetColumnCount(); index++)
                    {
                        var value = source.GetValue(index);
                        firstRow.Add(value);
                        var text = converter.FormatAsString(value);
                        var name = StringUtil.aF(metadata[index].GetColumnName());
                        row.SetAttr(name, text);
                    }

                    store.InsertRow(tempTable, row);
                    rowCount++;
                }

                if (rowCount == 0) // No value to process
                {
                    return new EmptyResultSet(0);
                }

                // With exactly one row, the source is already exhausted, so the temporary table is
                // dropped and the single stored row is passed on to be applied directly.
                if (rowCount == 1)
                {
                    store.DropTable(tempTable);
                    return ApplyRowByRow(source, firstRow);
                }

                // Two or more rows are applied by one statement over the temporary table, run
                // without parameters.
                string sql = BuildTempTableUpdate(columns, metadata);
                return ExecuteParser(SqlParser.Parse(sql), (QueryParameterCollection)null);
            }
            finally
            {
                store.Release();
            }
        }

        private IResultSet ApplyRowByRow(IResultSet source, TypedList<object> firstRow)
        {
            var metadata = source.GetMetadata();
            var columns = ExcludeColumns(GetQuery().GetStatement().GetColumns(), metadata);

            // Every row reuses this base statement, and a WHERE clause is appended for each row.
            string sql = BuildUpdateSql(columns);
            int rowsAffected = 0;
            var parameters = Parameters;
            var rows = new TypedList<object[]>();

            if (firstRow != null && firstRow.GetCount() > 0)
            {
                rows.Add((object[])firstRow.ToArray());
            }

            // All remaining source rows are read before any update runs, after the optional first
            // row passed in from bulk mode.
            while (source.Next())
            {
                object[] values = new object[metadata.Length];

                for (int index = 0; index < metadata.Length; index++)
                {
                    values[index] = source.GetValue(index);
                }
                rows.Add(values);
            }

            for (int rowIndex = 0; rowIndex < rows.GetCount(); rowIndex++)
            {
                var text = new TextBuilder(sql).Append(" WHERE ");
                var rowParameters = new QueryParameterCollection();

                // Numbering restarts for each row just after the existing parameters, which are
                // copied so the shared collection is not changed. With 2 existing parameters, a
                // row (5, null) over Id and Code adds one parameter named "3" for Id and writes
                // "[Code] IS NULL".
                int next = parameters.Size() + 1;
                foreach (QueryParameter parameter in parameters)
                {
                    rowParameters.Add(parameter);
                }

                object[] values = rows.Get(rowIndex);
                for (int index = 0; index < source.GetColumnCount(); index++)
                {
                    var value = values[index];

                    if (index > 0)
                    {
                        text.Append(" AND ");
                    }

                    text.Append("[").Append(metadata[index].GetColumnName()).Append("]");

                    if (value == null)
                    {
                        text.Append(" IS NULL");
                    }
                    else
                    {
                        int key = next++;
                        string name = key.ToString();
                        var parameter = new QueryParameter(name, metadata[index].GetDataType(), value);
                        rowParameters.Add(parameter);
                        text.Append("=").Append(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("@", name, 826, '̃'));
                    }
                }

                string statement = ValueHelper2.ConvertToString<object>(text, 'ë', 200);
                var result = ExecuteParser(SqlParser.Parse(statement), rowParameters);
                // Rows affected are summed over all per-row statements, and each result is closed
                // before the next row runs.
                rowsAffected += result.GetRowsAffected();
                result.Close();
            }

            return new EmptyResultSet(rowsAffected);
        }

        public UpdateCommandBase()
        {
        }
    }
}
