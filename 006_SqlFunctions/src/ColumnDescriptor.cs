/*
 * Keeps the length, catalog, table and column names of one result column, all set together by
 * Initialize, and builds a short text label from the table name, column name and length.
 */
namespace SqlFunctions
{
    /// <summary>
    /// This packet describes a field of a result row.
    /// </summary>
    internal class ColumnDescriptor : PacketHeader
    {
        private short length;
        public static int MaxDisplayLength = 0xff;

        private string catalogName;
        private string tableName;

        private string columnName;

        /// <summary>
        /// Stores the values exactly as given, with no checks on the length or the names, and
        /// always returns 0.
        /// </summary>
        public int Initialize(short columnLength, string catalog, string table, string column)
        {
            this.length = columnLength;
            this.catalogName = catalog;
            this.tableName = table;
            this.columnName = column;
            int result = 0;
            return (result);
        }

        public short GetLength()
        {
            short result = this.length;
            return (result);
        }

        public string GetTableName()
        {
            string result = this.tableName;
            return (result);
        }

        public string GetColumnName()
        {
            string result = this.columnName;
            return (result);
        }

        public string Describe()
        {
            TextBuilder builder = new TextBuilder();
            string text;
            // Each part goes to the builder only when its name is set: a null table name leaves
            // out the bracketed table part, and a null column name leaves out both the column name
            // and its parenthesised length.
            bool isNull = this.GetTableName() == null;
            if (!isNull)
            {
                builder.TO("[").TO(this.GetTableName()).TO("] ");
            }

            isNull = this.GetColumnName() == null;
            if (!isNull)
            {
                builder.TO(this.GetColumnName()).TO(" (").TO(this.GetLength()).TO(")");
            }

            text = builder.ToString();
            return (text);
        }
    }
}
