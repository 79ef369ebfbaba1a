namespace EvdeFen.Functions
{
    public partial class LEFT
    {
        internal static void InsertOrReplace<T0, T1>(T0 list, int index, T1 item, int key1, int key2) {
            ((System.Collections.ArrayList)(object)list).Insert(index, item);
        }
    }
}
