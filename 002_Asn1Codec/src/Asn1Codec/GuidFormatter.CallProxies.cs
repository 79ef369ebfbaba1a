namespace Asn1Codec
{
    internal static partial class GuidFormatter
    {
        internal static byte[] E(ref System.Guid guid, int key1, int key2) {
            return guid.ToByteArray();
        }
    }
}
