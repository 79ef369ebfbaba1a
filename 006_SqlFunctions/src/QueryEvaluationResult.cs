/*
 * Holds a ResultInfo and returns it unchanged, while reporting no executable query and no
 * unsupported-element list by returning null for both.
 */
namespace SqlFunctions {
  sealed class QueryEvaluationResult : EvdeFen.Sql.IQueryEvaluationResult {
    private EvdeFen.Sql.ResultInfo resultInfo;

    public QueryEvaluationResult(EvdeFen.Sql.ResultInfo info) {
      resultInfo = info;
    }

    public EvdeFen.Sql.ResultInfo GetResultInfo() {
      return resultInfo;
    }

    public EvdeFen.Sql.SQLQuery GetExecutableQuery() {
      return null;
    }

    public Asn1Codec.TypedList<object> GetUnsupportedElements() {
      return null;
    }
  }
}
