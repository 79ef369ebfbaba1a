using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

using MelmeTro;

using EvdeFen.Sql;

using dbops;

namespace Asn1Codec
{
    /// <summary>
    /// Executes queries using a temporary table that is merged into the destination
    /// </summary>
    internal sealed class TempTableTransferStrategy : CacheWriterBase
    {
        /// <summary>
        /// Creates an instance of TempTableTransferStrategy
        /// </summary>
        /// <param name="dbda">Parent database access object</param>
        /// <param name="os">The logger to log messages</param>
        public TempTableTransferStrategy(RealDbDataAccess dbda, ILogger os)
            : base(dbda, os)
        {
        }

        /// <summary>
        /// Transfer rows into a table sequentially using a temporary table.
        /// </summary>
        public override RunStatus BuildResult(IResultSet src, SqlTable dst,
            ColumnInfo[] c, SyncOptions opts)
        {
            RunStatus info = null;
            DbCommand insertStmt = null;
            SqlTable tempTable = null;
            DataTable schemaTable = null;
            try
            {
                try
                {
                    if (this.Logger != null)
                        this.Logger.Log(RealDbDataAccess.VERBOSITY_INFO, "[Temporary Table Mode] ",
                            "Begin to transfer rows into the table {0}.",
                            new string[] { dst.GetFullName('[', ']') });

                    // get the database connection
                    object conn = this.DataAccess.GetDbConnection();
                    // Creating, filling and merging the temporary table all happen under one lock
                    // on the connection. Other code locking the same object cannot interleave
                    // between these steps.
                    lock (conn)
                    {
                        // create the temporary table
                        tempTable = new SqlTable(dst.GetCatalog(), dst.GetSchema(),
                            dst.GetName() + "(evdefen_temporary_table)");
                        // tempTable already holds the constructed name before this call. If
                        // creation throws, the finally block still tries to drop that name and
                        // logs a warning when the drop fails.
                        tempTable = this.DataAccess.CreateTemporaryTable(dst, tempTable, true);
                        if (this.Logger != null)
                            this.Logger.Log(RealDbDataAccess.VERBOSITY_INFO, "[Temporary Table Mode] ",
                                "The temporary table {0} was created. ",
                                new string[] { tempTable.GetFullName('[', ']') });

                        // prepare the insert statement for the temporary table
                        insertStmt = this.PrepareCommand(tempTable, src.GetMetadata(), out schemaTable);

                        SyncOptions ops = opts.Clone();
                        if (ops.Offset < 0)
                        {
                            // A negative Offset becomes BatchLimit times 500 in this mode, so
                            // BatchLimit 4 gives Offset 2000. The other two strategies use 0
                            // instead. The change is made on the value returned by Clone, not on
                            // opts.
                            ops.Offset = ops.BatchLimit * 500;
                        }

                        // execute the insert statement
                        info = this.CacheRows(insertStmt, schemaTable, src, c, ops);
                        if (this.Logger != null)
                            this.Logger.Log(RealDbDataAccess.VERBOSITY_INFO, "[Temporary Table Mode] ",
                                "{0} row(s) is inserted into the temporary table {1}",
                                new string[] { info == null ? "0" : info.Count + "", tempTable.GetFullName('[', ']') });

                        // merge the temporary table into the destination
                        this.MergeTableRows(tempTable, dst, opts.IsActive);
                        if (this.Logger != null)
                            this.Logger.Log(RealDbDataAccess.VERBOSITY_INFO, "[Temporary Table Mode] ",
                                "Merge rows from table {0} to {1}",
                                new string[] { tempTable.GetFullName('[', ']'), dst.GetFullName('[', ']') });
                    }

                    if (this.Logger != null)
                        this.Logger.Log(RealDbDataAccess.VERBOSITY_INFO, "[Temporary Table Mode] ",
                            "{0} row(s) is inserted/updated into the table {1}.",
                            new string[] { info == null ? "0" : info.Count + "", dst.GetFullName('[', ']') });
                }
                catch (Exception e)
                {
                    // Failures anywhere in the transfer are logged at info level and then rethrown,
                    // including a rolled-back merge, so no partial count is returned to the caller.
                    if (this.Logger != null)
                        this.Logger.Log(RealDbDataAccess.VERBOSITY_INFO, "[Temporary Table Mode] ",
                            "Unable to transfer rows. " + StringUtil.GetErrorMessage(e));
                    throw;
                }
            }
            finally
            {
                // The drop runs whether or not the transfer succeeded. A failed drop is only
                // logged as a warning and never changes the returned result.
                if (tempTable != null)
                {
                    try
                    {
                        TableSql.DropTable(this.DataAccess, tempTable);
                        if (this.Logger != null)
                            this.Logger.Log(RealDbDataAccess.VERBOSITY_INFO, "[Temporary Table Mode] ",
                                "The temporary table {0} is deleted.",
                                new string[] { tempTable.GetFullName('[', ']') });
                    }
                    catch (Exception e)
                    {
                        if (this.Logger != null)
                            this.Logger.Log(RealDbDataAccess.VERBOSITY_WARNING, "[Temporary Table Mode] ",
                                "Unable to delete the temporary table: {0}. Error: {1}",
                                new string[] { tempTable.GetFullName('[', ']'), StringUtil.GetErrorMessage(e) });
                    }
                }
                // The insert command is disposed after the temporary table is dropped, on both the
                // success and the failure path.
                if (insertStmt != null)
                {
                    ((IDisposable)insertStmt).Dispose();
                }
            }

            // if info is null by any chance, assign a new result
            if (info == null)
                info = new RunStatus();
            return info;
        }

