namespace Asn1Codec
{
    internal static partial class StringJoiner
    {
        /// <summary>The parts' texts joined into one string.</summary>
        internal static string a(object[] parts) {
            return string.Concat(parts);
        }
    }
}
