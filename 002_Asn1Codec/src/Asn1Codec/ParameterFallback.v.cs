namespace Asn1Codec
{
    internal partial class ParameterFallback
    {
        /// <summary>Holds the nonce of an AES-GCM encryptor.</summary>
        internal sealed class v
        {
            internal byte[] y;
        }
    }
}
