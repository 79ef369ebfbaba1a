using System.Text.RegularExpressions;

namespace Asn1Codec {
  internal sealed partial class ColumnComparer {
    /// <summary>Call proxy: whether the pattern matches the text.</summary>
    internal static bool MatchesPattern<TRegex, TText>(TRegex pattern, TText text, int first, int second) where TRegex : Regex where TText : class {
      return pattern.IsMatch((string)(object)text);
    }
  }
}
