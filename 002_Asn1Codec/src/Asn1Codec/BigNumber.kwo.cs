namespace Asn1Codec
{
    internal sealed partial class BigNumber
    {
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
