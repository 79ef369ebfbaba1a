namespace Asn1Codec
{
    internal sealed partial class RsaKeyFactory
    {
        private sealed partial class RsaPublicKeyInfo
        {
            private Block8PaddedTransform.Block8PaddedMarker Y;
        }

        private sealed partial class RsaPlainPublicKey
        {
            private Block8PaddedTransform.Block8PaddedMarker n;
        }
    }
}
