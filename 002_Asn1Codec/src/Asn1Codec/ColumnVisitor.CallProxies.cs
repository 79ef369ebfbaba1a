namespace Asn1Codec
{
    public partial class ColumnVisitor
    {
        internal static char ReadCharAt<T0>(T0 text, int index, int key1, int key2) {
            return ((string)(object)text)[index];
        }

        /// <summary>The same call without the key arguments (TokenReader calls it so).</summary>
        internal static char ReadCharAt(string text, int index) {
            return text[index];
        }

        internal static string ConcatToString<T0, T1>(T0 first, T1 second, int key1, int key2) {
            return string.Concat(first, second);
        }

        internal static int CountItems<T0>(T0 list, int key1, int key2) {
            return ((System.Collections.ArrayList)(object)list).Count;
        }
    }
}
