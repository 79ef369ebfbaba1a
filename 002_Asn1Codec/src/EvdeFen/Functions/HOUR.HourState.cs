namespace EvdeFen.Functions
{
    using Asn1Codec;

    public partial class HOUR
    {
        /// <summary>What ColumnMapper builds for one row: the parameters in column order and the trace text of them.</summary>
        internal struct HourState
        {
            internal TypedList<QueryParameter2> Items;
            internal TextBuilder Position;
        }
    }
}
