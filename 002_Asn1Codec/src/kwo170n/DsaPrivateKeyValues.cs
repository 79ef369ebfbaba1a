/*
 * Holds the four DSA private-key numbers as an Asn1Codec.IKeySpec that RFQ.GM turns into a key
 * object. The getters return the stored values unchanged: f gives the private value, P the prime,
 * D the subprime and E the base.
 */
namespace kwo170n
{
	internal sealed class DsaPrivateKeyValues : Asn1Codec.IKeySpec
	{

		private Asn1Codec.BigNumber privateValue;

		private Asn1Codec.BigNumber subprime;

		/// <summary>
		/// Slot i holds the prime and slot w the base. This pair only carries those two slots.
		/// </summary>
		private RiR.BigNumberPair values;

		public DsaPrivateKeyValues(Asn1Codec.BigNumber privateValue, Asn1Codec.BigNumber prime, Asn1Codec.BigNumber subprime, Asn1Codec.BigNumber baseValue)
		{
			this.values = new RiR.BigNumberPair();
			this.privateValue = null;
			object n = null;
			this.values.i = n as Asn1Codec.BigNumber;
			this.subprime = null;
			object h = null;
			this.values.w = h as Asn1Codec.BigNumber;
			this.privateValue = privateValue;
			object j = prime;
			this.values.i = j as Asn1Codec.BigNumber;
			this.subprime = subprime;
			object x = baseValue;
			this.values.w = x as Asn1Codec.BigNumber;
		}

		public Asn1Codec.BigNumber f()
		{
			return this.privateValue;
		}

		public Asn1Codec.BigNumber P()
		{
			return this.values.i;
		}

		public Asn1Codec.BigNumber D()
		{
			return this.subprime;
		}

		public Asn1Codec.BigNumber E()
		{
			return this.values.w;
		}
	}
}
