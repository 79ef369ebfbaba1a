using System.Runtime.InteropServices;

namespace Asn1Codec
{
    internal sealed partial class HeaderParser
    {
        [StructLayout(LayoutKind.Auto)]
        internal struct BufferSlot
        {
            internal int[] indices;
            internal int count;
        }
    }
}
