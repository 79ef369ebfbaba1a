namespace MelmeTro.help.odata
{
    partial class pg_op_dblisttables_rst
    {
        internal static string[] SplitText<T0>(object text, char[] separator, int count, int key1, int key2) {
            return ((string)text).Split(separator, count);
        }
    }
}
