namespace Asn1Codec
{
    internal sealed partial class CheckStatement
    {
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct FieldBundle
        {
            internal EntryList primary;
            internal EntryCollection secondary;
            internal IMetricSink tertiary;
        }
    }
}
