/*
 * Builds a token string from a session object, and completes a mail address with a domain taken
 * from a second string. GenerateToken is BuildToken with a count of 6. NormalizeAddress works only
 * on its two string arguments.
 */
namespace Asn1Codec
{
	internal sealed class AddressUtil
	{
		public static string GenerateToken(SessionBase settings)
		{
			string result = AddressUtil.BuildToken(settings, 6);
			return result;
		}

		public static string BuildToken(SessionBase settings, int count)
		{
			long num = ArrayCopier.P() + VTimeZone.ComputeHash<object>(settings, '̊', '̵') + VTimeZone.ComputeHash<object>(new object(), 'Σ', 'Μ');
			byte[] array = PemEncodingHelper.EncodeAsciiOrLatin1Bytes(TemplateFormatter.X<object, object, object>("", (object)VTimeZone.ComputeHash<object>(settings, '\u0089', '¶'), (object)num, 745, 662));
			// The encoded bytes pass through PemEncodingHelper.P twice, first with count and then
			// with 8, before they are decoded back to text. The as-cast gives null if the decoder
			// returns something other than a string.
			string result = PemEncodingHelper.DecodeAsciiOrLatin1(PemEncodingHelper.P(8, PemEncodingHelper.P(count, array))) as string;
			return result;
		}

		public static string NormalizeAddress(string address, string domain)
		{
			// Adding 1 to the index of '<' gives a result > 0 for a '<' in any position, the first included.
			int start = nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(domain, "<", 778, '̡') + 1;
			if (start > 0)
			{
				// The search for '>' starts just after '<', so "Name <a@host>" keeps the text
				// between the brackets. With no '>' after the '<', everything after '<' is used.
				int end = ArticleInfo.FindIndex<string, string>(domain, ">", start, 'Ĭ', 'Ŝ');
				if (end > start)
				{
					domain = PemEncodingHelper.SubstringRange(domain, start, end);
				}
				else
				{
					domain = PemEncodingHelper.SubstringFrom(domain, start);
				}
			}
			bool lacksAt = nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(address, "@", 370, 'ř') < 0;
			if (lacksAt)
			{
				// Only an address without '@' gets a domain. The domain keeps its text from its
				// first '@' onward, or else gets '@' put in front, so "host" becomes "@host".
				int atIndex = nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(domain, "@", 277, 'ľ');
				if (atIndex > 0)
				{
					domain = PemEncodingHelper.SubstringFrom(domain, atIndex);
				}
				else
				{
					domain = AtomFeed.ConcatValues<string, string>("@", domain, 645, 700);
				}
				// The suffix is added only when the address does not already contain it, so "user"
				// with "<a@host>" becomes "user@host".
				bool missingDomain = nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(address, domain, 1015, 'Ϝ') < 0;
				if (missingDomain)
				{
					address += domain;
				}
			}
			return address;
		}

	}
}
