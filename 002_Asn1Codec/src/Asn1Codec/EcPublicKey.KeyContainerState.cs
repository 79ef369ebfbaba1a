namespace Asn1Codec
{
    internal partial class EcPublicKey
    {
        /// <summary>The first value a DSA public key spec or an RSA CRT private key spec holds.</summary>
        internal sealed class KeyContainerState
        {
            internal BigNumber H;
        }
    }
}
