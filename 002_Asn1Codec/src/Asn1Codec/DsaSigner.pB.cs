namespace Asn1Codec
{
	internal partial class DsaSigner
	{
		/// <summary>What a match directive holds: its compiled pattern, kept while the pattern text is fixed.</summary>
		internal sealed class RegexHolder
		{
			internal System.Text.RegularExpressions.Regex Pattern;
		}
	}
}
