namespace Asn1Codec
{
    internal sealed partial class MetadataQuery
    {
        /// <summary>NistTimeClient2's listener (written from that caller).</summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct LayoutHolder
        {
            internal CollectionHelperBase Layout;
        }
    }
}
