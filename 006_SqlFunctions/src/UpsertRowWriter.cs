using System.Data;
using System.Data.Common;
using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    ///     Upsert implementation of the sql bulk executor.
    /// </summary>
    internal sealed class UpsertRowWriter : RowWriterBase
    {
        #region Constructors

        /// <summary>
        ///     Creates the instance of the sql bulk executor.
        /// </summary>
        /// <param name="connection"> The source data connection. </param>
        /// <param name="logger"> The diagnostics logger. </param>
        public UpsertRowWriter(DataAccessBase3 connection, ILogger logger)
            : base(connection, logger)
        {
        }

        #endregion

        #region Methods

        /// <summary> 
        ///     Copies the data from the result set to the target destination of the executor.
        /// </summary>
        /// <param name="resultSet"> The result set containing data to be inserted into the target table. </param>
        /// <param name="destTable"> The target table. </param>
        /// <param name="mappedColumns"> the columns metadata mapped to the target table. </param>
        /// <param name="destOptions"> The options to control the various aspects of the process. </param>
        public override BatchResult Write(IResultSet resultSet, SqlTable destTable, ColumnInfo[] mappedColumns, ExecutionOptions destOptions)
        {
            BatchResult cache = null;
            DbCommand upsertCmd = null;
            try
            {
                lock (Context.GetDbConnection())
                {
                    DataTable table;
                    upsertCmd = this.PrepareCommand(destTable, resultSet.GetMetadata(), out table);
                    // Changes apply to a clone, so the caller's options are left alone.
                    destOptions = destOptions.Clone();
                    // A negative Limit is set to 0, which turns periodic commits off; only the
                    // final commit remains.
                    if (destOptions.Limit < 0)
                    {
                        destOptions.Limit = 0;
                    }

                    cache = this.ProcessRows(upsertCmd, table, resultSet, mappedColumns, destOptions);
                }
            }
            finally
            {
                upsertCmd?.Dispose();
            }

            if (cache == null)
                cache = new BatchResult();

            return cache;
        }

        /// <summary>
        /// Never used, because PrepareCommand is overridden and gets the upsert command from the
        /// context.
        /// </summary>
        protected internal override string BuildStatement(SqlTable table, ColumnInfo[] columns)
        {
            return null;
        }

        protected internal override DbCommand PrepareCommand(
            SqlTable table,
            ColumnInfo[] columns,
            out DataTable commandDataTable)
        {
            if (Logger != null) Logger.Log(4, "", "Preparing upsert statement.");
            return Context.PrepareUpsertCommand(table, columns, out commandDataTable);
        }

        #endregion
    }
}
