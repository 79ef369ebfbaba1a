namespace Asn1Codec
{
    internal sealed partial class DistinguishedNameWrapper
    {
        internal static System.DateTime GetCurrentTime(int key1, int key2) {
            return System.DateTime.Now;
        }
    }
}
