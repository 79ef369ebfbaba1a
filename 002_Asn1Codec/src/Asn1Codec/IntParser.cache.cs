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
    }
}
