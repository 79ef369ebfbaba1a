namespace SqlFunctions
{
    /// <summary>
    /// A request of the scripted data access that is prepared once and then hands over its rows
    /// (QueryRequestBase; RetryPolicyExecutor repeats both steps on a failed attempt).
    /// </summary>
    internal interface IRowBatch
    {
        void Prepare();
        ExpressionList<Binding> GetRows();
    }
}