        /// <summary>
        /// Construct the insert statement without any on conflict update (upset) clause.
        /// </summary>
        protected internal override string BuildCommandText(SqlTable table, ColumnInfo[] columns)
        {
            SqlCollection<SqlColumn> cols = new SqlCollection<SqlColumn>();
            // Parameters are named @p1 to @pN in the order of columns, so three columns give @p1,
            // @p2 and @p3. Reordering columns changes which value each name refers to.
            for (int i = 0; i < columns.Length; i++)
                cols.Add(new SqlGeneralColumn(columns[i].GetColumnAlias(),
                    new SqlValueExpression("@p" + (i + 1))));
            SqlInsertStatement insert = new SqlInsertStatement(null);
            insert.SetTable(table);
            insert.SetColumns(cols);
            // The cast with as gives null when BuildNativeSQL does not return a string.
            return this.DataAccess.BuildNativeSQL(insert) as string;
        }

        /// <summary>
        /// Merges inputTable into destTable. Only when cancelCheckIn is true, which BuildResult
        /// passes from opts.IsActive, does the merge run in a transaction. That transaction is
        /// committed on success and rolled back on failure.
        /// </summary>
        private void MergeTableRows(SqlTable inputTable, SqlTable destTable, bool cancelCheckIn)
        {
            if (cancelCheckIn)
                this.DataAccess.BeginTransaction();
            try
            {
                this.DataAccess.MergeTableRows(inputTable, destTable);
                if (cancelCheckIn)
                    this.DataAccess.CommitTransaction();
            }
            catch(Exception e)
            {
                if (cancelCheckIn)
                    this.DataAccess.RollbackTransaction();
                // The exception is rethrown after any rollback, so BuildResult's catch logs it.
                throw e;
            }
        }
    }

    /// <summary>
    /// Executes queries using direct upsert statements
    /// </summary>
    internal sealed class DirectUpsertStrategy : CacheWriterBase
    {
        /// <summary>
        /// Creates an instance of DirectUpsertStrategy
        /// </summary>
        /// <param name="dbda">Parent database access object</param>
        /// <param name="os">The logger to log messages</param>
        public DirectUpsertStrategy(RealDbDataAccess dbda, ILogger os)
            : base(dbda, os)
        {
        }

