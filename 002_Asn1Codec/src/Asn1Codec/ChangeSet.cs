/*
 * Collects the row changes of one group in a typed list held by a CachedResultTable.ItemsHolder.
 * AddRow appends a new empty RowChange and returns it so the caller fills it in place, while Row
 * starts out null.
 */
namespace Asn1Codec
{
    public class ChangeSet
    {
        public RowChange Row;
        private CachedResultTable.ItemsHolder holder;
        public int Count()
        {
            return holder.Items.GetCount();
        }
        public RowChange GetRow(int n)
        {
            return holder.Items.Get(n);
        }

        public RowChange AddRow()
        {
            RowChange k = new RowChange();
            holder.Items.Add(k);
            return k;
        }

        public ChangeSet()
        {
            holder = new CachedResultTable.ItemsHolder();
            holder.Items = new TypedList<RowChange>();
            Row = null;
        }
    }
}
