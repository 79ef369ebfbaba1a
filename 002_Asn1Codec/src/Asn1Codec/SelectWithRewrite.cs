/*
 * Prepares a select by resolving formulas in the parsed statement through a registry, then walking
 * the select with a column metadata resolver that consults that registry. Results come back as a
 * paged set over the active session's items.
 */
using EvdeFen.Sql;
using MelmeTro;

namespace Asn1Codec
{
    /// <summary>
    /// This class is responsible for processing and invoking statements made with a "select" contained.
    /// </summary>
    internal sealed class SelectWithRewrite : BaseDataStatement
    {
        private FormulaRegistry formulas;

        protected internal override void PrepareParser()
        {
            base.PrepareParser();

            formulas = new FormulaRegistry(ConnectionContext);

            formulas.ResolveParser(Parser, null);

            SqlStatement statement = Parser.GetSelect();
            var resolver = new ColumnMetadataResolver(ConnectionContext, (FormulaLookup)formulas, (string)null, (string)null, (string)null, (TypedHashtable<string, ColumnInfoCollection>)null);
            (statement as SqlQueryStatement).Accept(resolver);
        }

        protected internal override IResultSet CreateResultSet()
        {
            var session = ConnectionContext.GetActiveSession();

            // Without an active session, a ColumnLookup is returned in place of the paged set, so
            // no session items are read.
            if (session == null)
            {
                return new ColumnLookup();
            }

            var items = session.GetItems();

            return new PagedResultSet(items, Parser.GetStatement(), ConnectionContext, this);
        }

        public SelectWithRewrite()
        {
        }
    }
}
