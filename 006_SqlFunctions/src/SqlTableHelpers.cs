/*
 * Runs whole-table SQL statements (drop, rename, delete every row, copy rows) by building text
 * with bracket-quoted names, parsing it with SqlParser and executing it through the given
 * DataAccessBase3 with an empty parameter collection. Each statement method closes any returned
 * result set in a finally block. Two helpers compare names and find a column by name under a
 * case-sensitivity flag. All methods are static and share no state.
 */
using System;
using EvdeFen.Sql;
namespace SqlFunctions
{
    internal sealed class SqlTableHelpers
    {
        public static bool NamesMatch(string first, string second, bool caseSensitive)
        {
            bool result;
            if (caseSensitive)
            {
                // Ordinal comparison; two nulls match, but a null against a non-null never does.
                result = (first == null ? second == null : first.Equals(second));
            }
            else
            {
                result = Utilities.EqualsIgnoreCase(first, second);
            }
            return result;
        }

        public static int FindColumnIndex(ColumnInfo[] columns, string columnName, bool caseSensitive)
        {
            // num runs in step with i, so the result is the position of the first match; for
            // columns "Id","Name" and "name" with caseSensitive false, the result is 1. A null
            // columns array throws.
            int num = 0;
            ColumnInfo[] array = columns;
            for (int i = 0; i < array.Length; i++)
            {
                ColumnInfo columnInfo = array[i];
                if (NamesMatch(columnName, columnInfo.GetColumnName(), caseSensitive))
                {
                    return num;
                }
                num++;
            }
            return -1;
        }

        public static void DropTable(DataAccessBase3 dataAccess, SqlTable table)
        {
            TextBuilder builder = new TextBuilder();
            builder.TO("DROP TABLE ").TO(table.GetFullName('[', ']'));
            SQLQuery sQLQuery = new SQLQuery(SqlParser.Parse(builder.ToString()), ConnectionSettings.CodeGenFlags.None);
            IResultSet resultSet = null;
            try
            {
                // If execution throws, resultSet stays null and the exception propagates.
                resultSet = dataAccess.ExecuteQuery(sQLQuery, new QueryParameterCollection(), QueryExecuteType.None);
            }
            finally
            {
                if (resultSet != null)
                {
                    // A failure in Close is swallowed so it neither hides nor replaces the outcome
                    // of the drop.
                    try
                    {
                        resultSet.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        public static void RenameTable(DataAccessBase3 dataAccess, SqlTable source, SqlTable target)
        {
            // Any ']' in the new name is doubled to keep the bracket quoting intact, so "a]b"
            // becomes "[a]]b]"; a null name yields "[]".
            string query = "ALTER TABLE " + source.GetFullName('[', ']') + " RENAME TO [" + (target.GetName() ?? "").Replace("]", "]]") + "]";
            SQLQuery sQLQuery = new SQLQuery(SqlParser.Parse(query), ConnectionSettings.CodeGenFlags.None);
            IResultSet resultSet = null;
            try
            {
                resultSet = dataAccess.ExecuteQuery(sQLQuery, new QueryParameterCollection(), QueryExecuteType.None);
            }
            finally
            {
                if (resultSet != null)
                {
                    // Unlike the other statement methods, a Close failure here propagates to the
                    // caller.
                    resultSet.Close();
                }
            }
        }

        public static void DeleteAllRows(DataAccessBase3 dataAccess, SqlTable table)
        {
            // There is no WHERE clause, so every row is removed.
            string query = "DELETE FROM " + table.GetFullName('[', ']');
            SQLQuery sQLQuery = new SQLQuery(SqlParser.Parse(query), ConnectionSettings.CodeGenFlags.None);
            IResultSet resultSet = null;
            try
            {
                resultSet = dataAccess.ExecuteQuery(sQLQuery, new QueryParameterCollection(), QueryExecuteType.None);
            }
            finally
            {
                if (resultSet != null)
                {
                    try
                    {
                        resultSet.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        public static void CopyTableRows(DataAccessBase3 dataAccess, SqlTable source, SqlTable target)
        {
            // SELECT * matches columns by position, so both tables need compatible column counts
            // and order.
            string query = "INSERT INTO " + target.GetFullName('[', ']') + " SELECT * FROM " + source.GetFullName('[', ']');
            SQLQuery sQLQuery = new SQLQuery(SqlParser.Parse(query), ConnectionSettings.CodeGenFlags.None);
            IResultSet resultSet = null;
            try
            {
                resultSet = dataAccess.ExecuteQuery(sQLQuery, new QueryParameterCollection(), QueryExecuteType.None);
            }
            finally
            {
                if (resultSet != null)
                {
                    try
                    {
                        resultSet.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
    }
}
