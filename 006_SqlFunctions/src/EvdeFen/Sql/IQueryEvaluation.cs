namespace EvdeFen.Sql
{
    /// <summary>
    /// A data source that tells, before a query runs, how much of it the source can evaluate itself
    /// (002 execmodel asks it; DataAccessBase and the metadata connections answer).
    /// </summary>
    public interface IQueryEvaluation
    {
        IQueryEvaluationResult CanExecute(SQLQuery query);

        /// <summary>
        /// The connection whose data source the evaluation answers for (the connections set it on
        /// the evaluator their options name before they ask it).
        /// </summary>
        void SetConnection(IDataConnection connection);
    }

    /// <summary>
    /// The answer of IQueryEvaluation.CanExecute: how much is evaluated, the query the source runs
    /// and the elements left to the client-side engine.
    /// </summary>
    public interface IQueryEvaluationResult
    {
        ResultInfo GetResultInfo();

        SQLQuery GetExecutableQuery();

        Asn1Codec.TypedList<object> GetUnsupportedElements();
    }

    /// <summary>
    /// A result set of a stored procedure call, which hands out its output parameters' values.
    /// </summary>
    public interface ISPResultSet
    {
        object GetOutputValue(string parameterName, int fieldType);
    }
}
