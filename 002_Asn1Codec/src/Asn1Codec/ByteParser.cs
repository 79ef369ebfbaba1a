namespace Asn1Codec
{
    internal static class ByteParser
    {
        internal static byte Parse<T0>(T0 text, char key1, int key2) where T0 : class
        {
            return byte.Parse((string)(object)text);
        }
    }
}
