namespace Asn1Codec {

    internal sealed partial class AliasKeyword {
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct LayoutData {
            internal int Offset;
            internal int Limit;
            internal byte[] Buffer;
            internal HuffmanTree4 Source;
        }
    }
}
