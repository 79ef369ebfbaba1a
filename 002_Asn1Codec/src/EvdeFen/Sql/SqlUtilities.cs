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

        public static bool IsSimpleTable(SqlTable table)
        {
            return !table.IsNestedQueryTable() && !table.IsNestedJoinTable() && !table.HasJoin();
        }
    }
}
