namespace Asn1Codec
{
    internal static class StringIndexer
    {
        internal static int N<T0, T1>(T0 text, T1 value, int key1, int key2) where T0 : class where T1 : class
        {
            return (text as string).LastIndexOf(value as string);
        }

        internal static int IndexOf<T0, T1>(T0 text, T1 value, int key1, int key2) where T0 : class where T1 : class
        {
            return (text as string).IndexOf(value as string);
        }

        internal static int Find<T0, T1>(T0 text, T1 value, int key1, int key2) where T0 : class where T1 : class
        {
            return (text as string).IndexOf(value as string);
        }

        internal static int IndexOfText(string text, string value, int key1, int key2)
        {
            return text.IndexOf(value);
        }
    }
}
