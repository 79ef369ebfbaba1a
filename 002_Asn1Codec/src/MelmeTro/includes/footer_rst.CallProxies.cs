namespace MelmeTro.includes
{
    partial class footer_rst
    {
        internal static void s<T0, T1>(object response, object cookie, int key1, int key2) {
            ((System.Web.HttpResponse)response).SetCookie((System.Web.HttpCookie)cookie);
        }

        /// <summary>
        /// Regex match on input and pattern cast to string. A non-string argument throws
        /// InvalidCastException. The two short values are not used.
        /// </summary>
        internal static bool MatchPattern<T0, T1>(T1 input, T0 pattern, System.Text.RegularExpressions.RegexOptions options, short salt1, short salt2) where T0 : class where T1 : class {
            return System.Text.RegularExpressions.Regex.IsMatch((string)(object)(input), (string)(object)(pattern), options);
        }
    }
}
