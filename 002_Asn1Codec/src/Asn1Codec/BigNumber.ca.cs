using System.Numerics;

namespace Asn1Codec
{
    internal sealed partial class BigNumber
    {
        /// <summary>The quotient, rounded toward zero, as SieveRootSearch sizes its sieve.</summary>
        public BigNumber B(BigNumber other) { return new BigNumber(BigInteger.Divide(this.value, other.value)); }
        /// <summary>The greatest common divisor, as CryptoHelper3's prime search uses it.</summary>
        public BigNumber N(BigNumber other) { return new BigNumber(BigInteger.GreatestCommonDivisor(this.value, other.value)); }
    }
}
