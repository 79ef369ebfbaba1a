namespace Asn1Codec
{
    internal sealed partial class CachedResultTable
    {
        /// <summary>The rows of a ChangeSet, in order.</summary>
        internal sealed class ItemsHolder
        {
            internal TypedList<RowChange> Items;
        }
    }
}
