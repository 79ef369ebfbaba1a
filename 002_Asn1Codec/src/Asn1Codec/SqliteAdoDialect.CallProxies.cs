namespace Asn1Codec
{
    internal sealed partial class SqliteAdoDialect
    {
        internal static bool IsSameReference<T0, T1>(T0 first, T1 second, int key1, int key2) {
            return object.ReferenceEquals(first, second);
        }

        internal static string[] SplitByChars<T0>(T0 text, char[] separators, int key1, int key2) where T0 : class {
            return ((string)(object)text).Split(separators);
        }
    }
}
