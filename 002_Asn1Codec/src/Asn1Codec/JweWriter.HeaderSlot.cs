namespace Asn1Codec
{
    internal sealed partial class JweWriter
    {
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct HeaderSlot
        {
            internal ObjectStack2 Payload;

            internal long Offset;

            internal long Length;

            internal bool IsEnabled;
        }
    }
}
