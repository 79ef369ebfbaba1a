namespace Asn1Codec
{
    internal partial class DnsResolver
    {
        internal sealed class ResolverState
        {
            internal byte[] Buffer;
            internal bool IsDone;
            internal ResolverState() {}
        }
    }
}
