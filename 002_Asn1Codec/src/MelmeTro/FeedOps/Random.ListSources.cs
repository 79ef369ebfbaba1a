namespace MelmeTro.FeedOps
{
	public partial class Random
	{
		/// <summary>Four values held together (an RSA CRT private key keeps its modulus, q, private exponent and coefficient here).</summary>
		internal sealed class ListSources
		{
			internal Asn1Codec.BigNumber First;
			internal Asn1Codec.BigNumber Second;
			internal Asn1Codec.BigNumber Third;
			internal Asn1Codec.BigNumber Fourth;
		}
	}
}
