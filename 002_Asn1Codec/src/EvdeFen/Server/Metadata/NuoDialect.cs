/*
 * Writes and reads a single column definition: the quoted name, the data type, an optional PRIMARY
 * KEY, NOT NULL, and any extra text. Parsing accepts the clauses in the same order that rendering
 * emits them.
 */
using System.Text;
using EvdeFen.Server;
using EvdeFen.Server.Metadata;

namespace EvdeFen.Server.Metadata
{
    internal class NuoDialect : SqlDialect
    {
        #region Fields
        /// <summary>
        /// Identifier policy whose quote format wraps names in double quotes; it is used both to
        /// resolve and to quote column names.
        /// </summary>
        private static DBIdentifierPolicy identifierPolicy = new DBIdentifierPolicy("\"{0}\"", "@{0}", true, false, true, false, false);
        #endregion

        public NuoDialect()
        {
        }

        public override string RenderColumnDefinition(ColumnDefinition column)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append(" ").Append(identifierPolicy.Quote(SqlNames.Resolve(column.Name, identifierPolicy)));
            sql.Append(" ").Append(SqlSyntax.FormatDataType(column.DataType, column.Length, column.Scale));
            if (column.IsPrimaryKey)
                sql.Append(" PRIMARY KEY");
            // A primary key is always written NOT NULL: AllowNull true with IsPrimaryKey true
            // still gives " PRIMARY KEY NOT NULL", and only a nullable non-key column leaves it
            // out.
            if (!(column.AllowNull && !column.IsPrimaryKey))
                sql.Append(" NOT NULL");
            if (column.Extra != "")
                sql.Append(" ").Append(column.Extra);
            return sql.ToString();
        }

        public override ColumnDefinition ParseColumnDefinition(SqlScanner scanner)
        {
            SqlToken token = scanner.Next();
            ColumnDefinition column = new ColumnDefinition();
            column.Name = GetIdentifier(token);
            DataTypeSpec dataType = SqlSyntax.ParseDataType(scanner, null);
            column.DataType = dataType.GetTypeName();
            // The first type argument, if present, becomes Length and the second becomes Scale, so
            // DECIMAL(10,2) yields Length 10 and Scale 2.
            if (dataType.GetArguments().Length >= 1)
                column.Length = dataType.GetArguments()[0];
            if (dataType.GetArguments().Length >= 2)
                column.Scale = dataType.GetArguments()[1];

            // PRIMARY KEY is checked before NOT NULL. Each clause is consumed only when its first
            // keyword is next, and then its second word is expected.
            token = scanner.Peek();
            if (token.IsKeyword("PRIMARY"))
            {
                scanner.Next();
                scanner.Expect("KEY");
                column.IsPrimaryKey = true;
            }

            token = scanner.Peek();
            if (token.IsKeyword("NOT"))
            {
                scanner.Next();
                scanner.Expect("NULL");
                column.AllowNull = false;
            }
            return column;
        }
    }
}
