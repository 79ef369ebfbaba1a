using System.Text.RegularExpressions;

namespace SqlFunctions {
    /// <summary>
    /// A regular expression with the runtime's option bits: 1 single line (which wins over 2), 2 multi
    /// line, 4 ignore case; matching is always culture-invariant. Match gives every match of the
    /// input to step through.
    /// </summary>
    internal sealed class PatternMatcher {
        private readonly string pattern;
        private readonly RegexOptions options = RegexOptions.CultureInvariant;

        public PatternMatcher(string pattern) : this(pattern, 0) {
        }

        public PatternMatcher(string pattern, int flags) {
            this.pattern = pattern;
            if ((flags & 1) == 1) {
                options |= RegexOptions.Singleline;
            } else if ((flags & 2) == 2) {
                options |= RegexOptions.Multiline;
            }
            if ((flags & 4) == 4) {
                options |= RegexOptions.IgnoreCase;
            }
        }

        public RegexReplacer Match(string input) {
            return new RegexReplacer(input, Regex.Matches(input, pattern, options));
        }
    }
}
