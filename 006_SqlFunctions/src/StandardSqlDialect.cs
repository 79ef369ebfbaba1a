/*
 * Parses a column definition from tokens and writes one back as text, quoting identifiers through
 * a static RebuildOptions. ParseColumnDefinition reads a name, then a data type with up to two
 * numeric arguments, then an optional PRIMARY KEY and an optional NOT NULL in that order.
 * BuildColumnDefinition writes the name, the type, PRIMARY KEY, NOT NULL and any auto-increment
 * text, each with a leading space.
 */
using EvdeFen;
using EvdeFen.Sql;
using System;

namespace SqlFunctions
{
    internal class StandardSqlDialect : Dialect
    {

        public override string BuildColumnDefinition(SqlColumnDefinition columnDefinition)
        {
            TextBuilder buffer = new TextBuilder();
            buffer.TO(" ").TO(QuoteOptions.QuoteIdentifierWithDot(BracketWrapper.h(columnDefinition.ColumnName, QuoteOptions)));
            buffer.TO(" ").TO(DataTypeParser.R(columnDefinition.DataType, columnDefinition.ColumnSize, columnDefinition.Scale));
            if (columnDefinition.IsKey)
            {
                buffer.TO(" PRIMARY KEY");
            }
            // A key column never gets NOT NULL written, even when IsNullable is false.
            if (!columnDefinition.IsNullable && !columnDefinition.IsKey)
            {
                buffer.TO(" NOT NULL");
            }
            // Any AutoIncrement text other than empty is appended verbatim after a space, such as
            // the PRIMARY KEY AUTOINCREMENT clause set by the SQLite dialect.
            if (!columnDefinition.AutoIncrement.Equals(""))
            {
                buffer.TO(" ").TO(columnDefinition.AutoIncrement);
            }
            return buffer.ToString();
        }

        public override SqlColumnDefinition ParseColumnDefinition(SqlTokenizer tokenizer)
        {
            SqlToken token = tokenizer.NextToken();
            SqlColumnDefinition columnDefinition = new SqlColumnDefinition();
            columnDefinition.ColumnName = ParseIdentifierName(token);
            NamedValues dataType = DataTypeParser.W(tokenizer, null);
            columnDefinition.DataType = dataType.GetName();
            // The first value returned becomes ColumnSize and the second becomes Scale. Any
            // further values are ignored, and absent ones leave both properties as they were.
            if (dataType.GetValues().Length >= 1)
            {
                columnDefinition.ColumnSize = dataType.GetValues()[0];
            }
            if (dataType.GetValues().Length >= 2)
            {
                columnDefinition.Scale = dataType.GetValues()[1];
            }
            // Each token is consumed only when it matches, so PRIMARY KEY must come before NOT
            // NULL; a PRIMARY KEY written after NOT NULL is left unread.
            token = tokenizer.LookaheadToken2();
            if (token.Equals("PRIMARY"))
            {
                tokenizer.NextToken();
                tokenizer.EnsureNextToken("KEY");
                columnDefinition.IsKey = true;
            }
            token = tokenizer.LookaheadToken2();
            if (token.Equals("NOT"))
            {
                tokenizer.NextToken();
                tokenizer.EnsureNextToken("NULL");
                columnDefinition.IsNullable = false;
            }
            return columnDefinition;
        }

        /// <summary>
        /// Static options shared by every instance: identifiers use the double-quote format and
        /// parameters the @ format, with the boolean flags passed as given.
        /// </summary>
        static RebuildOptions QuoteOptions = new RebuildOptions("\"{0}\"", "@{0}", true, false, true, false, false);
    }

}
