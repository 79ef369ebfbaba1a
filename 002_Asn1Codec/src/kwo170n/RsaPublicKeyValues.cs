/*
 * Holds an RSA modulus and public exponent for RFH.Gh, read back through L and f. T is a separate
 * helper that returns the Count of a NameObjectCollectionBase.
 */
namespace kwo170n
{
	using System.Collections.Specialized;

	internal sealed class RsaPublicKeyValues : Asn1Codec.IKeySpec
	{

		private Asn1Codec.BigNumber modulus = null;

		private Asn1Codec.BigNumber publicExponent = null;

		public RsaPublicKeyValues(Asn1Codec.BigNumber modulus, Asn1Codec.BigNumber publicExponent)
		{
			this.modulus = modulus;
			this.publicExponent = publicExponent;
		}

		public Asn1Codec.BigNumber L()
		{
			return this.modulus;
		}

		public Asn1Codec.BigNumber f()
		{
			return this.publicExponent;
		}

		internal static int T<T0>(T0 collection, int tag1, char tag2) where T0 : NameObjectCollectionBase
		{
			return collection.Count;
		}

	}

}
