using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace Ciphers
{
	internal sealed class PatternMatcher
	{
		// Search behaviors
		public const int NoFlags = 0;
		public const int SingleLineFlag = 1;
		public const int MultilineFlag = 2;
		public const int IgnoreCaseFlag = 4;
		// construct with default options
		public PatternMatcher(string pattern) : this(pattern, 0)
		{
		}

		// construct with option flags
		public PatternMatcher(string pattern, int flags)
		{
			options = RegexOptions.None;
			
			// When both SingleLineFlag and MultilineFlag are set, only Singleline is applied; the
			// two are treated as exclusive.
			if((flags & SingleLineFlag) == SingleLineFlag)
				options |= RegexOptions.Singleline;
			else if ((flags & MultilineFlag) == MultilineFlag)
				options |= RegexOptions.Multiline;

			if((flags & IgnoreCaseFlag) == IgnoreCaseFlag)
			{
				options |= RegexOptions.IgnoreCase;								
			}

			// Always added, so case-insensitive matching does not vary with the current culture.
			options |= RegexOptions.CultureInvariant;

			// The pattern is not checked here; an invalid pattern throws ArgumentException only
			// once IsMatch or FindMatch runs.
			this.pattern = pattern;			
		}

		// string to parse/search for
		public string GetPattern() {
			return pattern;
		}

		// perform a parse on input text to determine if there is a match
		public bool IsMatch(string input)
		{
			return Regex.IsMatch(input, pattern, options);
		}

		// find matches by comparing pattern against input text
		public MatchEnumerator FindMatch(string input) {
			return (new MatchEnumerator(input, Regex.Matches(input, pattern, options)));
		}

		// perform a find replace, string replacement
		public static string Replace(string input, string pattern, string replacement) {
			// Always searches with no flags; when nothing matches, the input comes back unchanged.
			MatchEnumerator found = (new PatternMatcher(pattern, 0)).FindMatch(input);
			string result = found.HasCurrent() ? found.RenderAll(replacement) : input;
			return result;

		}

		private RegexOptions options = RegexOptions.None;
		private string pattern = "";

		[StructLayout(LayoutKind.Auto)]
		internal struct MatchState
		{
			internal bool Enabled;
			internal string Source;
			internal string Tag;
			internal StreamWrapper Context;
			internal bool IsFound;
			internal bool IsEmpty;
			internal bool IsCached;
		}
	}
}
