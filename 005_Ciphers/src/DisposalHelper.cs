using System.Text.RegularExpressions;

namespace Ciphers
{
	/// <summary>
	/// A regular expression with the library's flags: 1 single line (wins over 2), 2 multi line,
	/// 4 ignore case; matching is always culture invariant.
	/// </summary>
	internal sealed class DisposalHelper
	{
		private string pattern;
		private RegexOptions options;

		// D under the name the key readers call it by
		public MatchEnumerator Match(string text)
		{
			return D(text);
		}

		public DisposalHelper(string pattern) : this(pattern, 0)
		{
		}

		public DisposalHelper(string pattern, int flags)
		{
			options = RegexOptions.None;
			if ((flags & 1) == 1) {
				options |= RegexOptions.Singleline;
			} else if ((flags & 2) == 2) {
				options |= RegexOptions.Multiline;
			}
			if ((flags & 4) == 4) {
				options |= RegexOptions.IgnoreCase;
			}
			options |= RegexOptions.CultureInvariant;
			this.pattern = pattern;
		}

		// all matches in text
		public MatchEnumerator D(string text)
		{
			return new MatchEnumerator(text, Regex.Matches(text, pattern, options));
		}

		internal struct s
		{
			internal bool b;
			internal string O;
			internal string t;
			internal StreamWrapper q;
			internal bool N;
			internal bool Y;
			internal bool w;
		}
	}
}
