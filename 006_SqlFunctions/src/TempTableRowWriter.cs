using System;
using System.Data;
using System.Data.Common;
using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    ///     Temporary table implementation of the sql bulk executor.
    /// </summary>
    internal sealed class TempTableRowWriter : RowWriterBase
    {
        /// <summary>
        ///     Creates the instance of the sql bulk executor.
        /// </summary>
        /// <param name="connection"> The source data connection. </param>
        /// <param name="logger"> The diagnostics logger. </param>
        public TempTableRowWriter(DataAccessBase3 connection, ILogger logger) : base(connection, logger)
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
            SqlTable tempTable = null;
            try
            {
                if (!(Logger is null)) Logger.Log(DataAccessBase3.InfoLogLevel, "[Temporary Table Mode] ", "Begin to transfer rows into the table {0}.", new string[] { destTable.GetFullName('[', ']') });

                // The lock on the connection serialises writers that share it, across temp-table
                // creation, load and merge.
                object syncRoot = Context.GetDbConnection();
                System.Threading.Monitor.Enter(syncRoot);
                try
                {
                    // The temporary table name is the destination name plus a fixed suffix, so two
                    // loads into the same table on one schema would collide; the lock covers only
                    // this connection.
                    tempTable = new SqlTable(destTable.GetCatalog(), destTable.GetSchema(), destTable.GetName() + "(evdefen_temporary_table)");
                    tempTable = Context.CreateTempTable(destTable, tempTable, true);
                    if (!(Logger is null)) Logger.Log(DataAccessBase3.InfoLogLevel, "[Temporary Table Mode] ", "The temporary table {0} was created. ", new string[] { tempTable.GetFullName('[', ']') });
                    DataTable table;
                    command = PrepareCommand(tempTable, resultSet.GetMetadata(), out table);
                    ExecutionOptions options = destOptions.Clone();
                    // A negative Limit becomes 500 batches per commit, e.g. MaxRows 1000 commits
                    // every 500000 rows.
                    if (options.Limit < 0) options.Limit = options.MaxRows * 500;
                    result = this.ProcessRows(command, table, resultSet, mappedColumns, options);
                    if (!(Logger is null)) Logger.Log(DataAccessBase3.InfoLogLevel, "[Temporary Table Mode] ", "{0} row(s) is inserted into the temporary table {1}", new string[] { (result is null) ? ("0") : ("" + result.RowCount), tempTable.GetFullName('[', ']') });
                    // The merge uses the caller's AllowNull to decide on a transaction, separate
                    // from the per-batch transactions in ProcessRows.
                    MergeIntoTarget(tempTable, destTable, destOptions.AllowNull);
                    if (!(Logger is null)) Logger.Log(DataAccessBase3.InfoLogLevel, "[Temporary Table Mode] ", "Merge rows from table {0} to {1}", new string[] { tempTable.GetFullName('[', ']'), destTable.GetFullName('[', ']') });
                }
                finally
                {
                    System.Threading.Monitor.Exit(syncRoot);
                }

                if (!(Logger is null)) Logger.Log(DataAccessBase3.InfoLogLevel, "[Temporary Table Mode] ", "{0} row(s) is inserted/updated into the table {1}.", new string[] { (result is null) ? ("0") : ("" + result.RowCount), destTable.GetFullName('[', ']') });
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown; the caller sees only a null or partial
                // result, replaced below by an empty one.
                if (!(Logger is null)) Logger.Log(DataAccessBase3.InfoLogLevel, "[Temporary Table Mode] ", "Unable to transfer rows. " + Utilities.GetMessage(ex));
            }
            finally
            {
                // The temporary table is dropped after success or failure, and a failed drop is
                // only traced.
                if (!(tempTable is null))
                {
                    try
                    {
                        SqlTableHelpers.DropTable(Context, tempTable);
                        if (!(Logger is null)) Logger.Log(DataAccessBase3.InfoLogLevel, "[Temporary Table Mode] ", "The temporary table {0} is deleted.", new string[] { tempTable.GetFullName('[', ']') });
                    }
                    catch (Exception ex)
                    {
                        if (!(Logger is null)) Logger.Log(DataAccessBase3.TraceLogLevel, "[Temporary Table Mode] ", "Unable to delete the temporary table: {0}. Error: {1}", new string[] { tempTable.GetFullName('[', ']'), Utilities.GetMessage(ex) });
                    }
                }

                if (!(command is null)) command.Dispose();
            }

            if (result is null) result = new BatchResult();
            return result;
        }

        /// <summary>
        ///     Generates insert statement syntax that matches the current provider.
        /// </summary>
        /// <param name="table"> A <see cref="SqlTable"/> representing the target table. </param>
        /// <param name="columns"> An array of <see cref="ColumnInfo"/>s representing the metadata of the table rows. </param>
        /// <returns> A string representing the insert statement </returns>
        protected internal override string BuildStatement(SqlTable table, ColumnInfo[] columns)
        {
            SqlCollection<SqlColumn> sqlColumns = new SqlCollection<SqlColumn>();
            for (int index = 0; index < columns.Length; index = index + 1)
            {
                sqlColumns.Add(new SqlGeneralColumn(columns[index].GetColumnAlias(), new SqlValueExpression(string.Concat(new object[] { "@p", index + 1 }))));
            }

            SqlInsertStatement statement = new SqlInsertStatement((Dialect)null);
            statement.SetTable(table);
            statement.SetColumns(sqlColumns);
            string text = Context.BuildStatementText(statement);
            return text;
        }

        /// <summary>
        /// Merges the loaded rows into the target, inside a context transaction when useTransaction
        /// is set, and rolls it back before rethrowing on error.
        /// </summary>
        private void MergeIntoTarget(SqlTable sourceTable, SqlTable targetTable, bool useTransaction)
        {
            if (useTransaction)
            {
                Context.BeginTransaction();
            }

            try
            {
                Context.MergeTables(sourceTable, targetTable);
                if (useTransaction)
                {
                    Context.CommitTransaction();
                }
            }
            catch (Exception ex)
            {
                if (useTransaction)
                {
                    Context.RollbackTransaction();
                }

                throw ex;
            }
        }
    }
}
