namespace Asn1Codec
{
    internal sealed partial class PaddedRsaAlgorithm
    {
        /// <summary>The key's public exponent (H) and private exponent (O).</summary>
        private Block8PaddedTransform.Block8PaddedMarker gds;
    }
}