        /// <summary>
        /// Transfer rows into a table sequentially.
        /// </summary>
        public override RunStatus BuildResult(IResultSet src, SqlTable dst,
            ColumnInfo[] columns, SyncOptions opts)
        {
            RunStatus info = null;

            object conn = null;
            DbCommand insertStmt = null;
            DataTable schemaTable = null;
            try
            {
                // get the database connection
                conn = this.DataAccess.GetDbConnection();
                // Preparing the upsert and caching the rows both happen under the lock on the
                // shared connection.
                lock (conn)
                {
                    // prepare the insert/upsert statement
                    insertStmt = this.PrepareCommand(dst, src.GetMetadata(), out schemaTable);
                                           
                    SyncOptions ops = opts.Clone();
                    if (ops.Offset < 0)
                    {
                        // In direct upsert mode a negative Offset is replaced by 0.
                        ops.Offset = 0;
                    }

                    // execute the insert/upsert statement
                    info = this.CacheRows(insertStmt, schemaTable, src, columns, ops);
                }
            }
            finally
            {
                // The command is disposed even when preparing it or caching the rows throws. Those
                // exceptions are not caught here, so they reach the caller.
                if (insertStmt != null)
                {
                    ((IDisposable)insertStmt).Dispose();
                }
            }

            // if info is null by any chance, assign a new result
            if (info == null)
                info = new RunStatus();
            return info;
        }

        /// <summary>
        /// No separate insert statement is used; rows are upserted directly.
        /// </summary>
        protected internal override string BuildCommandText(SqlTable table, ColumnInfo[] columns)
        {
            // Returns null. PrepareCommand below gets its statement from PrepareUpsertStatement
            // instead of building text here.
            return null;
        }

        protected internal override DbCommand PrepareCommand(SqlTable table, ColumnInfo[] columns, out DataTable schemaTable)
        {
            if (this.Logger != null)
                this.Logger.Log(4, "", "Preparing upsert statement.");
            object command = this.DataAccess.PrepareUpsertStatement(table, columns, out schemaTable);
            // The cast with as yields null rather than throwing when the prepared object is not a
            // DbCommand.
            return command as System.Data.Common.DbCommand;
        }
    }

    /// <summary>
    /// Executes queries using insert statements
    /// </summary>
    internal sealed class TableSchemaWriter : CacheWriterBase
    {
        /// <summary>
        /// Creates an instance of TableSchemaWriter
        /// </summary>
        /// <param name="dbda">Parent database access object</param>
        /// <param name="os">The logger to log messages</param>
        public TableSchemaWriter(RealDbDataAccess dbda, ILogger os)
            : base(dbda, os)
        {
        }

        /// <summary>
        /// Transfer rows into a table sequentially.
        /// </summary>
        public override RunStatus BuildResult(IResultSet src, SqlTable dst,
            ColumnInfo[] columns, SyncOptions opts)
        {
            RunStatus info = null;

            object conn = null;
            IDisposable insertStmt = null;
            DataTable schemaTable = null;
            try
            {
                // get the database connection
                conn = this.DataAccess.GetDbConnection();
                lock (conn)
                {
                    // prepare the insert/upsert statement
                    insertStmt = this.PrepareCommand(dst, src.GetMetadata(), out schemaTable);

                    SyncOptions ops = opts.Clone();
                    if (ops.Offset < 0)
                    {
                        // A negative Offset is replaced by 0, the same as in direct upsert mode.
                        ops.Offset = 0;
                    }

                    // execute the insert/upsert statement
                    info = this.CacheRows(insertStmt as DbCommand, schemaTable, src, columns, ops);
                }
            }
            finally
            {
                if (insertStmt != null)
                {
                    insertStmt.Dispose();
                }
            }

            // if info is null by any chance, assign a new result
            if (info == null)
                info = new RunStatus();
            return info;
        }

        /// <summary>
        /// Construct the insert statement without any on conflict update (upset) clause.
        /// </summary>
        protected internal override string BuildCommandText(SqlTable table, ColumnInfo[] columns)
        {
            SqlCollection<SqlColumn> cols = new SqlCollection<SqlColumn>();
            for (int i = 0; i < columns.Length; i++)
                cols.Add(new SqlGeneralColumn(columns[i].GetColumnAlias(),
                    new SqlValueExpression("@p" + (i + 1))));
            SqlInsertStatement insert = new SqlInsertStatement(null);
            insert.SetTable(table);
            insert.SetColumns(cols);
            // The result is null unless BuildNativeSQL returns a string, because the second cast
            // with as only succeeds for a string.
            IEnumerable<char> strBuilder = this.DataAccess.BuildNativeSQL(insert) as IEnumerable<char>;
            return strBuilder as string;
        }
    }
}
