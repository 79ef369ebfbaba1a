namespace kwo170n
{
    internal sealed partial class CertBagElement
    {
        internal sealed class aje
        {
            internal aje() { }
            //
            internal Asn1Codec.EcCurve m;
            internal Asn1Codec.BigNumber W;
        }
        internal sealed class ajf
        {
            internal ajf() { }
            //
            internal Asn1Codec.CompressedDataPacket W;
        }
    }
}
