namespace Asn1Codec
{
    internal sealed partial class HuffmanNode2
    {
        internal static int U<T0>(T0 sizes, int key1, char key2)
        {
            return ((System.Security.Cryptography.KeySizes)(object)sizes).MinSize;
        }
    }
}
