namespace SqlFunctions
{
    /// <summary>
    /// The kind of schema object a table lookup asks for.
    /// </summary>
    internal enum ObjectKind
    {
        Table,
        View
    }
}
