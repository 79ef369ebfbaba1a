namespace EvdeFen.Sql
{
	public partial class SqlTokenizer
	{
		/// <summary>The ElGamal key's state: generator, public value, and whether imported primes must have a legal size.</summary>
		internal sealed class h
		{
			internal Asn1Codec.BigNumber s;
			internal Asn1Codec.BigNumber l;
			internal bool E;
		}
	}
}
