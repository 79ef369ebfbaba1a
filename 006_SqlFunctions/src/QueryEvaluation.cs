using EvdeFen.Sql;

namespace SqlFunctions {
  /// <summary>
  /// The cache connection's default query evaluator (when the options name none): it answers
  /// with the capability criterion the provider's options give (DbOptions.SQLCapabilityCriteria),
  /// how much of a query the data source evaluates itself.
  /// </summary>
  sealed class QueryEvaluation : IQueryEvaluation {
    /// <summary>
    /// The MySQL provider's criterion: the server evaluates a query in full.
    /// </summary>
    public static ResultInfo n = ResultInfo.Complete;

    private IDataConnection connection;

    /// <summary>
    /// The evaluator the options name, as it is (null where they name none).
    /// </summary>
    public static IQueryEvaluation BQ(IQueryEvaluation evaluation) {
      return evaluation;
    }

    public void SetConnection(IDataConnection connection) {
      this.connection = connection;
    }

    public IQueryEvaluationResult CanExecute(SQLQuery query) {
      object criteria = MySqlDbOptions.Config.GetConfigAsObject(DbOptions.SQLCapabilityCriteria);
      ResultInfo info = criteria is ResultInfo ? (ResultInfo)criteria : ResultInfo.None;
      return new QueryEvaluationResult(info);
    }
  }
}
