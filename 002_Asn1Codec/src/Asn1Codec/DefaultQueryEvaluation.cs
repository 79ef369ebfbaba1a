using EvdeFen.Sql;

namespace Asn1Codec
{
  /// <summary>
  /// The API server connection's default query evaluator (when the options name none; 006's
  /// twin is QueryEvaluation): it answers with the capability criterion the options give
  /// (DbOptions.SQLCapabilityCriteria), how much of a query the data source evaluates itself.
  /// </summary>
  internal sealed class DefaultQueryEvaluation : IQueryEvaluation
  {
    private IDataConnection connection;

    /// <summary>
    /// The evaluator the options name, as it is (null where they name none).
    /// </summary>
    public static IQueryEvaluation tN(IQueryEvaluation evaluation)
    {
      return evaluation;
    }

    public void SetConnection(IDataConnection connection)
    {
      this.connection = connection;
    }

    public IQueryEvaluationResult CanExecute(SQLQuery query)
    {
      object criteria = ConfigReader.i.GetConfigAsObject(DbOptions.SQLCapabilityCriteria);
      ResultInfo info = criteria is ResultInfo ? (ResultInfo)criteria : ResultInfo.None;
      return new SqlFunctions.QueryEvaluationResult(info);
    }
  }
}
