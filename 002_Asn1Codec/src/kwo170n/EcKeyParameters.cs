/*
 * Holds key values passed through EZQ.Go and EZQ.Gq; every array and curve field starts null.
 */
namespace kwo170n
{
    internal sealed class EcKeyParameters
    {
        public int K;
        public byte[] j = null;
        public byte[] t = null;
        public byte[] M = null;
        public Asn1Codec.EcCurve3 R = null;
        public byte[] x = null;
        public byte[] P = null;

        public EcKeyParameters()
        {
        }
    }
}
