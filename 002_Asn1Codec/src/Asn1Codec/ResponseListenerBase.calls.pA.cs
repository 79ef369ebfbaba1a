namespace Asn1Codec
{
    public abstract partial class ResponseListenerBase
    {
        internal static string s<T0>(T0 value, int key1, int key2) {
            return ((System.Version)(object)value).ToString();
        }
    }
}
