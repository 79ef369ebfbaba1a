namespace EvdeFen.Sql
{
    /// <summary>
    /// Finds the SQL functions registered for a connection, and tells which ones the data source
    /// evaluates itself.
    /// </summary>
    public interface IFunctionResolver
    {
        IFunction ResolveFunction(string name);

        IFunction GetRegisteredFunction(string name);

        void Register(IFunction function);

        bool IsServerSideFunction(string source, string name);
    }
}
