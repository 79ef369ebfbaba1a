namespace Asn1Codec
{
    internal static partial class BufferWriter
    {
        internal static System.Version G(int key1, int key2) {
            return System.Environment.Version;
        }
    }
}
