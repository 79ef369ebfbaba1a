namespace MelmeTro
{
    partial class unauth_rst
    {
        internal static bool StringsEqual(string first, string second) {
            return string.Equals(first, second);
        }

        internal static string NormalizeName(string value) {
            return value.ToUpper();
        }
    }
}
