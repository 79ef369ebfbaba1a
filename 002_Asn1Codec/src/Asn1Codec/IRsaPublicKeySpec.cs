namespace Asn1Codec
{
    /// <summary>An RSA public key spec: the modulus (K) and the public exponent (w).</summary>
    internal sealed class IRsaPublicKeySpec : IKeyParameters
    {
        private BigNumber modulus;

        private BigNumber exponent;

        public IRsaPublicKeySpec(BigNumber modulus, BigNumber exponent)
        {
            this.modulus = modulus;
            this.exponent = exponent;
        }

        public BigNumber K()
        {
            return modulus;
        }

        public BigNumber w()
        {
            return exponent;
        }
    }
}
