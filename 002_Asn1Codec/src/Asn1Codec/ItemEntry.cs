namespace Asn1Codec
{
    /// <summary>
    /// A page of cached rows: R holds its row count, kept after the page lets its rows go.
    /// </summary>
    internal abstract class ItemEntry
    {
        protected internal int R;

        public abstract int GetPageRowCount();

        public abstract void ReleasePage();
    }
}
