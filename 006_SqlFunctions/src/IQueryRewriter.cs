using EvdeFen.Sql;

namespace SqlFunctions {
  /// <summary>
  /// The query slicer set under DbOptions.QuerySlicer: splits a query into the queries run one
  /// after another in its place (DataAccessBase.ExecuteInternal); none or null runs the query itself.
  /// </summary>
  internal interface IQueryRewriter {
    SQLQuery[] Rewrite(CacheDataConnection connection, SQLQuery query);
  }
}
