/*
 * Pushes the rows of a result set through a DbDataAdapter whose insert command runs the statement
 * a subclass builds, buffering rows in a DataTable and sending them in batches. A subclass's Write
 * calls PrepareCommand, which gets the SQL from BuildStatement and binds parameters @p1..@pN to
 * DataTable columns named by column alias, then hands the command and table to ProcessRows.
 * ProcessRows converts each value, checks string sizes, tracks the latest timestamp, and flushes
 * every MaxRows rows. It either owns its transactions and commits every Limit rows, or joins the
 * context's current transaction. Errors become a wrapped BatchResult.Error, which is rethrown
 * unless continue-on-error is set.
 */
using System;
using System.Data;
using System.Data.Common;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal abstract class RowWriterBase
    {
        /// <summary>
        /// The data access object that supplies the connection, transactions, statement text and
        /// value conversion.
        /// </summary>
        protected internal DataAccessBase3 Context;
        protected internal ILogger Logger;
        /// <summary>
        /// Starts true, so the adapter batches by MaxRows until SetBatchUpdates(false) leaves its
        /// UpdateBatchSize at the adapter's default.
        /// </summary>
        protected bool BatchUpdates;

        protected internal RowWriterBase(DataAccessBase3 context, ILogger logger)
        {
            Context = context;
            Logger = logger;
            BatchUpdates = true;
        }


        public void SetBatchUpdates(bool batchUpdates)
        {
            BatchUpdates = batchUpdates;
        }

        public abstract BatchResult Write(IResultSet resultSet, SqlTable destTable, ColumnInfo[] mappedColumns, ExecutionOptions destOptions);

        protected internal abstract string BuildStatement(SqlTable table, ColumnInfo[] columns);

        /// <summary>
        /// Consumes and disposes the DataTable and creates and disposes its own adapter; the
        /// command is left to the caller. Returns rows affected, the largest timestamp seen and any
        /// error.
        /// </summary>
        protected internal BatchResult ProcessRows(DbCommand command, DataTable table, IResultSet resultSet, ColumnInfo[] mappedColumns, ExecutionOptions options)
        {
            BatchResult result = new BatchResult();
            int batchSize = options.MaxRows;
            int commitInterval = options.Limit;
            // A nonzero commit interval is raised to at least the batch size: Limit 50 with
            // MaxRows 100 commits every 100 rows, while Limit 0 turns interval commits off.
            if (commitInterval > 0 && commitInterval < batchSize) commitInterval = batchSize;
            ColumnInfo[] columns = resultSet.GetMetadata();
            int timestampIndex = FindTimestampColumn(columns, options.Suffix, options.IsStrict);
            // Size checking needs category 2, a non-empty mapped column array and a true result
            // from the schema factory; mappedColumns is indexed in step with the result set
            // columns.
            bool checkSizes = options.HasCategory(2) && !(mappedColumns is null) && mappedColumns.Length > 0 && Context.GetSchemaFactory().jb();
            DbTransaction transaction = null;
            DbDataAdapter adapter = null;
            // The schema factory's name is used as the provider invariant name to obtain a data
            // adapter, with one name special-cased to a fixed factory.
            string providerName = Context.GetSchemaFactory().jG();
            if (Utilities.EqualsIgnoreCase(providerName, "Community.CsharpSqlite.SQLiteClient.SqliteConnection"))
            {
                adapter = ProviderHolder.E.CreateDataAdapter();
            }
            else
            {
                adapter = DbProviderFactories.GetFactory(providerName).CreateDataAdapter();
            }

            // Every row added to the DataTable is in the Added state, so Update runs this command
            // once per row, whatever kind of statement it holds.
            adapter.InsertCommand = command;
            adapter.InsertCommand.CommandTimeout = options.TimeoutSeconds;
            if (BatchUpdates) adapter.UpdateBatchSize = batchSize;

            int rowCount = 0;
            // Reused for every row; Rows.Add copies its items into a new DataRow.
            object[] values = new object[columns.Length];
            bool[] warned = null;
            try
            {
                while (resultSet.Next())
                {
                    rowCount = rowCount + 1;
                    if (rowCount % 100 > 0 && !(options.Prefix is null) && !QueryCache.IsEnabled(options.Prefix)) throw new Exception("Operation interrupted.");
                    // AllowNull means the writer owns its transactions; one is opened lazily on
                    // the first row and again on the first row after each interval commit, since
                    // CommitTransaction nulls the reference.
                    if (options.AllowNull)
                    {
                        if (transaction is null)
                        {
                            transaction = StartTransaction();
                            if (!(adapter.InsertCommand is null)) adapter.InsertCommand.Transaction = transaction;
                            if (!(Logger is null)) Logger.Log(DataAccessBase3.InfoLogLevel, "", ResourceMessages.Format("Started transaction", new object[] { }));
                        }
                    }
                    else
                    {
                        // Otherwise the command joins whatever transaction the context currently
                        // holds, taken once on the first row.
                        if (adapter.InsertCommand.Transaction is null) adapter.InsertCommand.Transaction = Context.GetCurrentTransaction();
                    }

                    TextBuilder parameterLog = null;
                    for (int index = 0; index < columns.Length; index = index + 1)
                    {
                        ColumnInfo column = columns[index];
                        object value = resultSet.GetValue(index);
                        try
                        {
                            // A value that fails conversion is logged and written as DBNull
                            // instead of stopping the load.
                            value = ConvertValue(value, column, options);
                        }
                        catch (Exception)
                        {
                            if (!(Logger is null)) Logger.Log(DataAccessBase3.ErrorLogLevel, "", ResourceMessages.Format("The value [{0}] for column [{1}] is not suitable for type: [{2}].", new object[] { (value != null) ? ("" + value) : ("<NULL>"), column.GetColumnName(), column.GetDataTypeName() }));
                            value = DBNull.Value;
                        }

                        // Only non-key columns with data type code 16 are length-checked, and the
                        // value is then treated as a string.
                        if (checkSizes && !(value is null) && !(value is DBNull) && column.GetDataType() == 16 && !column.GetIsKey())
                        {
                            ColumnInfo target = mappedColumns[index];
                            // With a target size of 10 and a 14-character value, HasExcluded(2)
                            // cuts it to 10 characters; otherwise it is sent whole and only a
                            // warning is logged.
                            if (((string)value).Length > target.GetColumnSize())
                            {
                                bool truncated = false;
                                if (options.HasExcluded(2))
                                {
                                    value = ((string)value).Substring(0, target.GetColumnSize());
                                    truncated = true;
                                }

                                if (!(Logger is null))
                                {
                                    // Allocated on first need; each column warns at most once per
                                    // call.
                                    if (warned is null) warned = new bool[columns.Length];
                                    if (!warned[index])
                                    {
                                        warned[index] = true;
                                        Logger.Log(3, "", string.Concat(new object[] { "Warning: The size of data for the column '", target.GetColumnName(), "' with size '", value.ToString().Length, "' is too large for this column and ", (!truncated) ? ("may be") : ("is"), " truncated.'" }));
                                    }
                                }
                            }
                        }

                        if (!(Logger is null))
                        {
                            if (parameterLog is null) parameterLog = new TextBuilder();
                            else parameterLog.TO(", ");
                            parameterLog.TO(ResourceMessages.Format("[Parameter Column:{0}, DataType:{1}, Value:{2}]", new object[] { column.GetColumnAlias(), column.GetDataType(), value }));
                        }

                        values[index] = value;
                    }

                    AddRow(table, columns, values);
                    // Keeps the largest timestamp column value in ResultValue: rows holding
                    // 2020-01-01 then 2021-06-30 leave the latter. A DateTime is wrapped as a
                    // DateValue, and any other non-null type is logged and skipped.
                    if (timestampIndex > -1)
                    {
                        object timestampValue = resultSet.GetValue(timestampIndex);
                        DateValue timestamp = null;
                        if (timestampValue is DateValue) timestamp = (DateValue)timestampValue;
                        else
                        {
                            if (timestampValue is DateTime) timestamp = new DateValue((DateTime)timestampValue);
                        }

                        if (timestamp is null && !(timestampValue is null) && !(Logger is null))
                        {
                            Logger.Log(DataAccessBase3.InfoLogLevel, "", "Can not collect the max time value from the invalid time check column.");
                        }

                        if (result.ResultValue is null) result.ResultValue = timestamp;
                        else
                        {
                            if (!(timestamp is null) && timestamp.CompareTo(result.ResultValue) > 0)
                                result.ResultValue = timestamp;
                        }
                    }

                    if (!(options.Prefix is null)) QueryCache.AddToCounter(options.Prefix, 1L);
                    if (!(Logger is null)) Logger.Log(DataAccessBase3.InfoLogLevel, "", ResourceMessages.Format("Prepared Parameters: {0}.", new object[] { parameterLog.ToString() }));
                    // A full batch is sent as soon as the row count reaches a multiple of the
                    // batch size, so at most batchSize rows are buffered.
                    if (rowCount % batchSize == 0) result.Merge(FlushBatch(adapter, table, options.IsEnabled));
                    if (options.AllowNull && commitInterval > 0 && rowCount % commitInterval == 0)
                    {
                        // Rows still pending are sent before the commit.
                        if (table.Rows.Count > 0) result.Merge(FlushBatch(adapter, table, options.IsEnabled));
                        CommitTransaction(ref transaction);
                        if (!(Logger is null)) Logger.Log(DataAccessBase3.InfoLogLevel, "", ResourceMessages.Format("Ended transaction", new object[] { }));
                    }
                }

                // Sends the remaining partial batch; with an empty table it is still called.
                BatchResult lastBatch = FlushBatch(adapter, table, options.IsEnabled);
                result.Merge(lastBatch);
                if (options.AllowNull) CommitTransaction(ref transaction);
                // With continue-on-error, FlushBatch returns its error instead of throwing;
                // rethrowing here makes the catch below wrap it, roll back and keep it in the
                // result.
                if (!(lastBatch.Error is null)) throw lastBatch.Error;
            }
            catch (Exception ex)
            {
                TextBuilder message = new TextBuilder();
                // The reported row number is the count reached when the failure happened,
                // including rows of a batch that failed later.
                message.TO("Failed to cache row [").TO((object)rowCount).TO("] ").TO(Utilities.GetMessage(ex)).TO(System.Environment.NewLine);
                result.Error = new Exception(message.ToString(), ex);
                if (!(Logger is null)) Logger.Log(0, "", message.ToString());
                // The owned transaction is rolled back either way. When continue-on-error is set
                // the error is only kept in the result and the rows already committed stay;
                // otherwise it is rethrown.
                if (options.AllowNull) RollbackTransaction(ref transaction);
                if (!options.IsEnabled)
                {
                    throw result.Error;
                }
            }
            finally
            {
                // The DataTable is disposed here, so the one returned by PrepareCommand must not
                // be reused after ProcessRows.
                table.Dispose();
                adapter.Dispose();
            }

            return result;
        }

        protected internal virtual DbCommand PrepareCommand(SqlTable table, ColumnInfo[] columns, out DataTable commandDataTable)
        {
            string statement = this.BuildStatement(table, columns);
            if (!(Logger is null)) Logger.Log(4, "", "Preparing statement: [" + statement + "].");
            RebuildOptions rebuildOptions = Context.CreateRebuildOptions();
            DbCommand command = Context.GetDbConnection().CreateCommand();
            command.CommandText = statement;
            // No values from the statement are written back into the DataRows.
            command.UpdatedRowSource = UpdateRowSource.None;
            commandDataTable = new DataTable();
            for (int index = 0; index < columns.Length; index = index + 1)
            {
                ColumnInfo column = columns[index];
                DbParameter parameter = command.CreateParameter();
                parameter.SourceColumn = column.GetColumnAlias();
                // The "@p" + (i + 1) name is rendered in the provider's named-parameter form
                // through the rebuild options.
                parameter.ParameterName = new SqlValueExpression(string.Concat(new object[] { "@p", index + 1 })).GetValueAsNamedParameter(rebuildOptions);
                command.Parameters.Add(parameter);
                commandDataTable.Columns.Add(new DataColumn(column.GetColumnAlias(), typeof(object)));
            }

            return command;
        }

        protected internal void AddRow(DataTable table, ColumnInfo[] columns, object[] values)
        {
            table.Rows.Add(values);
        }

        /// <summary>
        /// Sends the buffered rows and always clears the table, so a failed batch is dropped rather
        /// than retried. With continueOnError the error is returned in the result; otherwise it is
        /// rethrown.
        /// </summary>
        protected internal BatchResult FlushBatch(DbDataAdapter adapter, DataTable table, bool continueOnError)
        {
            BatchResult batch = new BatchResult();
            try
            {
                batch.RowCount = adapter.Update(table);
            }
            catch (Exception ex)
            {
                batch.Error = ex;
                if (!continueOnError) throw ex;
            }
            finally
            {
                table.Rows.Clear();
            }

            return batch;
        }

        protected internal DbTransaction StartTransaction()
        {
            DbTransaction transaction = Context.GetDbConnection().BeginTransaction();
            return transaction;
        }

        /// <summary>
        /// Null-safe, and always leaves the reference null so the next row in ProcessRows opens a
        /// new transaction.
        /// </summary>
        protected internal void CommitTransaction(ref DbTransaction transaction)
        {
            if (!(transaction is null))
            {
                transaction.Commit();
                transaction.Dispose();
            }

            transaction = null;
        }

        /// <summary>
        /// Like CommitTransaction, null-safe and resets the reference to null.
        /// </summary>
        protected internal void RollbackTransaction(ref DbTransaction transaction)
        {
            if (!(transaction is null))
            {
                transaction.Rollback();
                transaction.Dispose();
            }

            transaction = null;
        }

        /// <summary>
        /// Returns -1 when no column name is given, the column is not found, or its data type code
        /// is neither 6 nor 5, so ProcessRows then skips timestamp tracking.
        /// </summary>
        protected internal int FindTimestampColumn(ColumnInfo[] columns, string columnName, bool strict)
        {
            int index = -1;
            if (!(columnName is null))
            {
                index = SqlTableHelpers.FindColumnIndex(columns, columnName, strict);
                if (!(index <= -1))
                {
                    int dataType = columns[index].GetDataType();
                    if (!(dataType == 6 || dataType == 5))
                    {
                        if (!(Logger is null)) Logger.Log(DataAccessBase3.TraceLogLevel, "", string.Concat(new string[] { "Unable to check timestamp value of the '", columnName, "' column. It is not a valid datetime field." }));
                        index = -1;
                    }
                }
            }

            return index;
        }

        protected internal object ConvertValue(object value, ColumnInfo column, ExecutionOptions options)
        {
            int flags = 0;
            // HasExcluded(4) asks UnwrapValue to replace invalid date values instead of failing.
            if (options.HasExcluded(4)) flags = DataAccessBase3.ReplaceInvalidDateValue;
            object converted = Context.UnwrapValue(value, column.GetDataType(), flags);
            return converted;
        }

    }
}
