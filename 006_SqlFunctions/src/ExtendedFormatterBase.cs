namespace SqlFunctions
{
    /// <summary>
    /// Base of the formatters that also run for an attribute that does not exist (a null value);
    /// it is the MelmeTro single-value formatter: one value at most, passed to Format(value, args).
    /// </summary>
    internal abstract class ExtendedFormatterBase : MelmeTro.Formatters.SingleValueFormatter
    {
    }
}
