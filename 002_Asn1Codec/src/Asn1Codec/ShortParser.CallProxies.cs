namespace Asn1Codec
{
    internal sealed partial class ShortParser
    {
        internal static short Parse<T0>(T0 text, int key1, int key2) where T0 : class
        {
            return short.Parse((string)(object)text);
        }
    }
}
