using System.Text.RegularExpressions;

namespace Asn1Codec
{
	internal partial class DsaSigner
	{
		/// <summary>The compiled regex of a mirorel:match keyword, kept between runs.</summary>
		internal sealed class RegexHolder
		{
			internal Regex Pattern;
		}
	}
}
