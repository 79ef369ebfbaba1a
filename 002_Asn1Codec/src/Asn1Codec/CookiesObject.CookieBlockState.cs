namespace Asn1Codec
{
    internal sealed partial class CookiesObject
    {
        /// <summary>
        /// A TCP client's firewall and connection state (ProxySocket): the step of the firewall
        /// exchange (Position), the proxy's reply read so far (Reader) and its status line (Key),
        /// the digest challenge of a Proxy-Authenticate header (Cipher), the pending send buffer and
        /// its size (Buffer, Offset), the connect timeout (Remaining), the owner's callbacks
        /// (Options), the server certificate last received (Writer), two flags (IsFinal, IsDone)
        /// and a label setting.
        /// </summary>
        internal sealed class CookieBlockState
        {
            internal int Position;
            internal ByteBuilder Reader;
            internal byte[] Key;
            internal DigestAuthenticator2 Cipher;
            internal byte[] Buffer;
            internal int Offset;
            internal int Remaining;
            internal IExtendedSink Options;
            internal CertificateHolder Writer;
            internal bool IsFinal;
            internal bool IsDone;
            internal string Label;
        }
    }
}
