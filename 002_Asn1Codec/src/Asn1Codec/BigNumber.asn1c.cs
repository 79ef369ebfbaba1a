using System.Numerics;

namespace Asn1Codec
{
    internal sealed partial class BigNumber
    {
        /// <summary>The sign: -1, 0 or 1 (the EC key specs check order, prime and coefficients with it).</summary>
        public int Q() { return this.Signum(); }

        /// <summary>The non-negative remainder modulo m (the prime search reduces its remainder with it).</summary>
        public BigNumber x(BigNumber modulus) { return this.mod(modulus); }

        /// <summary>Zero (the RSA parameters check modulus and exponents against it; the DSA prime search's remainder).</summary>
        public static readonly BigNumber gep = ZERO;

        /// <summary>The quotient (the DSA generator's exponent (p - 1) / q).</summary>
        public BigNumber divide(BigNumber divisor) { return this.B(divisor); }

        /// <summary>Probably prime at the given certainty (the DSA parameter generation's checks of p and q).</summary>
        public bool isProbablePrime(int certainty) { return this.hr(certainty); }

        /// <summary>The number of bits that differ from the sign bit (the set bits of a non-negative number).</summary>
        public int bitCount()
        {
            BigInteger bits = this.value.Sign < 0 ? -this.value - BigInteger.One : this.value;
            int count = 0;
            foreach (byte b in bits.ToByteArray())
            {
                for (int rest = b; rest != 0; rest &= rest - 1)
                {
                    count++;
                }
            }
            return count;
        }
    }
}
