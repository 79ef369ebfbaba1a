namespace kwo170n
{
    internal sealed partial class RBM
    {
        internal sealed class aje
        {
            internal aje() { }
            //
            internal RFZ m;
            internal Asn1Codec.BigNumber W;
        }
        internal sealed class ajf
        {
            internal ajf() { }
            //
            internal FRL W;
        }
    }
}
