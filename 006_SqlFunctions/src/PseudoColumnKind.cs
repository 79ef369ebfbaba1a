namespace SqlFunctions
{
    /// <summary>
    /// How a pseudo column of the Pseudo Columns connection option is handled: "*" ignores it, a
    /// name written with a dash is read-only, any other name is visible.
    /// </summary>
    internal enum PseudoColumnKind
    {
        Visible,
        ReadOnly,
        Ignore
    }
}
