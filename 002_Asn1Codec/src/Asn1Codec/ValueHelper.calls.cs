namespace Asn1Codec
{
    internal sealed partial class ValueHelper
    {
        internal static int MeasureStringLength<T0>(T0 text, int key1, int key2) {
            return ((string)(object)text).Length;
        }
    }
}
