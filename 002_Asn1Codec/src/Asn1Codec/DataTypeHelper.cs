namespace Asn1Codec
{
    using System.Collections.Generic;
    using EvdeFen.Sql;

    /// <summary>
    /// Reading and writing column names and types for the dialects' CREATE and ALTER TABLE.
    /// </summary>
    public static class DataTypeHelper
    {
        /// <summary>
        /// The type as SQL writes it: "VARCHAR(40)", "DECIMAL(10,2)"; the type alone without a size.
        /// </summary>
        public static string GetTypeName(string dataType, string size, string scale)
        {
            if (string.IsNullOrEmpty(size))
            {
                return dataType;
            }
            return string.IsNullOrEmpty(scale) ? dataType + "(" + size + ")" : dataType + "(" + size + "," + scale + ")";
        }

        public static string l(string dataType, string size, string scale)
        {
            return GetTypeName(dataType, size, scale);
        }

        /// <summary>
        /// The name a token stands for, by the dialect's rules.
        /// </summary>
        public static string GetIdentifierName(SqlToken token, Dialect dialect)
        {
            if (token == null)
            {
                throw new MelmeTro.MIRORELException("SqlParser", "A column name expected");
            }
            return dialect.ParseIdentifierName(token);
        }

        public static string i(SqlToken token, Dialect dialect)
        {
            return GetIdentifierName(token, dialect);
        }

        /// <summary>
        /// Reads a type name and its sizes: type[(size[, scale])]. With a list of names, the
        /// longest name of the list that the next words spell is the type (e.g. "CHARACTER
        /// VARYING"), and a type not in the list is refused; without one, any single word is a
        /// type, and DOUBLE PRECISION and CHARACTER VARYING are read as one.
        /// </summary>
        public static ParsedDataType ParseDataType(SqlTokenizer tokenizer, string[] names)
        {
            SqlToken first = tokenizer.NextToken();
            if (first == null || first.Kind != SqlTokenKind.Identifier)
            {
                throw tokenizer.Error("A column type expected");
            }
            string type = first.Value;
            if (names == null)
            {
                SqlToken next = tokenizer.LookaheadToken2();
                if (next != null && ((first.Is("DOUBLE") && next.Is("PRECISION")) || (first.Is("CHARACTER") && next.Is("VARYING"))))
                {
                    type += " " + tokenizer.NextToken().Value;
                }
            }
            else
            {
                int words = 0;
                foreach (string name in names)
                {
                    string[] parts = name.Split(' ');
                    if (parts.Length <= words || !first.Is(parts[0]))
                    {
                        continue;
                    }
                    bool all = true;
                    for (int p = 1; p < parts.Length && all; p++)
                    {
                        SqlToken word = tokenizer.LookaheadToken(p - 1);
                        all = word != null && word.Is(parts[p]);
                    }
                    if (all)
                    {
                        words = parts.Length;
                    }
                }
                if (words == 0)
                {
                    throw tokenizer.Error("Unknown data type: " + type);
                }
                for (int p = 1; p < words; p++)
                {
                    type += " " + tokenizer.NextToken().Value;
                }
            }
            List<string> sizes = new List<string>();
            if (tokenizer.LookaheadToken2() != null && tokenizer.LookaheadToken2().Is("("))
            {
                tokenizer.NextToken();
                sizes.Add(tokenizer.NextToken());
                while (tokenizer.LookaheadToken2() != null && tokenizer.LookaheadToken2().Is(","))
                {
                    tokenizer.NextToken();
                    sizes.Add(tokenizer.NextToken());
                }
                tokenizer.EnsureNextToken(")");
            }
            return new ParsedDataType(type, sizes.ToArray());
        }

        public static ParsedDataType l(SqlTokenizer tokenizer, string[] names)
        {
            return ParseDataType(tokenizer, names);
        }

        /// <summary>
        /// Reads one column of CREATE TABLE: name, type[(size[, scale])], then in any order [NOT]
        /// NULL, PRIMARY KEY, UNIQUE, DEFAULT value and IDENTITY[(seed, step)].
        /// </summary>
        public static SqlColumnDefinition h(SqlTokenizer tokenizer, string[] names, Dialect dialect)
        {
            SqlColumnDefinition column = new SqlColumnDefinition();
            column.ColumnName = GetIdentifierName(tokenizer.NextToken(), dialect);
            ParsedDataType type = ParseDataType(tokenizer, names);
            column.DataType = type.GetDataType();
            if (type.GetSizes().Length >= 1)
            {
                column.ColumnSize = type.GetSizes()[0];
            }
            if (type.GetSizes().Length >= 2)
            {
                column.Scale = type.GetSizes()[1];
            }
            return Dialect.ReadColumnConstraints(tokenizer, column, false);
        }

        /// <summary>
        /// A column name quoted for the database, in the case it stores names in.
        /// </summary>
        public static string d(string columnName, RebuildOptions options)
        {
            return options.QuoteIdentifierWithDot(IdentifierQuoter.Normalize(columnName, options));
        }
    }
}
