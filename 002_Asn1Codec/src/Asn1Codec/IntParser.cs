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

        /// <summary>The whole number in the text, as the date formatters read their arguments.</summary>
        internal static int Parse(string text)
        {
            return int.Parse(text);
        }
    }
}
