namespace MelmeTro.DbOps
{
    public partial class EndTransaction
    {
        internal static object GetHashtableValue<T0, T1>(object table, object key, int key1, int key2) {
            return ((System.Collections.Hashtable)table)[key];
        }
    }
}
