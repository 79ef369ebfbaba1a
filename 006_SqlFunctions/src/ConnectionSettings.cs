namespace SqlFunctions
{
    /// <summary>
    /// The command-type code (SQLQuery's commandType) the table helpers give the DROP, CREATE and
    /// ALTER statements they build: None, 0.
    /// </summary>
    internal static class ConnectionSettings
    {
        internal static class CodeGenFlags
        {
            public const int None = 0;
        }
    }

    /// <summary>
    /// The behavior IDataAccess.ExecuteQuery is given for a plain query: None, no CommandBehavior flag.
    /// </summary>
    internal static class QueryExecuteType
    {
        public const int None = 0;
    }
}
