namespace EvdeFen.Functions
{
	public partial class STR
	{
		/// <summary>Asn1Codec.SnppPagerClient's state: the message's precision, sign, integer, fraction and digits texts, and its event listener.</summary>
		internal sealed class FormatState
		{
			internal int Precision;
			internal string Sign;
			internal string Integer;
			internal string Fraction;
			internal string Digits;
			internal Asn1Codec.ProxyBase Options;
		}
	}
}
