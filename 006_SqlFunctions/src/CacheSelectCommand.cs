/*
 * Answers a SELECT from the rows stored in the connection's result state instead of the database.
 * PrepareQuery resolves the query's columns and walks the select with a metadata visitor.
 * CreateResultSet then pages over all stored results, or returns an empty reader with zero rows
 * affected when there is no state.
 */
#pragma warning disable 1591
namespace SqlFunctions
{
    using EvdeFen.Sql;

    internal sealed class CacheSelectCommand : StatementBase
    {
        private ColumnResolver m_Resolver;

        protected internal override void PrepareQuery()
        {
            base.PrepareQuery();

            m_Resolver = new ColumnResolver(Context);
            m_Resolver.Resolve(ParsedQuery, null);
            SqlQueryStatement select = ParsedQuery.GetSelect();
            ColumnMetadataVisitor val = new ColumnMetadataVisitor(Context, m_Resolver, null, null, null, null);
            select.Accept(val);
        }

        protected internal override IResultSet CreateResultSet()
        {
            ResultState state = Context.GetContext();
            IResultSet results;
            if(state == null)
                results = new EmptyDataReader(0);
            else
            {
                var list = state.GetResults();
                results = new PagedResultSet(list, ParsedQuery.GetStatement(), Context, this);
            }
            return results;
        }
    }
}
