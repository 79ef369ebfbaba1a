namespace SqlFunctions
{
    /// <summary>
    /// A column definition as a dialect writes it after its keyword: " name type [PRIMARY KEY]
    /// [NOT NULL] [auto-increment]", the name quoted and normalized by the rebuild options given (the
    /// steps of the generic definition dialect, Asn1Codec.DefinitionDialect, which has fixed options).
    /// </summary>
    internal static class DataTypeParser
    {
        public static string f(EvdeFen.Sql.SqlColumnDefinition column, EvdeFen.Sql.RebuildOptions options)
        {
            TextBuilder sql = new TextBuilder();
            sql.TO(" ").TO(options.QuoteIdentifierWithDot(Asn1Codec.IdentifierQuoter.Normalize(column.ColumnName, options)));
            sql.TO(" ").TO(Asn1Codec.DataTypeHelper.l(column.DataType, column.ColumnSize, column.Scale));
            if (column.IsKey)
            {
                sql.TO(" PRIMARY KEY");
            }
            // A key column is written NOT NULL even when it is marked nullable.
            if (!column.IsNullable || column.IsKey)
            {
                sql.TO(" NOT NULL");
            }
            if (!Utilities.IsNullOrEmpty(column.AutoIncrement))
            {
                sql.TO(" ").TO(column.AutoIncrement);
            }
            return sql.ToString();
        }
    }
}
