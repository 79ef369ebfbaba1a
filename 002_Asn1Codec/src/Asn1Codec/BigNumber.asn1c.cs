namespace Asn1Codec
{
    internal sealed partial class BigNumber
    {
        /// <summary>The sign: -1, 0 or 1 (the EC key specs check order, prime and coefficients with it).</summary>
        public int Q() { return this.Signum(); }

        /// <summary>The non-negative remainder modulo m (the prime search reduces its remainder with it).</summary>
        public BigNumber x(BigNumber modulus) { return this.mod(modulus); }
    }
}
