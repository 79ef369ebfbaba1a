namespace Asn1Codec
{
    internal static partial class IntParser
    {
        internal static int ToInt(string text, char key1, int key2)
        {
            return System.Convert.ToInt32(text);
        }
    }
}
