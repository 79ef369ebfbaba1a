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
    }
}
