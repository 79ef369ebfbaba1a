/*
 * Transaction state for a MySQLConnection. The transaction is pending from construction, and
 * exactly one Commit or Rollback ends it by calling back into the connection. Dispose rolls back a
 * transaction that is still pending.
 */
using System;
using System.Data;
using System.Data.CData.MySQL;

namespace System.Data.CData.MySQL {
    // Represents a SQL transaction to be made in a database.
    public class MySQLTransaction : System.Data.Common.DbTransaction {
        private MySQLConnection connection;
        /// <summary>
        /// True from construction until the first Commit or Rollback. Both calls check it and then
        /// clear it.
        /// </summary>
        private bool open;
        private System.Data.IsolationLevel isolationLevel;

        // Constructor.
        public MySQLTransaction(MySQLConnection connection) : this(connection, System.Data.IsolationLevel.ReadCommitted) {
        }

        /// <summary>
        /// Does not begin anything on the connection. The transaction is treated as pending as soon
        /// as it is created.
        /// </summary>
        public MySQLTransaction(MySQLConnection connection, System.Data.IsolationLevel isolationLevel) {
            this.connection = connection;
            this.open = true;
            this.isolationLevel = isolationLevel;
        }

        public override System.Data.IsolationLevel IsolationLevel {
            get { return isolationLevel; }
        }

        // commit the transaction.
        public override void Commit() {
            // A second Commit, or a Commit after Rollback, throws InvalidOperationException.
            if (!open) {
                throw new InvalidOperationException(SqlFunctions.ErrorFactory.Format("Transaction has already been committed or is not pending", new object[0]));
            }
            // With a null connection, Commit only changes the state.
            if (connection != null) {
                connection.CommitTransaction();
            }
            open = false;
        }

        // Cancel the transaction from being pending.
        public override void Rollback() {
            // Uses the same single-use rule as Commit.
            if (!open) {
                throw new InvalidOperationException(SqlFunctions.ErrorFactory.Format("Transaction has already been committed or is not pending", new object[0]));
            }
            if (connection != null) {
                connection.RollbackTransaction();
            }
            open = false;
        }

        protected override System.Data.Common.DbConnection DbConnection {
            get { return connection; }
        }

        public MySQLConnection Connection {
            get { return connection; }
        }

        /// <summary>
        /// On an explicit Dispose, a transaction that is still pending with a connection is rolled
        /// back. Finalizer calls, where disposing is false, do nothing.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) { // Do not reference Commit/Rollback in Finalize
                if (open && (null != Connection)) {
                    Rollback();
                }
            }
        }
    }
}
