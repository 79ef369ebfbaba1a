namespace Asn1Codec
{
    internal static partial class IntParser
    {
        internal static int A<T>(T text, int key1, int key2) where T : class
        {
            return int.Parse(text as string);
        }

        internal static int Parse<T>(T text, int key1, int key2) where T : class
        {
            return int.Parse(text as string);
        }

        internal static int ParseInt<T>(T text, int key1, int key2) where T : class
        {
            return int.Parse(text as string);
        }
    }
}
