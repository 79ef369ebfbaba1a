namespace SqlFunctions
{
    /// <summary>
    /// The kind of schema object a script file stands for: a table (GET and other methods), a view
    /// (GET only) or a procedure (not a schema file).
    /// </summary>
    internal enum CacheScope
    {
        Table,
        View,
        Procedure
    }
}
