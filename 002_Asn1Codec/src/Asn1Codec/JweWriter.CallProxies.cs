namespace Asn1Codec
{
    internal sealed partial class JweWriter
    {
        internal static int s<T0>(T0 sizes, int key1, int key2)
        {
            return ((System.Security.Cryptography.KeySizes)(object)sizes).SkipSize;
        }
    }
}
