using System.Collections.Generic;
using EvdeFen.Sql;

namespace Asn1Codec
{
    internal static partial class IntParser
    {
        /// <summary>
        /// Reads a dotted name (schema.table.column) and gives its parts in order, each read by the
        /// dialect's rules.
        /// </summary>
        internal static string[] ParseQualifiedName(SqlTokenizer tokenizer, Dialect dialect)
        {
            List<string> parts = new List<string>();
            while (true)
            {
                SqlToken token = tokenizer.NextToken();
                if (token == null || token.Kind != SqlTokenKind.Identifier)
                {
                    throw tokenizer.Error("A name expected");
                }
                parts.Add(dialect.ParseIdentifierName(token));
                if (tokenizer.LookaheadToken2() == null || !tokenizer.LookaheadToken2().Is("."))
                {
                    return parts.ToArray();
                }
                tokenizer.NextToken();
            }
        }

        /// <summary>
        /// Adds to joins every join that follows table along its join chain, in order.
        /// </summary>
        internal static void T(SqlCollection<SqlJoin> joins, SqlTable table)
        {
            while (table != null && table.HasJoin())
            {
                joins.Add(table.GetJoin());
                table = table.GetJoin().GetTable();
            }
        }
    }
}
