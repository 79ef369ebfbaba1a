namespace MelmeTro
{
    partial class unauth_rst
    {
        internal static bool StringsEqual<T0, T1>(object first, object second, int key1, int key2) {
            return string.Equals(first as string, second as string);
        }

        internal static string NormalizeName<T0>(object value, int key1, int key2) {
            return ((string)value).ToUpper();
        }
    }
}
