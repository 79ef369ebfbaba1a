/*
 * CRT form of an RSA private spec. The base class keeps the modulus and public exponent, and RFL
 * adds the private exponent, both primes, both prime exponents and the coefficient. RFH.GM tests
 * for this subtype to choose its CRT key.
 */
namespace kwo170n
{
	internal sealed class RFL : RsaPrivateKeyValues
	{

		private Asn1Codec.BigNumber primeQ;

		private Asn1Codec.BigNumber crtCoefficient;

		public RFL(Asn1Codec.BigNumber modulus, Asn1Codec.BigNumber privateExponent, Asn1Codec.BigNumber publicExponent, Asn1Codec.BigNumber primeP, Asn1Codec.BigNumber primeQ, Asn1Codec.BigNumber primeExponentP, Asn1Codec.BigNumber primeExponentQ, Asn1Codec.BigNumber crtCoefficient) : base(modulus, publicExponent)
		{
			// The private exponent, p and the two prime exponents go into the inherited A, e, U
			// and Y fields. q and the coefficient stay in fields of this class.
			this.A = null;
			this.e = null;
			this.primeQ = null;
			this.U = null;
			this.Y = null;
			this.crtCoefficient = null;
			this.A = privateExponent;
			this.e = primeP;
			this.primeQ = primeQ;
			this.U = primeExponentP;
			this.Y = primeExponentQ;
			this.crtCoefficient = crtCoefficient;
		}

		public Asn1Codec.BigNumber a()
		{
			Asn1Codec.BigNumber w = this.A;
			return w;
		}

		public Asn1Codec.BigNumber L()
		{
			return this.e;
		}

		public Asn1Codec.BigNumber i()
		{
			return this.primeQ;
		}

		public Asn1Codec.BigNumber f()
		{
			return this.U;
		}

		public Asn1Codec.BigNumber v()
		{
			return this.Y;
		}

		public Asn1Codec.BigNumber y()
		{
			Asn1Codec.BigNumber w = this.crtCoefficient;
			return w;
		}

	}

}
