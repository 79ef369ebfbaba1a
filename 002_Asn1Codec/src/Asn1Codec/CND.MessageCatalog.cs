namespace Asn1Codec
{
    /// <summary>
    /// The state holder of ApiExceptionFactory (ApiExceptionFactory.cs): its message table, each message
    /// template under its own text (006's twin, ErrorMessages3, keeps the same table in a field).
    /// </summary>
    internal sealed partial class CND
    {
        internal sealed class MessageCatalog
        {
            internal TypedHashtable<string, string> P;
        }
    }
}
