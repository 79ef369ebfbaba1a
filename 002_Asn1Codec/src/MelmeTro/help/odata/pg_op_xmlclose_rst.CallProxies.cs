namespace MelmeTro.help.odata
{
    partial class pg_op_xmlclose_rst
    {
        internal static System.Collections.IEnumerator GetArrayEnumerator<T0>(object list, int key1, int key2) {
            return ((System.Collections.ArrayList)list).GetEnumerator();
        }
    }
}
