using System.Data;
using System.Data.Common;
using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    ///     Delete implementation of the sql bulk executor.
    /// </summary>
    internal sealed class DeleteRowWriter : RowWriterBase
    {
        /// <summary>
        ///     Creates the instance of the sql bulk executor.
        /// </summary>
        /// <param name="connection"> The source data connection. </param>
        /// <param name="logger"> The diagnostics logger. </param>
        public DeleteRowWriter(DataAccessBase3 connection, ILogger logger) : base(connection, logger)
        {
        }

        /// <summary> 
        ///     Copies the data from the result set to the target destination of the executor.
        /// </summary>
        /// <param name="resultSet"> The result set containing data to be inserted into the target table. </param>
        /// <param name="destTable"> The target table. </param>
        /// <param name="mappedColumns"> the columns metadata mapped to the target table. </param>
        /// <param name="destOptions"> The options to control the various aspects of the process. </param>
        public override BatchResult Write(IResultSet resultSet, SqlTable destTable, ColumnInfo[] mappedColumns, ExecutionOptions destOptions)
        {
            BatchResult result = null;
            DbCommand command = null;
            try
            {
                object syncRoot = Context.GetDbConnection();
                System.Threading.Monitor.Enter(syncRoot);
                try
                {
                    DataTable table;
                    command = PrepareCommand(destTable, resultSet.GetMetadata(), out table);
                    ExecutionOptions options = destOptions.Clone();
                    // Same commit rule as the insert writer: a negative Limit becomes 0, so there
                    // are no periodic commits.
                    if (options.Limit < 0) options.Limit = 0;
                    result = this.ProcessRows(command, table, resultSet, mappedColumns, options);
                }
                finally
                {
                    System.Threading.Monitor.Exit(syncRoot);
                }
            }
            finally
            {
                if (!(command is null)) command.Dispose();
            }

            if (result is null) result = new BatchResult();
            return result;
        }

        /// <summary>
        ///     Generates delete statement syntax that matches the current provider.
        /// </summary>
        /// <param name="table"> A <see cref="SqlTable"/> representing the target table. </param>
        /// <param name="columns"> An array of <see cref="ColumnInfo"/>s representing the metadata of the table rows. </param>
        /// <returns> A string representing the delete statement </returns>
        protected internal override string BuildStatement(SqlTable table, ColumnInfo[] columns)
        {
            // Every column of the row is matched for equality, joined by AND, so a row is deleted
            // only when all values match. A source NULL, compared with '=', matches nothing.
            SqlConditionNode criteria = null;
            for (int index = 0; index < columns.Length; index = index + 1)
            {
                SqlGeneralColumn column = new SqlGeneralColumn(columns[index].GetColumnAlias());
                SqlValueExpression parameter = new SqlValueExpression(string.Concat(new object[] { "@p", index + 1 }));
                if (criteria is null) criteria = new SqlCriteria(column, ComparisonType.EQUAL, parameter);
                else criteria = new SqlCondition(criteria, SqlLogicalOperator.And, new SqlCriteria(column, ComparisonType.EQUAL, parameter));
            }

            SqlDeleteStatement statement = new SqlDeleteStatement((Dialect)null);
            statement.SetTable(table);
            statement.SetCriteria(criteria);
            string text = Context.BuildStatementText(statement);
            return text;
        }
    }
}
