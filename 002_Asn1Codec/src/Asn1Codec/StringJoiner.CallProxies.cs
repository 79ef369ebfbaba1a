namespace Asn1Codec
{
    internal static partial class StringJoiner
    {
        /// <summary>Call proxy: the parts' texts joined into one string.</summary>
        internal static string a(object[] parts, char key1, int key2) {
            return string.Concat(parts);
        }

        internal static string Concat(object[] parts, char key1, int key2) {
            return string.Concat(parts);
        }
    }
}
