namespace EvdeFen.Functions
{
    public partial class SYSDATETIME
    {
        internal static void SetTableEntry<T0, T1, T2>(object table, object key, object value, int key1, int key2) {
            ((System.Collections.Hashtable)table)[key] = value;
        }
    }
}
