/*
 * Stores two BigNumber values, returned by GetFirstKey and GetSecondKey. It also declares four
 * internal fields that this constructor leaves null and that RsaPrivateCrtKeySpec assigns.
 */
namespace Asn1Codec
{
    internal partial class RsaPublicKeySpec : IKeyParameters
    {
        internal BigNumber Modulus;

        internal BigNumber PrivateExponent;

        internal BigNumber PrimeP;

        internal BigNumber PrimeQ;
        private BigNumber firstKey = null;

        private BigNumber secondKey = null;

        public RsaPublicKeySpec(BigNumber first, BigNumber second)
        {
            firstKey = first;
            secondKey = second;
        }

        public BigNumber GetFirstKey()
        {
            return firstKey;
        }

        public BigNumber GetSecondKey()
        {
            return secondKey;
        }
    }
}
