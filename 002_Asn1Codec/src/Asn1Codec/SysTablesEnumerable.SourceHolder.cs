namespace Asn1Codec
{
    internal sealed partial class SysTablesEnumerable
    {
        /// <summary>The request context a logger or header item reads from.</summary>
        internal sealed class SourceHolder
        {
            internal RequestContext Source;
        }
    }
}
