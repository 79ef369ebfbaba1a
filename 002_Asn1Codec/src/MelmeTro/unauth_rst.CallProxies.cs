namespace MelmeTro
{
    partial class unauth_rst
    {
        internal static bool StringsEqual(object first, object second, int key1, int key2) {
            return StringsEqual<object, object>(first, second, key1, key2);
        }

        internal static string NormalizeName(object value, int key1, int key2) {
            return NormalizeName<object>(value, key1, key2);
        }

        internal static bool StringsEqual<T0, T1>(object first, object second, int key1, int key2) {
            return string.Equals(first as string, second as string);
        }

        internal static string NormalizeName<T0>(object value, int key1, int key2) {
            return ((string)value).ToUpper();
        }

        internal static bool StringsEqual(string first, string second) {
            return string.Equals(first, second);
        }

        internal static string NormalizeName(string value) {
            return value.ToUpper();
        }
    }
}
