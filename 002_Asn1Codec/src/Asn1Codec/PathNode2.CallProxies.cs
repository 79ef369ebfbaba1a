namespace Asn1Codec
{
    internal sealed partial class PathNode2
    {
        /// <summary>The size of a pointer: the offset of the first entry and of an entry's length field in native address lists.</summary>
        internal static int MixBits(int key1, int key2) {
            return System.IntPtr.Size;
        }
    }
}
