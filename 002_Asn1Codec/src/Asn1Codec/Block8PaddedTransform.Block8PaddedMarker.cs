namespace Asn1Codec
{
    internal sealed partial class Block8PaddedTransform
    {
        /// <summary>The two numbers an RSA public key holds: the modulus (H) and the exponent (O).</summary>
        internal sealed class Block8PaddedMarker
        {
            internal BigNumber H;
            internal BigNumber O;
        }
    }
}
