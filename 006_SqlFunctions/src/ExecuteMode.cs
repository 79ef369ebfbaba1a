namespace SqlFunctions
{
    /// <summary>
    /// What a script of the scripted data access is run for; the default value (0) is none, and
    /// the script is then run as the target names it. Info asks each script only for its info
    /// item (with "@info"); OAuth connections fetch no token for Data and Descriptive.
    /// </summary>
    internal enum ExecuteMode
    {
        Data = 1,
        Descriptive,
        Disconnect,
        ExecuteDirect,
        ExecuteQuery,
        ExecuteUpdate,
        Info,
        Metadata,
        Query
    }
}
