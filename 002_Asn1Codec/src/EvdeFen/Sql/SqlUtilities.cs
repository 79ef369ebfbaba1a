namespace EvdeFen.Sql
{
    /// <summary>
    /// Helpers on SQL names and types shared by the statement classes.
    /// </summary>
    public static partial class SqlUtilities
    {
        /// <summary>
        /// The SQL type a column of a type code (ColumnInfo.DATA_TYPE_*) is created with; the size
        /// and scale go beside it. Each name reads back as the same program type
        /// (SqlColumnDefinition.GetDataTypeAsMIRORELType); a code not listed is a varchar.
        /// </summary>
        public static string GetSqlType(int dataType)
        {
            switch (dataType)
            {
                case 1: return "varbinary";
                case 2: return "tinyint";
                case 3: return "boolean";
                case 5: return "date";
                case 6: return "datetime";
                case 7: return "decimal";
                case 8: return "double";
                case 9: return "uuid";
                case 10: return "smallint";
                case 11: return "integer";
                case 12: return "bigint";
                case 15: return "float";
                case 17: return "time";
                default: return "varchar";
            }
        }

        /// <summary>
        /// A table that is neither a nested query nor a nested join and has no joins of its own.
        /// </summary>
        /// <summary>
        /// Whether name is one of the aggregate functions (COUNT, SUM, AVG, ...), ignoring case.
        /// </summary>
        public static bool IsKnownAggragation(string name)
        {
            foreach (string aggregate in SqlFormulaColumn.Aggregates)
            {
                if (string.Equals(aggregate, name, System.StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Whether name is a cached table's name, one ending in "#Cache" (any case).
        /// </summary>
        public static bool IsCacheTable(string name)
        {
            return name != null && name.EndsWith("#Cache", System.StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Whether name is a deleted-rows table's name, one ending in "#Deleted" (any case).
        /// </summary>
        public static bool IsDeletedTable(string name)
        {
            return name != null && name.EndsWith("#Deleted", System.StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Whether name is a temporary table's name, one ending in "#Temp" (any case).
        /// </summary>
        public static bool IsTempTable(string name)
        {
            return name != null && name.EndsWith("#Temp", System.StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The named tables a statement reads: those of FROM with their joins, nested joins, and
        /// the tables of nested queries and of each side of a union.
        /// </summary>
        public static SqlCollection<SqlTable> GetSourceTables(SqlStatement statement)
        {
            SqlCollection<SqlTable> tables = new SqlCollection<SqlTable>();
            AddSourceTables(statement, tables);
            return tables;
        }

        private static void AddSourceTables(SqlStatement statement, SqlCollection<SqlTable> tables)
        {
            if (statement == null)
            {
                return;
            }
            SqlSelectUnionStatement union = statement as SqlSelectUnionStatement;
            if (union != null)
            {
                AddSourceTables(union.GetLeft(), tables);
                AddSourceTables(union.GetRight(), tables);
                return;
            }
            foreach (SqlTable table in statement.GetTables())
            {
                AddSourceTable(table, tables);
            }
        }

        private static void AddSourceTable(SqlTable table, SqlCollection<SqlTable> tables)
        {
            if (table == null)
            {
                return;
            }
            if (table.IsNestedQueryTable())
            {
                AddSourceTables(table.GetQuery(), tables);
            }
            else if (table.IsNestedJoinTable())
            {
                AddSourceTable(table.GetNestedJoin(), tables);
            }
            else if (!table.IsFunctionValueTable())
            {
                tables.Add(table);
            }
            if (table.HasJoin())
            {
                AddSourceTable(table.GetJoin().GetTable(), tables);
            }
        }

        public static bool IsSimpleTable(SqlTable table)
        {
            return !table.IsNestedQueryTable() && !table.IsNestedJoinTable() && !table.HasJoin();
        }
    }
}
