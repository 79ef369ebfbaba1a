namespace Asn1Codec
{
    internal sealed partial class BigNumber
    {
        /// <summary>The inverse modulo m, as the RSA key generation calls it.</summary>
        public BigNumber z(BigNumber modulus) { return this.modInverse(modulus); }
        /// <summary>The quotient, as the DSA parameter generation calls it.</summary>
        public BigNumber c(BigNumber divisor) { return this.B(divisor); }
    }
}
