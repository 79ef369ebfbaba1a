/*
 * Holds a DSA public value with its domain numbers as an Asn1Codec.IKeySpec that RFQ.Gh accepts.
 * The constructor stores the arguments as given. K, H, O and g return the public value, prime,
 * subprime and base, in that order.
 */
namespace kwo170n
{
	internal sealed class DsaPublicKeyValues : Asn1Codec.IKeySpec
	{

		private Asn1Codec.BigNumber publicValue;

		private Asn1Codec.BigNumber subprime;

		private Asn1Codec.BigNumber baseValue;

		/// <summary>
		/// Only slot n of this acx is used, and it holds the prime.
		/// </summary>
		private nCu.acx values;

		public DsaPublicKeyValues(Asn1Codec.BigNumber publicValue, Asn1Codec.BigNumber prime, Asn1Codec.BigNumber subprime, Asn1Codec.BigNumber baseValue)
		{
			this.values = new nCu.acx();
			this.publicValue = null;
			object n = null;
			this.values.n = n as Asn1Codec.BigNumber;
			this.subprime = null;
			this.baseValue = null;
			this.publicValue = publicValue;
			object h = prime;
			this.values.n = h as Asn1Codec.BigNumber;
			this.subprime = subprime;
			this.baseValue = baseValue;
		}

		public Asn1Codec.BigNumber K()
		{
			return this.publicValue;
		}

		public Asn1Codec.BigNumber H()
		{
			return this.values.n;
		}

		public Asn1Codec.BigNumber O()
		{
			return this.subprime;
		}

		public Asn1Codec.BigNumber g()
		{
			return this.baseValue;
		}

		/// <summary>
		/// LayoutKind.Auto lets the runtime pick the field order, so this struct cannot be
		/// marshalled to unmanaged code by its layout.
		/// </summary>
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
		internal struct n
		{
			internal byte[] h;

			internal int O;

			internal string d;

			internal string U;

			internal string C;

			internal string M;

			internal string t;

			internal string j;

			internal string L;

			internal bool B;

			internal ObjectVector P;

		}

	}

}
