namespace Asn1Codec
{
    /// <summary>
    /// The standard reading of statements, with the base dialect's rules throughout.
    /// </summary>
    internal sealed class DefaultDialect : EvdeFen.Sql.Dialect
    {
    }
}
