namespace SqlFunctions
{
    /// <summary>
    /// A value formatter of this runtime; the MelmeTro formatter role ([attr | name(params)]).
    /// </summary>
    internal interface RssFormatterBase : MelmeTro.MIRORELFormatter
    {
    }
}
