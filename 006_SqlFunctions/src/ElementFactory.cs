namespace SqlFunctions
{
    /// <summary>
    /// The context an operation of this runtime runs in (inputs, output item, host services); the
    /// MelmeTro context role.
    /// </summary>
    internal interface ElementFactory : MelmeTro.MIRORELContext
    {
    }
}
