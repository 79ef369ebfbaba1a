using System.Collections;

namespace Asn1Codec
{
    internal static partial class Skein384
    {
        internal sealed class ScanState
        {
            internal int Count;

            internal ArrayList Items;

            internal ScanState()
            {
            }
        }
    }
}
