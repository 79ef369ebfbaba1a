namespace SqlFunctions
{
    /// <summary>
    /// Makes the statement that runs a command of the given kind on a connection
    /// (StatementFactory).
    /// </summary>
    internal interface CommandFactory
    {
        StatementBase CreateStatement(CacheDataConnection connection, int commandType, string sql);
    }
}
