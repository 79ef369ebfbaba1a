namespace MelmeTro.BeldeVio
{
    public partial class DataServices
    {
        /// <summary>
        /// An Asn1Codec.XmlElement2's attribute names (First), its children (Second) and whether its
        /// text is encoded (IsReady).
        /// </summary>
        internal struct LookupState
        {
            internal Asn1Codec.ObjectStack2 First;
            internal Asn1Codec.ObjectStack2 Second;
            internal bool IsReady;
        }
    }
}
