namespace EvdeFen.Functions
{
    public partial class LEFT
    {
        internal static void InsertOrReplace<T0, T1>(object list, int index, object item, int key1, int key2) {
            ((System.Collections.ArrayList)list).Insert(index, item);
        }
    }
}
