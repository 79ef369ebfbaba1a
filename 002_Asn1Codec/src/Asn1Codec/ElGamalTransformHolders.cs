namespace Asn1Codec
{
    /// <summary>Holders of the ElGamal transform (ElGamalCryptoTransform).</summary>
    internal static class ElGamalTransformHolders
    {
        /// <summary>Its keys (kgm encrypts, X decrypts), result and output-file buffers, streams and close flag.</summary>
        internal sealed class s
        {
            internal ElGamalKeyMaterial kgm;
            internal ElGamalKeyMaterial X;
            internal ByteBuffer3 Y;
            internal ByteBuffer3 V;
            internal StreamAdapter M;
            internal StreamAdapter a;
            internal bool d;
        }
    }
}
