namespace Asn1Codec
{
    internal sealed partial class NameValueAttribute
    {
        internal static string LowerCase<T0>(T0 text, int key1, int key2) {
            return ((string)(object)text).ToLower();
        }
    }
}
