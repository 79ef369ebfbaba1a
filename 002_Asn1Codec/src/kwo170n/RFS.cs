namespace kwo170n
{
	using System.Collections.Specialized;

	/// <summary>
	/// RSA public key spec holding the modulus and public exponent.
	/// </summary>
	internal sealed class RFS : RFn
	{

		private RRM modulus = null;

		private RRM publicExponent = null;

		public RFS(RRM modulus, RRM publicExponent)
		{
			this.modulus = modulus;
			this.publicExponent = publicExponent;
		}

		public RRM L()
		{
			return this.modulus;
		}

		public RRM f()
		{
			return this.publicExponent;
		}

		/// <summary>
		/// Returns the collection's count; the tag arguments are ignored.
		/// </summary>
		internal static int T<T0>(T0 collection, int tag1, char tag2) where T0 : NameObjectCollectionBase
		{
			return collection.Count;
		}

	}

}
