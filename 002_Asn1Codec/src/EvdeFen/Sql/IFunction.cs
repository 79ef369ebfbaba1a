namespace EvdeFen.Sql
{
    /// <summary>
    /// A SQL function the engine can call by name: its arity, its return data type, whether the
    /// data source evaluates it, and its evaluation.
    /// </summary>
    public interface IFunction
    {
        string GetName();

        int GetReturnDataType();

        int GetMaxArgs();

        int GetMinArgs();

        bool IsEvaluatedOnServer();

        object Evaluate(object[] parameters);
    }
}
