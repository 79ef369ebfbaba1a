namespace Asn1Codec
{
    public partial class SchemaReader
    {
        /// <summary>Holds the TCP control a relay connection passes its transport events to.</summary>
        internal sealed class TransportCore
        {
            internal TcpProxyControl J;
        }
    }
}
