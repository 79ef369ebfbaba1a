namespace Asn1Codec
{
    /// <summary>
    /// Statements read by the standard rules for a database with no dialect of its own here.
    /// </summary>
    internal sealed class GenericSqlDialect : EvdeFen.Sql.Dialect
    {
    }
}
