namespace MelmeTro.Formatters
{
    public partial class flattenxml
    {
        internal static bool IsRegexMatch<T0, T1>(object input, object pattern, int key1, int key2) {
            return System.Text.RegularExpressions.Regex.IsMatch((string)input, (string)pattern);
        }
    }
}
