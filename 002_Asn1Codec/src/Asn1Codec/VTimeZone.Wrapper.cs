namespace Asn1Codec {
    using System.Runtime.InteropServices;

    internal sealed partial class VTimeZone {

        [StructLayout(LayoutKind.Auto)]
        internal struct Wrapper {
            internal ContentBox Content;
        }
    }
}
