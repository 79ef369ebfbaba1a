namespace Asn1Codec
{
    internal static partial class ResponseState
    {
        internal static int FindCharIndex<T0>(T0 text, char value, int key1, int key2) {
            return ((string)(object)text).IndexOf(value);
        }
    }
}
