using System.Text.RegularExpressions;

namespace Asn1Codec
{
    public abstract partial class DefaultWhoisListener
    {
        /// <summary>
        /// All matches of the pattern in the input. The two key values are not used.
        /// </summary>
        internal static MatchCollection MatchAll<T0, T1>(T1 input, T0 pattern, RegexOptions options, short key1, short key2) where T0 : class where T1 : class
        {
            return Regex.Matches((string)(object)input, (string)(object)pattern, options);
        }
    }
}
