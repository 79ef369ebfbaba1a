namespace MelmeTro.includes
{
    partial class signup_rst
    {
        internal static void RemoveEntryAt<T0>(object list, int index, int key1, int key2) {
            ((System.Collections.ArrayList)list).RemoveAt(index);
        }
    }
}
