namespace Asn1Codec
{
    internal sealed partial class BigNumber
    {
        /// <summary>The inverse modulo m, as the RSA key generation calls it.</summary>
        public BigNumber z(BigNumber modulus) { return this.modInverse(modulus); }
    }
}
