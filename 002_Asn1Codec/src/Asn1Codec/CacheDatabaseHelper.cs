using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using EvdeFen.Sql;

namespace Asn1Codec
{
    /// <summary>
    /// Statements on the cache database through its QueryConnection (006's twin is DbHelper):
    /// open a connection, list and test tables, select, drop, run a statement, insert one row of
    /// string parameters. Its callers use short names for several of them.
    /// </summary>
    internal static class CacheDatabaseHelper
    {
        internal static QueryConnection OpenConnection(string providerName, string connectionString, CacheConfig options)
        {
            return new QueryConnection(providerName, connectionString, CacheDbType.a, options, null);
        }

        internal static QueryConnection c(string providerName, string connectionString, CacheConfig options) { return OpenConnection(providerName, connectionString, options); }

        /// <summary>
        /// Providers name the table column differently in the "Tables" schema, so "NAME" is tried
        /// when "TABLE_NAME" is missing; with neither the list is empty.
        /// </summary>
        internal static string[] ReadTableNames(DbConnection connection, string schema)
        {
            List<string> names = new List<string>();
            DataTable tables = connection.GetSchema("Tables");
            string column = "TABLE_NAME";
            if (!tables.Columns.Contains(column))
            {
                column = "NAME";
            }
            if (tables.Columns.Contains(column))
            {
                foreach (DataRow row in tables.Rows)
                {
                    names.Add(row[column].ToString());
                }
            }
            return names.ToArray();
        }

        internal static bool TableExists(QueryConnection connection, SqlTable table) { return U(connection, table, null); }

        internal static bool g(QueryConnection connection, SqlTable table) { return TableExists(connection, table); }

        /// <summary>
        /// The table's own schema goes before the schema given; names compare without case.
        /// </summary>
        internal static bool U(QueryConnection connection, SqlTable table, string schema)
        {
            if (connection.IsClosed())
            {
                connection.Open();
            }
            connection.ResetReader();
            string tableSchema = table.GetSchema() == null ? schema : table.GetSchema();
            foreach (string name in connection.GetTableNames(tableSchema))
            {
                if (StringUtil.ru(name, table.GetName()))
                {
                    return true;
                }
            }
            return false;
        }

        internal static string BuildSelectQuery(QueryConnection connection, SqlTable table, string where)
        {
            string sql = "SELECT * FROM " + connection.GetTableName(table);
            if (where != null && !where.Equals(""))
            {
                sql = sql + " WHERE " + where;
            }
            return sql;
        }

        internal static string S(QueryConnection connection, SqlTable table, string where) { return BuildSelectQuery(connection, table, where); }

        /// <summary>
        /// A table that is not there is not dropped.
        /// </summary>
        internal static void DropTable(QueryConnection connection, SqlTable table)
        {
            if (connection.IsClosed())
            {
                connection.Open();
            }
            if (TableExists(connection, table))
            {
                connection.PrepareCommand("DROP TABLE " + connection.GetTableName(table), false);
                connection.ExecuteReader();
            }
        }

        internal static void S(QueryConnection connection, SqlTable table) { DropTable(connection, table); }

        internal static void ExecuteStatement(QueryConnection connection, string sql)
        {
            if (connection.IsClosed())
            {
                connection.Open();
            }
            connection.PrepareCommand(sql, false);
            connection.ExecuteReader();
        }

        internal static void J(QueryConnection connection, string sql) { ExecuteStatement(connection, sql); }

        /// <summary>
        /// Every value is bound as a string parameter, in order.
        /// </summary>
        internal static void InsertRecord(QueryConnection connection, string sql, ObjectStack2 values)
        {
            if (connection.IsClosed())
            {
                connection.Open();
            }
            connection.PrepareCommand(sql, false);
            for (int i = 0; i < values.GetCount(); i++)
            {
                connection.AddParameter(DbType.String, values.ReadAt(i));
            }
            connection.ExecuteReader();
        }

        internal static void i(QueryConnection connection, string sql, ObjectStack2 values) { InsertRecord(connection, sql, values); }
    }
}
