/*
 * DbSession keeps one connection, one current command, one current reader and a list of pending
 * values, and it runs statements in a fixed order: PrepareCommand, then AddValue or SetParameters,
 * then ExecuteQuery or ExecuteNonQuery. Pending values are bound by position as @p1, @p2 and so
 * on. SqliteHelper builds SELECT, INSERT, CREATE and DROP text and drives a DbSession through that
 * same order. Rows are read by calling HasRows, which moves to the next row, and then the typed
 * getters.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;

namespace Ciphers {
    class DbSession {
        /// <summary>
        /// A missing connection counts as closed. Otherwise only the Closed state counts, so a
        /// Broken or Connecting connection is reported as open.
        /// </summary>
        public bool IsClosed() {
            if (this.connection == null)
                return true;

            return this.connection.State == ConnectionState.Closed;
        }

        /// <summary>
        /// Returns at once when already open, so ExecuteStatement can call this before every
        /// statement.
        /// </summary>
        public void Open() {
            if (!this.IsClosed())
                return;

            this.connection.Open();
        }

        /// <summary>
        /// Releases the reader first, then the command, then the connection, so nothing outlives
        /// what it depends on.
        /// </summary>
        public void Close() {
            if (this.reader != null)
                this.reader.Close();

            if (this.command != null)
                this.command.Dispose();

            if (this.connection != null) {
                this.connection.Close();
                this.connection.Dispose();
            }
        }

        /// <summary>
        /// Closes the previous reader, disposes the previous command and drops pending values, so
        /// each statement starts fresh. Values added before this call are lost.
        /// </summary>
        public void PrepareCommand(string commandText) {
            if (this.reader != null)
                this.reader.Close();

            if (this.command != null)
                this.command.Dispose();

            this.parameters.Clear();
            // -1 means no non-query has completed for this command.
            this.rowsAffected = -1;
            this.command = this.connection.CreateCommand();
            this.command.CommandText = commandText;
        }

        public void ExecuteNonQuery() {
            this.Execute(false);
        }

        public void ExecuteQuery() {
            this.Execute(true);
        }

        public void AddValue(object value) {
            this.parameters.Add(value);
        }

        public void SetParameters(ObjectList value) {
            this.parameters.AddAllSorted(value);
        }

        /// <summary>
        /// Does nothing if no command has been prepared. Rebuilds the command's parameters from the
        /// pending list each run.
        /// </summary>
        private void Execute(bool reader) {
            if (this.command == null)
                return;

            this.command.Parameters.Clear();

            if (this.reader != null)  {
                this.reader.Close();
                this.reader = null;
            }

            this.rowsAffected = -1;

            // Numbering starts at 1. For pending values ("a", null), this binds @p1='a' and
            // @p2=DBNull.
            int p = 1;
            for (int i = 0; i < this.parameters.GetCount(); i++) {
                object param = this.parameters.Get(i);

                DbParameter sqlParam = this.command.CreateParameter();
                sqlParam.ParameterName = "@p" + p++;
                sqlParam.DbType = DbType.Object;
                // A null value is bound as DBNull.Value, which ADO.NET uses for SQL NULL.
                sqlParam.Value = (param == null ? DBNull.Value : param);

                this.command.Parameters.Add(sqlParam);
            }

            if (reader)
                this.reader = this.command.ExecuteReader();
            else
                this.rowsAffected = this.command.ExecuteNonQuery();

            // Runs only after a successful execution, so values must be added again for a rerun.
            // If execution throws, the values stay pending.
            this.parameters.Clear();
        }

        /// <summary>
        /// Each call advances the reader by one row, so this is both the test and the cursor step.
        /// Loop on it to read every row.
        /// </summary>
        public bool HasRows() {
            if (this.reader == null)
                return false;

            return this.reader.Read();
        }

        public int FieldCount() {
            // After ExecuteNonQuery the reader is null, so every getter throws here.
            if (this.reader == null)
                throw new InvalidOperationException("No result set is currently available.");

            return this.reader.FieldCount;
        }

        public string GetName(int index) {
            if (this.reader == null)
                throw new InvalidOperationException("No result set is currently available.");

            return (string)this.reader.GetName(index);
        }

        /// <summary>
        /// Stays -1 after a query, since only a non-query sets it.
        /// </summary>
        public int RowsAffected() {
            return this.rowsAffected;
        }

        public object GetValue(int index) {
            if (this.reader == null)
                throw new InvalidOperationException("No result set is currently available.");

            return (object)this.reader.GetValue(index);
        }

        public string GetString(int index) {
            if (this.reader == null)
                throw new InvalidOperationException("No result set is currently available.");

            return (string)this.reader.GetString(index);
        }

        public int GetInt(int index) {
            if (this.reader == null)
                throw new InvalidOperationException("No result set is currently available.");

            return (int)this.reader.GetInt32(index);
        }

        public double GetDouble(int index) {
            if (this.reader == null)
                throw new InvalidOperationException("No result set is currently available.");

            return (double)this.reader.GetDouble(index);
        }

        private ProviderConnection connection;
        private DbCommand command;
        private DbDataReader reader;
        private int rowsAffected;
        private ObjectList parameters;
        private string connectionString;

        /// <summary>
        /// Builds the connection but does not open it; ExecuteStatement opens it on first use. For
        /// "x.db" the connection string is "data source=file:x.db".
        /// </summary>
        public DbSession(string fileName) {
            this.parameters = new ObjectList();

            this.connectionString = @"data source=file:" + fileName;

            this.connection = new ProviderConnection(this.connectionString);
        }
    }

    sealed class SqliteHelper {
        private const string CacheFileName = "cache.db";
        private const string SQLiteMasterTableName = "sqlite_master";

        /// <summary>
        /// The private constructor prevents instances; every member is static.
        /// </summary>
        private SqliteHelper() {
        }

        /// <summary>
        /// A directory path gets Separator, if it doesn't already end with one, followed by
        /// cache.db. For example "data" becomes "data" + Separator + "cache.db". A null name passes
        /// through unchanged.
        /// </summary>
        public static DbSession Open(string fileName) {
            if (fileName != null) {
                Asn1Codec.FileItem entry = new Asn1Codec.FileItem(fileName);

                if (entry.IsDirectory()) {
                    if (!fileName.EndsWith(Asn1Codec.FileItem.Separator))
                        fileName += Asn1Codec.FileItem.Separator;

                    fileName += CacheFileName;
                }
            }

            return new DbSession(fileName);
        }

        /// <summary>
        /// Matches any sqlite_master entry with that name, not only tables. It does not open the
        /// session. HasRows consumes the first row.
        /// </summary>
        public static bool TableExists(DbSession sqlite, string name) {
            string query = BuildSelect(SQLiteMasterTableName, "[name]=@p1");

            sqlite.PrepareCommand(query as string);
            sqlite.AddValue(name);
            sqlite.ExecuteQuery();

            return sqlite.HasRows();
        }

        public static string BuildSelect(string name, string where) {
            string query = @"SELECT * FROM " + name;

            if (where != null && !where.Equals("")) {
                query += @" WHERE " + where;
            }

            query += ";";

            return query as string;
        }

        /// <summary>
        /// IF EXISTS makes this a no-op when the table is missing.
        /// </summary>
        public static void DropTable(DbSession sqlite, string name) {
            string query = "DROP TABLE IF EXISTS " + name +  " ;";

            sqlite.PrepareCommand(query as string);
            sqlite.ExecuteNonQuery();
        }

        public static void ExecuteStatement(DbSession sqlite, string query) {
            if (sqlite.IsClosed())
                sqlite.Open();

            sqlite.PrepareCommand(query);
            sqlite.ExecuteNonQuery();
        }

        public static void InsertValues(DbSession sqlite, string query, ObjectList records) {
            sqlite.PrepareCommand(query);

            for (int j = 0; j < records.GetCount(); j++)
                sqlite.AddValue(records.Get(j));

            sqlite.ExecuteNonQuery();
        }

        /// <summary>
        /// Any exception from Close is swallowed.
        /// </summary>
        public static void CloseSafely(DbSession sqlite) {
            try {
                if (sqlite != null)
                    sqlite.Close();
            }
            catch {
            }
        }

        /// <summary>
        /// Turning the journal and synchronous writes off trades crash durability for speed.
        /// auto_vacuum only takes effect if it is set before tables are created, so run this before
        /// CreateTable.
        /// </summary>
        public static void ApplyPragmas(DbSession sqlite) {
            if (sqlite == null)
                return;

            ExecuteStatement(sqlite, "PRAGMA journal_mode = OFF;");
            ExecuteStatement(sqlite, "PRAGMA synchronous = OFF;");
            ExecuteStatement(sqlite, "PRAGMA auto_vacuum = 1;");
            ExecuteStatement(sqlite, "PRAGMA count_changes = 0;");
        }

        /// <summary>
        /// Every column is TEXT. Columns (a, b) for table t give "CREATE TABLE [t] ([a] TEXT,[b]
        /// TEXT);". A null or empty list executes nothing, and an existing table makes the
        /// statement fail.
        /// </summary>
        public static void CreateTable(DbSession sqlite, ObjectList columnList, string name) {
            if (columnList == null || columnList.GetCount() <= 0)
                return;

            StringBuilder str = new StringBuilder();
            str.Append("CREATE TABLE [" + name + "] (");

            for (int index = 0; index < columnList.GetCount(); ++index) {
                string column = (string)columnList.Get(index);

                if (index > 0)
                    str.Append(",");

                str.Append("[" + column + "] TEXT");
            }

            str.Append(");");
            ExecuteStatement(sqlite, str.ToString());
        }

        public static string BuildInsert(string name, ObjectList columnList) {
            if (columnList == null || columnList.GetCount() <= 0)
                return null;

            StringBuilder str = new StringBuilder();
            str.Append("INSERT INTO [" + name + "] (");

            for (int index = 0; index < columnList.GetCount(); ++index) {
                string column = (string)columnList.Get(index);

                if (index > 0)
                    str.Append(",");

                str.Append("[" + column + "]");
            }

            str.Append(") VALUES (");

            // Counts from 1 to match the @p numbering in Execute.
            for (int index = 1; index <= columnList.GetCount(); ++index) {
                if (index > 1)
                    str.Append(",");

                str.Append("@p" + index);
            }

            str.Append(");");
            return str.ToString();
        }
    }
}
