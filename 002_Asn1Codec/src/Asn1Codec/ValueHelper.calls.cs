namespace Asn1Codec
{
    internal sealed partial class ValueHelper
    {
        internal static int MeasureStringLength<T0>(T0 text, int key1, int key2) {
            return ((string)(object)text).Length;
        }

        /// <summary>The same call without the key arguments (TokenReader calls it so).</summary>
        internal static int MeasureStringLength(string text) {
            return text.Length;
        }
    }
}
