/*
 * Static helpers that drive a SqliteDbExecutor for schema and data work: checking whether a table
 * exists, building SELECT, CREATE TABLE and parameterised INSERT text, dropping tables, and
 * running statements. Helpers that run SQL open a closed executor first and then call
 * CreateCommand before ExecuteNonQuery. The @p placeholders from CreateInsertStatement line up
 * with the values that ExecuteWithValues adds in list order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using EvdeFen.Server;
using EvdeFen.Server.Metadata;

namespace EvdeFen.Server.Metadata
{
    internal class NuoMetadataBuilder
    {
        /// <summary>
        /// Private constructor; the class is used only through its static members.
        /// </summary>
        private NuoMetadataBuilder() { }

        #region SqliteDbExecutor building methods

        public static SqliteDbExecutor NewInstance(string providerName, string connectionString, IDbDialect dialect)
        {
            SqliteDbExecutor dbExecutor = new SqliteDbExecutor(providerName, connectionString, dialect);
            return dbExecutor;
        }
        #endregion

        #region Schema methods

        public static string[] GetTableNames(DbConnection connection, string schema)
        {
            List<string> names = new List<string>();
            // Reads the provider's "Tables" schema collection. TABLE_NAME is tried first as the
            // name column and NAME second, and when neither exists an empty array is returned.
            DataTable tables = connection.GetSchema("Tables");
            string columnName = "TABLE_NAME";
            if (!tables.Columns.Contains(columnName))
                columnName = "NAME";
            if (tables.Columns.Contains(columnName))
            {
                foreach (DataRow row in tables.Rows)
                    names.Add(row[columnName].ToString());
            }
            return names.ToArray();
        }

        public static bool Exists(SqliteDbExecutor dbExecutor, DatabaseTable table)
        {
            bool exist = Exists(dbExecutor, table, null);
            return exist;
        }

        public static bool Exists(SqliteDbExecutor dbExecutor, DatabaseTable table, string defaultSchema)
        {
            // Opens the executor if needed and refreshes its schema before listing its tables.
            if (dbExecutor.IsClosed())
                dbExecutor.Open();
            dbExecutor.RefreshSchema();
            // The table's own schema wins, and defaultSchema is used only when the table has none;
            // the two-argument overload passes null.
            string schema = table.GetSchemaName() == null ? defaultSchema : table.GetSchemaName();
            string[] names = dbExecutor.GetTableNames(schema);
            for (int i = 0; i < names.Length; i++)
            {
                if (NameComparer.AreEqual(names[i], table.GetName()))
                    return true;
            }
            return false;
        }

        public static string BuildSelectStatement(SqliteDbExecutor dbExecutor, DatabaseTable table, string whereClause)
        {
            string sql = "SELECT * FROM " + dbExecutor.GetQualifiedName(table);
            // A null or empty whereClause leaves a plain SELECT * query; otherwise the text is
            // appended after WHERE exactly as given.
            if (!(whereClause == null || whereClause == ""))
                sql = sql + " WHERE " + whereClause;
            return sql;
        }

        public static void DropTable(SqliteDbExecutor dbExecutor, DatabaseTable table)
        {
            if (dbExecutor.IsClosed())
                dbExecutor.Open();
            // Dropping a table that does not exist does nothing, because existence is checked
            // first.
            if (Exists(dbExecutor, table))
            {
                string sql = "DROP TABLE " + dbExecutor.GetQualifiedName(table);
                dbExecutor.CreateCommand(sql, false);
                dbExecutor.ExecuteNonQuery();
            }
        }
        #endregion

        #region SqliteConnection building methods

        public static void ExecuteNonQuery(SqliteDbExecutor dbExecutor, string sql)
        {
            if (dbExecutor.IsClosed())
                dbExecutor.Open();
            dbExecutor.CreateCommand(sql, false);
            dbExecutor.ExecuteNonQuery();
        }

        public static void ExecuteWithValues(SqliteDbExecutor dbExecutor, string sql, SqlValueList values)
        {
            if (dbExecutor.IsClosed())
                dbExecutor.Open();
            dbExecutor.CreateCommand(sql, false);
            // Values are added in list order with the default parameter type, matching the order
            // of the @p placeholders that CreateInsertStatement writes.
            for (int i = 0; i < values.GetCount(); i++)
                dbExecutor.AddParameter(SqliteDbExecutor.DefaultParameterType, values.GetAt(i));
            dbExecutor.ExecuteNonQuery();
        }

        public static void CloseQuietly(SqliteDbExecutor dbExecutor)
        {
            // A null executor is ignored, and any exception thrown by Close is discarded.
            try
            {
                if (dbExecutor != null)
                    dbExecutor.Close();
            }
            catch (Exception)
            {
            }
        }

        public static void SetQuickOption(SqliteDbExecutor dbExecutor)
        {
            if (dbExecutor == null || dbExecutor.GetConnectionTypeName().ToLower() != "Community.CsharpSqlite.SQLiteClient.SqliteConnection".ToLower())
                return;
            ExecuteNonQuery(dbExecutor, "PRAGMA journal_mode = OFF;");
            ExecuteNonQuery(dbExecutor, "PRAGMA synchronous = OFF;");
            ExecuteNonQuery(dbExecutor, "PRAGMA auto_vacuum = 1;");
            ExecuteNonQuery(dbExecutor, "PRAGMA count_changes = 0;");
        }
        #endregion

        #region Creates new tables in Sqlite database.
        public static void CreateTable(SqliteDbExecutor dbExecutor, SqlValueList columns, string tableName)
        {
            // No statement runs for a null or empty column list.
            if (columns == null || columns.GetCount() <= 0)
                return;
            StringBuilder createStatementSql = new StringBuilder();
            createStatementSql.Append("CREATE TABLE " + dbExecutor.QuoteTableName(tableName) + " (");

            for (int i = 0; i < columns.GetCount(); i++)
            {
                // Columns are names only, cast to string, so any other element throws
                // InvalidCastException; no types are written, so columns a and b give only their
                // two quoted names inside the parentheses.
                string column = (string)columns.GetAt(i);
                if (i > 0)
                    createStatementSql.Append(",");
                createStatementSql.Append(dbExecutor.QuoteColumnName(column));
            }
            createStatementSql.Append(")");
            ExecuteNonQuery(dbExecutor, createStatementSql.ToString());
        }

        public static string CreateInsertStatement(SqliteDbExecutor dbExecutor, string tableName, SqlValueList columns)
        {
            // Returns null instead of SQL when there are no columns, so callers must check the
            // result before executing it.
            if (columns == null || columns.GetCount() <= 0)
                return null;
            StringBuilder createStatementSql = new StringBuilder();
            createStatementSql.Append("INSERT INTO " + dbExecutor.QuoteTableName(tableName) + " (");

            for (int i = 0; i < columns.GetCount(); i++)
            {
                string column = (string)columns.GetAt(i);
                if (i > 0)
                    createStatementSql.Append(",");
                createStatementSql.Append(dbExecutor.QuoteColumnName(column));
            }
            createStatementSql.Append(") VALUES (");

            // Placeholders are numbered from 1, so three columns give VALUES (@p1,@p2,@p3).
            int paraIndex = 1;
            for (int i = 0; i < columns.GetCount(); i++)
            {
                if (i > 0)
                    createStatementSql.Append(",");
                createStatementSql.Append("@p" + paraIndex++);
            }
            createStatementSql.Append(")");
            return createStatementSql.ToString();
        }
        #endregion
    }
}
