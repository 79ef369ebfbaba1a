using EvdeFen.Sql;

namespace Asn1Codec
{
    /// <summary>
    /// The query slicer set under DbOptions.QuerySlicer: splits a query into the queries run one
    /// after another in its place (DataAccessBase); with none, or none returned, the query runs
    /// itself. 006's twin is IQueryRewriter.
    /// </summary>
    internal interface IQuerySlicer
    {
        SQLQuery[] T(ApiServerConnectionBase connection, SQLQuery query);
    }
}
