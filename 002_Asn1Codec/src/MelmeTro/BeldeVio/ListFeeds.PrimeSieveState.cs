namespace MelmeTro.BeldeVio
{
	public partial class ListFeeds
	{
		/// <summary>
		/// Holder (a struct: its user never creates it) of the kwo170n prime sieve's state: the small primes, the start and step of the
		/// progression, the window's marks and the position in it.
		/// </summary>
		internal struct t
		{
			internal int[] Q;
			internal Asn1Codec.BigNumber w;
			internal Asn1Codec.BigNumber F;
			internal int R;
			internal bool[] C;
		}
	}
}
