using System.Collections.Generic;
using EvdeFen.Sql;

namespace Asn1Codec
{
    /// <summary>
    /// The IntParser names the statement/cache layer calls: a dotted name split into catalog,
    /// schema and name (SplitName, as the 006 copies of the same callers call it), the parameter
    /// test, and one expression read in a statement's dialect.
    /// </summary>
    internal static partial class IntParser
    {
        internal static string[] w(SqlTokenizer tokenizer) { return SplitName(tokenizer); }

        /// <summary>
        /// A select of one plain table, with no join, nested query, grouping or DISTINCT: its
        /// rows are the source's rows as they come.
        /// </summary>
        internal static bool IsSimpleSelect(SqlSelectStatement select)
        {
            SqlTable table = select.GetTable() as SqlTable;
            return table != null && SqlUtilities.IsSimpleTable(table) && !select.IsJoinQuery()
                && (select.GetGroupBy() == null || select.GetGroupBy().Size() == 0) && !select.IsDistinct();
        }
        internal static string[] ParseIdentifier(SqlTokenizer tokenizer) { return SplitName(tokenizer); }
        internal static string[] ReadIdentifiers(SqlTokenizer tokenizer) { return SplitName(tokenizer); }
        internal static bool IsParameter(SqlExpression expression) { return B(expression); }
        internal static SqlExpression ParseExpression(SqlTokenizer tokenizer, SqlStatement statement) { return SqlParser.ReadExpression(tokenizer, statement); }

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

        /// <summary>
        /// Whether the expression is a parameter placeholder.
        /// </summary>
        internal static bool B(SqlExpression expression)
        {
            SqlValueExpression value = expression as SqlValueExpression;
            return value != null && value.IsParameter();
        }

        /// <summary>
        /// The dotted name at the start of the text, as three entries: catalog, schema and name,
        /// null where the name has fewer parts ("dbo.proc" gives null, "dbo", "proc").
        /// </summary>
        internal static string[] SplitName(SqlTokenizer tokenizer)
        {
            List<string> parts = new List<string>();
            SqlToken token = tokenizer.NextToken();
            while (token != null)
            {
                parts.Add(token.Value);
                SqlToken next = tokenizer.LookaheadToken2();
                if (next == null || !next.Is("."))
                {
                    break;
                }
                tokenizer.NextToken();
                token = tokenizer.NextToken();
            }
            string[] names = new string[3];
            for (int i = 0; i < parts.Count && i < 3; i++)
            {
                names[2 - i] = parts[parts.Count - 1 - i];
            }
            return names;
        }
    }
}
