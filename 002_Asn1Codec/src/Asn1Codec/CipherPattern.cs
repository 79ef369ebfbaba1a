using System.Text.RegularExpressions;

namespace Asn1Codec
{
	/// <summary>
	/// A compiled regular expression as the parsers use it: d finds the first match in a text.
	/// </summary>
	internal sealed class CipherPattern
	{
		private readonly Regex regex;

		internal CipherPattern(string pattern)
		{
			regex = new Regex(pattern);
		}

		internal AsnNode d(string text)
		{
			return new AsnNode(regex.Match(text));
		}
	}

	/// <summary>
	/// A match of a CipherPattern: h tells whether it matched, B reads a group's text and r moves
	/// to the next match, telling whether there is one.
	/// </summary>
	internal sealed partial class AsnNode
	{
		private Match match;

		internal AsnNode(Match match)
		{
			this.match = match;
		}

		internal bool h()
		{
			return match.Success;
		}

		internal string B(int group)
		{
			return match.Groups[group].Value;
		}

		internal bool r()
		{
			match = match.NextMatch();
			return match.Success;
		}
	}
}
