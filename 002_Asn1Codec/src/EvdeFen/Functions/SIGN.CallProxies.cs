namespace EvdeFen.Functions
{
    public partial class SIGN
    {
        internal static int AddToList<T0, T1>(object list, object item, int key1, int key2) {
            return ((System.Collections.ArrayList)list).Add(item);
        }
    }
}
