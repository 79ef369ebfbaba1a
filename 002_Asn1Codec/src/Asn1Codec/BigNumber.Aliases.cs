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

        /// <summary>The quotient, rounded toward zero, as SieveRootSearch sizes its sieve.</summary>
        public BigNumber B(BigNumber other) { return new BigNumber(BigInteger.Divide(this.value, other.value)); }
        /// <summary>The greatest common divisor, as CryptoHelper3's prime search uses it.</summary>
        public BigNumber N(BigNumber other) { return new BigNumber(BigInteger.GreatestCommonDivisor(this.value, other.value)); }

        /// <summary>The inverse modulo m, as the RSA key generation calls it.</summary>
        public BigNumber z(BigNumber modulus) { return this.modInverse(modulus); }
        /// <summary>The quotient, as the DSA parameter generation calls it.</summary>
        public BigNumber c(BigNumber divisor) { return this.B(divisor); }

        /// <summary>Zero and one under the names the kwo170n key code reads.</summary>
        public static BigNumber gdh { get { return ZERO; } }
        public static BigNumber gdi { get { return ONE; } }
        /// <summary>The sum, as the kwo170n DSA and prime-sieve code calls it.</summary>
        public BigNumber T(BigNumber other) { return this.add(other); }
        /// <summary>The product.</summary>
        public BigNumber P(BigNumber other) { return this.multiply(other); }
        /// <summary>The difference.</summary>
        public BigNumber L(BigNumber other) { return this.subtract(other); }
        /// <summary>The quotient, rounded toward zero.</summary>
        public BigNumber D(BigNumber other) { return this.B(other); }
        /// <summary>The inverse modulo m.</summary>
        public BigNumber Q(BigNumber modulus) { return this.modInverse(modulus); }
        /// <summary>The power modulo m.</summary>
        public BigNumber C(BigNumber exponent, BigNumber modulus) { return this.modPow(exponent, modulus); }
        /// <summary>The remainder modulo m.</summary>
        public BigNumber u(BigNumber modulus) { return this.mod(modulus); }
        /// <summary>The comparison.</summary>
        public int vh(BigNumber other) { return this.compareTo(other); }
        /// <summary>The low 32 bits as an int.</summary>
        public int yP() { return this.HH(); }
        /// <summary>The bit length.</summary>
        public int yk() { return this.bitLength(); }
    }
}
