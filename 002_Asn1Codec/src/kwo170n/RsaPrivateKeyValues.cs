/*
 * Base RSA private spec. The constructor stores only the modulus and public exponent, which T and
 * B return. The internal A, e, U and Y fields stay null here; the RFL subclass fills them with its
 * CRT numbers.
 */
namespace kwo170n
{
	internal class RsaPrivateKeyValues : Asn1Codec.IKeySpec
	{
		private RiR.BigNumberPair values;
		internal Asn1Codec.BigNumber A;
		internal Asn1Codec.BigNumber e;
		internal Asn1Codec.BigNumber U;
		internal Asn1Codec.BigNumber Y;

		public RsaPrivateKeyValues(Asn1Codec.BigNumber modulus, Asn1Codec.BigNumber publicExponent)
		{
			this.values = new RiR.BigNumberPair();
			object a = null;
			this.values.i = a as Asn1Codec.BigNumber;
			object h = null;
			this.values.w = h as Asn1Codec.BigNumber;
			object j = modulus;
			this.values.i = j as Asn1Codec.BigNumber;
			object n = publicExponent;
			this.values.w = n as Asn1Codec.BigNumber;
		}

		public Asn1Codec.BigNumber T()
		{
			return this.values.i;
		}

		public Asn1Codec.BigNumber B()
		{
			return this.values.w;
		}

	}

}
