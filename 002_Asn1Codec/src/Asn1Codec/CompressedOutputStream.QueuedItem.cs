using System;
using System.Runtime.InteropServices;

namespace Asn1Codec
{
    internal partial class CompressedOutputStream
    {
        [StructLayout(LayoutKind.Auto)]
        internal struct QueuedItem
        {
            internal TypedList<MelmeTro.MIRORELItem> Items;
            
            internal int Index;
        }
    }
}
