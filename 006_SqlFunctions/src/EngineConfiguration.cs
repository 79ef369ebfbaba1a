namespace SqlFunctions
{
    /// <summary>
    /// Resolves the names a script or query names to types and objects (TypeResolver over the
    /// provider's type map and the formatter registry).
    /// </summary>
    internal interface EngineConfiguration
    {
        System.Type ResolveType(string name);

        object ResolveObject(string name);
    }
}
