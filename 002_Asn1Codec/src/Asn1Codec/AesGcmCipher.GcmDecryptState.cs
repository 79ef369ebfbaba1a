namespace Asn1Codec
{
    internal partial class AesGcmCipher
    {
        internal sealed partial class AesGcmDecryptor
        {
            /// <summary>Three buffers a key or header keeps side by side (JoseHeaderBase: cty, jwk, x5c; DsaKeyData: G, Y, export).</summary>
            internal sealed class GcmDecryptState
            {
                internal ByteBuffer3 P;
                internal ByteBuffer3 f;
                internal ByteBuffer3 Q;
            }
        }
    }
}
