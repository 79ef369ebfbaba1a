namespace Asn1Codec
{
    internal sealed partial class ItemCollector2
    {
        internal static string ReplaceText<T0, T1, T2>(T0 text, T1 oldValue, T2 newValue, int key1, int key2) {
            return ((string)(object)text).Replace((string)(object)oldValue, (string)(object)newValue);
        }
    }
}
